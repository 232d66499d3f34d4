/*
 * Controls the vehicle management module inside the application shell. The constructor registers
 * the view, two named popup dialogs and the evaluation calculator in the Unity container. It also
 * queues creation of the view model, subscribes to file events and hooks three handlers into the
 * global main commands. When a file finishes initializing, a FahrzeugverwaltungModel is built and
 * registered as the ITankbelegErfassung provider, and it is unregistered when the file closes.
 * Activation, the command handlers, validation and close all share the view model field. While
 * that field is null, the new-receipt handler falls back to the registered provider.
 */
using System;
using System.Collections.Generic;
using Rendazo.ApplicationModel;
using Rendazo.ApplicationModel.Contracts;
using Rendazo.ApplicationModel.ModelVisualization;
using Rendazo.ApplicationModel.ObjectFactory;
using Rendazo.ApplicationModel.Services;
using Rendazo.ApplicationModel.ViewToRegionBinding;
using Rendazo.MeinGeld.DatabaseAccess.RepositoryInterfaces;
using Rendazo.MeinGeld.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.MeinGeld.Modules.Fahrzeugverwaltung;
using Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.Dialog;
using Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.Interface;
using Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.Model;
using Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.View;
using Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.ViewModel;
using Rendazo.MeinGeld.Services.BaseClasses;
using Rendazo.MeinGeld.Services.Commands;
using Rendazo.MeinGeld.Services.FileAccess;
using Rendazo.MeinGeld.Services.Interfaces;
using Rendazo.MeinGeld.Services.PocoEntities;
using Rendazo.UI.Controls;
using Rendazo.Utils.Classes;
using Rendazo.Utils.Interfaces;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using Unity;
using Unity.Lifetime;


namespace Rendazo.MeinGeld.Modules.Fahrzeugverwaltung
{
    public class FahrzeugverwaltungModuleApplication:ActiveAwareModuleApplicationController
    {
        /// <summary>
        /// Set by the initialization method queued in the constructor and set back to null in
        /// OnClose. CreateNewTankbeleg_Execute and Validate check it for null, but OnActivate and
        /// the other two command handlers use it directly.
        /// </summary>
        FahrzeugverwaltungViewModel _fahrzeugverwaltungViewModel;
        /// <summary>
        /// Holds the single view instance the container returns for IFahrzeugverwaltungView.
        /// OnClose drops that instance through RemoveValue, so a later resolve creates a new one,
        /// and Dispose releases the manager itself.
        /// </summary>
        private ContainerControlledLifetimeManager _lifetimeManager;
        private readonly IUnityContainer _container;

        public FahrzeugverwaltungModuleApplication(IViewToRegionBinder viewToRegionBinder,
            IEventAggregator eventAggregator,
            IUnityContainer container,
            ObjectFactory<FahrzeugverwaltungViewModel> viewModelFactory,
            IModelVisualizationRegistry modelVisualizationRegistry)
            : base(viewToRegionBinder, eventAggregator)
        {
            // Only the registry is checked for null, since it is needed below to map the view
            // model to its view.
            if (modelVisualizationRegistry == null)
                throw new ArgumentException(GetType().Name + " : modelVisualizationRegistry ist null");

            _container = container;

            _lifetimeManager = new ContainerControlledLifetimeManager();
            // Registering with the shared lifetime manager makes every resolve return the same
            // view until OnClose clears it.
            container.RegisterType<IFahrzeugverwaltungView, FahrzeugverwaltungView>(_lifetimeManager);
            modelVisualizationRegistry.Register<FahrzeugverwaltungViewModel, FahrzeugverwaltungView>();

            // The lambda assigns the field only when the base class invokes it, and until then the
            // field stays null.
            AddInitializationMethods(() => { _fahrzeugverwaltungViewModel = viewModelFactory.CreateNewInstance(); });

            // Both dialogs are registered under names, so consumers must resolve IPopupService
            // with the matching name, FahrzeugDialog or TankbelegDialog.
            container.RegisterInstance<IPopupService>("FahrzeugDialog",
                new PopupService<FahrzeugDialogView>());
            container.RegisterInstance<IPopupService>("TankbelegDialog",
                new PopupService<TankbelegDialogView>());
            container.RegisterType<Rendazo.MeinGeld.Services.Auswertung.Interfaces.Fahrzeuge.IAuswertungFahrzeugCalculator, AuswertungFahrzeugCalculator>();

            // Subscribing here ties the provider registration to the file lifecycle rather than to
            // the module's activation.
            var fileAccess = container.Resolve<IFileAccess>();
            fileAccess.FileEvent += OnFileEvent_Changed;

            // These handlers can run while the module is inactive, which is why each one switches
            // IsActive on before using the view model.
            MainCommands.CreateNewTankbelegCommand.RegisterCommand(
                new DelegateCommand<object>(CreateNewTankbeleg_Execute));

            MainCommands.ActivateFahrzeugeByTankbeleg.RegisterCommand(
                new DelegateCommand<object>(GotoTankbeleg_Execute));

            MainCommands.ActivateFahrzeugeByFahrzeug.RegisterCommand(
                new DelegateCommand<object>(ActivateFahrzeugeByFahrzeug_Execute));
        }

