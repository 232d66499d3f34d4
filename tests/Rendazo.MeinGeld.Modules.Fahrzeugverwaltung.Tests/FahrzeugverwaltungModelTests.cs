using System;
using System.Collections.Generic;
using Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.Model;
using Rendazo.MeinGeld.Services.PocoEntities;
using Unity;
using Xunit;

namespace Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.Tests
{
    public class FahrzeugverwaltungModelTests
    {
        private readonly FahrzeugverwaltungModel _model = new FahrzeugverwaltungModel();
        private readonly VDAutoTyp _fahrzeug;
        private readonly VDAutoBenzin _beleg2;
        private readonly VDAutoBenzin _beleg3;

        public FahrzeugverwaltungModelTests()
        {
            var unitOfWork = Testumgebung.NeueDatei();
            _fahrzeug = Testumgebung.Fahrzeug(unitOfWork, "Golf");
            // 500 km, 40 l, 60 €, voll | 300 km, 20 l, 32 €, nicht voll | 200 km, 30 l, 51 €, voll
            Testumgebung.Beleg(unitOfWork, _fahrzeug, new DateTime(2026, 1, 1), 10500, 500, 40, 1.50m, true);
            _beleg2 = Testumgebung.Beleg(unitOfWork, _fahrzeug, new DateTime(2026, 1, 15), 10800, 300, 20, 1.60m, false);
            _beleg3 = Testumgebung.Beleg(unitOfWork, _fahrzeug, new DateTime(2026, 2, 1), 11000, 200, 30, 1.70m, true);
            _model.Inti(new UnityContainer());
        }

        [Fact]
        public void GetFahrzeugverwaltungCollectedData_EinVollerBelegAusgewaehlt_RechnetBisZumBelegUndJeVolltankung()
        {
            var daten = _model.GetFahrzeugverwaltungCollectedData(new List<VDAutoBenzin> { _beleg3 }, _fahrzeug, null);

            Assert.Equal("Golf", daten.Fahrzeug);
            Assert.Equal(200m, daten.Trip);
            Assert.Equal(51m, daten.Rechnungsbetrag);
            // alle drei Belege bis zum ausgewählten
            Assert.Equal(90m, daten.Gesamtliter);
            Assert.Equal(143m, daten.Gesamtausgaben);
            Assert.Equal(1000m, daten.Gesamtstrecke);
            Assert.Equal(1.50m, daten.MinPreisProLiter);
            Assert.Equal(1.70m, daten.MaxPreisProLiter);
            Assert.Equal(143m / 90m, daten.DurchschnittspreisProLiter);
            // Volltankungen: 60 € / 40 l auf 500 km, dann 83 € / 50 l auf 500 km
            Assert.Equal(12m, daten.MinPreisProHundertKm);
            Assert.Equal(16.6m, daten.MaxPreisProHundertKm);
            Assert.Equal(14.3m, daten.PreisProHundertKm);
            Assert.Equal(8m, daten.VerbrauchMinLiter);
            Assert.Equal(10m, daten.VerbrauchMaxLiter);
            Assert.Equal(9m, daten.VerbrauchDurchschnittsliter);
        }

        [Fact]
        public void GetFahrzeugverwaltungCollectedData_MehrereAusgewaehlt_RechnetUeberDieAuswahlUndIhreVolltankung()
        {
            var daten = _model.GetFahrzeugverwaltungCollectedData(new List<VDAutoBenzin> { _beleg2, _beleg3 }, _fahrzeug, null);

            Assert.Equal(0m, daten.Trip);
            Assert.Equal(50m, daten.Gesamtliter);
            Assert.Equal(83m, daten.Gesamtausgaben);
            Assert.Equal(500m, daten.Gesamtstrecke);
            Assert.Equal(1.60m, daten.MinPreisProLiter);
            Assert.Equal(1.70m, daten.MaxPreisProLiter);
            Assert.Equal(1.66m, daten.DurchschnittspreisProLiter);
            Assert.Equal(16.6m, daten.MinPreisProHundertKm);
            Assert.Equal(16.6m, daten.MaxPreisProHundertKm);
            Assert.Equal(16.6m, daten.PreisProHundertKm);
            Assert.Equal(10m, daten.VerbrauchDurchschnittsliter);
        }
    }
}
