/*
 * Drives a screen that lists the fuel receipts (VDAutoBenzin) of one vehicle (VDAutoTyp) and lets
 * the user create, edit, delete, mark, export and link them to documents, bookings and addresses.
 * The vehicle filter in FilterBarViewModel is the single entry point for changing vehicles: its
 * change event sets SelectedFahrzeug, whose setter reloads Tankbelege, picks a default row, points
 * the document table at the vehicle and recomputes the detail summary. Layout, column, visibility
 * and last-vehicle choices live in the shared FahrzeugverwaltungSettings object and are saved
 * through CheckSaveSettings. Outside callers reach the screen by publishing an UpdateListArg,
 * which comes back through SubscriberProc, or by queueing a filter change with OpenByAuto.
 * Commands are created in Register and re-evaluated through RaiseCanExecutes whenever the vehicle
 * or row selection changes.
 */
using Rendazo.ApplicationModel.Contracts;
using Rendazo.ApplicationModel.Services;
using Rendazo.MeinGeld.DatabaseAccess.RepositoryInterfaces;
using Rendazo.MeinGeld.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.Interface;
using Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.Model;
using Rendazo.MeinGeld.Services;
using Rendazo.MeinGeld.Services.Base.Enums;
using Rendazo.MeinGeld.Services.BaseClasses;
using Rendazo.MeinGeld.Services.Commands;
using Rendazo.MeinGeld.Services.Configurations;
using Rendazo.MeinGeld.Services.Dialogs.GridColumnChooserDialog;
using Rendazo.MeinGeld.Services.Dialogs.KennzeichnungenDialog;
using Rendazo.MeinGeld.Services.Dialogs.ToolbarConfigurationDialog;
using Rendazo.MeinGeld.Services.DokumentService.ViewModel;
using Rendazo.MeinGeld.Services.FilterService.FilterBar;
using Rendazo.MeinGeld.Services.FilterService.ViewModels;
using Rendazo.MeinGeld.Services.Hinweise;
using Rendazo.MeinGeld.Services.Interfaces;
using Rendazo.MeinGeld.Services.LicenseAccess;
using Rendazo.MeinGeld.Services.PocoEntities;
using Rendazo.MeinGeld.Services.SharedUI;
using Rendazo.UI.Controls;
using Rendazo.UI.Controls.Classes;
using Rendazo.Utils.Classes;
using Rendazo.Utils.Interfaces;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Unity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.ViewModel
{
    /// <summary>
    /// Multi-select view model whose SelectedEntities are the highlighted fuel receipts of the
    /// current vehicle; it also subscribes to list-update broadcasts and exposes the sizing and
    /// docking state of a dockable detail panel.
    /// </summary>
    public class FahrzeugverwaltungViewModel : MultiSelectViewModel<VDAutoBenzin>, ISubscriber, IDockablePropertyGridViewModel
    {
        #region Constants

        /// <summary>
        /// Plain header of the documents tab; SetDokumenteTab appends a count in parentheses to it
        /// when documents exist.
        /// </summary>
        private const string DokumenteTabName = "Dokumente";

        /// <summary>
        /// Dialog result that the delete and booking prompts treat as agreement; any other value
        /// returned by HinweisProvider.Show leaves the data untouched.
        /// </summary>
        private const int HinweisResultYes = 4;

        #endregion

        #region Fields

        /// <summary>
        /// Backing field for DokumentHeader, which changes with the number of documents assigned to
        /// the vehicle.
        /// </summary>
        private string _dokumentHeader;

        private RendazoGridColumnSettings _columnSettings;

        /// <summary>
        /// Summary for the detail panel, rebuilt by the model from the selected receipts, the
        /// vehicle and the home currency.
        /// </summary>
        private FahrzeugverwaltungCollectedData _detailsCollectedData;

        /// <summary>
        /// Home currency read once in the constructor; its symbol is baked into the price and total
        /// headers, so it is not re-read later.
        /// </summary>
        private Waehrung _hauswaehrung;

        private string _preisHeader;

        private string _gesamtHeader;
        /// <summary>
        /// Starts at 1 but is overwritten by DockDetails during construction like the other detail
        /// grid positions.
        /// </summary>
        private int _detailRowValueSpan = 1;

        #endregion

        #region Constructors

        /// <summary>
        /// Construction order matters: Settings must exist before DockDetails reads DetailDockSide,
        /// the home currency before the headers use its symbol, Model.Init before its vehicle
        /// repository feeds the filter bar, and Tankbelege and the document table before the filter
        /// handler can reach the SelectedFahrzeug setter, which clears the list and hands the
        /// vehicle to the document table.
        /// </summary>
        public FahrzeugverwaltungViewModel(IFahrzeugverwaltungView view, IUnityContainer container) : base(container,
            "Fahrzeugkosten")
        {
            View = view;

            // The documents tab and its counted header are only maintained when the licence allows
            // the document assignment feature.
            DokumentVisible =
                LicenseService.ProduktConfig.Features.IsAllowed(BasicFeatures.DocumentAssignmentModule);
            DokumentHeader = DokumenteTabName;

            ToolbarConfig = new FahrzeugverwaltungToolbarConfig();
            Settings = new FahrzeugverwaltungSettings();

            // Sets the grid positions of the detail panel from the saved dock side before the view
            // binds to them.
            DockDetails();

            Hauswaehrung = DataProviderContainer.Resolve<IWaehrungsCache>().Hauswaehrung;

            PreisHeader = "Preis/l [" + Hauswaehrung.Symbol + "]";
            GesamtHeader = "Gesamt [" + Hauswaehrung.Symbol + "]";

            Model = new FahrzeugverwaltungModel();
            Model.Init(Container);

            Tankbelege = new ObservableCollection<VDAutoBenzin>();

            ReminderModel = new ReminderModel(BereichKennzeichnung.AutoBenzin);
            DocumentTableViewModel = new DocumentTableViewModel(UnitOfWork, false, false);
            // Keeps the documents tab header in step with the document list; the handler is
            // detached again in Dispose.
            DocumentTableViewModel.ItemsSourceChanged += OnDocumentTableViewModel_ItemsSourceChanged;
            DocumentTableViewModel.Init();

            FilterBarViewModel = new FilterBarViewModel();
            FilterBarViewModel.FilterBarItemChanged += OnFilterBarItemChanged;
            // The vehicle filter item is filled from the model's vehicle repository, so Model.Init
            // must already have run.
            FilterBarViewModel.InitFahrzeugFilterBarItem(Model.FahrzeugRepository, false);

            // Falls back to the first vehicle; with an empty repository this is null and the
            // screen starts with no vehicle and an empty list.
            var selectedFahrzeug = Model.FahrzeugRepository.FirstOrDefault();

            // A saved id of 0 means no vehicle was remembered. If the saved id matches no vehicle
            // (for example it was deleted), the ?? keeps the first vehicle instead of null.
            if (Settings.SelectedFahrzeugId != 0)
            {
                selectedFahrzeug =
                    Model.FahrzeugRepository.FirstOrDefault(f => f.VDAutoTypID == Settings.SelectedFahrzeugId) ?? selectedFahrzeug;
            }

            // The selected vehicle is applied through the filter bar rather than by setting
            // SelectedFahrzeug directly, so the filter display and the screen state come from the
            // same selection.
            FilterBarViewModel.SetFilter(FilterTypes.Fahrzeug, selectedFahrzeug, false);

            Kennzeichnungen = Kennzeichnung.GetByBereich(BereichKennzeichnung.AutoBenzin);

            // Passing null selects the receipt with the latest Tankdatum of the current list, or
            // nothing if the list is empty.
            SetSelected(null);

            // Registers for UpdateListArg broadcasts, which arrive in SubscriberProc; Dispose
            // unregisters.
            DataProviderContainer.Resolve<ISubscriberListContainer>().Register<UpdateListArg>(this, 0u);
            ColumnSettingsToGrid();
        }

        private void OnDocumentTableViewModel_ItemsSourceChanged(object sender, EventArgs e)
        {
            SetDokumenteTab();
        }

        /// <summary>
        /// Rebuilds the documents tab header from the current document count. With 3 documents it
        /// becomes "Dokumente (3)"; with 0 documents, or -1 when no list is loaded, it stays
        /// "Dokumente".
        /// </summary>
        private void SetDokumenteTab()
        {
            if (!DokumentVisible)
            {
                return;
            }

            var documentsCount = GetNumberOfDocuments();

            var header = DokumenteTabName;

            if (documentsCount > 0)
            {
                header = DokumenteTabName + " (" + documentsCount + ")";
            }

            DokumentHeader = header;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Layout string of the property grid stored per user under the module name; reading
        /// returns an empty string when nothing has been saved.
        /// </summary>
        public string PropertyGridSettings
        {
            get => Config.GetStringProperty(ModuleApplicationName, nameof(PropertyGridSettings), string.Empty);
            set => Config.SetProperty(Config.Scope.User, ModuleApplicationName, nameof(PropertyGridSettings), value);
        }

        /// <summary>
        /// Copies the column layout from Settings into the bound ColumnSettings; a null result is
        /// ignored by the setter, so the grid keeps its previous layout.
        /// </summary>
        private void ColumnSettingsToGrid()
        {
            ColumnSettings = Settings.GetColumnSettings();
        }

        /// <summary>
        /// Returns -1 rather than 0 when no document list exists yet, so "no list" and "empty list"
        /// stay distinguishable; SetDokumenteTab treats both as having no count to show.
        /// </summary>
        private int GetNumberOfDocuments()
        {
            if (DocumentTableViewModel?.Documents is null)
            {
                return -1;
            }

            return DocumentTableViewModel.Documents.Count;
        }

        public string HeaderInfo => ModuleApplicationName;

        public new FahrzeugverwaltungModel Model { get; set; }

        public string DokumentHeader
        {
            get => _dokumentHeader;
            set
            {
                if (value != _dokumentHeader)
                {
                    _dokumentHeader = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Rejects null as well as the same instance, so the grid never binds to a missing column
        /// layout.
        /// </summary>
        public RendazoGridColumnSettings ColumnSettings
        {
            get => _columnSettings;
            set
            {
                if (value != _columnSettings && value != null)
                {
                    _columnSettings = value;
                    OnPropertyChanged();
                }
            }
        }

        public IFahrzeugverwaltungView View { get; }

        public bool DokumentVisible { get; private set; }

        /// <summary>
        /// Flips the detail panel visibility stored in Settings and tells listeners the new value
        /// through PropertyGridVisibleChanged, because the DetailsVisibility setter itself raises
        /// no property change.
        /// </summary>
        internal void SwitchDetailsVisibility_Execute(object obj)
        {
            DetailsVisibility = !DetailsVisibility;
            PropertyGridVisibleChanged?.Invoke(this, new PropertyGridVisibleEventArgs { IsVisible = DetailsVisibility });
        }


        public bool IsInEditMode { get; set; }


        /// <summary>
        /// Assigns the grid row and column positions of the four detail blocks for the current dock
        /// side. Top, Bottom and any other value place them in two columns and two rows with a row
        /// span of 2; Left and Right stack them in rows 1 to 4 of column 0 with a column span of 3
        /// and no row span.
        /// </summary>
        private void DockDetails()
        {
            switch (DetailDockSide)
            {
                case DockStates.Top:
                    DetailColumnValueOne = 1;
                    DetailColumnValueTwo = 1;
                    DetailColumnValueThree = 2;
                    DetailColumnValueFour = 2;
                    DetailRowValueOne = 0;
                    DetailRowValueTwo = 1;
                    DetailRowValueThree = 0;
                    DetailRowValueFour = 1;
                    DetailColumnSpanValue = 0;
                    DetailRowValueSpan = 2;

                    OnPropertyChanged();
                    break;
                case DockStates.Right:
                    DetailColumnValueOne = 0;
                    DetailColumnValueTwo = 0;
                    DetailColumnValueThree = 0;
                    DetailColumnValueFour = 0;
                    DetailRowValueOne = 1;
                    DetailRowValueTwo = 2;
                    DetailRowValueThree = 3;
                    DetailRowValueFour = 4;
                    DetailColumnSpanValue = 3;
                    DetailRowValueSpan = 0;

                    OnPropertyChanged();
                    break;

                case DockStates.Bottom:
                    DetailColumnValueOne = 1;
                    DetailColumnValueTwo = 1;
                    DetailColumnValueThree = 2;
                    DetailColumnValueFour = 2;
                    DetailRowValueOne = 0;
                    DetailRowValueTwo = 1;
                    DetailRowValueThree = 0;
                    DetailRowValueFour = 1;
                    DetailColumnSpanValue = 0;
                    DetailRowValueSpan = 2;

                    OnPropertyChanged();
                    break;
                case DockStates.Left:
                    DetailColumnValueOne = 0;
                    DetailColumnValueTwo = 0;
                    DetailColumnValueThree = 0;
                    DetailColumnValueFour = 0;
                    DetailRowValueOne = 1;
                    DetailRowValueTwo = 2;
                    DetailRowValueThree = 3;
                    DetailRowValueFour = 4;
                    DetailColumnSpanValue = 3;
                    DetailRowValueSpan = 0;

                    OnPropertyChanged();
                    break;
                default:
                    DetailColumnValueOne = 1;
                    DetailColumnValueTwo = 1;
                    DetailColumnValueThree = 2;
                    DetailColumnValueFour = 2;
                    DetailRowValueOne = 0;
                    DetailRowValueTwo = 1;
                    DetailRowValueThree = 0;
                    DetailRowValueFour = 1;
                    DetailColumnSpanValue = 0;
                    DetailRowValueSpan = 2;

                    OnPropertyChanged();
                    break;
            }
        }

        /// <summary>
        /// Set from the model's summary whenever the vehicle, the row selection or an edited record
        /// changes.
        /// </summary>
        public FahrzeugverwaltungCollectedData DetailsCollectedData
        {
            get => _detailsCollectedData;
            set
            {
                if (value != _detailsCollectedData)
                {
                    _detailsCollectedData = value;
                    OnPropertyChanged();
                }
            }
        }

        public Waehrung Hauswaehrung
        {
            get => _hauswaehrung;
            set
            {
                if (value != _hauswaehrung)
                {
                    _hauswaehrung = value;
                    OnPropertyChanged();
                }
            }
        }

        public string PreisHeader
        {
            get => _preisHeader;

            set
            {
                if (value != _preisHeader)
                {
                    _preisHeader = value;
                    OnPropertyChanged();
                }
            }
        }

        public string GesamtHeader
        {
            get => _gesamtHeader;

            set
            {
                if (value != _gesamtHeader)
                {
                    _gesamtHeader = value;
                    OnPropertyChanged();
                }
            }
        }

        public FahrzeugverwaltungToolbarConfig ToolbarConfig { get; }

        /// <summary>
        /// Settings holds the persisted state behind several pass-through properties (visibility,
        /// dock side, panel sizes, selected vehicle id, columns), so replacing it changes all of
        /// them at once.
        /// </summary>
        public FahrzeugverwaltungSettings Settings
        {
            get => _settings;
            set
            {
                if (value != _settings)
                {
                    _settings = value;
                    OnPropertyChanged();
                }
            }
        }
        private FahrzeugverwaltungSettings _settings;

        public FilterBarViewModel FilterBarViewModel
        {
            get => _filterBarViewModel;
            set
            {
                if (value != _filterBarViewModel)
                {
                    _filterBarViewModel = value;
                    OnPropertyChanged();
                }
            }
        }

        private FilterBarViewModel _filterBarViewModel;

        /// <summary>
        /// Always raises the change, even for the same instance, so reassigning after the markers
        /// dialog refreshes the bound marker list.
        /// </summary>
        public new IEnumerable<Kennzeichnung> Kennzeichnungen
        {
            get => _kennzeichnungen;
            set
            {
                _kennzeichnungen = value;
                OnPropertyChanged();
            }
        }

        private IEnumerable<Kennzeichnung> _kennzeichnungen;

        /// <summary>
        /// Set to null in Dispose; the command handlers check for null before using it.
        /// </summary>
        public DocumentTableViewModel DocumentTableViewModel { get; set; }

        #endregion

        #region CommandProperties

        /// <summary>
        /// The Detail* position properties always notify, without an equality check, so DockDetails
        /// can push a full layout even when some values stay the same.
        /// </summary>
        public int DetailColumnSpanValue
        {
            get => _detailColumnSpanValue;
            set
            {
                _detailColumnSpanValue = value;
                OnPropertyChanged();
            }
        }

        private int _detailColumnSpanValue = 1;

        public int DetailRowValueSpan
        {
            get => _detailRowValueSpan;
            set
            {
                _detailRowValueSpan = value;
                OnPropertyChanged();
            }
        }

        public int DetailRowValueOne
        {
            get => _detailRowValueOne;
            set
            {
                _detailRowValueOne = value;
                OnPropertyChanged();
            }
        }

        private int _detailRowValueOne = 1;

        public int DetailRowValueTwo
        {
            get => _detailRowValueTwo;
            set
            {
                _detailRowValueTwo = value;
                OnPropertyChanged();
            }
        }

        private int _detailRowValueTwo = 1;

        public int DetailRowValueThree
        {
            get => _detailRowValueThree;
            set
            {
                _detailRowValueThree = value;
                OnPropertyChanged();
            }
        }

        private int _detailRowValueThree = 1;

        public int DetailRowValueFour
        {
            get => _detailRowValueFour;
            set
            {
                _detailRowValueFour = value;
                OnPropertyChanged();
            }
        }

        private int _detailRowValueFour = 1;

        public int DetailColumnValueOne
        {
            get => _detailColumnValueOne;
            set
            {
                _detailColumnValueOne = value;
                OnPropertyChanged();
            }
        }

        private int _detailColumnValueOne = 1;

        public int DetailColumnValueTwo
        {
            get => _detailColumnValueTwo;
            set
            {
                _detailColumnValueTwo = value;
                OnPropertyChanged();
            }
        }

        private int _detailColumnValueTwo = 1;

        public int DetailColumnValueThree
        {
            get => _detailColumnValueThree;
            set
            {
                _detailColumnValueThree = value;
                OnPropertyChanged();
            }
        }

        private int _detailColumnValueThree = 1;

        public int DetailColumnValueFour
        {
            get => _detailColumnValueFour;
            set
            {
                _detailColumnValueFour = value;
                OnPropertyChanged();
            }
        }

        private int _detailColumnValueFour = 1;

        /// <summary>
        /// Stored only in Settings and raises no change notification;
        /// SwitchDetailsVisibility_Execute reports changes through PropertyGridVisibleChanged
        /// instead.
        /// </summary>
        public bool DetailsVisibility
        {
            get => Settings.DetailsVisibility;

            set => Settings.DetailsVisibility = value;
        }

        /// <summary>
        /// Saving the new side in Settings before calling DockDetails is required because
        /// DockDetails reads the side back from Settings through this getter.
        /// </summary>
        public DockStates DetailDockSide
        {
            get => Settings.DetailDockSide;

            set
            {
                Settings.DetailDockSide = value;
                OnPropertyChanged();
                DockDetails();
            }
        }

        /// <summary>
        /// Panel height and width are passed straight through to Settings, so they are persisted
        /// with it without raising change notifications here.
        /// </summary>
        public double PropertyGridHeight
        {
            get => Settings.PropertyGridHeight;

            set => Settings.PropertyGridHeight = value;
        }

        public double PropertyGridWidth
        {
            get => Settings.PropertyGridWidth;

            set => Settings.PropertyGridWidth = value;
        }

        public event EventHandler<PropertyGridVisibleEventArgs> PropertyGridVisibleChanged;

        public DelegateCommand<object> HideDetailsCommand { get; set; }

        public bool EditMode { get; set; }
        private VDAutoTyp _selectedFahrzeug;

        /// <summary>
        /// Changing the vehicle runs a fixed sequence: the receipt list is reloaded first because
        /// SetSelected picks its default row from Tankbelege, then the document table is pointed at
        /// the vehicle, then the summary is rebuilt from the new selection, and the vehicle id is
        /// remembered for the next start. A null vehicle empties the list and selection but leaves
        /// the document table and saved id as they were.
        /// </summary>
        public VDAutoTyp SelectedFahrzeug
        {
            get => _selectedFahrzeug;
            set
            {
                if (value != _selectedFahrzeug)
                {
                    _selectedFahrzeug = value;
                    OnPropertyChanged();

                    SetTankbelege();
                    SetSelected(null);

                    if (_selectedFahrzeug != null)
                    {
                        if (DocumentTableViewModel != null && _selectedFahrzeug != null)
                        {
                            DocumentTableViewModel.SetPocos(_selectedFahrzeug);
                        }
                    }

                    if (Model != null)
                    {
                        DetailsCollectedData =
                            Model.GetFahrzeugverwaltungCollectedData(SelectedEntities.ToList(), SelectedFahrzeug,
                                Hauswaehrung);
                    }

                    if (_selectedFahrzeug != null && Settings != null)
                    {
                        Settings.SelectedFahrzeugId = _selectedFahrzeug.VDAutoTypID;
                    }

                    Model?.SetSelectedFahrzeug(_selectedFahrzeug);
                }
            }
        }

        private VDAutoBenzin _itemToFocus;

        /// <summary>
        /// Always notifies, so assigning the same receipt again still asks the view to bring it
        /// into view.
        /// </summary>
        public VDAutoBenzin ItemToFocus
        {
            get => _itemToFocus;

            set
            {
                _itemToFocus = value;
                OnPropertyChanged();
            }
        }

        private VDAutoBenzin _focusedRow;

        /// <summary>
        /// Also notifies on every assignment, keeping the grid's focused row in step with
        /// SetSelected even if the row did not change.
        /// </summary>
        public VDAutoBenzin FocusedRow
        {
            get => _focusedRow;

            set
            {
                _focusedRow = value;
                OnPropertyChanged();
            }
        }

        public ReminderModel ReminderModel { get; }

        /// <summary>
        /// Replaced in place by SetTankbelege through Clear and AddRange rather than by assigning a
        /// new collection, so the grid binding stays attached to the same instance.
        /// </summary>
        public ObservableCollection<VDAutoBenzin> Tankbelege { get; set; }

        public DelegateCommand<object> ShowToolbarConfigDialogCommand { get; set; }

        public DelegateCommand<object> AnsichtAnpassenCommand { get; set; }

        public DelegateCommand<object> FahrzeugNeuCommand { get; set; }

        public DelegateCommand<object> FahrzeugBearbeitenCommand { get; set; }

        public DelegateCommand<object> FahrzeugLoeschenCommand { get; set; }

        public DelegateCommand<object> FahrzeugActivityToggleCommand { get; set; }

        public DelegateCommand<object> DokumentErfassenCommand { get; set; }

        public DelegateCommand<object> DokumentZuordnenCommand { get; set; }

        public DelegateCommand<object> TankbelegNeuCommand { get; set; }

        public DelegateCommand<object> TankbelegBearbeitenCommand { get; set; }

        public DelegateCommand<object> TankbelegLoeschenCommand { get; set; }

        public DelegateCommand<object> PdfExportCommand { get; set; }

        public DelegateCommand<object> ExcelExportCommand { get; set; }

        public DelegateCommand<object> MarkDatenCommand { get; set; }

        public DelegateCommand<object> ChangedMarkerCommand { get; set; }

        public DelegateCommand<object> SwitchDetailVisibilityCommand { get; private set; }

        public DelegateCommand<object> GoToEmpfaengerCommand { get; set; }

        public DelegateCommand<object> GoToBuchungCommand { get; set; }

        #endregion

        #region voids

        /// <summary>
        /// Passes the screen's active state on to the filter bar before the base class reacts to
        /// it.
        /// </summary>
        protected override void OnIsActiveChanged(object sender, EventArgs e)
        {
            if (FilterBarViewModel != null)
            {
                FilterBarViewModel.IsActive = IsActive;
            }

            base.OnIsActiveChanged(sender, e);
        }

        /// <summary>
        /// Creates every command with its execute and can-execute handler; RaiseCanExecutes calls
        /// methods on many of these, so it can only run after this has been called.
        /// </summary>
        protected override void Register()
        {
            ShowToolbarConfigDialogCommand = new DelegateCommand<object>(ShowToolbarConfigDialog_Execute);
            AnsichtAnpassenCommand = new DelegateCommand<object>(AnsichtAnpassen_Execute);

            FahrzeugNeuCommand = new DelegateCommand<object>(FahrzeugNeu_Execute, FahrzeugNeu_CanExecute);
            FahrzeugBearbeitenCommand =
                new DelegateCommand<object>(FahrzeugBearbeiten_Execute, FahrzeugBearbeiten_CanExecute);
            FahrzeugActivityToggleCommand =
                new DelegateCommand<object>(FahrzeugToggle_Execute, FahrzeugToggle_CanExecute);
            FahrzeugLoeschenCommand = new DelegateCommand<object>(FahrzeugLoeschen_Execute, FahrzeugLoeschen_CanExecute);
            DokumentErfassenCommand =
                new DelegateCommand<object>(DokumentErfassen_Execute, DokumentErfassen_CanExecute);
            DokumentZuordnenCommand =
                new DelegateCommand<object>(DokumentZuordnen_Execute, DokumentZuordnen_CanExecute);

            TankbelegNeuCommand = new DelegateCommand<object>(TankbelegNeu_Execute, TankbelegNeu_CanExecute);
            TankbelegBearbeitenCommand =
                new DelegateCommand<object>(TankbelegBearbeiten_Execute, TankbelegBearbeiten_CanExecute);
            TankbelegLoeschenCommand =
                new DelegateCommand<object>(TankbelegLoeschen_Execute, TankbelegLoeschen_CanExecute);


            PdfExportCommand = new DelegateCommand<object>(PdfExport_Execute, PdfExport_CanExecute);
            ExcelExportCommand = new DelegateCommand<object>(ExcelExport_Execute, ExcelExport_CanExecute);

            MarkDatenCommand = new DelegateCommand<object>(MarkDaten_Execute, MarkDaten_CanExecute);
            ChangedMarkerCommand =
                new DelegateCommand<object>(ChangedMarker_Execute, ChangedMarker_CanExecute);

            SwitchDetailVisibilityCommand = new DelegateCommand<object>(SwitchDetailsVisibility_Execute);

            GoToEmpfaengerCommand = new DelegateCommand<object>(GoToEmpfaenger_Execute, GoToEmpfaenger_CanExecute);
            GoToBuchungCommand = new DelegateCommand<object>(GoToBuchung_Execute, GoToBuchung_CanExecute);

            base.Register();
        }

        /// <summary>
        /// Runs when the set of highlighted receipts changes: command states are re-evaluated, the
        /// detail summary is recomputed for the new selection, and the reminder model receives the
        /// same selection.
        /// </summary>
        protected override void OnSelectedEntitiesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaiseCanExecutes();

            if (Model is not null)
            {
                DetailsCollectedData =
                    Model.GetFahrzeugverwaltungCollectedData(SelectedEntities.ToList(), SelectedFahrzeug,
                        Hauswaehrung);
            }

            ReminderModel.UpdateSelectedItems(SelectedEntities);

            base.OnSelectedEntitiesChanged(sender, e);
        }

        private bool FahrzeugNeu_CanExecute(object arg)
        {
            return true;
        }

        /// <summary>
        /// A null result from the model means nothing was created and nothing changes; otherwise
        /// the new vehicle is put into the vehicle filter so it becomes the shown vehicle.
        /// </summary>
        private void FahrzeugNeu_Execute(object obj)
        {
            var newFahrzeug = Model.CreateNewFahrzeug();

            if (newFahrzeug != null)
            {
                FilterBarViewModel.SetFilter(FilterTypes.Fahrzeug, newFahrzeug, false);
                RaiseCanExecutes();
            }
        }

        private bool FahrzeugToggle_CanExecute(object obj)
        {
            if (SelectedFahrzeug != null)
                return true;
            return false;
        }

        /// <summary>
        /// The toggle changes the selected vehicle in place, so the setter would skip it as
        /// unchanged; raising the property change directly makes bindings read the vehicle's new
        /// state.
        /// </summary>
        private void FahrzeugToggle_Execute(object obj)
        {
            Model.ToggleFahrzeugActivity(SelectedFahrzeug);

            OnPropertyChanged("SelectedFahrzeug", "FahrzeugToggle_Execute");
        }

        private bool FahrzeugBearbeiten_CanExecute(object arg)
        {
            return SelectedFahrzeug is not null;
        }

        /// <summary>
        /// After editing, the summary is rebuilt and the filter is set to the same vehicle again so
        /// the filter bar reflects the edited data.
        /// </summary>
        private void FahrzeugBearbeiten_Execute(object obj)
        {
            if (Model != null)
            {
                Model.EditFahrzeug(SelectedFahrzeug);

                DetailsCollectedData =
                    Model.GetFahrzeugverwaltungCollectedData(SelectedEntities.ToList(), SelectedFahrzeug,
                        Hauswaehrung);

                FilterBarViewModel.SetFilter(FilterTypes.Fahrzeug, SelectedFahrzeug, false);
            }
        }

        private bool FahrzeugLoeschen_CanExecute(object arg)
        {
            return SelectedFahrzeug != null;
        }

        /// <summary>
        /// Only proceeds if the confirmation dialog, which shows the vehicle name, returns the
        /// agreed result. After deleting, the first remaining vehicle (or null when none is left)
        /// becomes the selection and the filter is updated; an exception from the filter is logged
        /// and then passed on. Command states are refreshed whether or not the deletion happened.
        /// </summary>
        private void FahrzeugLoeschen_Execute(object obj)
        {
            if (HinweisProvider.Show(HinweisKonstanten.HFahrzeugLoeschen, SelectedFahrzeug.Name) == HinweisResultYes)
            {
                Model.FahrzeugRepository.Delete(SelectedFahrzeug);
                Model.DeleteFahrzeug(SelectedFahrzeug);
                SelectedFahrzeug = Model.FahrzeugRepository.FirstOrDefault();

                try
                {
                    FilterBarViewModel.SetFilter(FilterTypes.Fahrzeug, SelectedFahrzeug, false);
                }
                catch (Exception ex)
                {
                    DefaultLogging.Log(ex);
                    throw;
                }
            }

            RaiseCanExecutes();
        }

        private bool DokumentZuordnen_CanExecute(object arg)
        {
            if (SelectedFahrzeug is not null && DocumentTableViewModel is not null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Delegates to the document table's relationship command, which works on the vehicle
        /// passed to it through SetPocos in the SelectedFahrzeug setter.
        /// </summary>
        private void DokumentZuordnen_Execute(object obj)
        {
            if (DocumentTableViewModel is not null)
            {
                DocumentTableViewModel.CreateRelationshipCommand.Execute(null);
            }
        }

        private bool DokumentErfassen_CanExecute(object arg)
        {
            if (SelectedFahrzeug is not null && DocumentTableViewModel is not null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Delegates document capture to the document table, which was pointed at the current
        /// vehicle in the SelectedFahrzeug setter.
        /// </summary>
        private void DokumentErfassen_Execute(object obj)
        {
            if (DocumentTableViewModel is not null)
            {
                DocumentTableViewModel.CaptureDocumentCommand.Execute(null);
            }
        }

        private bool TankbelegNeu_CanExecute(object arg)
        {
            return SelectedFahrzeug != null;
        }

        /// <summary>
        /// When the model returns a new receipt, the list is reloaded so the receipt is part of
        /// Tankbelege and then selected. If the receipt created a booking, the user may jump to it
        /// in the booking management.
        /// </summary>
        private void TankbelegNeu_Execute(object obj)
        {
            var newTankbeleg = Model.CreateNewTankbeleg(SelectedFahrzeug);

            if (newTankbeleg != null)
            {
                SetTankbelege();
                SetSelected(newTankbeleg);

                if (newTankbeleg.Buchung != null)
                {
                    if (HinweisProvider.Show(HinweisKonstanten.HErzeugteTankbelegbuchungAnzeigen) ==
                        HinweisResultYes)
                    {
                        TransactionCommands.ActivateBuchungsverwaltungByBuchung.Execute(newTankbeleg.Buchung);
                    }
                }
            }
        }

        /// <summary>
        /// Editing requires exactly one highlighted receipt, while deleting and marking work on
        /// several.
        /// </summary>
        private bool TankbelegBearbeiten_CanExecute(object arg)
        {
            return SelectedEntities != null && SelectedEntities.Count == 1;
        }

        /// <summary>
        /// Edits the first highlighted receipt and recomputes the summary, since the edited values
        /// feed into it.
        /// </summary>
        private void TankbelegBearbeiten_Execute(object obj)
        {
            Model.EditTankbeleg(SelectedEntities.FirstOrDefault());

            if (Model != null)
                DetailsCollectedData =
                    Model.GetFahrzeugverwaltungCollectedData(SelectedEntities.ToList(), SelectedFahrzeug,
                        Hauswaehrung);
        }

        private bool TankbelegLoeschen_CanExecute(object arg)
        {
            return SelectedEntities != null && SelectedEntities.Any();
        }

        /// <summary>
        /// Deletes every highlighted receipt after confirmation, reloads the list and selects the
        /// newest remaining receipt.
        /// </summary>
        private void TankbelegLoeschen_Execute(object obj)
        {
            if (HinweisProvider.Show(HinweisKonstanten.HBenzindatenLoeschen) != HinweisResultYes)
                return;

            Model.DeleteTankbeleg(SelectedEntities);
            SetTankbelege();
            SetSelected(null);
        }

        private bool PdfExport_CanExecute(object arg)
        {
            return SelectedFahrzeug != null;
        }

        /// <summary>
        /// The first argument of Model.Export chooses PDF (true) or Excel (false); the rows come in
        /// the view's current sort order and the columns come from the user's settings.
        /// </summary>
        private void PdfExport_Execute(object obj)
        {
            var sortedList = View.GetSortedList();
            var columnSettings = Settings.Columns;
            Model.Export(true, sortedList, columnSettings, SelectedFahrzeug);
        }

        private bool ExcelExport_CanExecute(object arg)
        {
            return SelectedFahrzeug != null;
        }

        private void ExcelExport_Execute(object obj)
        {
            var sortedList = View.GetSortedList();
            var columnSettings = Settings.Columns;
            Model.Export(false, sortedList, columnSettings, SelectedFahrzeug);
        }

        private void ShowToolbarConfigDialog_Execute(object obj)
        {
            ToolbarConfigurationDialogViewModel.ShowDialog(ToolbarConfig);
        }

        /// <summary>
        /// Shows the column chooser on Settings.Columns in a dialog resolved by the name
        /// "GridColumnChooserDialog"; only an explicit true result reapplies the columns to the
        /// grid and saves the settings. The chooser view model is disposed when the dialog closes,
        /// and any exception is logged and not rethrown.
        /// </summary>
        private void AnsichtAnpassen_Execute(object obj)
        {
            try
            {
                var popupService = Container.Resolve<IPopupService>("GridColumnChooserDialog");
                var popupArgs = new PopupArgs("Ansicht anpassen")
                {
                    CanResize = false,
                    Icon = BitmapFrame.Create(new Uri("pack://application:,,,/MG_MAINICON.ico"))
                };

                if (popupService == null)
                {
                    return;
                }

                using (var viewModel = new GridColumnChooserViewModel(Settings.Columns, false))
                {
                    var result = popupService.ShowViewModelInDialog(viewModel, popupArgs);

                    if (result == true)
                    {
                        ColumnSettingsToGrid();
                        Settings.CheckSaveSettings();
                    }
                }
            }
            catch (Exception ex)
            {
                DefaultLogging.Log(ex);
            }
        }

        private bool ChangedMarker_CanExecute(object arg)
        {
            return SelectedEntities is not null;
        }

        /// <summary>
        /// After the markers dialog closes, the marker list for this area is read again so renamed,
        /// added or removed markers appear.
        /// </summary>
        private void ChangedMarker_Execute(object obj)
        {
            KennzeichnungenAnpassenViewModel.ShowDialog(BereichKennzeichnung.AutoBenzin);
            Kennzeichnungen = Kennzeichnung.GetByBereich(BereichKennzeichnung.AutoBenzin);
        }

        private bool MarkDaten_CanExecute(object arg)
        {
            return SelectedEntities is not null;
        }

        /// <summary>
        /// The command parameter is the chosen marker; a non-marker parameter becomes null through
        /// the as cast. If any highlighted receipt now carries a marker, the marker column is
        /// switched visible so the change can be seen.
        /// </summary>
        private void MarkDaten_Execute(object obj)
        {
            Model.MarkDaten(obj as Kennzeichnung, SelectedEntities);

            if (SelectedEntities.Any(t => t.KennzeichnungID.HasValue))
            {
                Settings.Kennzeichnung.IsVisible = true;
            }
        }

        /// <summary>
        /// Enabled only for a single highlighted receipt that has a petrol station id.
        /// </summary>
        private bool GoToEmpfaenger_CanExecute(object arg)
        {
            if (SelectedEntities != null && SelectedEntities.Count == 1)
            {
                return SelectedEntities.First().TankstelleID.HasValue;
            }

            return false;
        }

        /// <summary>
        /// Looks the station up among the addresses of the default unit of work by the first
        /// highlighted receipt's id and opens it in the address management; nothing happens if no
        /// address matches.
        /// </summary>
        private void GoToEmpfaenger_Execute(object obj)
        {
            if (SelectedEntities == null || !SelectedEntities.Any())
            {
                return;
            }

            var empfaenger = DataProviderContainer.DefaultUnitOfWork.GetRepository<Adresse>()
                .FirstOrDefault(a => a.AdresseID == SelectedEntities.First().TankstelleID);

            if (empfaenger == null)
            {
                return;
            }

            MainCommands.ActivateAdressverwaltungByAdresseCommand.Execute(empfaenger);
        }
        /// <summary>
        /// Enabled only for a single highlighted receipt that has a linked booking.
        /// </summary>
        private bool GoToBuchung_CanExecute(object arg)
        {
            return SelectedEntities != null && SelectedEntities.Count == 1 &&
                   SelectedEntities.First().Buchung != null;
        }

        /// <summary>
        /// Rechecks selection and booking because the command can be run without a prior CanExecute
        /// query, then opens the booking management at the first receipt's booking.
        /// </summary>
        private void GoToBuchung_Execute(object obj)
        { 
            if (SelectedEntities == null || !SelectedEntities.Any())
            {
                return;
            }

            if (SelectedEntities.First().Buchung == null)
                return;

            TransactionCommands.ActivateBuchungsverwaltungByBuchung
                    .Execute(SelectedEntities.First().Buchung);
        }

        /// <summary>
        /// Asks the listed commands to re-query their can-execute handlers after a change of
        /// vehicle, row selection or loaded view.
        /// </summary>
        private void RaiseCanExecutes()
        {
            FahrzeugNeuCommand.RaiseCanExecuteChanged();
            FahrzeugBearbeitenCommand.RaiseCanExecuteChanged();
            FahrzeugLoeschenCommand.RaiseCanExecuteChanged();
            FahrzeugActivityToggleCommand.RaiseCanExecuteChanged();
            DokumentErfassenCommand.RaiseCanExecuteChanged();
            DokumentZuordnenCommand.RaiseCanExecuteChanged();
            TankbelegNeuCommand.RaiseCanExecuteChanged();
            TankbelegBearbeitenCommand.RaiseCanExecuteChanged();
            TankbelegLoeschenCommand.RaiseCanExecuteChanged();
            PdfExportCommand.RaiseCanExecuteChanged();
            ExcelExportCommand.RaiseCanExecuteChanged();
            GoToBuchungCommand.RaiseCanExecuteChanged();
            GoToEmpfaengerCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Always clears the selection first, so at most one receipt is highlighted afterwards.
        /// With null the receipt with the latest Tankdatum is taken; of two receipts with equal
        /// dates, the stable ordering makes the later one in the list win. If nothing is found, the
        /// selection stays empty and focus is not moved.
        /// </summary>
        private void SetSelected(VDAutoBenzin toSelect)
        {
            SelectedEntities.Clear();

            if (toSelect == null)
            {
                toSelect = Tankbelege.OrderBy(t => t.Tankdatum).LastOrDefault();
            }

            if (toSelect != null)
            {
                SelectedEntities.Add(toSelect);
                ItemToFocus = toSelect;
                FocusedRow = toSelect;
            }
        }

        /// <summary>
        /// Refills the list from the selected vehicle's own receipt collection; with no vehicle the
        /// list stays empty.
        /// </summary>
        private void SetTankbelege()
        {
            Tankbelege.Clear();

            if (SelectedFahrzeug != null)
            {
                Tankbelege.AddRange(SelectedFahrzeug.VDAutoBenzins);
            }
        }

        /// <summary>
        /// Only the vehicle filter affects this screen. Its item wraps the vehicle in a
        /// FahrzeugWithKraftstoff; any other item type yields null and so clears the vehicle.
        /// </summary>
        private void OnFilterBarItemChanged(object sender, FilterBarItemChangedEventArgs e)
        {
            if (e.FilterType == FilterTypes.Fahrzeug)
            {
                SelectedFahrzeug = (e.SelectedItem as FahrzeugWithKraftstoff)?.Fahrzeug;
            }
        }

        /// <summary>
        /// Saves the settings before the base validation so layout and selection survive the screen
        /// being closed or left.
        /// </summary>
        public override bool Validate(ValidationReason reason)
        {
            Settings.CheckSaveSettings();
            return base.Validate(reason);
        }

        /// <summary>
        /// Command states are refreshed once the view has loaded, so its bound controls start with
        /// correct enabled states.
        /// </summary>
        public void OnView_Loaded(object o1, object o2, object o3)
        {
            RaiseCanExecutes();
        }

        /// <summary>
        /// The base class is disposed first; then this view model stops receiving broadcasts,
        /// detaches from the document table and disposes it, and clears the reference so later null
        /// checks skip it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            DataProviderContainer.Resolve<ISubscriberListContainer>().Unregister(this);

            if (DocumentTableViewModel is not null)
            {
                DocumentTableViewModel.ItemsSourceChanged -= OnDocumentTableViewModel_ItemsSourceChanged;
                DocumentTableViewModel.Dispose();
                DocumentTableViewModel = null;
            }
        }

        /// <summary>
        /// Handles list-update broadcasts. If the given receipt belongs to another vehicle, the
        /// filter is switched to that vehicle first; the list is then reloaded so the receipt is in
        /// Tankbelege before it is selected. Without a receipt the list is just reloaded.
        /// </summary>
        public void SubscriberProc(PublishArgs args)
        {
            if (args is UpdateListArg arg)
            {
                if (arg.CurrentBeleg != null && arg.CurrentBeleg.VDAutoTyp != SelectedFahrzeug)
                {
                    FilterBarViewModel.SetFilter(FilterTypes.Fahrzeug, arg.CurrentBeleg.VDAutoTyp, false);
                }

                SetTankbelege();

                if (arg.CurrentBeleg != null)
                {
                    SetSelected(arg.CurrentBeleg);
                }
            }
        }

        /// <summary>
        /// Opens a receipt by broadcasting it as an UpdateListArg; this view model is registered
        /// for that type, so the broadcast comes back through SubscriberProc. A parameter that is
        /// not a VDAutoBenzin becomes a null receipt, which only reloads the list.
        /// </summary>
        internal void OpenByTankbeleg(object obj)
        {
            DataProviderContainer.Resolve<ISubscriberListContainer>()?.Publish(new UpdateListArg 
            { 
                CurrentBeleg = obj as VDAutoBenzin 
            });
        }

        /// <summary>
        /// The filter change is queued on the dispatcher at ContextIdle priority, so it runs after
        /// pending higher-priority work such as layout rather than during the caller's own
        /// processing.
        /// </summary>
        internal void OpenByAuto(VDAutoTyp auto)
        {
            BeginExecute(() =>
                {
                    FilterBarViewModel.SetFilter(FilterTypes.Fahrzeug, auto, false);
                }, System.Windows.Threading.DispatcherPriority.ContextIdle
            );

        }

        #endregion
    }
}
