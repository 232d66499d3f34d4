// Stand-in for the MeinGeld host's print and export helpers (PrintReportViewModel, ExportHelper, FileDialog).
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.XtraPrinting;
using Rendazo.MeinGeld.Services.Interface;

namespace Rendazo.MeinGeld.Services.Dialogs.PrintPreview
{
    public class PrintReportViewModel
    {
        public PrintReportViewModel(IEnumerable rows, IEnumerable<IPrintableGridItem> columns)
        {
        }
    }
}

namespace Rendazo.MeinGeld.Services.Export
{
    public class ExportHelper
    {
        public void ExportToExcel(XtraReport report)
        {
            throw new NotImplementedException();
        }
    }
}

namespace Rendazo.MeinGeld.Services.FileAccess
{
    public static class FileDialog
    {
        public static string Save(string fileExtension, string fileFilter)
        {
            throw new NotImplementedException();
        }
    }
}
