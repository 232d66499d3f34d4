using System;
using DevExpress.XtraPrinting;
using Rendazo.MeinGeld.Services.Dialogs.PrintPreview;
using Rendazo.MeinGeld.Services.PocoEntities;

namespace Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.Report
{
    /// <summary>Bericht der Tankbelege eines Fahrzeugs (noch nicht umgesetzt).</summary>
    public class TankbelegReport : XtraReport
    {
        public TankbelegReport(PrintReportViewModel printReportViewModel, VDAutoTyp fahrzeug)
        {
            throw new NotImplementedException();
        }
    }
}
