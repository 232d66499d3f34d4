/*
 * Tests the vehicle management view model as built by a Unity container with a stub view. The
 * constructor creates a fresh file, resets the remembered vehicle ID in the user settings, and
 * adds a Golf with three receipts and a Polo with two. The tests cover choosing a vehicle through
 * the filter bar (which lists its receipts, selects the last one and remembers the choice),
 * details recalculated from the selection, command execution and CanExecute rules, deletion gated
 * by the static HinweisProvider answer, tagging, reaction to a published UpdateListArg, and
 * settings saved by Validate. Static state such as settings, notice answers and composite commands
 * is restored where a test changes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Prism.Commands;
using Rendazo.ApplicationModel.Contracts;
using Rendazo.MeinGeld.DatabaseAccess;
using Rendazo.MeinGeld.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.Interface;
using Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.ViewModel;
using Rendazo.MeinGeld.Services.Base.Enums;
using Rendazo.MeinGeld.Services.Commands;
using Rendazo.MeinGeld.Services.Configurations;
using Rendazo.MeinGeld.Services.FilterService.FilterBar;
using Rendazo.MeinGeld.Services.Hinweise;
using Rendazo.MeinGeld.Services.PocoEntities;
using Rendazo.UI.Controls;
using Rendazo.Utils.Interfaces;
using Unity;
using Xunit;

namespace Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.Tests
{
    public class FahrzeugverwaltungViewModelTests
    {
        /// <summary>
        /// Kept as the concrete UnitOfWork returned by NeueDatei, so tests can query repositories
        /// directly after the view model has acted.
        /// </summary>
        private readonly UnitOfWork _unitOfWork;
        private readonly VDAutoTyp _golf;
        private readonly VDAutoTyp _polo;
        private readonly VDAutoBenzin _beleg1;
        private readonly VDAutoBenzin _beleg2;
        private readonly VDAutoBenzin _beleg3;
        private readonly VDAutoBenzin _poloBeleg1;
        private readonly VDAutoBenzin _poloBeleg2;

        public FahrzeugverwaltungViewModelTests()
        {
            _unitOfWork = Testumgebung.NeueDatei();
            // kein aus einem früheren Test gemerktes Fahrzeug
            Config.SetProperty(Config.Scope.UserSetting, "Fahrzeugverwaltung", "SelectedFahrzeugId", 0);
            _golf = Testumgebung.Fahrzeug(_unitOfWork, "Golf");
            _polo = Testumgebung.Fahrzeug(_unitOfWork, "Polo");
            // Golf: 500 km, 40 l, 60 €, voll | 300 km, 20 l, 32 €, nicht voll | 200 km, 30 l, 51 €, voll
            _beleg1 = Testumgebung.Beleg(_unitOfWork, _golf, new DateTime(2026, 1, 1), 10500, 500, 40, 1.50m, true);
            _beleg2 = Testumgebung.Beleg(_unitOfWork, _golf, new DateTime(2026, 1, 15), 10800, 300, 20, 1.60m, false);
            _beleg3 = Testumgebung.Beleg(_unitOfWork, _golf, new DateTime(2026, 2, 1), 11000, 200, 30, 1.70m, true);
            // Polo: 400 km, 30 l, 48 €, voll | 500 km, 35 l, 63 €, voll
            _poloBeleg1 = Testumgebung.Beleg(_unitOfWork, _polo, new DateTime(2026, 3, 1), 5400, 400, 30, 1.60m, true);
            _poloBeleg2 = Testumgebung.Beleg(_unitOfWork, _polo, new DateTime(2026, 3, 20), 5900, 500, 35, 1.80m, true);
        }

        /// <summary>Wie im Programm: der Container baut das View-Model mit seiner Ansicht.</summary>
        private static FahrzeugverwaltungViewModel NeuesViewModel()
        {
            // A new container per call, so each view model gets its own stub view and nothing
            // registered here carries over.
            var container = new UnityContainer();
            container.RegisterInstance<IFahrzeugverwaltungView>(new TestAnsicht());
            return container.Resolve<FahrzeugverwaltungViewModel>();
        }

        [Fact]
        public void FahrzeugWaehlen_ListetSeineBelegeWaehltDenLetztenUndMerktEsSich()
        {
            var viewModel = NeuesViewModel();
            // With no remembered vehicle, the first vehicle, Golf, is selected.
            Assert.Same(_golf, viewModel.SelectedFahrzeug);

            viewModel.FilterBarViewModel.SelectedFahrzeug = new FahrzeugWithKraftstoff(_polo);

            Assert.Equal(new[] { _poloBeleg1, _poloBeleg2 }, viewModel.Tankbelege);
            // Switching vehicles selects only the last receipt, and the details are computed up to
            // it.
            Assert.Equal(new[] { _poloBeleg2 }, viewModel.SelectedEntities);
            // bis zum letzten Beleg: 30 + 35 = 65 l, 48 + 63 = 111 €, 400 + 500 = 900 km
            Assert.Equal("Polo", viewModel.DetailsCollectedData.Fahrzeug);
            // Trip is the last receipt's 500 km, while the totals sum both Polo receipts.
            Assert.Equal(500m, viewModel.DetailsCollectedData.Trip);
            Assert.Equal(65m, viewModel.DetailsCollectedData.Gesamtliter);
            Assert.Equal(111m, viewModel.DetailsCollectedData.Gesamtausgaben);
            Assert.Equal(900m, viewModel.DetailsCollectedData.Gesamtstrecke);
            Assert.Equal(_polo.VDAutoTypID, viewModel.Settings.SelectedFahrzeugId);
            // The stored ID is picked up by a freshly built view model.
            Assert.Same(_polo, NeuesViewModel().SelectedFahrzeug);

            // das gemerkte Fahrzeug gibt es nicht mehr: das erste
            viewModel.Settings.SelectedFahrzeugId = _polo.VDAutoTypID + 1;
            Assert.Same(_golf, NeuesViewModel().SelectedFahrzeug);
        }

        [Fact]
        public void BelegeAuswaehlen_DetailsUeberDieAuswahl()
        {
            var viewModel = NeuesViewModel();

            // The selection starts with one receipt, so it is cleared before the two-receipt
            // selection is built.
            viewModel.SelectedEntities.Clear();
            viewModel.SelectedEntities.Add(_beleg2);
            viewModel.SelectedEntities.Add(_beleg3);

            // 20 + 30 = 50 l, 32 + 51 = 83 €, 300 + 200 = 500 km; bis zur Volltankung 83 € / 500 km = 16,60 € je 100 km
            Assert.Equal(50m, viewModel.DetailsCollectedData.Gesamtliter);
            Assert.Equal(83m, viewModel.DetailsCollectedData.Gesamtausgaben);
            Assert.Equal(500m, viewModel.DetailsCollectedData.Gesamtstrecke);
            Assert.Equal(16.6m, viewModel.DetailsCollectedData.PreisProHundertKm);
        }

        [Fact]
        public void FahrzeugAktivitaet_SchaltetUmUndMeldetDasFahrzeug()
        {
            var viewModel = NeuesViewModel();
            var gemeldet = new List<string>();
            viewModel.PropertyChanged += (sender, e) => gemeldet.Add(e.PropertyName);

            // The command flips Inactive on the selected vehicle and raises PropertyChanged for
            // SelectedFahrzeug; a second call flips it back.
            viewModel.FahrzeugActivityToggleCommand.Execute(null);
            Assert.True(_golf.Inactive);
            Assert.Contains(nameof(viewModel.SelectedFahrzeug), gemeldet);

            viewModel.FahrzeugActivityToggleCommand.Execute(null);
            Assert.False(_golf.Inactive);
        }

        [Fact]
        public void FahrzeugLoeschen_NurNachJa_DannDasNaechsteFahrzeug()
        {
            var viewModel = NeuesViewModel();
            Hinweis gezeigt = null;

            // An answer other than HinweisProvider.Ja leaves the vehicle and the selection
            // unchanged.
            HinweisProvider.Antwort = (hinweis, text) => 0;
            viewModel.FahrzeugLoeschenCommand.Execute(null);
            Assert.Contains(_golf, _unitOfWork.GetRepository<VDAutoTyp>());
            Assert.Same(_golf, viewModel.SelectedFahrzeug);

            HinweisProvider.Antwort = (hinweis, text) =>
            {
                gezeigt = hinweis;
                return HinweisProvider.Ja;
            };
            viewModel.FahrzeugLoeschenCommand.Execute(null);
            // The confirmation must be exactly the shared notice instance, compared by reference.
            Assert.Same(HinweisKonstanten.HFahrzeugLoeschen, gezeigt);
            Assert.Equal(new[] { _polo }, _unitOfWork.GetRepository<VDAutoTyp>());
            // After deletion the remaining vehicle is selected and its receipts are listed.
            Assert.Same(_polo, viewModel.SelectedFahrzeug);
            Assert.Equal(new[] { _poloBeleg1, _poloBeleg2 }, viewModel.Tankbelege);
        }

        [Fact]
        public void TankbelegeLoeschen_NachJa_RechnetLiterJe100kmNeu()
        {
            var viewModel = NeuesViewModel();
            HinweisProvider.Antwort = (hinweis, text) => HinweisProvider.Ja;
            viewModel.SelectedEntities.Clear();
            viewModel.SelectedEntities.Add(_beleg2);

            // Removing the partial fill changes receipt 3's interval from (20 + 30) l / 500 km =
            // 10 l to 30 l / 200 km = 15 l.
            viewModel.TankbelegLoeschenCommand.Execute(null);

            Assert.DoesNotContain(_beleg2, _unitOfWork.GetRepository<VDAutoBenzin>());
            Assert.Equal(new[] { _beleg1, _beleg3 }, viewModel.Tankbelege);
            // The selection moves to the last remaining receipt.
            Assert.Equal(new[] { _beleg3 }, viewModel.SelectedEntities);
            // je Volltankung: 40 l / 500 km × 100 = 8 l; 30 l / 200 km × 100 = 15 l
            Assert.Equal(8m, _beleg1.literPro100);
            Assert.Equal(15m, _beleg3.literPro100);
        }

        [Fact]
        public void Kennzeichnen_SpeichertAnDenBelegenUndZeigtDieSpalte()
        {
            // Only tags for the AutoBenzin area are expected in the view model's list.
            var urlaub = new Kennzeichnung { Bezeichnung = "Urlaub", Bereich = BereichKennzeichnung.AutoBenzin };
            _unitOfWork.GetRepository<Kennzeichnung>().Add(urlaub);
            var viewModel = NeuesViewModel();
            Assert.Equal(new[] { urlaub }, viewModel.Kennzeichnungen);
            // Adds to the initial selection (receipt 3), so the tag goes to receipts 1 and 3, and
            // receipt 2 keeps a null tag.
            viewModel.SelectedEntities.Add(_beleg1);

            viewModel.MarkDatenCommand.Execute(urlaub);

            Assert.Equal(urlaub.KennzeichnungID, _beleg1.KennzeichnungID);
            Assert.Equal(urlaub.KennzeichnungID, _beleg3.KennzeichnungID);
            Assert.Null(_beleg2.KennzeichnungID);
            // Spalte 10 ist "Kennzeichnung"
            Assert.True(viewModel.ColumnSettings.Single(c => c.ColumnId == 10).IsVisible);
        }

        [Fact]
        public void UpdateListArg_LaedtDieListeUndWaehltDenBeleg_AuchBeiEinemAnderenFahrzeug()
        {
            var viewModel = NeuesViewModel();
            // ein Beleg des Polo, älter als dessen letzter
            var beleg = Testumgebung.Beleg(_unitOfWork, _polo, new DateTime(2026, 3, 10), 5600, 200, 15, 1.70m, false);

            // Publishing through the shared subscriber list makes the view model switch to the
            // receipt's vehicle, reload its receipts, and select and focus that receipt.
            DataProviderContainer.Resolve<ISubscriberListContainer>().Publish(new UpdateListArg { CurrentBeleg = beleg });

            Assert.Same(_polo, viewModel.SelectedFahrzeug);
            // The expected order puts the new receipt last, although its date lies between the
            // other two.
            Assert.Equal(new[] { _poloBeleg1, _poloBeleg2, beleg }, viewModel.Tankbelege);
            Assert.Equal(new[] { beleg }, viewModel.SelectedEntities);
            Assert.Same(beleg, viewModel.ItemToFocus);
        }

        [Fact]
        public void Befehle_OhneFahrzeug_NurNeuesFahrzeug()
        {
            // Replaces the constructor's file with an empty one, so the view model opens with no
            // vehicle at all.
            Testumgebung.NeueDatei();
            var viewModel = NeuesViewModel();

            Assert.True(viewModel.FahrzeugNeuCommand.CanExecute(null));
            Assert.All(new[]
            {
                viewModel.FahrzeugBearbeitenCommand, viewModel.FahrzeugLoeschenCommand, viewModel.FahrzeugActivityToggleCommand,
                viewModel.DokumentErfassenCommand, viewModel.DokumentZuordnenCommand, viewModel.TankbelegNeuCommand,
                viewModel.TankbelegBearbeitenCommand, viewModel.TankbelegLoeschenCommand, viewModel.PdfExportCommand,
                viewModel.ExcelExportCommand
            }, befehl => Assert.False(befehl.CanExecute(null)));
        }

        [Fact]
        public void FahrzeugToggle_OhneFahrzeugGeoeffnet_WirdMitDemGewaehltenFahrzeugAusfuehrbar()
        {
            var unitOfWork = Testumgebung.NeueDatei();
            var viewModel = NeuesViewModel();
            var gemeldet = false;
            // Records whether the command reports a change in executability once a vehicle
            // appears.
            viewModel.FahrzeugActivityToggleCommand.CanExecuteChanged += (sender, e) => gemeldet = true;

            viewModel.FilterBarViewModel.SelectedFahrzeug = new FahrzeugWithKraftstoff(Testumgebung.Fahrzeug(unitOfWork, "Fiesta"));

            Assert.True(gemeldet);
            Assert.True(viewModel.FahrzeugActivityToggleCommand.CanExecute(null));
        }

        [Fact]
        public void Befehle_EinBelegErlaubtBearbeiten_MehrereNurLoeschen()
        {
            var viewModel = NeuesViewModel();
            // The initial selection holds one receipt, so both editing and deleting are allowed.
            Assert.True(viewModel.TankbelegBearbeitenCommand.CanExecute(null));
            Assert.True(viewModel.TankbelegLoeschenCommand.CanExecute(null));

            viewModel.SelectedEntities.Add(_beleg1);

            // With two receipts selected only deletion remains available.
            Assert.False(viewModel.TankbelegBearbeitenCommand.CanExecute(null));
            Assert.True(viewModel.TankbelegLoeschenCommand.CanExecute(null));
        }

        [Fact]
        public void ZurTankstelleUndZurBuchung_RufenDieNavigationDesHostsMitDemZiel()
        {
            var tankstelle = new Adresse { SpeichernUnter = "Aral" };
            _unitOfWork.GetRepository<Adresse>().Add(tankstelle);
            _beleg3.TankstelleID = tankstelle.AdresseID;
            _beleg3.Buchung = new Buchung();
            var viewModel = NeuesViewModel();
            var ziele = new List<object>();
            // The recording command is registered on the static composite commands, so executing
            // the view model commands appends their targets to ziele.
            var navigation = new DelegateCommand<object>(ziele.Add);
            MainCommands.ActivateAdressverwaltungByAdresseCommand.RegisterCommand(navigation);
            TransactionCommands.ActivateBuchungsverwaltungByBuchung.RegisterCommand(navigation);
            try
            {
                viewModel.GoToEmpfaengerCommand.Execute(null);
                viewModel.GoToBuchungCommand.Execute(null);

                // The station address comes from receipt 3's TankstelleID, and the booking is the
                // one attached to it.
                Assert.Equal(new object[] { tankstelle, _beleg3.Buchung }, ziele);
                viewModel.SelectedEntities.Add(_beleg1);
                // With two receipts selected, both navigation commands are disabled.
                Assert.False(viewModel.GoToEmpfaengerCommand.CanExecute(null));
                Assert.False(viewModel.GoToBuchungCommand.CanExecute(null));
            }
            finally
            {
                // Unregistering in finally keeps the recorder from receiving navigation in later
                // tests.
                MainCommands.ActivateAdressverwaltungByAdresseCommand.UnregisterCommand(navigation);
                TransactionCommands.ActivateBuchungsverwaltungByBuchung.UnregisterCommand(navigation);
            }
        }

        [Fact]
        public void Validate_BehaeltSpaltenUndDetailsInDenEinstellungen()
        {
            var viewModel = NeuesViewModel();
            viewModel.Settings.Kennzeichnung.IsVisible = true;
            viewModel.DetailDockSide = DockStates.Right;
            try
            {
                // Validate with Close persists the settings; a new settings object reads them
                // back.
                viewModel.Validate(ValidationReason.Close);

                var gespeichert = new FahrzeugverwaltungSettings();
                Assert.True(gespeichert.Kennzeichnung.IsVisible);
                Assert.Equal(DockStates.Right, gespeichert.DetailDockSide);
            }
            finally
            {
                // Settings persist beyond the test, so the defaults are written back the same way.
                viewModel.Settings.Kennzeichnung.IsVisible = false;
                viewModel.DetailDockSide = DockStates.Bottom;
                viewModel.Validate(ValidationReason.Close);
            }
        }

        /// <summary>
        /// Minimal view for the container: it returns no sorted receipts and creates no automation
        /// IDs.
        /// </summary>
        private class TestAnsicht : IFahrzeugverwaltungView
        {
            public IEnumerable<VDAutoBenzin> GetSortedList() => Enumerable.Empty<VDAutoBenzin>();

            public void CreateAutomationIds()
            {
            }
        }
    }
}
