// Stand-in for the MeinGeld host's print and export helpers (PrintReportViewModel, ExportHelper, FileDialog).
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.XtraPrinting;
using Rendazo.MeinGeld.Services.Interface;

namespace Rendazo.MeinGeld.Services.Dialogs.PrintPreview
{
    /// <summary>Was ein Bericht druckt: die Zeilen in ihrer Reihenfolge und die Spalten der Tabelle.</summary>
    public class PrintReportViewModel
    {
        public PrintReportViewModel(IEnumerable rows, IEnumerable<IPrintableGridItem> columns)
        {
            Rows = rows;
            Columns = columns;
        }

        public IEnumerable Rows { get; }

        public IEnumerable<IPrintableGridItem> Columns { get; }
    }
}

namespace Rendazo.MeinGeld.Services.Export
{
    public class ExportHelper
    {
        /// <summary>Fragt nach einer .xls-Datei und exportiert den Bericht dorthin; abgebrochen wird nichts geschrieben.</summary>
        public void ExportToExcel(XtraReport report)
        {
            var fileName = FileAccess.FileDialog.Save(".xls", "Excel 97-2003 Arbeitsmappe (*.xls)|*.xls");
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }
            report.ExportToXls(fileName);
        }
    }
}

namespace Rendazo.MeinGeld.Services.FileAccess
{
    public static class FileDialog
    {
        /// <summary>Unter Test: liefert statt des Dialogs den Pfad zu Dateiendung und Filter (leer = abgebrochen).</summary>
        public static Func<string, string, string> Antwort { get; set; }

        /// <summary>Fragt nach dem Pfad zum Speichern; leer, wenn abgebrochen.</summary>
        public static string Save(string fileExtension, string fileFilter)
        {
            return Antwort != null ? Antwort(fileExtension, fileFilter) : ShowSaveFileDialog(fileExtension, fileFilter);
        }

        private static string ShowSaveFileDialog(string fileExtension, string fileFilter)
        {
            var dialog = new Microsoft.Win32.SaveFileDialog { DefaultExt = fileExtension, Filter = fileFilter, AddExtension = true };
            return dialog.ShowDialog() == true ? dialog.FileName : string.Empty;
        }
    }
}
