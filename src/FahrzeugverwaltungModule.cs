/*
 * Plugs the vehicle management module into Prism module loading. The container hands in the
 * application model and the module application, and Initialize registers that application as a
 * main module application.
 */
using Rendazo.ApplicationModel;
using Microsoft.Practices.Prism.Modularity;

namespace Rendazo.MeinGeld.Modules.Fahrzeugverwaltung
{
    public class FahrzeugverwaltungModule : IModule
    {
        private readonly IApplicationModel _applicationModel;
        private readonly FahrzeugverwaltungModuleApplication _fahrzeugverwaltungModuleApplication;

        public FahrzeugverwaltungModule(IApplicationModel applicationModel,
            FahrzeugverwaltungModuleApplication moduleApplication)
        {
            _applicationModel = applicationModel;
            _fahrzeugverwaltungModuleApplication = moduleApplication;
        }

        public void Initialize()
        {
            // The module application has already been constructed, with its registrations done,
            // before it was injected here.
            _applicationModel.AddMainModuleApplication(_fahrzeugverwaltungModuleApplication);
        }
    }
}
