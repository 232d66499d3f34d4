using System;
using System.Globalization;
using System.Windows;
using System.Windows.Markup;
using Microsoft.Practices.Prism.PubSubEvents;
using Rendazo.ApplicationModel;
using Rendazo.ApplicationModel.ModelVisualization;
using Rendazo.ApplicationModel.Services;
using Rendazo.ApplicationModel.ViewToRegionBinding;
using Rendazo.MeinGeld.Modules.Fahrzeugverwaltung;
using Rendazo.MeinGeld.Services.Dialogs.GridColumnChooserDialog;
using Rendazo.MeinGeld.Services.FileAccess;
using Unity;

namespace Fahrzeugverwaltung.Example
{
    /// <summary>Startet den Beispiel-Host: Dienste registrieren, Datei öffnen, Modul laden.</summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            // Wie der Host: WPF formatiert und liest Zahlen und Daten in der Sprache des Systems, nicht in en-US.
            FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement),
                new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));

            var application = new Application();
            var container = new UnityContainer();
            var mainWindow = new MainWindow(container);
            application.MainWindow = mainWindow;

            var applicationModel = new ApplicationModel(mainWindow.NavigationMenu);
            var registry = new ModelVisualizationRegistry();
            var fileAccess = new FileAccess();
            container.RegisterInstance<IApplicationModel>(applicationModel);
            container.RegisterInstance<IModelVisualizationRegistry>(registry);
            container.RegisterInstance<IViewToRegionBinder>(new ViewToRegionBinder(container, registry, mainWindow));
            container.RegisterInstance<IEventAggregator>(new EventAggregator());
            container.RegisterInstance<IFileAccess>(fileAccess);
            container.RegisterInstance<IPopupService>("GridColumnChooserDialog", new PopupService<GridColumnChooserDialogView>());

            // Wie der Modul-Lader des Hosts: das Modul erzeugen (es meldet sich für die Dateiereignisse an),
            // die Datei öffnen und das Modul initialisieren, das seine Modul-Anwendung hinzufügt (sie steht dann im Menü "Navigation").
            var module = container.Resolve<FahrzeugverwaltungModule>();
            fileAccess.Open();
            module.Initialize();

            mainWindow.Closing += (sender, e) =>
            {
                applicationModel.Close();
                fileAccess.Close();
            };
            application.Run(mainWindow);
        }
    }
}
