using System.Windows.Controls;

namespace Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.View
{
    /// <summary>Die Tabelle der Tankbelege (noch nicht umgesetzt).</summary>
    public class TableView : UserControl
    {
    }
}
