/*
 * View model for a vehicle dialog that edits a VDAutoTyp through bindable properties and is used
 * in two steps: SetData copies an existing record in and marks the dialog as editing, and
 * AssignData writes the edited values back into a record. Picking a Hersteller swaps the list of
 * selectable Fahrzeugtyp entries and clears the chosen one. Kw and Ps keep each other in step
 * through FahrzeugVerwaltungCalcEngine. Ok_Execute closes the dialog through the base class only
 * when the name is filled in and no other VDAutoTyp in the repository already has it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendazo.MeinGeld.DatabaseAccess.RepositoryInterfaces;
using Rendazo.MeinGeld.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.Model;
using Rendazo.MeinGeld.Services.Base.BaseViewModel;
using Rendazo.MeinGeld.Services.Base.Enums;
using Rendazo.MeinGeld.Services.Configurations;
using Rendazo.MeinGeld.Services.Hinweise;
using Rendazo.MeinGeld.Services.PocoEntities;
using System.Windows;

namespace Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.Dialog
{
    public sealed class FahrzeugDialogViewModel : DialogBaseViewModel
    {
        #region Fields

        private readonly HerstellerFactory _herstellerFactory;
        private string _fahrzeug;
        private string _beschreibung;
        private IEnumerable<Hersteller> _herstellerCollection;
        private Hersteller _hersteller;
        private IEnumerable<Fahrzeugtyp> _fahrzeugtypCollection;
        private Fahrzeugtyp _fahrzeugtyp;
        private int _hubraum;
        private int _baujahr;
        private int _kw;
        private bool _kwEdit;
        private bool _psEdit;
        private int _ps;
        private GetriebeEnum? _getriebe;
        private int _laufleistung;
        private int _kilometerstand;
        private DateTime _datum;

        #endregion

        public FahrzeugDialogViewModel()
        {
            // New vehicles start with the current year and today's date. SetData overwrites both
            // when editing.
            Baujahr = DateTime.Today.Year;
            Datum = DateTime.Today;

            _herstellerFactory = new HerstellerFactory();
            // FahrzeugtypCollection stays null until a Hersteller is assigned, because only the
            // Hersteller setter fills it.
            HerstellerCollection = _herstellerFactory.GetHersteller();
            SetFahrzeugRepository();
        }

        private void SetFahrzeugRepository()
        {
            // CheckForDoubles reads existing vehicles through this repository.
            FahrzeugRepository = DataProviderContainer.DefaultUnitOfWork.GetRepository<VDAutoTyp>();
        }

        #region Properties

        #region FahrzeugName

        /// <summary>
        /// Length limits are constants exposed for binding. Nothing in this class enforces them.
        /// </summary>
        public int FahrzeugMaxLength => 50;

        public string Fahrzeug
        {
            get => _fahrzeug;
            set
            {
                if (value != _fahrzeug)
                {
                    _fahrzeug = value;
                    OnPropertyChanged();
                }
            }
        }

        #endregion

        #region Beschreibung

        public int BeschreibungMaxLength => 255;

        public string Beschreibung
        {
            get => _beschreibung;
            set
            {
                if (value != _beschreibung)
                {
                    _beschreibung = value;
                    OnPropertyChanged();
                }
            }
        }

        #endregion

        #region Hersteller

        public int HerstellerMaxLength => 50;

        public IEnumerable<Hersteller> HerstellerCollection
        {
            get => _herstellerCollection;
            set
            {
                if (value != _herstellerCollection)
                {
                    _herstellerCollection = value;
                    OnPropertyChanged();
                }
            }
        }

        public Hersteller Hersteller
        {
            get => _hersteller;
            set
            {
                if (_hersteller != value)
                {
                    _hersteller = value;
                    OnPropertyChanged();

                    // A Hersteller that has a model list offers only its own models. A null
                    // Hersteller, or one without models, falls back to the factory's general type
                    // list. Both paths reset Fahrzeugtyp, so any caller must assign Hersteller
                    // before Fahrzeugtyp.
                    if (_hersteller?.Modelle != null)
                    {
                        FahrzeugtypCollection = _hersteller.Modelle;

                        Fahrzeugtyp = null;
                    }
                    else
                    {
                        FahrzeugtypCollection = _herstellerFactory.GetFahrzeugTypen();
                        Fahrzeugtyp = null;
                    }
                }
            }
        }

        #endregion

        #region Fahrzeugtyp

        public int FahrzeugTypeMaxLength => 50;

        public IEnumerable<Fahrzeugtyp> FahrzeugtypCollection
        {
            get => _fahrzeugtypCollection;
            set
            {
                if (value != _fahrzeugtypCollection)
                {
                    _fahrzeugtypCollection = value;
                    OnPropertyChanged();
                }
            }
        }

        public Fahrzeugtyp Fahrzeugtyp
        {
            get => _fahrzeugtyp;
            set
            {
                // Unlike the other setters, this one has no equality check and raises
                // PropertyChanged even when the same value is assigned again, including the null
                // reset from the Hersteller setter.
                _fahrzeugtyp = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region Hubraum

        public int Hubraum
        {
            get => _hubraum;
            set
            {
                if (value != _hubraum)
                {
                    _hubraum = value;
                    OnPropertyChanged();
                }
            }
        }

        #endregion
        #region Baujahr

        public int Baujahr
        {
            get => _baujahr;
            set
            {
                if (value != _baujahr)
                {
                    _baujahr = value;
                    OnPropertyChanged();
                }
            }
        }

        #endregion
        #region KW
        public int Kw
        {
            get => _kw;
            set
            {
                if (value != _kw)
                {
                    // _kwEdit marks that Kw is the source of the change, so the Ps setter does not
                    // convert back. For example, setting Kw to 100 derives Ps with _kwEdit true;
                    // the Ps setter then skips its own conversion, and both flags end up false
                    // again.
                    _kwEdit = true;
                    _kw = value;
                    OnPropertyChanged();

                    // When Ps triggered this call, _psEdit is true and no conversion back to Ps
                    // takes place, which stops the two setters from calling each other without
                    // end.
                    if (!_psEdit)
                    {
                        Ps = new FahrzeugVerwaltungCalcEngine().GetPsFromKw(_kw);
                    }

                    _kwEdit = false;
                }
            }
        }
        #endregion

        public bool IsEdit { get; set; }


        #region PS

        public int Ps
        {
            get => _ps;
            set
            {
                if (value != _ps)
                {
                    // Mirror of the Kw setter. The flag is raised before Kw is derived and cleared
                    // afterwards, so later user edits convert again.
                    _psEdit = true;
                    _ps = value;
                    OnPropertyChanged();

                    if (!_kwEdit)
                    {
                        Kw = new FahrzeugVerwaltungCalcEngine().GetKwFromPs(_ps);
                    }

                    _psEdit = false;
                }
            }
        }

        #endregion
        #region Getriebe

        public GetriebeEnum? Getriebe
        {
            get => _getriebe;
            set
            {
                if (value != _getriebe)
                {
                    _getriebe = value;
                    OnPropertyChanged();
                }
            }
        }

        #endregion

        #region Laufleistung

        public int Laufleistung
        {
            get => _laufleistung;
            set
            {
                if (value != _laufleistung)
                {
                    _laufleistung = value;
                    OnPropertyChanged();
                }
            }
        }

        #endregion
        #region Kilometerstand


        public int Kilometerstand
        {
            get => _kilometerstand;
            set
            {
                if (value != _kilometerstand)
                {
                    _kilometerstand = value;
                    OnPropertyChanged();
                }
            }
        }

        #endregion

        #region Datum
        public DateTime Datum
        {
            get => _datum;
            set
            {
                if (value != _datum)
                {
                    _datum = value;
                    OnPropertyChanged();
                }
            }
        }
        #endregion

        #region Fahrzeug
        public VDAutoTyp Auto { get; set; }
        #endregion
        #region Misc

        private IEntityRepository<VDAutoTyp> FahrzeugRepository { get; set; }

        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Fills the dialog from an existing vehicle; a null vehicle leaves every field as it is,
        /// and IsEdit stays false.
        /// </summary>
        public void SetData(VDAutoTyp fahrzeug)
        {
            if (fahrzeug == null)
            {
                return;
            }

            Fahrzeug = fahrzeug.Name;
            // IsEdit switches CheckForDoubles to ignore the currently selected vehicle.
            IsEdit = true;

            Beschreibung = fahrzeug.Beschreibung;

            if (fahrzeug.HerstellerID != null)
            {
                // Assigning Hersteller here also loads the matching model list, which the
                // Fahrzeugtyp lookup below depends on. If no entry has the stored ID, the result
                // is null.
                Hersteller = HerstellerCollection.FirstOrDefault(h => h.Id == fahrzeug.HerstellerID);
            }

            if (Hersteller != null && Hersteller.Bezeichnung != fahrzeug.Hersteller)
            {
                // This changes the shared object inside HerstellerCollection, so the stored name
                // takes precedence over the factory's name.
                Hersteller.Bezeichnung = fahrzeug.Hersteller;
            }

            if (Hersteller == null && !string.IsNullOrEmpty(fahrzeug.Hersteller))
            {
                // A stored name with no matching ID still shows up, as a new Hersteller that only
                // has Bezeichnung set.
                Hersteller = new Hersteller {Bezeichnung = fahrzeug.Hersteller};
            }

            if (fahrzeug.ModellID != null && Hersteller != null)
            {
                // The search runs on whatever list the Hersteller setter chose, either the
                // manufacturer's models or the general types.
                Fahrzeugtyp = FahrzeugtypCollection.FirstOrDefault(f => f.Id == fahrzeug.ModellID);
            }

            if (Fahrzeugtyp != null && Fahrzeugtyp.Bezeichnung != fahrzeug.Modell)
            {
                Fahrzeugtyp.Bezeichnung = fahrzeug.Modell;
            }

            if (Fahrzeugtyp == null && !string.IsNullOrEmpty(fahrzeug.Modell))
            {
                Fahrzeugtyp = new Fahrzeugtyp {Bezeichnung = fahrzeug.Modell};
            }

            Hubraum = fahrzeug.Hubraum ?? 0;
            Baujahr = fahrzeug.Baujahr ?? 0;
            // Kw is set first, which derives Ps. Assigning the stored PS afterwards changes
            // something only if it differs from that derived value, and then Kw is recalculated
            // from it.
            Kw = fahrzeug.KW ?? 0;
            Ps = fahrzeug.PS ?? 0;

            // A null Getriebe is skipped, so the property keeps its previous value, which is null
            // on a new instance.
            if (fahrzeug.Getriebe != null)
            {
                Getriebe = (GetriebeEnum?)fahrzeug.Getriebe;
            }

            Laufleistung = (int)(fahrzeug.FahrleistungPA ?? 0);
            Kilometerstand = (int)(fahrzeug.Kilometerstand ?? 0);
            // Records without a Kaufdatum show today's date.
            Datum = fahrzeug.Kaufdatum ?? DateTime.Today;
        }

        /// <summary>
        /// Compares names exactly with ==, so case or spacing differences do not count as
        /// duplicates.
        /// </summary>
        private bool CheckForDoubles(string name)
        {
            if (!IsEdit)
            {
                // A new vehicle must not match any existing name.
                return FahrzeugRepository.GetAll().Any(fahrzeug => fahrzeug.Name == name);
            }

            // When editing, the record whose ID equals SelectedFahrzeugId is left out, so saving a
            // vehicle under its own unchanged name is allowed.
            return FahrzeugRepository.GetAll().Where(x => x.VDAutoTypID != SelectedFahrzeugId).ToList().Any(fahrzeug => fahrzeug.Name == name);
        }

        /// <summary>
        /// Read from configuration on each access, section FahrzeugVerwaltung, key
        /// SelectedFahrzeugID, with 1 passed as the third argument.
        /// </summary>
        public static int SelectedFahrzeugId => Config.GetIntProperty("FahrzeugVerwaltung", "SelectedFahrzeugID", 1);

        /// <summary>
        /// Copies the dialog values onto the given record; a null record leaves everything
        /// unchanged.
        /// </summary>
        public void AssignData(VDAutoTyp fahrzeug)
        {
            if (fahrzeug == null)
            {
                return;
            }

            fahrzeug.Name = Fahrzeug;
            fahrzeug.Beschreibung = Beschreibung;

            // Without a selected Hersteller, the record keeps its previous HerstellerID and name.
            // The same applies to Fahrzeugtyp and Getriebe below.
            if (Hersteller != null)
            {
                fahrzeug.HerstellerID = Hersteller.Id;
                fahrzeug.Hersteller = Hersteller.Bezeichnung;
            }

            if (Fahrzeugtyp != null)
            {
                fahrzeug.ModellID = Fahrzeugtyp.Id;
                fahrzeug.Modell = Fahrzeugtyp.Bezeichnung;
            }

            fahrzeug.Hubraum = Hubraum;
            fahrzeug.Baujahr = Baujahr;
            fahrzeug.KW = Kw;
            fahrzeug.PS = Ps;

            if (Getriebe != null)
            {
                // ReSharper disable once PossibleInvalidOperationException
                fahrzeug.Getriebe = (int)Getriebe;
            }

            fahrzeug.FahrleistungPA = Laufleistung;
            fahrzeug.Kilometerstand = Kilometerstand;
            fahrzeug.Kaufdatum = Datum;
        }

        public override void Ok_Execute(Window obj)
        {
            // Checks run in order: a missing name is reported first, the duplicate check only
            // after that, and the base class is called only when both pass. A name made only of
            // spaces passes IsNullOrEmpty.
            if (string.IsNullOrEmpty(Fahrzeug))
            {
                HinweisProvider.Show(HinweisKonstanten.HFahrzeugnamenEingeben);
                return;
            }

            if (CheckForDoubles(Fahrzeug))
            {
                HinweisProvider.Show(HinweisKonstanten.HFahrzeugNameExistiertBereits);
                return;
            }

            base.Ok_Execute(obj);
        }

        #endregion
    }
}
