using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Practices.Prism.Commands;
using Rendazo.MeinGeld.Services.Base.BaseViewModel;
using Rendazo.MeinGeld.Services.Base.Enums;
using Rendazo.MeinGeld.Services.Base.Helper;
using Rendazo.MeinGeld.Services.PocoEntities;
using Rendazo.MeinGeld.Services.PocoEntitiesInterfaces;

namespace Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.ViewModel
{
    /// <summary>Basis des Tankbeleg-Dialogs: die Felder eines Tankbelegs, ihre Abhängigkeiten und das Lesen und Zurückschreiben eines Belegs</summary>
    public abstract class TankbelegBaseViewModel : DialogBaseViewModel
    {
        #region privater Mitglieder

        private const string UhrzeitFormat = "HH:mm";

        private IEnumerable<VDAutoTyp> _fahrzeugCollection;
        private VDAutoTyp _selectedFahrzeug;
        private DateTime _tankdatum;
        private string _uhrzeit;
        private decimal _kilometerStand;
        private decimal _trip;
        private decimal _liter;
        private decimal _rechnungsbetrag;
        private decimal _preisProLiter;
        private bool _vollgetankt;
        private int? _kraftstoff;
        private IEnumerable<Adresse> _tankstelleCollection;
        private Adresse _tankstelle;
        private string _tankstelleName;
        private string _notizen;
        private bool _showUhrzeitWarning;
        private string _uhrzeitWarningText;

        #endregion privater Mitglieder

        #region Konstruktoren

        /// <summary>constructor</summary>
        /// <param name="isNew">Faelt die Anlage-Variante an?</param>
        /// <param name="forMobse">Gibt an, ob der Dialog fuer die Mobse angezeigt wird oder nicht.</param>
        protected TankbelegBaseViewModel(bool isNew, bool forMobse)
        {
            IsNew = isNew;
            ForMobse = forMobse;
            ShowBankverbindungSucheDialogCommand = new DelegateCommand<object>(ShowBankverbindungSucheDialog);
            KraftstoffCollection = Enum.GetValues(typeof(KraftstoffType)).Cast<KraftstoffType>()
                .Select(k => new KeyValuePair<int, string>((int)k, EnumHelper.ConvertEnumToString((int)k))).ToList();
        }

        #endregion Konstruktoren

        #region Events

        /// <summary>bittet die Ansicht, das Feld mit dem uebergebenen Namen zu fokussieren</summary>
        public event EventHandler<string> MoveFocusRequested;

        #endregion Events

        #region Eigenschaften

        /// <summary>gibt an, ob ein neuer Beleg angelegt wird</summary>
        public bool IsNew { get; }

        /// <summary>gibt an, ob der Dialog fuer einen Beleg der Mobse angezeigt wird</summary>
        public bool ForMobse { get; }

