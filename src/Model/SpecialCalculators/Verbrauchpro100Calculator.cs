/*
 * Returns the engine's consumption per 100 figures for one vehicle and date range, sorted by
 * AbrechungsTag, in a new AuswertungFahrzeugeCollectedData. A missing engine or date gives an
 * empty container instead.
 */
using System;
using System.Linq;
using Rendazo.MeinGeld.Services.Auswertung.Interfaces.Fahrzeuge;

namespace Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.Model.SpecialCalculators
{
    public class Verbrauchpro100Calculator
   {
      public IAuswertungFahrzeugeCollectedData GetData(FahrzeugVerwaltungCalcEngine calcEngine, int fahrzeugId,
                             DateTime? startDate, DateTime? endDate)
      {
         if (calcEngine == null || startDate == null || endDate == null)
         {
            return new AuswertungFahrzeugeCollectedData();
         }
         var data = calcEngine.GetVerbrauchpro100(fahrzeugId, startDate.Value, endDate.Value).ToList();

         var collectedData = new AuswertungFahrzeugeCollectedData();
         collectedData.AddData(data);
         collectedData.SortData(p => p.AbrechungsTag);
         return collectedData;
      }


   }
}
