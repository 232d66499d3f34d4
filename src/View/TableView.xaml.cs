using System.Windows.Controls;

namespace Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.View
{
    /// <summary>Die Tabelle der Tankbelege; ihr Inhalt ist die RendazoDataGridExt.</summary>
    public partial class TableView : UserControl
    {
        public TableView()
        {
            InitializeComponent();
        }
    }
}
