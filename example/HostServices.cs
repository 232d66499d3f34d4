// Der Teil des Hosts, den das Modul über den Container auflöst.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Rendazo.ApplicationModel;
using Rendazo.ApplicationModel.Contracts;
using Rendazo.ApplicationModel.ModelVisualization;
using Rendazo.ApplicationModel.ViewToRegionBinding;
using Rendazo.MeinGeld.DatabaseAccess;
using Rendazo.MeinGeld.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.MeinGeld.Services.Dialogs.KategorieAuswahlFilterDialog;
using Rendazo.MeinGeld.Services.FileAccess;
using Rendazo.MeinGeld.Services.Interfaces;
using Rendazo.MeinGeld.Services.PocoEntities;
using Rendazo.Utils.Interfaces;
using Unity;

namespace Fahrzeugverwaltung.Example
{
    /// <summary>Nimmt jede hinzugefügte Modul-Anwendung in die Navigation auf, aktiviert sie bei ihrer Wahl und prüft sie beim Beenden.</summary>
    public class ApplicationModel : IApplicationModel
    {
        private readonly List<ActiveAwareModuleApplicationController> _moduleApplications = new List<ActiveAwareModuleApplicationController>();
        private readonly MenuItem _navigation;

        public ApplicationModel(MenuItem navigation)
        {
            _navigation = navigation;
        }

        public void AddMainModuleApplication(ActiveAwareModuleApplicationController moduleApplication)
        {
            _moduleApplications.Add(moduleApplication);

            // wie die Navigation des Hosts: aktiviert wird die Modul-Anwendung erst, wenn der Anwender sie wählt
            var menuItem = new MenuItem { Header = moduleApplication.Name };
            menuItem.Click += (sender, e) => moduleApplication.IsActive = true;
            _navigation.Items.Add(menuItem);
        }

        public void Close()
        {
            foreach (var moduleApplication in _moduleApplications)
            {
                moduleApplication.Validate(ValidationReason.Close);
            }
        }
    }

    /// <summary>Merkt sich zu jedem View-Model-Typ den Typ seiner View.</summary>
    public class ModelVisualizationRegistry : IModelVisualizationRegistry
    {
        private readonly Dictionary<Type, Type> _views = new Dictionary<Type, Type>();

        public void Register<TViewModel, TView>()
        {
            _views[typeof(TViewModel)] = typeof(TView);
        }

        public Type GetViewType(Type viewModelType)
        {
            return _views[viewModelType];
        }
    }

    /// <summary>Setzt die View eines View-Models in die gleichnamige ContentControl-Region des Hauptfensters.</summary>
    public class ViewToRegionBinder : IViewToRegionBinder
    {
        private readonly IUnityContainer _container;
        private readonly ModelVisualizationRegistry _registry;
        private readonly Window _mainWindow;

        public ViewToRegionBinder(IUnityContainer container, ModelVisualizationRegistry registry, Window mainWindow)
        {
            _container = container;
            _registry = registry;
            _mainWindow = mainWindow;
        }

        public void Add(string regionName, object viewModel, bool activate)
        {
            // Dieselbe View, die das View-Model hält: über die registrierte Schnittstelle der View aufgelöst.
            var viewType = _registry.GetViewType(viewModel.GetType());
            var registered = viewType.GetInterfaces().FirstOrDefault(i => _container.IsRegistered(i));
            var view = (FrameworkElement)_container.Resolve(registered ?? viewType);
            view.DataContext = viewModel;
            ((ContentControl)_mainWindow.FindName(regionName)).Content = view;
        }
    }

    /// <summary>Öffnet die Datendatei (eine Unit of Work im Speicher) und meldet Öffnen und Schließen.</summary>
    public class FileAccess : IFileAccess
    {
        public event EventHandler<FileEventArgs> FileEvent;

        public void Open()
        {
            var unitOfWork = new UnitOfWork();
            DataProviderContainer.DefaultUnitOfWork = unitOfWork;

            // Was die übrigen Programmteile des Hosts angelegt hätten: ein aktives Konto und im Kategorienbaum,
            // den der Tankbeleg-Dialog liest, eine Kategorie für den Kraftstoff; so kann der Dialog buchen.
            unitOfWork.GetRepository<Konto>().Add(new Konto { Bezeichnung = "Girokonto", KontoAktiv = true });
            unitOfWork.GetRepository<Baum>().Add(new Baum { BaumID = (int)CategoryTrees.Kategorien, Name = "Kategorien" });
            unitOfWork.GetRepository<Kategorie>().Add(new Kategorie { Name = "Kraftstoff", BaumID = (int)CategoryTrees.Kategorien });

            DataProviderContainer.Register<IWaehrungsCache>(new WaehrungsCache(new Waehrung { Name = "Euro", Kuerzel = "EUR", Symbol = "€" }));
            DataProviderContainer.Register<ISubscriberListContainer>(new SubscriberListContainer());
            FileEvent?.Invoke(this, new FileEventArgs(FileEventReason.FileInitializationFinished));
        }

        public void Close()
        {
            FileEvent?.Invoke(this, new FileEventArgs(FileEventReason.FileClosing));
        }
    }
}
