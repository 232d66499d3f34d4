using System.Linq;
using DevExpress.XtraPrinting;
using Rendazo.MeinGeld.Services.Dialogs.PrintPreview;
using Rendazo.MeinGeld.Services.Interface;
using Rendazo.MeinGeld.Services.PocoEntities;

namespace Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.Report
{
    /// <summary>Bericht der Tankbelege eines Fahrzeugs: die sichtbaren Spalten der Tabelle, ein Beleg je Zeile.</summary>
    public class TankbelegReport : XtraReport
    {
        /// <summary>
        /// Columns follow the visible grid columns in Position order. The header is DisplayHeader,
        /// or Header when that is empty.
        /// </summary>
        public TankbelegReport(PrintReportViewModel printReportViewModel, VDAutoTyp fahrzeug)
        {
            DisplayName = "Tankbelege " + fahrzeug.Name;
            DataSource = printReportViewModel.Rows;

            foreach (var spalte in printReportViewModel.Columns.Where(c => c.IsVisible).OrderBy(c => c.Position))
            {
                var ueberschrift = string.IsNullOrEmpty(spalte.DisplayHeader) ? spalte.Header : spalte.DisplayHeader;
                AddColumn(ueberschrift, beleg => GetText(beleg, spalte));
            }
        }

        /// <summary>Liest den Wert der Spalte aus dem Beleg und formatiert ihn mit ihrem StringFormat.</summary>
        private static string GetText(object beleg, IPrintableGridItem spalte)
        {
            // The value is read by property name. An unknown property gives null, which
            // string.Format prints as empty text; an empty StringFormat prints the value as is.
            var wert = beleg.GetType().GetProperty(spalte.PropertyName)?.GetValue(beleg);
            return string.Format(string.IsNullOrEmpty(spalte.StringFormat) ? "{0}" : spalte.StringFormat, wert);
        }
    }
}