        /// <summary>Lookup: Fahrzeuge</summary>
        public IEnumerable<VDAutoTyp> FahrzeugCollection
        {
            get { return _fahrzeugCollection; }
            set
            {
                if (!Equals(value, _fahrzeugCollection))
                {
                    _fahrzeugCollection = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>ausgewaehltes Fahrzeug</summary>
        public VDAutoTyp SelectedFahrzeug
        {
            get { return _selectedFahrzeug; }
            set
            {
                if (value != _selectedFahrzeug)
                {
                    _selectedFahrzeug = value;
                    OnPropertyChanged();
                    OnTankdatumOderFahrzeugChanged();
                }
            }
        }

        /// <summary>Tag des Tankens (ohne Uhrzeit)</summary>
        public DateTime Tankdatum
        {
            get { return _tankdatum; }
            set
            {
                if (value != _tankdatum)
                {
                    _tankdatum = value;
                    OnPropertyChanged();
                    OnTankdatumOderFahrzeugChanged();
                }
            }
        }

        /// <summary>Uhrzeit des Tankens als Text (HH:mm)</summary>
        public string Uhrzeit
        {
            get { return _uhrzeit; }
            set
            {
                if (value != _uhrzeit)
                {
                    _uhrzeit = value;
                    OnPropertyChanged();
                    OnTankdatumOderFahrzeugChanged();
                }
            }
        }

        /// <summary>Gesamtkilometerstand; der Trip folgt aus dem letzten Beleg</summary>
        public decimal KilometerStand
        {
            get { return _kilometerStand; }
            set
            {
                if (value != _kilometerStand)
                {
                    SetKilometerStand(value);
                    if (LastTankbeleg?.KilometerGesamt != null)
                        SetTrip(value - LastTankbeleg.KilometerGesamt.Value);
                }
            }
        }

        /// <summary>Tageskilometer; der Gesamtkilometerstand folgt aus dem letzten Beleg</summary>
        public decimal Trip
        {
            get { return _trip; }
            set
            {
                if (value != _trip)
                {
                    SetTrip(value);
                    if (LastTankbeleg?.KilometerGesamt != null)
                        SetKilometerStand(LastTankbeleg.KilometerGesamt.Value + value);
                }
            }
        }

        /// <summary>getankte Liter</summary>
        public decimal Liter
        {
            get { return _liter; }
            set
            {
                if (value != _liter)
                {
                    _liter = value;
                    OnPropertyChanged();
                    BerechnePreisProLiter();
                }
            }
        }

        /// <summary>Rechnungsbetrag</summary>
        public decimal Rechnungsbetrag
        {
            get { return _rechnungsbetrag; }
            set
            {
                if (value != _rechnungsbetrag)
                {
                    _rechnungsbetrag = value;
                    OnPropertyChanged();
                    BerechnePreisProLiter();
                }
            }
        }

        /// <summary>Preis pro Liter</summary>
        public decimal PreisProLiter
        {
            get { return _preisProLiter; }
            set
            {
                if (value != _preisProLiter)
                {
                    _preisProLiter = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>gibt an, ob vollgetankt wurde</summary>
        public bool Vollgetankt
        {
            get { return _vollgetankt; }
            set
            {
                if (value != _vollgetankt)
                {
                    _vollgetankt = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>Kraftstoffart (Wert aus KraftstoffType)</summary>
        public int? Kraftstoff
        {
            get { return _kraftstoff; }
            set
            {
                if (value != _kraftstoff)
                {
                    _kraftstoff = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>Lookup: Kraftstoffarten (Wert und Name)</summary>
        public IEnumerable<KeyValuePair<int, string>> KraftstoffCollection { get; }

        /// <summary>Symbol der Hauswaehrung (zum Rechnungsbetrag)</summary>
        public string WaehrungSymbol => GetHauswaehrung()?.Symbol;

        /// <summary>Lookup: Adressen, aus denen die Tankstelle gewaehlt wird</summary>
        public IEnumerable<Adresse> TankstelleCollection
        {
            get { return _tankstelleCollection; }
            set
            {
                if (!Equals(value, _tankstelleCollection))
                {
                    _tankstelleCollection = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>Tankstelle: eine vorhandene Adresse oder eine neue (noch ohne UnitOfWork)</summary>
        public Adresse Tankstelle
        {
            get { return _tankstelle; }
            set
            {
                if (value != _tankstelle)
                {
                    _tankstelle = value;
                    _tankstelleName = value?.SpeichernUnter;
                    OnPropertyChanged();
                    OnPropertyChanged(nameof(TankstelleName));
                }
            }
        }

        /// <summary>eingegebener Name der Tankstelle: waehlt die Adresse dieses Namens oder legt eine neue an</summary>
        public string TankstelleName
        {
            get { return _tankstelleName; }
            set
            {
                if (value != _tankstelleName)
                {
                    Tankstelle = string.IsNullOrWhiteSpace(value)
                        ? null
                        : TankstelleCollection?.FirstOrDefault(a => string.Equals(a.SpeichernUnter, value, StringComparison.CurrentCultureIgnoreCase))
                          ?? new Adresse { SpeichernUnter = value };
                }
            }
        }

        /// <summary>Notizen</summary>
        public string Notizen
        {
            get { return _notizen; }
            set
            {
                if (value != _notizen)
                {
                    _notizen = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>der letzte Beleg des Fahrzeugs bis zum Tankdatum (ohne den bearbeiteten)</summary>
        public VDAutoBenzin LastTankbeleg { get; protected set; }

        /// <summary>ID des bearbeiteten Belegs, sonst null</summary>
        public int? EditedTankbelegId { get; protected set; }

        /// <summary>gibt an, ob der Hinweis zur Uhrzeit angezeigt wird</summary>
        public bool ShowUhrzeitWarning
        {
            get { return _showUhrzeitWarning; }
            set
            {
                if (value != _showUhrzeitWarning)
                {
                    _showUhrzeitWarning = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>Text des Hinweises zur Uhrzeit</summary>
        public string UhrzeitWarningText
        {
            get { return _uhrzeitWarningText; }
            set
            {
                if (value != _uhrzeitWarningText)
                {
                    _uhrzeitWarningText = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>Command fuer die Suche der Tankstelle in den Adressen</summary>
        public DelegateCommand<object> ShowBankverbindungSucheDialogCommand { get; private set; }

        #endregion Eigenschaften

        #region oeffentliche Methoden

        /// <summary>Dialog initialisieren</summary>
        /// <param name="fahrzeuge">Liste der zur auswahl stehenden Fahrzeuge</param>
        /// <param name="fahrzeug">zu bearbeitendes Fahrzeug</param>
        public virtual void Init(IEnumerable<VDAutoTyp> fahrzeuge, VDAutoTyp fahrzeug)
        {
            FahrzeugCollection = fahrzeuge;
            TankstelleCollection = GetEmpfaenger()?.ToList();
            if (IsNew)
            {
                Tankdatum = DateTime.Today;
                Uhrzeit = DateTime.Now.ToString(UhrzeitFormat, CultureInfo.InvariantCulture);
            }
            SelectedFahrzeug = fahrzeug;
            if (IsNew)
            {
                SetTrip(0);
                SetKilometerStand(LastTankbeleg?.KilometerGesamt ?? 0);
            }
        }

        /// <summary>Tankdatum mit Uhrzeit</summary>
        public DateTime GetTankdatum()
        {
            DateTime zeit;
            if (DateTime.TryParseExact(Uhrzeit?.Trim(), new[] { UhrzeitFormat, "H:mm" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out zeit))
                return Tankdatum.Date + zeit.TimeOfDay;
            return Tankdatum.Date;
        }

        /// <summary>setzt den Trip, ohne den Gesamtkilometerstand nachzufuehren</summary>
        public void SetTrip(decimal trip)
        {
            _trip = trip;
            OnPropertyChanged(nameof(Trip));
        }

        /// <summary>setzt den Gesamtkilometerstand, ohne den Trip nachzufuehren</summary>
        public void SetKilometerStand(decimal kilometerStand)
        {
            _kilometerStand = kilometerStand;
            OnPropertyChanged(nameof(KilometerStand));
        }

        /// <summary>sucht den letzten Beleg des Fahrzeugs bis zum Tankdatum mit Uhrzeit; der bearbeitete zaehlt nicht</summary>
        public void SetLastTankbeleg()
        {
            var datum = GetTankdatum();
            LastTankbeleg = SelectedFahrzeug?.VDAutoBenzins
                .Where(b => b.Tankdatum <= datum && b.VDAutoBenzinID != EditedTankbelegId)
                .OrderBy(b => b.Tankdatum)
                .LastOrDefault();
        }

        /// <summary>blendet den Hinweis zur Uhrzeit aus</summary>
        public void ResetUhrzeitWarning()
        {
            ShowUhrzeitWarning = false;
            UhrzeitWarningText = string.Empty;
        }

        /// <summary>uebernimmt die Felder aus einem Beleg</summary>
        /// <param name="tankbeleg">Beleg (aus der Datei oder der Mobse)</param>
        /// <param name="id">ID des Belegs</param>
        /// <param name="isEdit">wird der Beleg bearbeitet? Dann zaehlt er nicht als letzter Beleg</param>
        public void SetData(ITankbeleg tankbeleg, int id, bool isEdit)
        {
            EditedTankbelegId = isEdit ? id : (int?)null;
            Tankdatum = (tankbeleg.Tankdatum ?? DateTime.Today).Date;
            Uhrzeit = tankbeleg.Tankdatum?.ToString(UhrzeitFormat, CultureInfo.InvariantCulture) ?? Uhrzeit;
            SetLastTankbeleg();
            SetKilometerStand(tankbeleg.KilometerGesamt ?? 0);
            SetTrip(tankbeleg.Trip ?? 0);
            Liter = tankbeleg.Liter ?? 0;
            Rechnungsbetrag = tankbeleg.GesamtPreis ?? 0;
            PreisProLiter = tankbeleg.LiterPreis ?? PreisProLiter;
            Vollgetankt = tankbeleg.Vollgetankt ?? false;
            Kraftstoff = tankbeleg.KraftstoffArt;
            Notizen = tankbeleg.Notiz;
            var beleg = tankbeleg as VDAutoBenzin;
            if (beleg?.TankstelleID != null)
                Tankstelle = TankstelleCollection?.FirstOrDefault(a => a.AdresseID == beleg.TankstelleID);
        }

        /// <summary>schreibt die Felder in den Beleg zurueck</summary>
        public void AssignData(VDAutoBenzin tankbeleg)
        {
            tankbeleg.VDAutoTyp = SelectedFahrzeug;
            tankbeleg.Tankdatum = GetTankdatum();
            tankbeleg.KilometerGesamt = KilometerStand;
            tankbeleg.Trip = Trip;
            tankbeleg.Liter = Liter;
            tankbeleg.GesamtPreis = Rechnungsbetrag;
            tankbeleg.LiterPreis = PreisProLiter;
            tankbeleg.Vollgetankt = Vollgetankt;
            tankbeleg.KraftstoffArt = Kraftstoff;
            tankbeleg.Notiz = Notizen;
        }

        #endregion oeffentliche Methoden

        #region geschuetzte Methoden

        /// <summary>gibt die Empfaengerliste zurueck</summary>
        protected abstract IEnumerable<Adresse> GetEmpfaenger();

        /// <summary>gibt die Standard-Waehrung zurueck</summary>
        protected abstract Waehrung GetHauswaehrung();

        /// <summary>aktualisiert den Hinweis zur Uhrzeit (Datum, Uhrzeit oder Fahrzeug geaendert)</summary>
        protected abstract void UpdateUhrzeitWarning();

        /// <summary>sucht die Tankstelle in den Adressen</summary>
        /// <param name="obj">The parameter is always ignored</param>
        protected virtual void ShowBankverbindungSucheDialog(object obj)
        {
        }

        /// <summary>bittet die Ansicht, das Feld zu fokussieren</summary>
        /// <param name="name">Name des Feldes</param>
        protected void RaiseMoveFocus(string name)
        {
            MoveFocusRequested?.Invoke(this, name);
        }

        /// <summary>Prüft, ob ein Beleg zum vorherigen Gesamtkilometerstand passt (vorheriger Stand + Trip = Gesamtkilometer).</summary>
        protected bool CheckIfKonsistent(decimal trip, decimal kilometerGesamt, decimal? lastKilometerGesamt)
        {
            return lastKilometerGesamt.HasValue && lastKilometerGesamt.Value + trip == kilometerGesamt;
        }

        #endregion geschuetzte Methoden

        #region private Methoden

        private void OnTankdatumOderFahrzeugChanged()
        {
            SetLastTankbeleg();
            UpdateUhrzeitWarning();
        }

        /// <summary>Preis pro Liter aus Rechnungsbetrag und Litern, sobald beide angegeben sind</summary>
        private void BerechnePreisProLiter()
        {
            if (Liter > 0 && Rechnungsbetrag > 0)
                PreisProLiter = Rechnungsbetrag / Liter;
        }

        #endregion private Methoden
    }
}
