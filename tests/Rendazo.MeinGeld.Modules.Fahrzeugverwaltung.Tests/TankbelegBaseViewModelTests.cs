/*
 * Tests the shared logic of the tank receipt dialog through a small subclass, against a new
 * in-memory file holding one vehicle, one address and three receipts. Each test builds its own
 * dialog and calls Init with the vehicle before setting properties. The tests then check four
 * things: how odometer reading and trip are derived from the last earlier receipt, how price per
 * litre follows amount and litres, how a stored receipt is loaded and written back, and how a
 * station name selects an address or creates one.
 */
using System;
using System.Collections.Generic;
using Rendazo.MeinGeld.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.ViewModel;
using Rendazo.MeinGeld.Services.Base.Enums;
using Rendazo.MeinGeld.Services.PocoEntities;
using Xunit;

namespace Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.Tests
{
    public class TankbelegBaseViewModelTests
    {
        /// <summary>Die Basis des Dialogs ohne Fenster (TankbelegDialogViewModel lädt unter Mono nicht).</summary>
        private class Dialog : TankbelegBaseViewModel
        {
            public Dialog(bool isNew) : base(isNew, false)
            {
            }

            /// <summary>
            /// Returns all addresses of the current default unit of work, which includes _aral once
            /// the constructor has added it.
            /// </summary>
            protected override IEnumerable<Adresse> GetEmpfaenger() => DataProviderContainer.DefaultUnitOfWork.GetRepository<Adresse>();

            protected override Waehrung GetHauswaehrung() => null;

            protected override void UpdateUhrzeitWarning()
            {
            }
        }

        private readonly VDAutoTyp _fahrzeug;
        private readonly VDAutoBenzin _beleg2;
        private readonly Adresse _aral = new Adresse { SpeichernUnter = "Aral" };

        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets a fresh file and fresh
        /// receipts, and changes to _beleg2 stay within one test.
        /// </summary>
        public TankbelegBaseViewModelTests()
        {
            var unitOfWork = Testumgebung.NeueDatei();
            _fahrzeug = Testumgebung.Fahrzeug(unitOfWork, "Golf");
            unitOfWork.GetRepository<Adresse>().Add(_aral);
            // The receipts fall on 1.1., 15.1. at 07:30 and 1.2., with 10500, 10800 and 11000 km;
            // the one on 1.2. lies after the 20.1. used below.
            Testumgebung.Beleg(unitOfWork, _fahrzeug, new DateTime(2026, 1, 1), 10500, 500, 40, 1.50m, true);
            _beleg2 = Testumgebung.Beleg(unitOfWork, _fahrzeug, new DateTime(2026, 1, 15, 7, 30, 0), 10800, 300, 20, 1.60m, false);
            Testumgebung.Beleg(unitOfWork, _fahrzeug, new DateTime(2026, 2, 1), 11000, 200, 30, 1.70m, true);
        }

        [Fact]
        public void KilometerStandUndTrip_FolgenEinanderAusDemLetztenBelegVorDemDatum()
        {
            var dialog = new Dialog(isNew: true);
            dialog.Init(new[] { _fahrzeug }, _fahrzeug);
            // The date is set first, because the reading that Trip and KilometerStand are computed
            // from depends on it.
            dialog.Tankdatum = new DateTime(2026, 1, 20);

            // letzter Beleg vor dem 20.1. ist der vom 15.1. mit 10800 km
            dialog.Trip = 250;
            Assert.Equal(11050m, dialog.KilometerStand); // 10800 + 250
            dialog.KilometerStand = 11000;
            Assert.Equal(200m, dialog.Trip); // 11000 - 10800
            // Unlike assigning Trip, which recomputed the reading above, SetTrip(0) is expected to
            // leave KilometerStand at 11000.
            dialog.SetTrip(0);
            Assert.Equal(11000m, dialog.KilometerStand);
        }

        [Fact]
        public void PreisProLiter_AusRechnungsbetragUndLitern_ErstWennBeideAngegeben()
        {
            var dialog = new Dialog(isNew: true);
            dialog.Init(new[] { _fahrzeug }, _fahrzeug);

            dialog.Rechnungsbetrag = 66;
            // With no litres yet, the price stays 0 and no division takes place.
            Assert.Equal(0m, dialog.PreisProLiter);
            dialog.Liter = 40;
            Assert.Equal(1.65m, dialog.PreisProLiter); // 66 / 40
        }

        [Fact]
        public void SetDataUndAssignData_SchreibenDenGelesenenBelegZurueck_DatumMitUhrzeit()
        {
            // These fields are changed on the stored receipt before loading, so the checks after
            // AssignData show that SetData carried them over.
            _beleg2.KraftstoffArt = (int)KraftstoffType.Diesel;
            _beleg2.Notiz = "Urlaub";
            _beleg2.TankstelleID = _aral.AdresseID;
            var dialog = new Dialog(isNew: false);
            dialog.Init(new[] { _fahrzeug }, _fahrzeug);
            // Passing the receipt's own id is what leaves it out of the search for the previous
            // receipt, as the trip check below shows.
            dialog.SetData(_beleg2, _beleg2.VDAutoBenzinID, true);

            // The time part of Tankdatum, 07:30, appears in Uhrzeit as "HH:mm".
            Assert.Equal("07:30", dialog.Uhrzeit);
            Assert.Same(_aral, dialog.Tankstelle);
            // nach dem 15.1. bleibt der bearbeitete Beleg (10800 km) außen vor: letzter ist der vom 1.1. mit 10500 km
            dialog.Tankdatum = new DateTime(2026, 1, 20);
            dialog.KilometerStand = 10801;
            Assert.Equal(301m, dialog.Trip); // 10801 - 10500

            dialog.Uhrzeit = "18:45";
            var neu = new VDAutoBenzin();
            // Writing into a new object shows that every value comes from the dialog, not from a
            // reused receipt.
            dialog.AssignData(neu);

            Assert.Same(_fahrzeug, neu.VDAutoTyp);
            // The stored date combines Tankdatum (20.1.) with the newly entered Uhrzeit (18:45).
            Assert.Equal(new DateTime(2026, 1, 20, 18, 45, 0), neu.Tankdatum);
            Assert.Equal(10801m, neu.KilometerGesamt);
            Assert.Equal(301m, neu.Trip);
            Assert.Equal(20m, neu.Liter);
            // 20 litres from the loaded receipt at 1.60 give 32; LiterPreis is then 32 / 20 =
            // 1.60.
            Assert.Equal(32m, neu.GesamtPreis); // 20 l × 1,60
            Assert.Equal(1.60m, neu.LiterPreis);
            Assert.False(neu.Vollgetankt);
            Assert.Equal((int)KraftstoffType.Diesel, neu.KraftstoffArt);
            Assert.Equal("Urlaub", neu.Notiz);
        }

        [Fact]
        public void TankstelleName_WaehltDieAdresseDesNamensOderLegtEineNeueAn()
        {
            var dialog = new Dialog(isNew: true);
            dialog.Init(new[] { _fahrzeug }, _fahrzeug);

            // Lowercase "aral" selects the address stored as "Aral", so the name lookup ignores
            // case.
            dialog.TankstelleName = "aral";
            Assert.Same(_aral, dialog.Tankstelle);
            dialog.TankstelleName = "Shell";
            Assert.Equal("Shell", dialog.Tankstelle.SpeichernUnter);
            // An unknown name yields a new address that is not attached to any unit of work.
            Assert.Null(dialog.Tankstelle.UnitOfWork);
        }
    }
}
