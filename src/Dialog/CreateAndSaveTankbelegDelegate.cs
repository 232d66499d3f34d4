/*
 * Callback type that takes a TankbelegDialogViewModel and returns a VDAutoBenzin.
 */
using Rendazo.MeinGeld.Services.PocoEntities;

namespace Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.Dialog
{
    public delegate VDAutoBenzin CreateAndSaveTankbelegDelegate(TankbelegDialogViewModel tankbelegDialogViewModel);
}
