/*
 * Builds the example host's main window and stands in for host parts that the module reaches
 * through shared commands. The constructor attaches handlers to three static composite commands:
 * one fills the "Ansicht" menu, and two show an address or a booking in a message box. It then
 * fills the host menu with entries that fire module commands or run vehicle evaluations. Most
 * entries go through MitFahrzeug, which reads vehicles from
 * DataProviderContainer.DefaultUnitOfWork, so that unit of work must be set before such an entry
 * is clicked. Evaluation entries resolve the calculator from the container passed in and show its
 * data in a new owned window with two grids.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Commands;
using Rendazo.MeinGeld.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.MeinGeld.Modules.Fahrzeugverwaltung;
using Rendazo.MeinGeld.Services.Auswertung.Interfaces.Fahrzeuge;
using Rendazo.MeinGeld.Services.Auswertung.Interfaces.Nebenkosten;
using Rendazo.MeinGeld.Services.Commands;
using Rendazo.MeinGeld.Services.Interfaces;
using Rendazo.MeinGeld.Services.PocoEntities;
using Unity;

namespace Fahrzeugverwaltung.Example
{
    /// <summary>Hauptfenster des Hosts: Region "MainRegion", das Menü "Ansicht" und die Aufrufe anderer Programmteile.</summary>
    public partial class MainWindow : Window
    {
        private readonly IUnityContainer _container;

        public MainWindow(IUnityContainer container)
        {
            InitializeComponent();
            _container = container;

            // These handlers hang on static composite commands, so executing those commands from
            // anywhere reaches this window; each handler casts its parameter to one fixed type and
            // throws on any other type.
            MainCommands.RegisterAnsichtMenuCommand.RegisterCommand(new DelegateCommand<object>(AnsichtMenuFuellen));
            MainCommands.ActivateAdressverwaltungByAdresseCommand.RegisterCommand(new DelegateCommand<object>(AdresseAnzeigen));
            TransactionCommands.ActivateBuchungsverwaltungByBuchung.RegisterCommand(new DelegateCommand<object>(BuchungAnzeigen));

            // Each entry runs its action on every click, so the vehicle lookup and any evaluation
            // use the data that exists at click time, not at startup.
            Eintrag("Neuer Tankbeleg", () => MainCommands.CreateNewTankbelegCommand.Execute(null));
            Eintrag("Aktuelles Fahrzeug öffnen", () => MitFahrzeug(f => MainCommands.ActivateFahrzeugeByFahrzeug.Execute(f)));
            Eintrag("Letzten Tankbeleg öffnen", () => MitFahrzeug(f => MainCommands.ActivateFahrzeugeByTankbeleg.Execute(LetzterTankbeleg(f))));
            Eintrag("Tankbeleg aus der mobilen App", () => MitFahrzeug(TankbelegAusApp));
            HostMenu.Items.Add(new Separator());
            Auswertung("Benzinpreisentwicklung", (c, id, min, max) => c.GetBenzinpreisEntwicklung(id, min, max, false));
            Auswertung("Monatliche Fahrleistung", (c, id, min, max) => c.GetMonatlicheFahrleistung(id, min, max));
            Auswertung("Tägliche Fahrleistung", (c, id, min, max) => c.GetTaeglicheFahrleistung(id, min, max));
            Auswertung("Monatliche Kosten", (c, id, min, max) => c.GetMonatlicheKosten(id, min, max));
            Auswertung("Verbrauch pro 100 km", (c, id, min, max) => c.GetVerbrauchPro100Km(id, min, max));
            Auswertung("Verbrauchsübersicht", (c, id, min, max) => c.GetVerbrauchsuebersicht(id, min, max));
        }

        /// <summary>Zeigt die Einträge, die die aktivierte Modul-Anwendung für das Menü "Ansicht" meldet.</summary>
        private void AnsichtMenuFuellen(object parameter)
        {
            // Cleared first so the entries reported by one module application replace those of the
            // one before instead of piling up.
            AnsichtMenu.Items.Clear();
            foreach (var item in ((RegisterAnsichtMenuCommandParameter)parameter).RendazoMenuItems)
            {
                AnsichtMenu.Items.Add(new MenuItem { Header = item.Header, Command = item.Command });
            }
        }

        /// <summary>Statt der Adressverwaltung des Hosts: zeigt die Adresse, zu der sie springen würde.</summary>
        private static void AdresseAnzeigen(object parameter)
        {
            MessageBox.Show("Adresse: " + ((Adresse)parameter).SpeichernUnter, "Adressverwaltung");
        }

        /// <summary>Statt der Buchungsverwaltung des Hosts: zeigt die Buchung, zu der sie springen würde.</summary>
        private static void BuchungAnzeigen(object parameter)
        {
            var buchung = (Buchung)parameter;
            // {0:d} and {1:N2} format with the current culture, so under de-DE an amount of 70
            // shows as 70,00.
            MessageBox.Show(string.Format("Datum: {0:d}\nBetrag: {1:N2}\nKonto: {2}\nKategorie: {3}",
                buchung.Buchungsdatum, buchung.Betrag, buchung.Konto, buchung.Kategorie1), "Buchungsverwaltung");
        }

        private void Eintrag(string header, Action aktion)
        {
            var menuItem = new MenuItem { Header = header };
            menuItem.Click += (sender, e) => aktion();
            HostMenu.Items.Add(menuItem);
        }

        /// <summary>Führt die Aktion mit dem gemerkten Fahrzeug der Fahrzeugverwaltung aus, sonst mit dem ersten.</summary>
        private static void MitFahrzeug(Action<VDAutoTyp> aktion)
        {
            var fahrzeuge = DataProviderContainer.DefaultUnitOfWork.GetRepository<VDAutoTyp>();
            // A new settings object is read on every call, so whatever id the settings hold at
            // that moment is used.
            var id = new FahrzeugverwaltungSettings().SelectedFahrzeugId;
            // If no vehicle has that id, the first vehicle in the repository is used; only an
            // empty repository leads to the message below.
            var fahrzeug = fahrzeuge.FirstOrDefault(f => f.VDAutoTypID == id) ?? fahrzeuge.FirstOrDefault();
            if (fahrzeug == null)
            {
                MessageBox.Show("Es ist noch kein Fahrzeug angelegt.", "Fahrzeugkosten");
                return;
            }
            aktion(fahrzeug);
        }

        private static VDAutoBenzin LetzterTankbeleg(VDAutoTyp fahrzeug)
        {
            // OrderBy is stable, so among receipts with the same Tankdatum the last in repository
            // order wins; with no receipt for the vehicle the result is null, and "Letzten
            // Tankbeleg öffnen" passes that null to its command.
            return DataProviderContainer.DefaultUnitOfWork.GetRepository<VDAutoBenzin>()
                .Where(b => b.FahrzeugID == fahrzeug.VDAutoTypID).OrderBy(b => b.Tankdatum).LastOrDefault();
        }

        /// <summary>Ein Tankbeleg, wie ihn die mobile App schickt: 500 km nach dem letzten, 40 l zu 1,75 = 70,00.</summary>
        private static void TankbelegAusApp(VDAutoTyp fahrzeug)
        {
            // The start mileage comes from the newest receipt, or else from the vehicle's
            // Kilometerstand, or else 0: a last receipt at 12000 km gives 12500, and no receipt
            // with no Kilometerstand gives 500.
            var kilometer = LetzterTankbeleg(fahrzeug)?.KilometerGesamt ?? fahrzeug.Kilometerstand ?? 0m;
            DataProviderContainer.Resolve<ITankbelegErfassung>().CreateFromMobse(new VDAutoBenzin
            {
                FahrzeugID = fahrzeug.VDAutoTypID,
                Tankdatum = DateTime.Now,
                KilometerGesamt = kilometer + 500m,
                Trip = 500m,
                Liter = 40m,
                GesamtPreis = 70m,
                LiterPreis = 1.75m,
                Vollgetankt = true
            });
        }

        /// <summary>Eine der Auswertungen für das Fahrzeug über die letzten zwölf Monate, als Tabelle.</summary>
        private void Auswertung(string titel, Func<IAuswertungFahrzeugCalculator, int, DateTime?, DateTime?, IAuswertungFahrzeugeCollectedData> berechnen)
        {
            Eintrag(titel, () => MitFahrzeug(fahrzeug =>
            {
                var calculator = _container.Resolve<IAuswertungFahrzeugCalculator>();
                // The range starts at midnight twelve months before today and ends now; on 15
                // March at 10:00 it runs from 15 March of the previous year, 00:00.
                var daten = berechnen(calculator, fahrzeug.VDAutoTypID, DateTime.Today.AddMonths(-12), DateTime.Now);
                var keine = Enumerable.Empty<IAuswertungTabelleBerechnungForNebenkosten>();
                // Either list may be null and then counts as empty; ExtraData rows come first in
                // the lower grid.
                var zeilen = (daten.ExtraData ?? keine).Concat(daten.UebersichtVerbrauchKostenData ?? keine).ToList();

                // The DockPanel's last child fills the remaining space, so the extra grid is added
                // first and docked at the bottom, at most 250 high, and the main Data grid added
                // after it takes the rest.
                var zusatz = new DataGrid { ItemsSource = zeilen, IsReadOnly = true, MaxHeight = 250 };
                DockPanel.SetDock(zusatz, Dock.Bottom);
                var panel = new DockPanel();
                panel.Children.Add(zusatz);
                panel.Children.Add(new DataGrid { ItemsSource = daten.Data, IsReadOnly = true });
                // Owner keeps the window above the main window and closes it along with the main
                // window; Show does not block, so several evaluations can be open at once.
                new Window { Title = titel + " - " + fahrzeug.Name, Content = panel, Width = 600, Height = 500, Owner = this }.Show();
            }));
        }
    }
}