        /// <summary>
        /// Reacts to two file event reasons and ignores all others. Any exception is logged and
        /// then rethrown to whoever raised the event.
        /// </summary>
        private void OnFileEvent_Changed(object sender, FileEventArgs e)
        {
            try
            {
                if (e.Reason == FileEventReason.FileInitializationFinished)
                {
                    DefaultLogging.Log(RendazoLoggingCategory.Info,
                        "FahrzeugverwaltungModuleApplication Open entered");
                    // A new model is initialized against the container for each file that finishes
                    // initializing. Unregistering first removes any provider left from a previous
                    // file before the new one is registered.
                    var tankbelegService = new FahrzeugverwaltungModel();
                    tankbelegService.Init(_container);
                    DataProviderContainer.Unregister<ITankbelegErfassung>();
                    DataProviderContainer.Register<ITankbelegErfassung>(tankbelegService);
                    DefaultLogging.Log(RendazoLoggingCategory.Info, "FahrzeugverwaltungModuleApplication Open leave");
                }
                
                // dispose 'middleware' instance from provider container
                if (e.Reason == FileEventReason.FileClosing)
                {
                    DataProviderContainer.Unregister<ITankbelegErfassung>();
                }
            }
            catch (Exception ex)
            {
                DefaultLogging.Log(ex);
                throw;
            }
        }

        /// <summary>
        /// Gets the unique name of the instance.
        /// </summary>
        /// <value>The name of the unique Instance.</value>
        public override string Name
        {
            get { return "Fahrzeugkosten"; }
        }


        /// <summary>
        /// The view model built by the queued initialization method is added to MainRegion once, on
        /// the first activation.
        /// </summary>
        protected override void OnFirstActivation()
        {
            ViewToRegionBinder.Add("MainRegion", _fahrzeugverwaltungViewModel, false);
        }

        /// <summary>
        /// Each activation builds a fresh two-entry menu list bound to the view model's commands.
        /// It hands that list, tagged with this controller, to the global view menu command.
        /// </summary>
        protected override void OnActivate()
        {
            var itemCollection = new List<RendazoMenuItem>();

            var ansichtAnpassenItem = new RendazoMenuItem()
            {
                Header = "Ansicht anpassen",
                Command = _fahrzeugverwaltungViewModel.AnsichtAnpassenCommand
            };

            itemCollection.Add(ansichtAnpassenItem);

            var toolbarKonfigurierenItem = new RendazoMenuItem()
            {
                Header = "Toolbar konfigurieren",
                Command = _fahrzeugverwaltungViewModel.ShowToolbarConfigDialogCommand
            };
            itemCollection.Add(toolbarKonfigurierenItem);

            var param =
                new RegisterAnsichtMenuCommandParameter(this){RendazoMenuItems = itemCollection};
            MainCommands.RegisterAnsichtMenuCommand.Execute(param);
        }

        public override void OnClose()
        {
            // After close the view model field is null, so CreateNewTankbeleg_Execute takes its
            // provider path and Validate skips the view model.
            _lifetimeManager.RemoveValue();

            _fahrzeugverwaltungViewModel = null;
            base.OnClose();
        }


        /// <summary>
        /// With a live view model, the module is activated and the view model's new-receipt command
        /// runs. Otherwise the receipt is created through the ITankbelegErfassung provider
        /// registered for the open file, without showing the module.
        /// </summary>
        void CreateNewTankbeleg_Execute(object obj)
        {
            if (_fahrzeugverwaltungViewModel != null)
            {
                if (IsActive == false)
                {
                    IsActive = true;
                }

                _fahrzeugverwaltungViewModel.TankbelegNeuCommand.Execute(obj);
            }
            else
            {
                // With zero vehicles the provider is asked to create one first, and if that
                // returns null the request ends. Because && short-circuits, CreateNewFahrzeug is
                // only called when the count is zero.
                var fahrzeugCount = DataProviderContainer.DefaultUnitOfWork.GetRepository<VDAutoTyp>().Count();
                var tankbelegService = DataProviderContainer.Resolve<ITankbelegErfassung>();
                if (fahrzeugCount == 0 && tankbelegService.CreateNewFahrzeug() == null)
                {
                    return;
                }

                var repository = DataProviderContainer.DefaultUnitOfWork.GetRepository<VDAutoTyp>();
                // Chooses the first vehicle in the repository, replaced by the one stored as
                // SelectedFahrzeugId when that id is non-zero and still exists. For example, a
                // stored id 5 with no matching row keeps the first vehicle.
                var vdAutoTyp = repository.FirstOrDefault();
                var settings = new FahrzeugverwaltungSettings();
                if (settings.SelectedFahrzeugId != 0)
                {
                    vdAutoTyp = repository.FirstOrDefault(autotyp => autotyp.VDAutoTypID == settings.SelectedFahrzeugId) ?? vdAutoTyp;
                }

                tankbelegService.CreateNewTankbeleg(vdAutoTyp);
            }
        }

        /// <summary>
        /// Activates the module and opens the view model on the given receipt; the argument is
        /// passed on without a type check.
        /// </summary>
        void GotoTankbeleg_Execute(object obj)
        {
            if (IsActive == false)
            {
                IsActive = true;
            }

            _fahrzeugverwaltungViewModel.OpenByTankbeleg(obj);
        }

        void ActivateFahrzeugeByFahrzeug_Execute(object obj)
        {
            // Anything that is not a VDAutoTyp, including null, is ignored before the module is
            // activated.
            if (!(obj is VDAutoTyp fahrzeug))
            {
                return;
            }

            if (IsActive == false)
            {
                IsActive = true;
            }

            _fahrzeugverwaltungViewModel.OpenByAuto(fahrzeug);
        }


        /// <summary>
        /// The view model validates first when it exists, but only the base class result is
        /// returned.
        /// </summary>
        public override bool Validate(ValidationReason reason)
        {
            _fahrzeugverwaltungViewModel?.Validate(reason);
            return base.Validate(reason);
        }

        /// <summary>
        /// Releases the lifetime manager once, and the null check keeps a repeated Dispose from
        /// touching it again.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_lifetimeManager != null)
                {
                    _lifetimeManager.Dispose();
                    _lifetimeManager = null;
                }
            }

            base.Dispose(disposing);
        }
    }
}
