using Rendazo.MeinGeld.Services.PocoEntities;
using Rendazo.Utils.Interfaces;

namespace Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.ViewModel
{
    /// <summary>
    /// Wird veröffentlicht, wenn die Tankbelegliste neu geladen werden soll; CurrentBeleg wird danach ausgewählt.
    /// </summary>
    public class UpdateListArg : PublishArgs
    {
        /// <summary>Der Tankbeleg, der ausgewählt werden soll.</summary>
        public VDAutoBenzin CurrentBeleg { get; set; }
    }
}
