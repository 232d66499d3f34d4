/*
 * Sets up a new in-memory unit of work as the default in the static DataProviderContainer,
 * together with a euro currency cache and a subscriber container. It also offers helpers that add
 * vehicles and tank receipts to that unit of work. Each test class calls NeueDatei first and
 * builds its data through the returned unit of work.
 */
using System;
using Rendazo.MeinGeld.DatabaseAccess;
using Rendazo.MeinGeld.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.MeinGeld.Services.Hinweise;
using Rendazo.MeinGeld.Services.Interfaces;
using Rendazo.MeinGeld.Services.PocoEntities;
using Rendazo.Utils.Interfaces;
using Xunit;

// Die Tests teilen sich den statischen DataProviderContainer und die Konfiguration.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.Tests
{
    /// <summary>Eine geöffnete Datei, wie sie der Host bereitstellt, und Testdaten darin.</summary>
    internal static class Testumgebung
    {
        public static UnitOfWork NeueDatei()
        {
            var unitOfWork = new UnitOfWork();
            // This replaces the default file from any earlier test, so dialogs created afterwards
            // read only this file's data.
            DataProviderContainer.DefaultUnitOfWork = unitOfWork;
            DataProviderContainer.Register<IWaehrungsCache>(new WaehrungsCache(new Waehrung { Name = "Euro", Kuerzel = "EUR", Symbol = "€" }));
            DataProviderContainer.Register<ISubscriberListContainer>(new SubscriberListContainer());
            // Any hint raised during a test throws, and the test fails with the hint's text.
            HinweisProvider.Antwort = (hinweis, text) => throw new InvalidOperationException("Unerwarteter Hinweis: " + text);
            return unitOfWork;
        }

        public static VDAutoTyp Fahrzeug(IUnitOfWork unitOfWork, string name)
        {
            var fahrzeug = new VDAutoTyp { Name = name };
            unitOfWork.GetRepository<VDAutoTyp>().Add(fahrzeug);
            return fahrzeug;
        }

        /// <summary>Ein Tankbeleg; der Rechnungsbetrag ist Liter × Preis.</summary>
        public static VDAutoBenzin Beleg(IUnitOfWork unitOfWork, VDAutoTyp fahrzeug, DateTime datum, decimal kilometerGesamt,
            decimal trip, decimal liter, decimal preis, bool vollgetankt)
        {
            // Trip is stored as passed and is not derived from the kilometre readings of other
            // receipts.
            var beleg = new VDAutoBenzin
            {
                VDAutoTyp = fahrzeug,
                Tankdatum = datum,
                KilometerGesamt = kilometerGesamt,
                Trip = trip,
                Liter = liter,
                LiterPreis = preis,
                GesamtPreis = liter * preis,
                Vollgetankt = vollgetankt
            };
            // The receipt is returned after adding it, so tests can change it later, as the
            // editing test does with _beleg2.
            unitOfWork.GetRepository<VDAutoBenzin>().Add(beleg);
            return beleg;
        }
    }
}
