/*
 * Turns a vehicle's daily mileage entries into kilometre totals per calendar month.
 * GetMonatlicheFahrleistung reads daily values from TaeglicheFahrleistungCalculator and cuts each
 * pair of entries at month boundaries with SplitDays. It then prorates each piece by minutes into
 * a per-month total. GetData guards its inputs and sorts the result by date.
 */
using Rendazo.MeinGeld.Services.Auswertung.Interfaces.Fahrzeuge;

using System;

using System.Collections.Generic;

using System.Linq;





namespace Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.Model.SpecialCalculators

{
    public class MonatlicheFahrleistungCalculator

    {

        public IAuswertungFahrzeugeCollectedData GetData(FahrzeugVerwaltungCalcEngine calcEngine, int fahrzeugId, DateTime? startDate, DateTime? endDate)

        {

            if (calcEngine == null || !startDate.HasValue || !endDate.HasValue)

            {

                return new AuswertungFahrzeugeCollectedData();

            }

            var list = GetMonatlicheFahrleistung(fahrzeugId, startDate.Value, endDate.Value).ToList();

            AuswertungFahrzeugeCollectedData data = new AuswertungFahrzeugeCollectedData();

            data.AddData(list);

            // Sorting is needed because the months come out of a Dictionary, whose enumeration
            // order is not a date order.
            data.SortData(p => p.AbrechungsTag);

            return data;

        }



        public IEnumerable<IAuswertungFahrzeuge> GetMonatlicheFahrleistung(int fahrzeugId, DateTime startDatum, DateTime endDatum)

        {

            // Keyed by the first day of the month at midnight, so pieces from different pairs in
            // the same month add up.
            Dictionary<DateTime, MonthValue> months = new Dictionary<DateTime, MonthValue>();



            var calcDaily = new TaeglicheFahrleistungCalculator(false);

            var result = calcDaily.GetTaeglicheFahrleistung(fahrzeugId, startDatum, endDatum).ToList();



            // Entries are read as separate pairs (0,1), (2,3) and so on. Each pair bounds one
            // interval, and the first entry's Betrag is its daily rate.
            for (int i = 1; i < result.Count(); i += 2)

            {

                var first = result[i - 1];

                var second = result[i];

                var monthDays = SplitDays(first.AbrechungsTag, second.AbrechungsTag);

                decimal value = first.Betrag;

                DateTime? beginn = null;

                foreach (var date in monthDays)

                {

                    if (!beginn.HasValue)

                    {

                        beginn = date;

                        continue;

                    }

                    // Each piece is booked to the month it starts in. For example, a pair from Jan
                    // 31 12:00 to Feb 1 12:00 splits at Feb 1 00:00, so January and February each
                    // get an equal share.
                    var firstOfMonth = GetFirstOfMonth(beginn.Value);

                    // The month entry is created before the length check, so a piece of zero
                    // length still yields a month with Betrag 0.
                    if (!months.TryGetValue(firstOfMonth, out var monthValue))

                    {

                        monthValue = new MonthValue();

                        months.Add(firstOfMonth, monthValue);

                    }

                    var diff = date - beginn.Value;

                    if (diff.TotalMinutes > 0)

                    {

                        // Scales the daily rate by the piece's length in minutes relative to
                        // MinutesPerDay.
                        monthValue.Betrag += value / FahrzeugVerwaltungCalcEngine.MinutesPerDay * (decimal)diff.TotalMinutes;

                    }

                    beginn = date;

                }

            }

            var res = new List<IAuswertungFahrzeuge>();

            foreach (var item in months)

            {

                AuswertungFahrzeuge data = new AuswertungFahrzeuge()

                {

                    AbrechungsTag = item.Key,

                    Betrag = item.Value.Betrag,

                    FahrzeugId = fahrzeugId,

                    Einheit = "km"

                };

                

                res.Add(data);

            }

            return res;

        }



        /// <summary>
        /// Returns startDate, then each first of the month after it and before endDate, then
        /// endDate. If both dates fall in the same month, only the two ends remain.
        /// </summary>
        private IEnumerable<DateTime> SplitDays(DateTime startDate, DateTime endDate)

        {

            List<DateTime> result = new List<DateTime>();

            result.Add(startDate);

            for (var date = GetStartOfNextMonth(startDate); endDate > date; date = GetStartOfNextMonth(date))

            {

                result.Add(date);

            }

            result.Add(endDate);

            return result;

        }



        private DateTime GetStartOfNextMonth(DateTime date)

        {

            // Stepping from day 1 keeps AddMonths from clamping the day. For example, Jan 31 15:00
            // gives Feb 1 00:00.
            return GetFirstOfMonth(new DateTime(date.Year, date.Month, 1)).AddMonths(1);

        }



        private DateTime GetFirstOfMonth(DateTime date)

        {

            return new DateTime(date.Year, date.Month, 1);

        }

    }

}
