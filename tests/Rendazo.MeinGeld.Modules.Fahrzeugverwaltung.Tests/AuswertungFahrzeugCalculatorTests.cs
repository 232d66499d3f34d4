/*
 * Checks the fuel evaluation calculator against a fresh test data file. The constructor builds one
 * car, "Golf", with three full-tank receipts 20 days apart. xUnit makes a new instance per test,
 * so every test starts from those three receipts and may add receipts, categories or bookings
 * before calling one calculator method for a date range. Results are compared as ordered (date,
 * amount) pairs through Werte, and units are asserted separately. Tag pins every date to 2026, and
 * the expected labels such as "01.01.2026" depend on that year.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendazo.MeinGeld.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.Model;
using Rendazo.MeinGeld.Services.Auswertung.Interfaces.Fahrzeuge;
using Rendazo.MeinGeld.Services.Base.Enums;
using Rendazo.MeinGeld.Services.PocoEntities;
using Xunit;

namespace Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.Tests
{
    public class AuswertungFahrzeugCalculatorTests
    {
        private readonly IAuswertungFahrzeugCalculator _calculator = new AuswertungFahrzeugCalculator();
        /// <summary>
        /// Kept so that tests can add further vehicles, categories and bookings to the same file
        /// that holds the receipts.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        private readonly VDAutoTyp _golf;
        private readonly VDAutoBenzin _beleg1;
        private readonly VDAutoBenzin _beleg2;
        private readonly VDAutoBenzin _beleg3;

        public AuswertungFahrzeugCalculatorTests()
        {
            _unitOfWork = Testumgebung.NeueDatei();
            _golf = Testumgebung.Fahrzeug(_unitOfWork, "Golf");
            // 21.01. 10000 km, 40 l à 1,50 = 60 € | 10.02. 10720 km, 45 l à 1,60 = 72 € | 02.03. 11080 km, 30 l à 1,70 = 51 €
            // zwischen 21.01. und 10.02.: 720 km in 20 Tagen = 36 km/Tag; danach 360 km in 20 Tagen = 18 km/Tag
            _beleg1 = Testumgebung.Beleg(_unitOfWork, _golf, Tag(1, 21), 10000, 500, 40, 1.50m, true);
            // The trip argument matches the difference of the odometer totals, 10720 − 10000 =
            // 720, and the km-per-day figures in the comments above rely on that.
            _beleg2 = Testumgebung.Beleg(_unitOfWork, _golf, Tag(2, 10), 10720, 720, 45, 1.60m, true);
            _beleg3 = Testumgebung.Beleg(_unitOfWork, _golf, Tag(3, 2), 11080, 360, 30, 1.70m, true);
        }

        [Fact]
        public void GetBenzinpreisEntwicklung_JeFahrzeugUndJeKraftstoffUeberAlleFahrzeuge()
        {
            var polo = Testumgebung.Fahrzeug(_unitOfWork, "Polo");
            // Receipt 3 keeps its default fuel type, but it lies after the 28.02. end date, so it
            // does not affect the Super series.
            _beleg1.KraftstoffArt = _beleg2.KraftstoffArt = (int)KraftstoffType.Super;
            Testumgebung.Beleg(_unitOfWork, polo, Tag(2, 1), 500, 500, 30, 1.55m, true).KraftstoffArt = (int)KraftstoffType.Super;
            Testumgebung.Beleg(_unitOfWork, polo, Tag(2, 5), 900, 400, 30, 1.45m, true).KraftstoffArt = (int)KraftstoffType.Diesel;

            // With false the first argument is read as a vehicle ID; with true, in the next call,
            // it is read as a fuel type and the series spans all vehicles.
            var jeFahrzeug = _calculator.GetBenzinpreisEntwicklung(_golf.VDAutoTypID, Tag(1, 1), Tag(2, 28), false);
            var jeKraftstoff = _calculator.GetBenzinpreisEntwicklung((int)KraftstoffType.Super, Tag(1, 1), Tag(2, 28), true);

            // Receipt 3 (02.03.) falls outside the range, so only two points remain, each carrying
            // the price per litre as its amount.
            Assert.Equal(new[] { (Tag(1, 21), 1.50m), (Tag(2, 10), 1.60m) }, Werte(jeFahrzeug));
            Assert.Equal("€", jeFahrzeug.Data[0].Einheit);
            // Super beider Fahrzeuge, ohne den Diesel-Beleg des Polo
            Assert.Equal(new[] { (Tag(1, 21), 1.50m), (Tag(2, 1), 1.55m), (Tag(2, 10), 1.60m) }, Werte(jeKraftstoff));
        }

        [Fact]
        public void GetTaeglicheUndMonatlicheFahrleistung_UeberMonatsgrenze_TeilenDieKilometerNachZeit()
        {
            // The daily series gives two points per interval between consecutive receipts, its
            // start and its end, both with that interval's km per day: 720 km over 20 days gives
            // 36.
            var taeglich = _calculator.GetTaeglicheFahrleistung(_golf.VDAutoTypID, Tag(1, 1), Tag(2, 28));
            var monatlich = _calculator.GetMonatlicheFahrleistung(_golf.VDAutoTypID, Tag(1, 1), Tag(2, 28));

            // Belege ohne Uhrzeit zählen ab 12 Uhr; der Abschnitt zum Beleg nach dem Ende endet am Ende (28.02.)
            Assert.Equal(new[]
            {
                (Tag(1, 21).AddHours(12), 36m), (Tag(2, 10).AddHours(12), 36m),
                (Tag(2, 10).AddHours(12), 18m), (Tag(2, 28), 18m)
            }, Werte(taeglich));
            // Januar: 10,5 Tage × 36 = 378; Februar: 9,5 Tage × 36 + 17,5 Tage × 18 = 342 + 315 = 657
            Assert.Equal(new[] { (Tag(1, 1), 378m), (Tag(2, 1), 657m) }, Werte(monatlich));
        }

        [Fact]
        public void GetTaeglicheFahrleistung_LetzterBelegDesTagesOhneKilometerstand_ZaehltDenStandDesErsten()
        {
            var polo = Testumgebung.Fahrzeug(_unitOfWork, "Polo");
            Testumgebung.Beleg(_unitOfWork, polo, Tag(3, 1).AddHours(8), 1000, 0, 30, 1.50m, true);
            // Nulling KilometerGesamt after creation leaves this receipt without an odometer
            // reading, so the expected first interval runs from 1000 to 1000 km and yields 0.
            Testumgebung.Beleg(_unitOfWork, polo, Tag(3, 1).AddHours(20), 0, 0, 5, 1.50m, true).KilometerGesamt = null;
            Testumgebung.Beleg(_unitOfWork, polo, Tag(3, 3).AddHours(20), 1144, 144, 30, 1.50m, true);

            var taeglich = _calculator.GetTaeglicheFahrleistung(polo.VDAutoTypID, Tag(3, 1), Tag(3, 31));

            // am 01.03. keine Kilometer, danach 144 km in zwei Tagen
            Assert.Equal(new[]
            {
                (Tag(3, 1).AddHours(8), 0m), (Tag(3, 1).AddHours(20), 0m),
                (Tag(3, 1).AddHours(20), 72m), (Tag(3, 3).AddHours(20), 72m)
            }, Werte(taeglich));
        }

        [Fact]
        public void GetMonatlicheKosten_SummeJeMonat_MonatOhneBelegMitNull()
        {
            // A May receipt with no April receipt forces the monthly series to fill the gap with a
            // 0 entry instead of skipping the month.
            Testumgebung.Beleg(_unitOfWork, _golf, Tag(5, 5), 11500, 420, 20, 1.80m, true);

            var kosten = _calculator.GetMonatlicheKosten(_golf.VDAutoTypID, Tag(1, 1), Tag(5, 31));

            // 60 | 72 | 51 | April ohne Beleg 0 | 20 l × 1,80 = 36
            Assert.Equal(new[] { (Tag(1, 1), 60m), (Tag(2, 1), 72m), (Tag(3, 1), 51m), (Tag(4, 1), 0m), (Tag(5, 1), 36m) }, Werte(kosten));
            // Costs use the unit "EUR", while the price series in the first test uses "€"; both
            // strings are asserted exactly.
            Assert.All(kosten.Data, d => Assert.Equal("EUR", d.Einheit));
        }

        [Fact]
        public void GetVerbrauchPro100Km_WieAufDenBelegenGespeichert()
        {
            // The values are set directly on the receipts, so the calculator must report the
            // stored figures and not recompute them from litres and km; 8.33 on receipt 3 is cut
            // off by the end date.
            _beleg1.literPro100 = 8m;
            _beleg2.literPro100 = 6.25m;
            _beleg3.literPro100 = 8.33m;

            var verbrauch = _calculator.GetVerbrauchPro100Km(_golf.VDAutoTypID, Tag(1, 1), Tag(2, 28));

            Assert.Equal(new[] { (Tag(1, 21), 8m), (Tag(2, 10), 6.25m) }, Werte(verbrauch));
            Assert.Equal("l", verbrauch.Data[0].Einheit);
        }

        [Fact]
        public void GetVerbrauchsuebersicht_KennzahlenUndKategorienDesFahrzeugs()
        {
            // A top-level category with no vehicle; it only gains a sum through the Golf
            // categories below it.
            var auto = Kategorie("Auto", null, null);
            var versicherung = Kategorie("Versicherung", auto, _golf.VDAutoTypID);
            var steuer = Kategorie("Steuer", auto, _golf.VDAutoTypID);
            var werkstatt = Kategorie("Werkstatt", null, _golf.VDAutoTypID);
            // Same parent but a vehicle ID other than the Golf's, so its −200 must not count.
            var anderesFahrzeug = Kategorie("Versicherung Polo", auto, _golf.VDAutoTypID + 1);
            Buchung(versicherung, Tag(2, 5), -300m);
            Buchung(versicherung, Tag(3, 15), -50m);
            // Dated before the 01.02. range start, so the −999 must be excluded.
            Buchung(versicherung, Tag(1, 15), -999m);
            Buchung(steuer, Tag(3, 1), -120m);
            Buchung(werkstatt, Tag(2, 20), -80m);
            Buchung(anderesFahrzeug, Tag(2, 5), -200m);

            // ohne vertragliche Jahresfahrleistung keine Laufleistungszeilen
            var ohneVertrag = _calculator.GetVerbrauchsuebersicht(_golf.VDAutoTypID, Tag(2, 1), Tag(3, 31));
            // Without FahrleistungPA the first row is already the monthly km average, meaning the
            // two mileage rows are left out.
            Assert.Equal("Durchschnittliche Kilometer pro Monat", ohneVertrag.UebersichtVerbrauchKostenData[0].Bezeichnung);

            // The contract mileage, purchase date and purchase odometer enable the two
            // extrapolated rows; the 9000 km at purchase adds 10000 − 9000 = 1000 km before the
            // first receipt.
            _golf.FahrleistungPA = 12000;
            _golf.Kaufdatum = Tag(1, 1);
            _golf.Kilometerstand = 9000;
            var daten = _calculator.GetVerbrauchsuebersicht(_golf.VDAutoTypID, Tag(2, 1), Tag(3, 31));

            // IsRed marks the row whose extrapolation exceeds the contract: 12653.333 is above
            // 12000, while 8835.517 is below.
            Assert.Equal(new[]
            {
                // 01.02.–31.03. (Beleg 1 davor): 9,5 Tage × 36 + 18,5 Tage × 18 + 1,5 Tage × 18 = 702 km; 01.02.–02.03. = 29 Tage: 702 / 29 × 365
                ("Laufleistung p.a. seit 01.02.2026 (laut Vertrag max. 12000) (extrapoliert)", "km", 8835.517m, false),
                // ab Vertragsbeginn 01.01.: 378 + 342 + 333 + 27 = 1080 km + 10000 − 9000 = 2080 km in 60 Tagen: 2080 / 60 × 365
                ("Laufleistung p.a. seit Vertragsbeginn am 01.01.2026 (laut Vertrag max. 12000) (extrapoliert)", "km", 12653.333m, true),
                // vom Beleg davor (21.01.) bis 02.03. = 40 Tage: 11080 − 10000 = 1080 km und 72 + 51 = 123 €, je 30 Tage
                ("Durchschnittliche Kilometer pro Monat", "km", 810m, false),
                ("Durchschnittliche Kosten pro Monat", "EUR", 92.25m, false),
                // im Zeitraum Belege 2 und 3: 123 € / 75 l
                ("Durchschnittlicher Literpreis", "EUR", 1.64m, false),
                // alle Volltankungen bis Beleg 3: 115 l / 1580 km × 100 = 7,2785
                ("Durchschnittlicher Verbrauch pro 100 km", "Liter", 7.278m, false),
                ("Gesamtverbrauch", "Liter", 75m, false),
                ("Gesamtkosten für Kraftstoff", "EUR", 123m, false),
                ("Gesamtkilometerleistung", "km", 1080m, false)
            }, daten.UebersichtVerbrauchKostenData.Select(z => (z.Bezeichnung, z.Einheit, z.Wert, z.IsRed)));
            // Auto = Versicherung (−300 − 50) + Steuer (−120); ohne die Buchung vor dem Zeitraum und die des anderen Fahrzeugs
            Assert.Equal(new[] { ("Auto", -470m), ("Versicherung", -350m), ("Steuer", -120m), ("Werkstatt", -80m) },
                daten.ExtraData.Select(z => (z.Bezeichnung, z.Wert)));
            Assert.All(daten.ExtraData, z => Assert.Equal("EUR", z.Einheit));
        }

        [Fact]
        public void OhneStartOderEnde_LeereDaten()
        {
            // Each calculator method is called with either the start or the end missing, and every
            // result must have all three collections empty.
            var id = _golf.VDAutoTypID;
            var alle = new[]
            {
                _calculator.GetBenzinpreisEntwicklung(id, null, Tag(3, 31), false),
                _calculator.GetMonatlicheFahrleistung(id, Tag(1, 1), null),
                _calculator.GetTaeglicheFahrleistung(id, null, Tag(3, 31)),
                _calculator.GetMonatlicheKosten(id, Tag(1, 1), null),
                _calculator.GetVerbrauchPro100Km(id, null, Tag(3, 31)),
                _calculator.GetVerbrauchsuebersicht(id, Tag(1, 1), null)
            };

            Assert.All(alle, d =>
            {
                Assert.Empty(d.Data);
                Assert.Empty(d.ExtraData);
                Assert.Empty(d.UebersichtVerbrauchKostenData);
            });
        }

        /// <summary>
        /// Fixes the year at 2026 so that expected dates and the year in the overview labels agree.
        /// </summary>
        private static DateTime Tag(int monat, int tag) => new DateTime(2026, monat, tag);

        /// <summary>
        /// Projects each data point to (AbrechungsTag, Betrag) so that Assert.Equal compares the
        /// whole sequence element by element and in order.
        /// </summary>
        private static IEnumerable<(DateTime, decimal)> Werte(IAuswertungFahrzeugeCollectedData daten) =>
            daten.Data.Select(d => (d.AbrechungsTag, d.Betrag));

        /// <summary>
        /// Links the category to its parent by copying the parent's KategorieID, with null for a
        /// top-level category, and stores it in the test file.
        /// </summary>
        private Kategorie Kategorie(string name, Kategorie oberkategorie, int? fahrzeugId)
        {
            var kategorie = new Kategorie { Name = name, ParentID = oberkategorie?.KategorieID, FahrzeugID = fahrzeugId };
            _unitOfWork.GetRepository<Kategorie>().Add(kategorie);
            return kategorie;
        }

        /// <summary>
        /// Expenses are passed as negative amounts, which is why the expected category sums in the
        /// overview test are negative.
        /// </summary>
        private void Buchung(Kategorie kategorie, DateTime datum, decimal betrag)
        {
            var buchung = new Buchung { Buchungsdatum = datum, Betrag = betrag };
            buchung.SetCategoryRelatedData(kategorie, true);
            _unitOfWork.GetRepository<Buchung>().Add(buchung);
        }
    }
}
