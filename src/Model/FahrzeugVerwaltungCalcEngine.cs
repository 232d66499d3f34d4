/*
 * Computes vehicle statistics from fuel receipts (VDAutoBenzin): kW/PS conversion, time series of
 * consumption, fuel price and monthly cost, and per-100-km cost and consumption figures. The
 * central unit is the "part". GetParts sorts a vehicle's receipts by fill date and mileage and
 * cuts them after every full-tank receipt, so a part covers the fuel needed to drive its summed
 * trips. CalcLiterpro100 writes one consumption value onto every receipt of a part.
 * GetKostenUndVerbrauchProHundertKm aggregates parts into min, max and average values on a
 * passed-in FahrzeugverwaltungCollectedData, and monthly costs go through GroupByMonth, which sums
 * per month and inserts zero months for gaps. Repository-backed methods fetch their unit of work
 * from DataProviderContainer.DefaultUnitOfWork on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendazo.MeinGeld.Services.Auswertung.Interfaces.Fahrzeuge;
using Rendazo.MeinGeld.Services.PocoEntities;
using Rendazo.MeinGeld.Services.PocoEntitiesInterfaces;
using Rendazo.MeinGeld.Services.Interfaces;
using Rendazo.MeinGeld.DatabaseAccess.RepositoryInterfaces;
using Rendazo.MeinGeld.Services.Base.Enums;
using Rendazo.MeinGeld.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.Utils.Classes.Extensions;

namespace Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.Model
{
	/// <summary>
	/// Berechnet die Kosten in irgendwelchen Relation
	/// </summary>
	public class FahrzeugVerwaltungCalcEngine
	{
		#region constants
		/// <summary>
		/// Wieviele PS in einem KW stecken
		/// </summary>
		private const double KwToPsFaktor = 1.35962162;

		/// <summary>
		/// the minutes per day
		/// </summary>
		public const int MinutesPerDay = 1440;
		#endregion

		#region public methods
		/// <summary>
		/// kw in ps konvertieren
		/// </summary>
		/// <param name="kw">Anzahl KW</param>
		/// <returns>Anzahl PS</returns>
		public Int32 GetPsFromKw(Int32 kw)
		{
			// Multiplies by 1.35962162, the number of metric horsepower in one kilowatt, rounds
			// with the DoRound extension and casts to int; 100 kW gives 135.96, which becomes 136.
			return (Int32)(kw * KwToPsFaktor).DoRound();
		}

		/// <summary>
		/// ps in kw
		/// </summary>
		/// <param name="ps">Anzahl PS</param>
		/// <returns>Anzahl KW</returns>
		public Int32 GetKwFromPs(Int32 ps)
		{
			// Inverse of GetPsFromKw; Math.Round with zero digits rounds exact halves to the even
			// number. A round trip need not return the start value: 138 PS gives 101.498, so 101
			// kW, which converts back to 137 PS.
			return (Int32)Math.Round(ps / KwToPsFaktor, 0);
		}

		/// <summary>
		/// Gibt die Idividual Verbrauchdaten in Liter pro 100 Km.
		/// </summary>
		/// <param name="fahrzeugId">Die fahrzeug id.</param>
		/// <param name="startDatum"></param>
		/// <param name="endDatum"></param>
		/// <returns>Auswertung</returns>
		public IEnumerable<IAuswertungFahrzeuge> GetVerbrauchpro100(int fahrzeugId, DateTime startDatum, DateTime endDatum)
		{
			// Returns the stored literPro100 of each receipt of this vehicle type whose purchase
			// date lies in the inclusive range, oldest first, with unit "l"; a receipt whose value
			// was never set appears as 0. The values are those written by CalcLiterpro100.
			return DataProviderContainer.DefaultUnitOfWork.GetRepository<VDAutoBenzin>()
					.Where(q => q.Kaufdatum != null && q.AutoTypID == fahrzeugId)
					.OrderBy(q => q.Kaufdatum)
					.Select(item => new { item, dateTime = item.Kaufdatum })
					.Where(a => a.dateTime.HasValue)
					.Where(a => a.dateTime >= startDatum)
					.Where(a => a.dateTime <= endDatum)
					.Select(a => new AuswertungFahrzeuge { AbrechungsTag = a.dateTime.Value, FahrzeugId = fahrzeugId, Betrag = a.item.literPro100.GetValueOrDefault(), Einheit = "l" })
					.Cast<IAuswertungFahrzeuge>()
					.ToList();
		}

		/// <summary>
		/// Gets the benzin preis entwicklung.
		/// </summary>
		/// <param name="fahrzeugOrKraftstoffId">Fahrzeug- or KraftstoffId</param>
		/// <param name="startDatum"></param>
		/// <param name="endDatum"></param>
		/// <param name="isKraftstoff"></param>
		/// <returns></returns>
		public IEnumerable<IAuswertungFahrzeuge> GetBenzinPreisEntwicklung(int fahrzeugOrKraftstoffId, DateTime startDatum, DateTime endDatum, bool isKraftstoff)
		{
			var unitOfWork = DataProviderContainer.DefaultUnitOfWork;
			// The home currency symbol becomes the unit of every returned point.
			var hauswaehrung = DataProviderContainer.Resolve<IWaehrungsCache>().Hauswaehrung;

			IEnumerable<VDAutoBenzin> vdBenzinlist;
			// With isKraftstoff the id is read as a KraftstoffType value and receipts of every
			// vehicle with that fuel type are used; otherwise it is a vehicle type id. In both
			// cases the id is copied into FahrzeugId of the results.
			if (isKraftstoff)
			{
				var kraftstoffType = (KraftstoffType)fahrzeugOrKraftstoffId;

				vdBenzinlist =
				unitOfWork.GetRepository<VDAutoBenzin>()
					.Where(q => q.KraftstoffArtEnum == (int?)kraftstoffType)
					.OrderBy(q => q.Kaufdatum);
			}
			else
			{
				vdBenzinlist =
				unitOfWork.GetRepository<VDAutoBenzin>()
					.Where(q => q.AutoTypID == fahrzeugOrKraftstoffId)
					.OrderBy(q => q.Kaufdatum);
			}

			// Receipts without a purchase date are dropped, the range is inclusive on both ends,
			// and a missing LiterPreis is reported as 0. ToList runs the query once here, so the
			// caller gets a fixed list.
			return vdBenzinlist
				.Select(item => new { item, dateTime = item.Kaufdatum })
				.Where(a => a.dateTime.HasValue)
				.Where(a => a.dateTime >= startDatum)
				.Where(a => a.dateTime <= endDatum)
				.Select(a => new AuswertungFahrzeuge { AbrechungsTag = a.dateTime.Value, FahrzeugId = fahrzeugOrKraftstoffId, Betrag = a.item.LiterPreis.GetValueOrDefault(), Einheit = hauswaehrung.Symbol })
				.ToList()
				.Cast<IAuswertungFahrzeuge>();
		}

		/// <summary>
		/// Gets the monatliche kosten.
		/// </summary>
		/// <param name="fahrzeugId">Fahrzeug Id</param>
		/// <param name="startDatum"></param>
		/// <param name="endDatum"></param>
		/// <param name="waehrungsKuerzel">Waehrungskuerzel</param>
		/// <returns></returns>
		public IEnumerable<IAuswertungFahrzeuge> GetMonatlicheKosten(int fahrzeugId, DateTime startDatum, DateTime endDatum, string waehrungsKuerzel)
		{
			// The date range is applied in the query; receipts without a purchase date are
			// additionally skipped in the loop below.
			var vdBenzinlist = DataProviderContainer.DefaultUnitOfWork.GetRepository<VDAutoBenzin>().Where(q => q.AutoTypID == fahrzeugId && q.Kaufdatum >= startDatum && q.Kaufdatum <= endDatum)
				.OrderBy(q => q.Kaufdatum);

			var summedCollection = new List<IAuswertungFahrzeuge>();
			foreach (var item in vdBenzinlist)
			{
				if (!item.Kaufdatum.HasValue)
				{
					continue;
				}

				var auswertungRecord = new AuswertungFahrzeuge();
				// Each receipt becomes a single-receipt record dated to the first of its month,
				// e.g. a fill on 17 March counts under 1 March; GroupByMonth then sums records
				// that share that date.
				var date = new DateTime(item.Kaufdatum.Value.Year, item.Kaufdatum.Value.Month, 1);
				auswertungRecord.AbrechungsTag = date;
				auswertungRecord.FahrzeugId = fahrzeugId;
				// A missing GesamtPreis counts as 0.
				auswertungRecord.Betrag += item.GesamtPreis.GetValueOrDefault();
				auswertungRecord.Einheit = waehrungsKuerzel;

				summedCollection.Add(auswertungRecord);
			}

			return GroupByMonth(summedCollection, waehrungsKuerzel);
		}

		/// <summary>
		/// Gets the monatliche kosten.
		/// </summary>
		/// <param name="quittungen">List</param>
		/// <param name="waehrungsKuerzel">Kuerzel</param>
		/// <returns>IEnumerable(AuswertungFahrzeuge)</returns>
		public IEnumerable<IAuswertungFahrzeuge> GroupByMonth(IEnumerable<IAuswertungFahrzeuge> quittungen, string waehrungsKuerzel)
		{
			// Groups by the exact AbrechungsTag, so callers must normalise dates to one value per
			// month first, as GetMonatlicheKosten does. GroupBy keeps the order in which keys
			// first appear, so the month sums come out in input order.
			var monatsSummen = new List<AuswertungFahrzeuge>();
			foreach (var groupItem in quittungen.GroupBy(c => c.AbrechungsTag))
			{
				var monatsSumme = new AuswertungFahrzeuge();
				foreach (var item in groupItem)
				{
					monatsSumme.AbrechungsTag = item.AbrechungsTag;
					// Unit and vehicle id are taken from the group's items; the last item wins if
					// they differ.
					monatsSumme.Betrag = item.Betrag + monatsSumme.Betrag;
					monatsSumme.Einheit = item.Einheit;
					monatsSumme.FahrzeugId = item.FahrzeugId;
				}

				monatsSummen.Add(monatsSumme);
			}

			//Leere Monate auffüllen
			var first = true;
			var currentDate = DateTime.Now;
			var alleMonate = new List<AuswertungFahrzeuge>();
			// Gap filling expects monatsSummen in ascending date order: after each month
			// currentDate points one month later, and every month before the next sum gets a zero
			// entry with waehrungsKuerzel and that sum's vehicle id. With sums for January and
			// April, February and March are added with Betrag 0. Months before the first and after
			// the last sum are not added; empty input gives an empty result.
			foreach (var item in monatsSummen)
			{
				if (first)
				{
					alleMonate.Add(item);
					currentDate = item.AbrechungsTag.AddMonths(1);
					first = false;
					continue;
				}

				while (currentDate < item.AbrechungsTag)
				{
					var leererMonat = new AuswertungFahrzeuge();
					leererMonat.AbrechungsTag = currentDate;
					currentDate = currentDate.AddMonths(1);
					leererMonat.Betrag = 0;
					leererMonat.Einheit = waehrungsKuerzel;
					leererMonat.FahrzeugId = item.FahrzeugId;
					alleMonate.Add(leererMonat);
				}

				alleMonate.Add(item);
				currentDate = item.AbrechungsTag.AddMonths(1);
			}

			// Sorted by date, so the result is ascending even when the input was not.
			return alleMonate.OrderBy(c => c.AbrechungsTag);
		}

		/// <summary>
		/// Liter pro 100 Km wird berechnet
		/// berechnung: es wird über alle tankvorgänge bis zum nächsten vollgetankten tankvorgang gerechnet
		/// 16l für 200km =16l/200km *100= 8l/100km
		/// </summary>
		/// <param name="tankbeleg">Tankbeleg</param>
		internal void CalcLiterPro100(ITankbeleg tankbeleg)
		{
			// Recomputes consumption only for the part that contains the given receipt. All
			// receipts of its vehicle are split into parts, including the trailing open one, and
			// the part holding tankbeleg is found by Contains with the default equality of the
			// objects.
			var repos = DataProviderContainer.DefaultUnitOfWork.GetRepository<VDAutoBenzin>();
			if (repos != null)
			{
				var allData = repos.Where(p => p.FahrzeugID == tankbeleg.FahrzeugID);
				var allDataForThisBeleg = GetPartsListForBeleg(allData, tankbeleg);
				// If no part holds the receipt, nothing is changed.
				if (allDataForThisBeleg == null || !allDataForThisBeleg.Any())
				{
					return;
				}

				CalcLiterpro100(allDataForThisBeleg);
			}
		}

		/// <summary>Recalcs all liter pro100.</summary>
		/// <param name="fahrzeugId">The fahrzeug identifier.</param>
		internal void RecalcAllLiterPro100(int fahrzeugId)
		{
			// Recomputes every part of the vehicle, including the trailing part after the last
			// full tank, whose receipts are set to null because that part does not end with a full
			// tank.
			var repos = DataProviderContainer.DefaultUnitOfWork.GetRepository<VDAutoBenzin>();
			if (repos != null)
			{
				var allData = repos.Where(p => p.FahrzeugID == fahrzeugId);
				var parts = GetParts(allData, true);
				foreach (var liste in parts)
				{
					CalcLiterpro100(liste);
				}
			}
		}

		/// <summary>
		/// Gets the parts.
		/// </summary>
		/// <param name="allData">All data.</param>
		/// <returns>List of List.</returns>
		protected List<List<VDAutoBenzin>> GetParts(IEnumerable<VDAutoBenzin> allData)
		{
			// Leaves out the trailing part that has no closing full-tank receipt, so every
			// returned part ends with one.
			return GetParts(allData, false);
		}


		/// <summary>divides the belege in groups</summary>
		/// <param name="allData">all data</param>
		/// <param name="includeLastPart">include the last part</param>
		/// <returns>a list of groups</returns>
		protected List<List<VDAutoBenzin>> GetParts(IEnumerable<VDAutoBenzin> allData, bool includeLastPart)
		{
			// Null input yields an empty list rather than an exception.
			var retList = new List<List<VDAutoBenzin>>();
			if (allData == null)
			{
				return retList;
			}

			// Sorting by date and then total mileage fixes the order of several fills on one day,
			// which decides where a part ends.
			var sortedList = allData.OrderBy(c => c.Tankdatum).ThenBy(c => c.KilometerGesamt);

			var list = new List<VDAutoBenzin>();
			foreach (var tankbeleg in sortedList)
			{
				list.Add(tankbeleg);
				// A full-tank receipt closes the current part; receipts are added before the
				// check, so the full one is the last item of its part. Example: partial A, full B,
				// partial C, full D, partial E give [A,B] and [C,D]; E is returned as a third part
				// only with includeLastPart. No part is ever empty.
				if (tankbeleg.Vollgetankt == true)
				{
					retList.Add(list);
					list = new List<VDAutoBenzin>();
				}
			}

			if (includeLastPart && list.Any())
			{
				retList.Add(list);
			}

			return retList;
		}

		/// <summary>
		/// Berechnet den Liter Verbrauch pro 100Km
		/// </summary>
		/// <param name="belege">Daten</param>
		protected void CalcLiterpro100(List<VDAutoBenzin> belege)
		{
			// Callers pass parts from GetParts, which are never empty, so Last below has an
			// element.
			if (belege == null)
			{
				return;
			}

			// The sum over a part is only meaningful when the part ends with a full tank, because
			// only then do the summed litres equal the fuel used for the summed trips.
			var ok = belege.Last().Vollgetankt == true;

			decimal gesTank = 0;
			decimal gesTrip = 0;

			if (ok) //muss das letze tankbeleg "Vollgetankt" sein
			{
				foreach (var tank in belege)
				{
					gesTank += tank.Liter.GetValueOrDefault();
					gesTrip += tank.Trip.GetValueOrDefault();
				}
			}

			// Liter berechnung
			decimal? gesLiterPro100 = (ok && gesTrip > 0) ? (gesTank / gesTrip) * 100 : (decimal?)null;

			// zuweisung
			foreach (var tankbeleg in belege)
			{
				// Every receipt of the part gets the same value, total litres / total trip × 100:
				// 20 l and 25 l over 300 km and 300 km give 45 / 600 × 100 = 7.5. When the part is
				// not closed by a full tank or its trips add up to 0, every receipt gets null.
				tankbeleg.literPro100 = gesLiterPro100;
			}
		}

		/// <summary>
		/// Berechnet Gesamtwert einer List<decimal>.
		/// </summary>
		/// <param name="decimalList"></param>
		/// <returns>Summe</returns>
		public decimal BerechneGesamt(List<decimal> decimalList)
		{
			// Null yields 0; otherwise the plain sum.
			var gesamt = new Decimal();
			if (decimalList == null)
			{
				return gesamt;
			}

			foreach (var item in decimalList)
			{
				gesamt = item + gesamt;
			}

			return gesamt;
		}

		/// <summary>
		/// Berechnet den maximalen Wert einer List<decimal>.
		/// </summary>
		/// <param name="decimalList"></param>
		/// <returns>maxmimaler Wert</returns>
		public decimal GetMaxPreisProLiter(List<decimal> decimalList)
		{
			var max = new Decimal();
			// Null or empty yields 0 instead of the exception Max throws on an empty sequence.
			if (decimalList == null || !decimalList.Any())
			{
				return max;
			}

			max = decimalList.Max();
			return max;
		}

		/// <summary>
		/// Berechnet den minimalen Wert einer List<decimal>.
		/// </summary>
		/// <param name="decimalList"></param>
		/// <returns>minimaler Wert</returns>
		public decimal GetMinPreisProLiter(List<decimal> decimalList)
		{
			var min = new decimal();
			// Same rule as the maximum: null or empty yields 0.
			if (decimalList == null || !decimalList.Any())
			{
				return min;
			}

			min = decimalList.Min();
			return min;
		}

		/// <summary>
		/// Gets the average preis pro liter.
		/// </summary>
		/// <param name="decimalList">List with prices for one liter.</param>
		/// <param name="gesamtLiter">The gesamt liter.</param>
		/// <returns>Average value.</returns>
		public decimal GetDurchschnittspreisProLiter(List<decimal> decimalList, decimal gesamtLiter)
		{
			var durchschnitt = new decimal();
			// Returns the sum of the list divided by gesamtLiter, e.g. entries 30 and 45 with 50
			// litres give 1.5. An empty list or zero litres gives 0, which also avoids a division
			// by zero.
			if (decimalList == null || !decimalList.Any() || gesamtLiter == decimal.Zero)
			{
				return durchschnitt;
			}

			durchschnitt = decimalList.Sum() / gesamtLiter;
			return durchschnitt;
		}

		/// <summary>
		/// Berechnet das Verhaeltnis von Kosten und der Anzahl an Kilometern.
		/// </summary>
		/// <param name="selectedData">Der Datensatz in dem gerade gewaehlt ist.</param>
		/// <param name="fahrzeugverwaltungCollectedData">Die berechneten Werte aus dem der Cache.</param>
		/// <param name="allData">Alle Datensaetze.</param>
		/// <returns>preis pro Hundert Kilometer und der liter pro hundert Kilometer</returns>
		public FahrzeugverwaltungCollectedData GetKostenUndVerbrauchProHundertKm(List<VDAutoBenzin> selectedData, FahrzeugverwaltungCollectedData fahrzeugverwaltungCollectedData, List<VDAutoBenzin> allData)
		{
			#region checks
			// These guards return the passed object unchanged, which may itself be null, when
			// there is nothing to compute; a null result object is only answered with null once
			// both lists are non-empty.
			if (allData == null || !allData.Any())
			{
				return fahrzeugverwaltungCollectedData;
			}

			if (selectedData == null || !selectedData.Any())
			{
				return fahrzeugverwaltungCollectedData;
			}

			if (fahrzeugverwaltungCollectedData == null)
			{
				return null;
			}

			#endregion

			// wenn es nur einen eintrag gibt, dann hozt den verbrauch
			if (selectedData.Count() == 1)
			{
				// Three branches follow: one selected receipt that is a full tank, one that is
				// not, or several. Every rate is value / (trip / 100): 60 over 500 km gives 60 / 5
				// = 12 per 100 km.
				var vdAutoBenzin = selectedData[0];
				if (vdAutoBenzin.Vollgetankt == true)
				{
					// Starts from the selected receipt's own trip, amount and litres; missing
					// values count as 0.
					var trip = vdAutoBenzin.Trip ?? 0;
					var eur = vdAutoBenzin.gesamteur ?? 0;
					var liter = vdAutoBenzin.Liter ?? 0;

					// The only receipt of the vehicle supplies min, max and average at once. A
					// rate is only set when trip and the amount or litres are non-zero; otherwise
					// the property keeps its previous value.
					if (allData.Count == 1)
					{
						if (trip != 0 && eur != 0)
						{
							fahrzeugverwaltungCollectedData.MinPreisProHundertKm = eur / (trip / 100);
							fahrzeugverwaltungCollectedData.MaxPreisProHundertKm = fahrzeugverwaltungCollectedData.MinPreisProHundertKm;
							fahrzeugverwaltungCollectedData.PreisProHundertKm = fahrzeugverwaltungCollectedData.MinPreisProHundertKm;
						}

						if (trip != 0 && liter != 0)
						{
							fahrzeugverwaltungCollectedData.VerbrauchMaxLiter = liter / (trip / 100);
							fahrzeugverwaltungCollectedData.VerbrauchMinLiter = fahrzeugverwaltungCollectedData.VerbrauchMaxLiter;
							fahrzeugverwaltungCollectedData.VerbrauchDurchschnittsliter = fahrzeugverwaltungCollectedData.VerbrauchMaxLiter;
						}

						return fahrzeugverwaltungCollectedData;
					}

					// ohne vorherigen vollgetankten beleg werden alle vorherigen trip- und literverbräuche aufsummiert
					if (!allData.Where(c => c.Tankdatum < vdAutoBenzin.Tankdatum && c.Vollgetankt == true).ToList().OrderBy(c => c.Tankdatum)
						.ThenBy(c => c.KilometerGesamt).ToList().Any())
					{
						// With no earlier full tank this receipt closes the first part, so every
						// receipt dated strictly before it is added to its own figures. Receipts
						// with the same date are not included; min, max and average are again one
						// value.
						foreach (var autoBenzin in allData.Where(c => c.Tankdatum < vdAutoBenzin.Tankdatum).ToList())
						{
							trip += autoBenzin.Trip ?? 0;
							eur += autoBenzin.gesamteur ?? 0;
							liter += autoBenzin.Liter ?? 0;
						}

						if (trip != 0 && eur != 0)
						{
							fahrzeugverwaltungCollectedData.MinPreisProHundertKm = eur / (trip / 100);
							fahrzeugverwaltungCollectedData.MaxPreisProHundertKm = fahrzeugverwaltungCollectedData.MinPreisProHundertKm;
							fahrzeugverwaltungCollectedData.PreisProHundertKm = fahrzeugverwaltungCollectedData.MinPreisProHundertKm;
						}

						if (trip != 0 && liter != 0)
						{
							fahrzeugverwaltungCollectedData.VerbrauchMaxLiter = liter / (trip / 100);
							fahrzeugverwaltungCollectedData.VerbrauchMinLiter = fahrzeugverwaltungCollectedData.VerbrauchMaxLiter;
							fahrzeugverwaltungCollectedData.VerbrauchDurchschnittsliter = fahrzeugverwaltungCollectedData.VerbrauchMaxLiter;
						}

						return fahrzeugverwaltungCollectedData;
					}

					// Otherwise the receipts up to and including this date are split into closed
					// parts. Each part yields one rate for min and max, and the totals over all
					// parts give the average.
					var belegeBisTankdatum = allData.Where(c => c.Tankdatum <= vdAutoBenzin.Tankdatum).ToList();
					var tankBelegePartsProFahrzeug = GetParts(belegeBisTankdatum);

					decimal min, max, minLiter, maxLiter, gesamtTrip, gesamtEur, gesamtLiter;
					min = max = minLiter = maxLiter = gesamtTrip = gesamtEur = gesamtLiter = decimal.Zero;

					bool first = true, firstLiter = true;
					foreach (var localList in tankBelegePartsProFahrzeug)
					{
						// trip, eur and liter are reused as per-part accumulators, so the selected
						// receipt's values from above are discarded and it is counted inside its
						// part.
						trip = eur = liter = decimal.Zero;
						foreach (var tank in localList)
						{
							// Receipts with a trip of 0 or less are skipped with their amount and
							// litres; a null trip does not satisfy this comparison, so such a
							// receipt adds 0 km but still its amount and litres.
							if (tank == null || tank.Trip <= 0)
							{
								continue;
							}

							trip += tank.Trip ?? 0;
							eur += tank.gesamteur ?? 0;
							liter += tank.Liter ?? 0;
						}

						// min max Verbrauch €
						if (trip != decimal.Zero && eur != decimal.Zero)
						{
							// The first qualifying part sets min and max; later parts widen them.
							// If no part qualifies, min and max stay 0 and are written as 0.
							var neu = eur / (trip / 100);
							if (first)
							{
								max = min = neu;
								first = false;
							}
							else
							{
								if (neu > max)
								{
									max = neu;
								}
								if (neu < min)
								{
									min = neu;
								}
							}
						}

						// min max VerbrauchLiter
						if (trip != decimal.Zero && liter != decimal.Zero)
						{
							var neuLiter = liter / (trip / 100);
							if (firstLiter)
							{
								maxLiter = minLiter = neuLiter;
								firstLiter = false;
							}
							else
							{
								if (neuLiter > maxLiter)
								{
									maxLiter = neuLiter;
								}
								if (neuLiter < minLiter)
								{
									minLiter = neuLiter;
								}
							}
						}

						gesamtTrip += trip;
						gesamtEur += eur;
						gesamtLiter += liter;
					}

					// Averages come from totals, not from part rates, so long parts weigh more: 40
					// over 500 km and 10 over 100 km give 50 / 6 ≈ 8.33, not the mean of 8 and 10.
					if (gesamtEur != decimal.Zero && gesamtTrip != decimal.Zero)
					{
						fahrzeugverwaltungCollectedData.PreisProHundertKm = gesamtEur / (gesamtTrip / 100);
					}

					if (gesamtLiter != decimal.Zero && gesamtTrip != decimal.Zero)
					{
						fahrzeugverwaltungCollectedData.VerbrauchDurchschnittsliter = gesamtLiter / (gesamtTrip / 100);
					}

					fahrzeugverwaltungCollectedData.MinPreisProHundertKm = min;
					fahrzeugverwaltungCollectedData.MaxPreisProHundertKm = max;
					fahrzeugverwaltungCollectedData.VerbrauchMaxLiter = maxLiter;
					fahrzeugverwaltungCollectedData.VerbrauchMinLiter = minLiter;
					return fahrzeugverwaltungCollectedData;
				}
				else
				{
					// For a receipt that is not a full tank only closed parts count; the trailing
					// open part is left out by GetParts.
					var tankBelegeParts = GetParts(allData);
					if (!tankBelegeParts.Any())
					{
						return fahrzeugverwaltungCollectedData;
					}

					// alle Teile bis einschliesslich des Teils mit dem gewaehlten Beleg
					var partsBisBeleg = new List<List<VDAutoBenzin>>();
					var found = false;
					// Parts are collected up to and including the one holding the selected
					// receipt, matched by VDAutoBenzinID. If no part holds it, for example because
					// it lies after the last full tank, the loop runs through and all closed parts
					// are used.
					foreach (var part in tankBelegeParts)
					{
						partsBisBeleg.Add(part);
						foreach (var belegItem in part)
						{
							if (vdAutoBenzin.VDAutoBenzinID == belegItem.VDAutoBenzinID)
							{
								found = true;
								break;
							}
						}

						if (found)
						{
							break;
						}
					}

					decimal min, max, minLiter, maxLiter, gesamtTrip, gesamtEur, gesamtLiter;
					min = max = minLiter = maxLiter = gesamtTrip = gesamtEur = gesamtLiter = decimal.Zero;

					bool first = true, firstLiter = true;
					foreach (var tmpListe in partsBisBeleg)
					{
						var endTrip = decimal.Zero;
						var endEur = decimal.Zero;
						var endLiter = decimal.Zero;
						foreach (var item in tmpListe)
						{
							if (item == null)
							{
								continue;
							}

							// Here a missing trip counts as 0 and is skipped too, together with
							// its amount and litres.
							if ((item.Trip ?? 0) <= 0)
							{
								continue;
							}

							endTrip = (item.Trip ?? 0) + endTrip;
							endEur = (item.gesamteur ?? 0) + endEur;
							endLiter = (item.Liter ?? 0) + endLiter;
						}

						if (endTrip != decimal.Zero && endEur != decimal.Zero)
						{
							var neu = endEur / (endTrip / 100);

							#region min max
							if (first)
							{
								max = min = neu;
								first = false;
							}
							else
							{
								if (neu > max)
								{
									max = neu;
								}
								if (neu < min)
								{
									min = neu;
								}
							}
							#endregion
						}

						if (endTrip != decimal.Zero && endLiter != decimal.Zero)
						{
							var neuLiter = endLiter / (endTrip / 100);

							#region min max Liter
							if (firstLiter)
							{
								maxLiter = minLiter = neuLiter;
								firstLiter = false;
							}
							else
							{
								if (neuLiter > maxLiter)
								{
									maxLiter = neuLiter;
								}
								if (neuLiter < minLiter)
								{
									minLiter = neuLiter;
								}
							}
							#endregion
						}

						// The totals include every part, even one whose rates were skipped because
						// its amount or litres were zero.
						gesamtTrip = endTrip + gesamtTrip;
						gesamtEur = endEur + gesamtEur;
						gesamtLiter = endLiter + gesamtLiter;
					}

					if (gesamtEur != decimal.Zero && gesamtTrip != decimal.Zero)
					{
						fahrzeugverwaltungCollectedData.PreisProHundertKm = gesamtEur / (gesamtTrip / 100);
					}

					if (gesamtLiter != decimal.Zero && gesamtTrip != decimal.Zero)
					{
						fahrzeugverwaltungCollectedData.VerbrauchDurchschnittsliter = gesamtLiter / (gesamtTrip / 100);
					}

					// Min and max are always overwritten here; the two average properties keep
					// their earlier values when the totals are zero.
					fahrzeugverwaltungCollectedData.MinPreisProHundertKm = min;
					fahrzeugverwaltungCollectedData.MaxPreisProHundertKm = max;
					fahrzeugverwaltungCollectedData.VerbrauchMaxLiter = maxLiter;
					fahrzeugverwaltungCollectedData.VerbrauchMinLiter = minLiter;
					return fahrzeugverwaltungCollectedData;
				}
			}
			else
			{
				// With several selected receipts each is mapped by VDAutoBenzinID to the closed
				// part holding it; receipts after the last full tank find no part and are ignored.
				var tankBelegePartsProFahrzeug = GetParts(allData);
				if (!tankBelegePartsProFahrzeug.Any())
				{
					return fahrzeugverwaltungCollectedData;
				}

				var partsList = new List<List<VDAutoBenzin>>();

				// zusuchende Belege in Listen einordnen
				foreach (var item in selectedData)
				{
					var exit = false;
					foreach (var part in tankBelegePartsProFahrzeug)
					{
						foreach (var belegItem in part)
						{
							if (item.VDAutoBenzinID != belegItem.VDAutoBenzinID)
							{
								continue;
							}

							exit = true;
							break;
						}

						if (!exit)
						{
							continue;
						}

						// Contains compares the list objects, so a part is added once even if
						// several selected receipts lie in it. Parts follow the selection order
						// rather than date order, which changes neither min, max nor the totals.
						if (!partsList.Contains(part))
						{
							partsList.Add(part);
						}

						break;
					}
				}

				decimal min, max, minLiter, maxLiter, gesamtTrip, gesamtEur, gesamtLiter;
				min = max = minLiter = maxLiter = gesamtTrip = gesamtEur = gesamtLiter = decimal.Zero;

				bool first = true, firstLiter = true;
				// Same per-part aggregation as in the branch for a single receipt that is not a
				// full tank.
				foreach (var tmpListe in partsList)
				{
					var endTrip = decimal.Zero;
					var endEur = decimal.Zero;
					var endLiter = decimal.Zero;
					foreach (var item in tmpListe)
					{
						if (item == null)
						{
							continue;
						}

						if ((item.Trip ?? 0) <= 0)
						{
							continue;
						}

						endTrip = (item.Trip ?? 0) + endTrip;
						endEur = (item.gesamteur ?? 0) + endEur;
						endLiter = (item.Liter ?? 0) + endLiter;
					}

					if (endTrip != decimal.Zero && endEur != decimal.Zero)
					{
						var neu = endEur / (endTrip / 100);

						#region min max
						if (first)
						{
							max = min = neu;
							first = false;
						}
						else
						{
							if (neu > max)
							{
								max = neu;
							}
							if (neu < min)
							{
								min = neu;
							}
						}
						#endregion
					}

					if (endTrip != decimal.Zero && endLiter != decimal.Zero)
					{
						var neuLiter = endLiter / (endTrip / 100);

						#region min max Liter
						if (firstLiter)
						{
							maxLiter = minLiter = neuLiter;
							firstLiter = false;
						}
						else
						{
							if (neuLiter > maxLiter)
							{
								maxLiter = neuLiter;
							}
							if (neuLiter < minLiter)
							{
								minLiter = neuLiter;
							}
						}
						#endregion
					}

					gesamtTrip = endTrip + gesamtTrip;
					gesamtEur = endEur + gesamtEur;
					gesamtLiter = endLiter + gesamtLiter;
				}

				//berechnung der verbrauchswerte
				if (gesamtEur != decimal.Zero && gesamtTrip != decimal.Zero)
				{
					fahrzeugverwaltungCollectedData.PreisProHundertKm = gesamtEur / (gesamtTrip / 100);
				}

				if (gesamtLiter != decimal.Zero && gesamtTrip != decimal.Zero)
				{
					fahrzeugverwaltungCollectedData.VerbrauchDurchschnittsliter = gesamtLiter / (gesamtTrip / 100);
				}

				fahrzeugverwaltungCollectedData.MinPreisProHundertKm = min;
				fahrzeugverwaltungCollectedData.MaxPreisProHundertKm = max;
				fahrzeugverwaltungCollectedData.VerbrauchMaxLiter = maxLiter;
				fahrzeugverwaltungCollectedData.VerbrauchMinLiter = minLiter;
				return fahrzeugverwaltungCollectedData;
			}
		}

		/// <summary>Gets the parts list for beleg.</summary>
		/// <param name="allData">All data.</param>
		/// <param name="tankbeleg">The tankbeleg.</param>
		/// <returns>A part list</returns>
		private List<VDAutoBenzin> GetPartsListForBeleg(IEnumerable<VDAutoBenzin> allData, ITankbeleg tankbeleg)
		{
			// Includes the trailing open part, so a receipt after the last full tank still finds
			// its part; the first part containing it wins.
			return GetParts(allData, true).FirstOrDefault(part => part.Contains(tankbeleg));
		}

		/// <summary>Gets the kategorie.</summary>
		/// <returns>List of kategorien</returns>
		internal virtual IEnumerable<Kategorie> GetKategorie()
		{
			// Virtual, so a derived class can supply categories without the repository.
			return DataProviderContainer.DefaultUnitOfWork.GetRepository<Kategorie>().GetAll();
		}

		/// <summary>Gets the buchungen.</summary>
		/// <returns>List of buchungen</returns>
		internal virtual IEnumerable<Buchung> GetBuchungen()
		{
			// Virtual like GetKategorie; returns every booking the repository holds.
			return DataProviderContainer.DefaultUnitOfWork.GetRepository<Buchung>().GetAll();
		}
		#endregion
	}
}
