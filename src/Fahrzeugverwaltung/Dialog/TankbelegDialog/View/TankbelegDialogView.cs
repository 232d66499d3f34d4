using Rendazo.ApplicationModel.Controls;

namespace Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.Dialog
{
    /// <summary>Der Tankbeleg-Dialog (die Ansicht ist noch nicht umgesetzt).</summary>
    public class TankbelegDialogView : WindowExtHost
    {
    }
}
