/*
 * Tests the fuel receipt model: summary figures over selected receipts, and export to PDF and
 * Excel. The constructor builds a Golf with three receipts, the middle one not a full tank, and
 * initialises the model with an empty Unity container. One selected receipt makes the totals run
 * from the first receipt up to that one, while several selected receipts make them cover only the
 * selection. Per-100-km figures are taken per full-tank interval, so a partial fill counts toward
 * the next full tank. Export tests replace the static FileDialog and HinweisProvider answers and
 * force German culture for the duration of the call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.Model;
using Rendazo.MeinGeld.Services.FileAccess;
using Rendazo.MeinGeld.Services.Hinweise;
using Rendazo.MeinGeld.Services.PocoEntities;
using Unity;
using Xunit;

namespace Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.Tests
{
    public class FahrzeugverwaltungModelTests
    {
        private readonly FahrzeugverwaltungModel _model = new FahrzeugverwaltungModel();
        private readonly VDAutoTyp _fahrzeug;
        private readonly VDAutoBenzin _beleg2;
        private readonly VDAutoBenzin _beleg3;

        public FahrzeugverwaltungModelTests()
        {
            var unitOfWork = Testumgebung.NeueDatei();
            _fahrzeug = Testumgebung.Fahrzeug(unitOfWork, "Golf");
            // 500 km, 40 l, 60 €, voll | 300 km, 20 l, 32 €, nicht voll | 200 km, 30 l, 51 €, voll
            Testumgebung.Beleg(unitOfWork, _fahrzeug, new DateTime(2026, 1, 1), 10500, 500, 40, 1.50m, true);
            _beleg2 = Testumgebung.Beleg(unitOfWork, _fahrzeug, new DateTime(2026, 1, 15), 10800, 300, 20, 1.60m, false);
            _beleg3 = Testumgebung.Beleg(unitOfWork, _fahrzeug, new DateTime(2026, 2, 1), 11000, 200, 30, 1.70m, true);
            // The container passed in is empty; none of these tests register anything in it.
            _model.Init(new UnityContainer());
        }

        [Fact]
        public void GetFahrzeugverwaltungCollectedData_EinVollerBelegAusgewaehlt_RechnetBisZumBelegUndJeVolltankung()
        {
            var daten = _model.GetFahrzeugverwaltungCollectedData(new List<VDAutoBenzin> { _beleg3 }, _fahrzeug, null);

            Assert.Equal("Golf", daten.Fahrzeug);
            // Trip is the selected receipt's own 200 km, not a sum.
            Assert.Equal(200m, daten.Trip);
            Assert.Equal(51m, daten.Rechnungsbetrag);
            // alle drei Belege bis zum ausgewählten
            Assert.Equal(90m, daten.Gesamtliter);
            // 60 + 32 + 51 = 143 €, and likewise 40 + 20 + 30 = 90 l and 500 + 300 + 200 = 1000
            // km.
            Assert.Equal(143m, daten.Gesamtausgaben);
            Assert.Equal(1000m, daten.Gesamtstrecke);
            Assert.Equal(1.50m, daten.MinPreisProLiter);
            Assert.Equal(1.70m, daten.MaxPreisProLiter);
            // The average is total cost over total litres, 143 / 90 ≈ 1.589, not the mean of the
            // three prices (1.60).
            Assert.Equal(143m / 90m, daten.DurchschnittspreisProLiter);
            // Volltankungen: 60 € / 40 l auf 500 km, dann 83 € / 50 l auf 500 km
            Assert.Equal(12m, daten.MinPreisProHundertKm);
            Assert.Equal(16.6m, daten.MaxPreisProHundertKm);
            Assert.Equal(14.3m, daten.PreisProHundertKm);
            // Consumption per interval is 40 / 500 × 100 = 8 and 50 / 500 × 100 = 10; over all 90
            // l / 1000 km gives 9.
            Assert.Equal(8m, daten.VerbrauchMinLiter);
            Assert.Equal(10m, daten.VerbrauchMaxLiter);
            Assert.Equal(9m, daten.VerbrauchDurchschnittsliter);
        }

        [Fact]
        public void GetFahrzeugverwaltungCollectedData_MehrereAusgewaehlt_RechnetUeberDieAuswahlUndIhreVolltankung()
        {
            var daten = _model.GetFahrzeugverwaltungCollectedData(new List<VDAutoBenzin> { _beleg2, _beleg3 }, _fahrzeug, null);

            // With more than one receipt selected, the expected Trip is 0.
            Assert.Equal(0m, daten.Trip);
            Assert.Equal(50m, daten.Gesamtliter);
            Assert.Equal(83m, daten.Gesamtausgaben);
            Assert.Equal(500m, daten.Gesamtstrecke);
            Assert.Equal(1.60m, daten.MinPreisProLiter);
            Assert.Equal(1.70m, daten.MaxPreisProLiter);
            // 83 € / 50 l = 1.66.
            Assert.Equal(1.66m, daten.DurchschnittspreisProLiter);
            Assert.Equal(16.6m, daten.MinPreisProHundertKm);
            Assert.Equal(16.6m, daten.MaxPreisProHundertKm);
            // The selection spans a single full-tank interval, so minimum, maximum and average per
            // 100 km coincide.
            Assert.Equal(16.6m, daten.PreisProHundertKm);
            Assert.Equal(10m, daten.VerbrauchDurchschnittsliter);
        }

        #region Export

        /// <summary>Exportiert die Belege in umgekehrter Reihenfolge (wie ein absteigend sortiertes Grid) mit den Standardspalten.</summary>
        private string Exportiere(bool pdf, Encoding encoding)
        {
            // A unique temp path with the extension the fake dialog checks for, so parallel or
            // repeated runs do not collide.
            var pfad = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + (pdf ? ".pdf" : ".xls"));
            var kultur = CultureInfo.CurrentCulture;
            // Zahlen und Datum im deutschen Format, unabhängig von der Kultur des Rechners
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // The dialog returns the path only when asked for the matching extension; any
                // other request gets null.
                FileDialog.Antwort = (endung, filter) => endung == (pdf ? ".pdf" : ".xls") ? pfad : null;
                // Any notice the export shows is answered with 0 instead of waiting for a user.
                HinweisProvider.Antwort = (hinweis, text) => 0;
                // Reversed so the newest receipt comes first, as in a descending grid.
                _model.Export(pdf, _fahrzeug.VDAutoBenzins.Reverse(), new FahrzeugverwaltungSettings().Columns, _fahrzeug);
                // The PDF is read as Windows-1252 so that text with umlauts such as "Tankfüllung"
                // can be matched; the Excel file is read as UTF-8.
                return File.ReadAllText(pfad, encoding);
            }
            finally
            {
                // Restoring the culture and deleting the file in finally keeps a failing export
                // from leaking German culture or temp files into other tests.
                CultureInfo.CurrentCulture = kultur;
                File.Delete(pfad);
            }
        }

        [Fact]
        public void Export_Pdf_SchreibtFahrzeugSichtbareSpaltenUndFormatierteWerteInGridReihenfolge()
        {
            var pdf = Exportiere(true, Encoding.GetEncoding(1252));

            // Checks the PDF header.
            Assert.StartsWith("%PDF-1.4", pdf);
            Assert.Contains("Golf", pdf);
            // Überschrift: DisplayHeader mit dem Währungssymbol, sonst Header
            foreach (var ueberschrift in new[] { "Tankdatum", "Trip", "Gesamt [km]", "Tankfüllung", "Preis/l [€]", "Gesamt [€]", "l/100 km [l]", "Notizen", "Vollgetankt?" })
            {
                // PDF literal strings are enclosed in parentheses, so wrapping each header that
                // way matches it as a whole text item.
                Assert.Contains("(" + ueberschrift + ")", pdf);
            }
            // The default column settings hide the tagging column, so its header must be absent.
            Assert.DoesNotContain("Kennzeichnung", pdf);
            // Beleg 1: 500 km "{0:0.0}", 10500 km, 40 l, 1,50 € "{0:#,#0.000}", 40 × 1,50 = 60 € "{0:#,#0.00}", voll
            foreach (var wert in new[] { "(500,0)", "(10500,0)", "(40,0)", "(1,500)", "(60,00)", "(Ja)", "(01.01.2026 00:00:00)" })
            {
                Assert.Contains(wert, pdf);
            }
            // Beleg 3 (200 km) vor Beleg 2 (300 km) vor Beleg 1 (500 km)
            Assert.True(pdf.IndexOf("(200,0)") < pdf.IndexOf("(300,0)") && pdf.IndexOf("(300,0)") < pdf.IndexOf("(500,0)"));
        }

        [Fact]
        public void Export_Excel_SchreibtFahrzeugSichtbareSpaltenUndWerte()
        {
            var xls = Exportiere(false, Encoding.UTF8);

            Assert.Contains("Tankbelege Golf", xls);
            Assert.Contains(">Preis/l [€]<", xls);
            // Receipt 3's price, formatted with three decimals and a decimal comma under de-DE.
            Assert.Contains(">1,700<", xls);
            Assert.DoesNotContain("Kennzeichnung", xls);
        }

        [Fact]
        public void Export_DateidialogAbgebrochen_SchreibtNichts()
        {
            var gefragt = new List<string>();
            // Returning an empty string stands for a cancelled dialog.
            FileDialog.Antwort = (endung, filter) =>
            {
                gefragt.Add(endung);
                return string.Empty;
            };

            // ein Export trotz Abbruch schriebe in "" und würde werfen, ein Hinweis wirft in der Testumgebung
            _model.Export(true, _fahrzeug.VDAutoBenzins, new FahrzeugverwaltungSettings().Columns, _fahrzeug);
            _model.Export(false, _fahrzeug.VDAutoBenzins, new FahrzeugverwaltungSettings().Columns, _fahrzeug);

            // The dialog is asked once per export, in call order, and nothing else is expected to
            // happen afterward.
            Assert.Equal(new[] { ".pdf", ".xls" }, gefragt);
        }

        #endregion
    }
}
