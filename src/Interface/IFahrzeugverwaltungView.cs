/*
 * Contract for the vehicle management view: it supplies automation IDs and returns VDAutoBenzin
 * entries through GetSortedList.
 */
using System.Collections.Generic;
using Rendazo.ApplicationModel.AutomationId;
using Rendazo.MeinGeld.Services.PocoEntities;

namespace Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.Interface
{
    public interface IFahrzeugverwaltungView : IAutomationIdProvider
    {
        IEnumerable<VDAutoBenzin> GetSortedList(); 
    }
}
