/*
 * Builds a vehicle's monthly cost series in the home currency. GetData returns an empty collection
 * when the engine or either date is missing. Otherwise it resolves IWaehrungsCache from
 * DataProviderContainer and passes the home currency's Kuerzel to GetMonatlicheKosten. It returns
 * the entries sorted by AbrechungsTag.
 */
using Rendazo.MeinGeld.DatabaseAccess.UnitOfWorkInterfaces;

using Rendazo.MeinGeld.Services.Auswertung.Interfaces.Fahrzeuge;

using Rendazo.MeinGeld.Services.Interfaces;

using System;

using System.Linq;



namespace Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.Model.SpecialCalculators

{

    public class MonatlicheKostenCalculator

    {

        public IAuswertungFahrzeugeCollectedData GetData(FahrzeugVerwaltungCalcEngine calcEngine, int fahrzeugId, DateTime? startDate, DateTime? endDate)

        {

            if(calcEngine == null || !startDate.HasValue || !endDate.HasValue)

            {

                return new AuswertungFahrzeugeCollectedData();

            }

            var waehrungsCache = DataProviderContainer.Resolve<IWaehrungsCache>();

            var hauswaehrungskuerzel = waehrungsCache.Hauswaehrung.Kuerzel;

            var list = calcEngine.GetMonatlicheKosten(fahrzeugId,startDate.Value, endDate.Value,hauswaehrungskuerzel).ToList();

            var data = new AuswertungFahrzeugeCollectedData();

            data.AddData(list);

            data.SortData(p => p.AbrechungsTag);

            return data;

        }

    }

}
