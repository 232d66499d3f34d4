/*
 * Builds a consumption overview for one vehicle over a date range. GetData collects category-based
 * booking rows through VerbrauchKatsBuchung and summary rows from fuel receipts, puts both into
 * one AuswertungFahrzeugeCollectedData and sorts it by AbrechungsTag. CalculateVerbrauchsKosten
 * produces the summary rows. It totals kilometres, prices and litres of the receipts in the range,
 * asks the calc engine for average price per litre and consumption, and adds rows from
 * GetLaufleistung (annual mileage against the contract limit) and GetDurchschnittkmAndKosten
 * (monthly km and cost). The house currency abbreviation is cached in a field by GetData and used
 * as the unit of every money row. Missing numeric receipt values count as zero throughout.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Rendazo.MeinGeld.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.MeinGeld.Services.Auswertung.Calculators;
using Rendazo.MeinGeld.Services.Auswertung.Interfaces.Fahrzeuge;
using Rendazo.MeinGeld.Services.Auswertung.Interfaces.Nebenkosten;
using Rendazo.MeinGeld.Services.Interfaces;
using Rendazo.MeinGeld.Services.PocoEntities;
using Rendazo.Utils.Classes.Extensions;

namespace Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.Model.SpecialCalculators
{
    public class VerbrauchsuebersichtCalculator
    {
        /// <summary>
        /// House currency abbreviation, refreshed on each GetData call before any row is built; it
        /// stays null on an instance whose GetData returned early.
        /// </summary>
        private string _waehrungskuerzel;

        public IAuswertungFahrzeugeCollectedData GetData(FahrzeugVerwaltungCalcEngine calcEngine, int fahrzeugId, DateTime? startDate, DateTime? endDate)
        {
            var collectedData = new AuswertungFahrzeugeCollectedData();

            // A missing engine or either missing bound yields an empty result without touching the
            // currency cache or any repository.
            if (calcEngine == null || !startDate.HasValue || !endDate.HasValue)
            {
                return collectedData;
            }

            var waehrungsCache = DataProviderContainer.Resolve<IWaehrungsCache>();
            _waehrungskuerzel = waehrungsCache.Hauswaehrung.Kuerzel;

            List<Kategorie> alleKategorien = calcEngine.GetKategorie().ToList();
            var verbrauchKatsBuchung = new VerbrauchKatsBuchung(alleKategorien, _waehrungskuerzel);

            // Only bookings of categories tied to this vehicle are passed on, so other vehicles'
            // categories never reach the table.
            var katsForThisCar = verbrauchKatsBuchung.GetKatsWithFahrzeug(alleKategorien, fahrzeugId);

            var alleBuchungen = calcEngine.GetBuchungen();

            // The VerbrauchKatsBuchung steps run in this sequence on one instance, and the table
            // is read only after MergeLists.
            verbrauchKatsBuchung.FillBuchungenListsWithKatIdAndDate(alleBuchungen, startDate, endDate, katsForThisCar);
            verbrauchKatsBuchung.MakeRoots();
            verbrauchKatsBuchung.Calculate();
            verbrauchKatsBuchung.MergeLists();
            var tabelleList = verbrauchKatsBuchung.GetTabelleList();

            // Summary rows are added before the table rows, but the final order comes from the
            // SortData call on AbrechungsTag.
            var nebenkostenData = CalculateVerbrauchsKosten(calcEngine, fahrzeugId, startDate, endDate);
            collectedData.AddUebersichtVerbrauchKostenData(nebenkostenData);

            collectedData.AddExtraData(tabelleList);
            collectedData.SortData(p => p.AbrechungsTag);

            return collectedData;
        }

        /// <summary>
        /// Returns summary rows for receipts whose FahrzeugID matches and whose Tankdatum lies
        /// within min and max inclusive. The row order is: zero or two mileage rows, the monthly km
        /// and cost rows, then five fixed rows.
        /// </summary>
        private List<IAuswertungTabelleBerechnungForNebenkosten> CalculateVerbrauchsKosten(FahrzeugVerwaltungCalcEngine calcEngine, int verbraucherId, DateTime? min, DateTime? max)
        {
            var listForUi = new List<IAuswertungTabelleBerechnungForNebenkosten>();
            if (min == null || max == null)
            {
                return listForUi;
            }

            var verbraucher = DataProviderContainer.DefaultUnitOfWork.GetRepository<VDAutoTyp>().FirstOrDefault(c => c.VDAutoTypID == verbraucherId);

            // If the vehicle record is missing, laufleistung stays 0, which makes GetLaufleistung
            // add no rows, and the contract start falls back to the current time.
            decimal laufleistung = 0;
            var versicherungsbeginn = DateTime.Now;

            if (verbraucher != null)
            {
                versicherungsbeginn = verbraucher.Kaufdatum ?? DateTime.Now;
                laufleistung = verbraucher.FahrleistungPA.GetValueOrDefault();
                laufleistung = laufleistung.DoRound();
            }

            var belege = DataProviderContainer.DefaultUnitOfWork.GetRepository<VDAutoBenzin>().Where(c => c.FahrzeugID == verbraucherId && c.Tankdatum >= min && c.Tankdatum <= max).ToList();
            var belegeOrdered = belege.OrderBy(c => c.Tankdatum).ToList();

            // Parallel lists, one entry per receipt in Tankdatum order, each summed or combined by
            // the calc engine.
            var listForTripCalculation = new List<decimal>();
            var listForGesamtpreis = new List<decimal>();

            var listForLiter = new List<decimal>();
            var listForMultiplicationLiterPreisLiter = new List<decimal>();

            foreach (var vdAutoBenzin in belegeOrdered)
            {
                listForTripCalculation.Add(vdAutoBenzin.Trip ?? 0);
                listForGesamtpreis.Add(vdAutoBenzin.GesamtPreis ?? 0);
                listForLiter.Add(vdAutoBenzin.Liter ?? 0);
                // Price per litre times litres for each receipt, so the average price is weighted
                // by litres. For example, 40 L at 1.80 and 10 L at 2.00 give entries 72 and 20
                // next to 50 total litres.
                var gesamtKosten = (vdAutoBenzin.LiterPreis ?? 0) * (vdAutoBenzin.Liter ?? 0);
                listForMultiplicationLiterPreisLiter.Add(gesamtKosten);
            }

            var gesamtKilometerUmgerechnet = calcEngine.BerechneGesamt(listForTripCalculation);
            var gesamtkosten = calcEngine.BerechneGesamt(listForGesamtpreis);

            var gesamtLiter = calcEngine.BerechneGesamt(listForLiter);
            var durchschnittspreisProLiter = calcEngine.GetDurchschnittspreisProLiter(listForMultiplicationLiterPreisLiter, gesamtLiter);
            var list = new List<VDAutoBenzin>();
            // Only the latest receipt in the range is evaluated, against the vehicle's full
            // receipt history without a date filter. With no receipts in the range the average
            // consumption stays 0.
            var lastObject = belegeOrdered.LastOrDefault();

            decimal averageverbrauch = 0;
            if (lastObject != null)
            {
                var belegeFromReposi = DataProviderContainer.DefaultUnitOfWork.GetRepository<VDAutoBenzin>().Where(c => c.FahrzeugID == verbraucherId).ToList();
                list.Add(lastObject);
                averageverbrauch = calcEngine.GetKostenUndVerbrauchProHundertKm(list, new FahrzeugverwaltungCollectedData(), belegeFromReposi).VerbrauchDurchschnittsliter;
            }

            // The mileage rows are added before the monthly rows so they head the list.
            GetLaufleistung(min.Value, max.Value, verbraucherId, listForUi, laufleistung, versicherungsbeginn);
            GetDurchschnittkmAndKosten(min.Value, max.Value, verbraucherId, listForUi);

            // Each of the five fixed rows is passed through DoRound with 3 digits.
            listForUi.Add(new VerbrauchsuebersichtKats { Bezeichnung = "Durchschnittlicher Literpreis", Einheit = _waehrungskuerzel, Wert = durchschnittspreisProLiter.DoRound(3) });
            listForUi.Add(new VerbrauchsuebersichtKats { Bezeichnung = "Durchschnittlicher Verbrauch pro 100 km", Einheit = "Liter", Wert = averageverbrauch.DoRound(3) });
            listForUi.Add(new VerbrauchsuebersichtKats { Bezeichnung = "Gesamtverbrauch", Einheit = "Liter", Wert = gesamtLiter.DoRound(3) });
            listForUi.Add(new VerbrauchsuebersichtKats { Bezeichnung = "Gesamtkosten für Kraftstoff", Einheit = _waehrungskuerzel, Wert = gesamtkosten.DoRound(3) });
            listForUi.Add(new VerbrauchsuebersichtKats { Bezeichnung = "Gesamtkilometerleistung", Einheit = "km", Wert = gesamtKilometerUmgerechnet.DoRound(3) });
            return listForUi;
        }

        /// <summary>
        /// Adds nothing when the contract mileage is 0. Otherwise it adds two annualised mileage
        /// rows: one from the first receipt in the window, one from the contract start. Each row is
        /// flagged IsRed when it exceeds the contract limit.
        /// </summary>
        private void GetLaufleistung(DateTime start, DateTime end, int fahrzeugId, List<IAuswertungTabelleBerechnungForNebenkosten> listForUi, decimal laufleistung, DateTime versicherungsbeginn)
        {
            if (laufleistung != 0)
            {
                var firstBelegDate = "";
                var dayCount = 0;
                var kmPAYear = GetLaufleistungKm(start, end, fahrzeugId, out firstBelegDate, out dayCount, false);

                var isred = false;
                if (kmPAYear > laufleistung)
                {
                    isred = true;
                }

                // dayCount is the span between the first and last receipt in the window, so a
                // window longer than 330 days can still be labelled extrapolated if its receipts
                // cluster.
                var extraphString = dayCount < 330 ? " (extrapoliert)" : "";
                var bezeichnung = "Laufleistung p.a. seit " + firstBelegDate + " (laut Vertrag max. " + laufleistung + ")" + extraphString;

                listForUi.Add(new VerbrauchsuebersichtKats { Bezeichnung = bezeichnung, Einheit = "km", Wert = kmPAYear.DoRound(3), IsRed = isred });

                // The second pass starts at the contract start date and sets
                // forVersicherungsBegin. This fixes the span start to that date and adds
                // kilometres driven before the first receipt.
                kmPAYear = GetLaufleistungKm(versicherungsbeginn, end, fahrzeugId, out firstBelegDate, out dayCount, true);

                isred = false;
                if (kmPAYear > laufleistung)
                {
                    isred = true;
                }

                var versicherungsdatum = versicherungsbeginn.ToString("dd.MM.yyyy", CultureInfo.CurrentCulture);

                extraphString = dayCount < 330 ? " (extrapoliert)" : "";
                bezeichnung = "Laufleistung p.a. seit Vertragsbeginn am " + versicherungsdatum + " (laut Vertrag max. " + laufleistung + ")" + extraphString;

                listForUi.Add(new VerbrauchsuebersichtKats { Bezeichnung = bezeichnung, Einheit = "km", Wert = kmPAYear.DoRound(3), IsRed = isred });
            }
        }

        /// <summary>
        /// Sums the monthly mileage from MonatlicheFahrleistungCalculator over start to end, then
        /// scales it to 365 days over a span bounded by receipts. firstBelegDate is empty and 0 is
        /// returned when no receipt with a Kaufdatum falls in the window.
        /// </summary>
        public decimal GetLaufleistungKm(DateTime start, DateTime end, int fahrzeugId, out string firstBelegDate, out int dayCount, bool forVersicherungsBegin)
        {
            dayCount = 0;
            var laufleistungCalc = new MonatlicheFahrleistungCalculator();
            var laufleistungData = laufleistungCalc.GetMonatlicheFahrleistung(fahrzeugId, start, end);

            var totalKm = 0m;

            foreach (var auswertungFahrzeuge in laufleistungData)
            {
                totalKm += auswertungFahrzeuge.Betrag;
            }
            // Unlike the other queries here, this one filters and orders receipts by Kaufdatum and
            // skips receipts without one.
            var allBelege = DataProviderContainer.DefaultUnitOfWork.GetRepository<VDAutoBenzin>().Where(p => p.Kaufdatum != null && p.FahrzeugID == fahrzeugId).OrderBy(p => p.Kaufdatum).ToList();

            var belegeBeforeStartDate = allBelege.Where(p => p.Kaufdatum < start).ToList();
            var belege = allBelege.Where(p => p.Kaufdatum >= start && p.Kaufdatum <= end).ToList();
            var belegeAfterEnde = allBelege.Where(p => p.Kaufdatum > end).ToList();

            var firstBeleg = belege.FirstOrDefault(p => p.Kaufdatum >= start && p.Kaufdatum <= end && p.FahrzeugID == fahrzeugId);
            var lastBeleg = belege.LastOrDefault(p => p.Kaufdatum >= start && p.Kaufdatum <= end && p.FahrzeugID == fahrzeugId);
            firstBelegDate = "";

            if (firstBeleg?.Kaufdatum == null)
            {
                return 0;
            }

            if (lastBeleg?.Kaufdatum == null)
            {
                return 0;
            }

            var nStart = firstBeleg.Kaufdatum.Value;
            var nEnd = lastBeleg.Kaufdatum.Value;

            // The span starts at the window start when older receipts exist or for the
            // contract-start pass, and otherwise at the first receipt. It ends at the window end
            // only when later receipts exist.
            if (belegeBeforeStartDate.Any() || forVersicherungsBegin == true)
            {
                nStart = start;
            }

            if (belegeAfterEnde.Any())
            {
                nEnd = end;
            }

            if (forVersicherungsBegin)
            {
                // Kilometres between the vehicle's stored Kilometerstand and the first receipt's
                // odometer are added only when that difference is positive.
                var vertragsbeginnkm = GetVertragsBeginKm(firstBeleg.FahrzeugID);
                var difference = (firstBeleg.KilometerGesamt ?? 0) - vertragsbeginnkm;

                if (difference > 0)
                {
                    totalKm += difference;
                }
            }


            firstBelegDate = nStart.ToString("dd.MM.yyyy", CultureInfo.CurrentCulture);

            // dayCount is measured between receipt dates, not between the possibly widened nStart
            // and nEnd.
            var diff = lastBeleg.Kaufdatum.Value - firstBeleg.Kaufdatum.Value;
            dayCount = diff.Days;

            // Example: if MinutesPerDay is 1440, then 6000 km over a 120-day span gives 172800
            // minutes, 50 km per day and 18250 km per year. A zero or negative span returns 0.
            var totalminutes = (decimal)(nEnd - nStart).TotalMinutes;

            if (totalminutes > 0)
            {
                var kmProTag = totalKm * FahrzeugVerwaltungCalcEngine.MinutesPerDay / totalminutes;
                var jahresLeistung = kmProTag * 365;
                return jahresLeistung;
            }

            return 0;
        }

        /// <summary>
        /// Returns the vehicle record's Kilometerstand, or 0 when the record or the value is
        /// missing.
        /// </summary>
        private decimal GetVertragsBeginKm(int? fahrzeugId)
        {
            var vehicle = DataProviderContainer.DefaultUnitOfWork.GetRepository<VDAutoTyp>().FirstOrDefault(c => c.VDAutoTypID == fahrzeugId);
            if (vehicle != null)
            {
                return vehicle.Kilometerstand ?? 0m;
            }
            else
            {
                return 0m;
            }
        }

        /// <summary>
        /// Widens the window with the nearest receipt on or before start and on or after end, so
        /// odometer differences and prices cover the whole window. A per-day rate over the receipt
        /// span is scaled to window days and divided by window days over 30. This equals the daily
        /// rate times 30. Example: 600 over 90 receipt days with a 60-day window gives 600/90*60/2
        /// = 200.
        /// </summary>
        private void GetDurchschnittkmAndKosten(DateTime start, DateTime end, int fahrzeugId, List<IAuswertungTabelleBerechnungForNebenkosten> listForUi)
        {
            var firstBeleg = GetLastBelegBeforeDate(start, fahrzeugId);
            var startOfLastbeleg = DateTime.Now;

            var endofLastBeleg = DateTime.Now;
            var allBelegeBetweenTime = GetAllBelegeBetweenTime(start, end, fahrzeugId);

            // The neighbouring receipt before the window becomes the first list entry, which the
            // loop uses only as the odometer baseline.
            if (firstBeleg != null && firstBeleg.Tankdatum != null)
            {
                allBelegeBetweenTime.Insert(0, firstBeleg);
            }
            var lastBeleg = GetFirstBelegAfterDate(end, fahrzeugId);
            if (lastBeleg != null && lastBeleg.Tankdatum != null)
            {
                allBelegeBetweenTime.Add(lastBeleg);
            }

            var isFirst = true;
            var isSecond = false;

            var lastOf = allBelegeBetweenTime.LastOrDefault();
            var firstOf = allBelegeBetweenTime.FirstOrDefault();
            decimal totalKmToCalculate = 0;


            decimal totalPriceToCalculate = 0;

            if (lastOf != null && firstOf != null)
            {
                // The first receipt contributes its KilometerGesamt as a baseline and no price.
                // Every later receipt adds its GesamtPreis.
                foreach (var vdAutoBenzin in allBelegeBetweenTime)
                {
                    if (isFirst)
                    {
                        isFirst = false;
                        totalKmToCalculate = vdAutoBenzin.KilometerGesamt ?? 0;
                        isSecond = true;
                    }
                    else if (isSecond)
                    {
                        isSecond = false;
                        totalPriceToCalculate += vdAutoBenzin.GesamtPreis ?? 0;
                    }
                    else
                    {
                        totalPriceToCalculate += vdAutoBenzin.GesamtPreis ?? 0;
                    }
                }

                // The distance is the last receipt's odometer minus the first receipt's odometer,
                // with missing readings counted as 0.
                totalKmToCalculate = (lastOf.KilometerGesamt ?? 0) - totalKmToCalculate;
            }

            // When no receipt precedes the window, the first receipt lies inside it. Its trip and
            // price are added and the window start moves to its date. Otherwise the receipt span
            // starts at that earlier receipt.
            if (firstOf != null && firstOf.Tankdatum >= start)
            {
                totalKmToCalculate += firstOf.Trip ?? 0;
                start = firstOf.Tankdatum ?? DateTime.Now;
                totalPriceToCalculate += firstOf.GesamtPreis ?? 0;
                startOfLastbeleg = start;
            }
            else
            {
                if (firstOf?.Tankdatum < start)
                {
                    startOfLastbeleg = firstOf.Tankdatum ?? DateTime.Now;
                }
            }

            // Likewise, the window end shrinks to the last receipt when none follows the window.
            // Otherwise the receipt span ends at the later receipt.
            if (lastOf != null && lastOf.Tankdatum <= end)
            {
                end = lastOf.Tankdatum ?? DateTime.Now;
                endofLastBeleg = end;
            }
            else
            {
                if (lastOf?.Tankdatum > end)
                {
                    endofLastBeleg = lastOf.Tankdatum ?? DateTime.Now;
                }
            }

            // complTime is the possibly narrowed window in whole days and totalTime is the receipt
            // span in whole days. If either is 0, or there is no price, both rows show 0.
            var complTime = (decimal)end.Subtract(start).Days;

            var totalTime = (decimal)endofLastBeleg.Subtract(startOfLastbeleg).Days;
            var km = 0m;
            var price = 0m;

            if (allBelegeBetweenTime.Any() && totalPriceToCalculate != 0 && totalTime > 0 && complTime > 0)
            {
                price = totalPriceToCalculate / totalTime;
                price = price * complTime;
                var monatsziffer = complTime / 30;

                price = price / monatsziffer;

                km = totalKmToCalculate / totalTime;
                km = km * complTime;
                km = km / monatsziffer;
            }
            // The monthly figures are passed through DoRound with 2 digits.
            listForUi.Add(new VerbrauchsuebersichtKats { Bezeichnung = "Durchschnittliche Kilometer pro Monat", Einheit = "km", Wert = km.DoRound(2) });
            listForUi.Add(new VerbrauchsuebersichtKats { Bezeichnung = "Durchschnittliche Kosten pro Monat", Einheit = _waehrungskuerzel, Wert = price.DoRound(2) });
        }

        /// <summary>
        /// Matches receipts by AutoTypID, with both bounds inclusive, ordered by Tankdatum
        /// ascending.
        /// </summary>
        private List<VDAutoBenzin> GetAllBelegeBetweenTime(DateTime start, DateTime end, int fahrzeugId)
        {
            return DataProviderContainer.DefaultUnitOfWork.GetRepository<VDAutoBenzin>().Where(c => c.AutoTypID == fahrzeugId && c.Tankdatum >= start && c.Tankdatum <= end).OrderBy(c => c.Tankdatum).ToList();
        }

        /// <summary>
        /// Latest receipt with Tankdatum on or before the date, or null when none exists.
        /// </summary>
        private VDAutoBenzin GetLastBelegBeforeDate(DateTime date, int fahrzeugId)
        {
            return DataProviderContainer.DefaultUnitOfWork.GetRepository<VDAutoBenzin>().Where(c => c.AutoTypID == fahrzeugId && c.Tankdatum <= date).OrderBy(c => c.Tankdatum).LastOrDefault();
        }

        /// <summary>
        /// Earliest receipt with Tankdatum on or after the date, or null when none exists.
        /// </summary>
        private VDAutoBenzin GetFirstBelegAfterDate(DateTime date, int fahrzeugId)
        {
            return DataProviderContainer.DefaultUnitOfWork.GetRepository<VDAutoBenzin>().Where(c => c.AutoTypID == fahrzeugId && c.Tankdatum >= date).OrderBy(c => c.Tankdatum).FirstOrDefault();
        }
    }
}
