/*
 * Computes kilometres driven per day for one vehicle from its fuel purchase records, read through
 * the default unit of work. GetTaeglicheFahrleistung picks the records in the range plus the
 * nearest one on each side, GetRelevantTrips turns them into dated odometer readings (Trip), and
 * CreateAuswertungItemList turns each consecutive pair into a start and an end point carrying that
 * interval's rate. Points that come from the neighbouring records are then moved onto startDatum
 * or endDatum. ForDisplay is set in the constructor and decides whether intervals shorter than a
 * day show raw kilometres instead of a daily rate.
 */
using Rendazo.MeinGeld.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.MeinGeld.Services.Auswertung.Interfaces.Fahrzeuge;
using Rendazo.MeinGeld.Services.PocoEntities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.Model.SpecialCalculators
{
    class Trip
   {
      public DateTime Datum { get; set; }
      public decimal Km { get; set; }
   }

   public class TaeglicheFahrleistungCalculator
   {
      public TaeglicheFahrleistungCalculator(bool forDisplay)
      {
         ForDisplay = forDisplay;
      }

      private bool ForDisplay { get; set; }


      public IAuswertungFahrzeugeCollectedData GetData(FahrzeugVerwaltungCalcEngine calcEngine, int fahrzeugId, DateTime? startDate, DateTime? endDate)
      {
         if (calcEngine == null || startDate == null || endDate == null)
         {
            return new AuswertungFahrzeugeCollectedData();
         }
         var data = GetTaeglicheFahrleistung(fahrzeugId, startDate.Value, endDate.Value).ToList();

         var collectedData = new AuswertungFahrzeugeCollectedData();
         collectedData.AddData(data);
         collectedData.SortData(p => p.AbrechungsTag);
         return collectedData;
      }

      public IEnumerable<IAuswertungFahrzeuge> GetTaeglicheFahrleistung(int fahrzeugId, DateTime startDatum, DateTime endDatum)
      {
         // Records without a Kaufdatum are dropped and the rest ordered by date; the query is
         // enumerated once for each of the three partitions below.
         var autoBenzinItems = DataProviderContainer.DefaultUnitOfWork.GetRepository<VDAutoBenzin>().Where(q => q.AutoTypID == fahrzeugId).Where(q => q.Kaufdatum != null).OrderBy(q => q.Kaufdatum);

         var tankItemsBefore = autoBenzinItems.Where(q => q.Kaufdatum < startDatum).ToList();
         var autoBenzinItemsInRange = autoBenzinItems.Where(q => q.Kaufdatum >= startDatum && q.Kaufdatum <= endDatum).ToList();
         var tankItemsAfter = autoBenzinItems.Where(q => q.Kaufdatum > endDatum).ToList();



         // Adding the last purchase before the range lets the first interval span startDatum, so
         // kilometres driven across the range start are counted; the same holds at the end.
         if (tankItemsBefore.Any())
         {
            autoBenzinItemsInRange.Insert(0, tankItemsBefore.LastOrDefault());
         }

         if (tankItemsAfter.Any())
         {
            autoBenzinItemsInRange.Add(tankItemsAfter.FirstOrDefault());
         }


         // Groups by calendar day, so several purchases on one day are reduced to a single span in
         // GetRelevantTrips.
         var autoBenzinItemsUniqueDates = autoBenzinItemsInRange.GroupBy(p => p.Kaufdatum?.Date ?? default(DateTime));
         var tripItems = GetRelevantTrips(autoBenzinItemsUniqueDates).ToList();



         if (!tripItems.Any())
         {
            return new List<IAuswertungFahrzeuge>();
         }




         var answerList = CreateAuswertungItemList(fahrzeugId, tripItems).ToList();



         if (answerList.Any())
         {
            if (tankItemsBefore.Any())
            {
               // The first point is dated at the outside purchase; it is moved to startDatum so
               // the series begins at the range start, and its rate stays that of the whole
               // interval.
               answerList.First().AbrechungsTag = startDatum;
            }

            if (tankItemsAfter.Any())
            {
               answerList.Last().AbrechungsTag = endDatum;
            }
         }
         return answerList;
      }

      private IEnumerable<Trip> GetRelevantTrips(IEnumerable<IGrouping<DateTime, VDAutoBenzin>> autoBenzinItemsUniqueDates)
      {
         var tripList = new List<Trip>();

         foreach (var dateGroup in autoBenzinItemsUniqueDates)
         {
            // A single record whose time is exactly midnight is moved to 12:00, so a purchase
            // stored at 00:00 is placed at midday; a missing KilometerGesamt counts as 0.
            if (dateGroup.Count() == 1 && dateGroup.FirstOrDefault() != null)
            {
               var item = dateGroup.FirstOrDefault();
               if (item == null || item.Kaufdatum == null)
               {
                  continue;
               }
               DateTime date = item.Kaufdatum.Value;

               if (date.Date == date)
               {
                  date = date.AddHours(12);
               }

               tripList.Add(new Trip() { Datum = date, Km = item.KilometerGesamt ?? default(decimal) });
            }
            else
            {
               // With several records on one day only the earliest and latest (ties ordered by
               // kilometres) become trips, and records in between are ignored; a missing final
               // reading falls back to the first one's.
               var orderedDatas = dateGroup.OrderBy(p => p.Kaufdatum).ThenBy(p => p.KilometerGesamt);
               var first = orderedDatas.FirstOrDefault();
               var last = orderedDatas.LastOrDefault();
               if (first != null && last != null)
               {
                  tripList.Add(new Trip() { Datum = first.Kaufdatum ?? default(DateTime), Km = first.KilometerGesamt ?? default(decimal) });
                  tripList.Add(new Trip()
                  {
                     Datum = last.Kaufdatum ?? default(DateTime),
                     Km = last.KilometerGesamt ?? first.KilometerGesamt.GetValueOrDefault()
                  });
               }
            }
         }

         return tripList;
      }

      private IEnumerable<IAuswertungFahrzeuge> CreateAuswertungItemList(int fahrzeugId, IEnumerable<Trip> trips)
      {
         var answerList = new List<IAuswertungFahrzeuge>();

         Trip previousTrip = null;
         foreach (var actTrip in trips)
         {
            if (previousTrip == null)
            {
               //Erster Item wird nur gemerkt
            }
            else
            {
               var dtFirst = previousTrip.Datum;
               var dtEnd = actTrip.Datum;
               var auswertungItem = new AuswertungFahrzeuge()
               {
                  FahrzeugId = fahrzeugId,
                  AbrechungsTag = dtEnd,
                  Einheit = "km"
               };
               var totalKm = actTrip.Km - previousTrip.Km;

               var timeSpan = dtEnd.Subtract(dtFirst);
               // Zero or negative spans, such as two readings with the same timestamp, leave
               // Betrag unset.
               if (timeSpan.TotalMinutes > 0)
               {
                  // For display, spans under one day show the kilometres as driven: 50 km over a
                  // quarter of MinutesPerDay stays 50 instead of being scaled to 200.
                  if (ForDisplay && timeSpan.TotalMinutes < FahrzeugVerwaltungCalcEngine.MinutesPerDay)
                  {
                     auswertungItem.Betrag = 1.0m * totalKm;
                  }
                  else
                  {
                     // Scales to a daily rate: 300 km over twice MinutesPerDay minutes gives 300 /
                     // (2 × MinutesPerDay) × MinutesPerDay = 150.
                     auswertungItem.Betrag = 1.0m * totalKm / (decimal)timeSpan.TotalMinutes * FahrzeugVerwaltungCalcEngine.MinutesPerDay;
                  }
               }

               // A copy dated at the interval start is added before the end item, so each interval
               // contributes two points with the same rate.
               var startItem = auswertungItem.Copy();
               startItem.AbrechungsTag = dtFirst;

               answerList.Add(startItem);
               answerList.Add(auswertungItem);

            }
            // Each trip ends one interval and starts the next.
            previousTrip = actTrip;
         }

         return answerList;
      }
   }
}
