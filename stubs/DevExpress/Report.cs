// Stand-in for DevExpress reporting (XtraReport), a renderer: a title and a table exported as a PDF or Excel file.
using System;

namespace DevExpress.XtraPrinting
{
    public class XtraReport : IDisposable
    {
        public object DataSource { get; set; }

        public string DisplayName { get; set; }

        public virtual void ExportToPdf(string path)
        {
            throw new NotImplementedException();
        }

        public virtual void ExportToXls(string path)
        {
            throw new NotImplementedException();
        }

        public void Dispose()
        {
        }
    }
}
