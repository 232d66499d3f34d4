/*
 * Wraps the engine's fuel price trend query in a result container. GetData returns an empty
 * container when the engine or either date is missing. Otherwise it copies the engine's items into
 * a new AuswertungFahrzeugeCollectedData and sorts them by AbrechungsTag. The container class is
 * also returned by the other calculators in this namespace. It keeps three lists that are created
 * empty in its constructor, so the Add methods can append at once; only Data is filled and sorted
 * here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendazo.MeinGeld.Services.Auswertung.Interfaces.Fahrzeuge;
using Rendazo.MeinGeld.Services.Auswertung.Interfaces.Nebenkosten;
using Rendazo.MeinGeld.Services.PocoEntities;

namespace Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.Model.SpecialCalculators
{
    public class BenzinpreisEntwicklungCalculator
   {
      public IAuswertungFahrzeugeCollectedData GetData(FahrzeugVerwaltungCalcEngine calcEngine, int fahrzeugOrKraftstoffId,
                              DateTime? startDate, DateTime? endDate, bool isKraftstoff)
      {
         if (calcEngine == null || startDate == null || endDate == null)
         {
            return new AuswertungFahrzeugeCollectedData();
         }
         // ToList runs the engine query once, so the items are added and sorted as a fixed list.
         var data = calcEngine.GetBenzinPreisEntwicklung(fahrzeugOrKraftstoffId, startDate.Value, endDate.Value, isKraftstoff).ToList();

         var collectedData = new AuswertungFahrzeugeCollectedData();
         collectedData.AddData(data);
         collectedData.SortData(p => p.AbrechungsTag);
         return collectedData;
      }
   }

   class AuswertungFahrzeugeCollectedData : IAuswertungFahrzeugeCollectedData
   {
      /// <summary>
      /// All three lists exist from construction on, so callers can read or append to any of them
      /// without null checks.
      /// </summary>
      public AuswertungFahrzeugeCollectedData()
      {
         Data = new List<IAuswertungFahrzeuge>();
         ExtraData = new List<IAuswertungTabelleBerechnungForNebenkosten>();
         UebersichtVerbrauchKostenData = new List<IAuswertungTabelleBerechnungForNebenkosten>();
      }


      public List<IAuswertungTabelleBerechnungForNebenkosten> ExtraData { get; private set; }
      public List<IAuswertungFahrzeuge> Data { get; private set; }

      public void SortData<TKey>(Func<IAuswertungFahrzeuge, TKey> keySelector)
      {
         // OrderBy is stable, so items with equal keys keep their insertion order. Data is
         // replaced by a new list, so a reference to the old Data list taken before sorting keeps
         // the unsorted order.
         Data = Data.OrderBy(keySelector).ToList();
      }


      public void AddData(IEnumerable<IAuswertungFahrzeuge> data)
      {
         Data.AddRange(data);
      }

      public void AddExtraData(IEnumerable<IAuswertungTabelleBerechnungForNebenkosten> extraData)
      {
         ExtraData.AddRange(extraData);
      }

      public List<IAuswertungTabelleBerechnungForNebenkosten> UebersichtVerbrauchKostenData { get; private set; }
      public void AddUebersichtVerbrauchKostenData(IEnumerable<IAuswertungTabelleBerechnungForNebenkosten> uebersichtVerbrauchKostenData)
      {
         UebersichtVerbrauchKostenData.AddRange(uebersichtVerbrauchKostenData);
      }
   }
}
