/*
 * Backs the dialog for entering or editing a vehicle fuel receipt, adding an optional booking
 * (account and category), validation before closing, and a "next receipt" flow that saves and
 * clears the form for another entry. Init loads the base data, then the active accounts and the
 * category tree. Ok_Execute and NextBeleg_Execute both go through CheckBeleg. CheckBeleg checks
 * amounts, date and account, then checks odometer consistency against the previous receipt and the
 * next later one. On the user's choice it may rewrite this receipt's values or those of stored
 * receipts, and then recalculate consumption. The _lockUpdateWarning flag suppresses the same-time
 * warning while fields are being set by code.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.Model;
using Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.ViewModel;
using Rendazo.MeinGeld.Services.Base.Helper;
using Rendazo.MeinGeld.Services.Base.Enums;
using Rendazo.MeinGeld.Services.Dialogs.AdressenUebersichtDialog;
using Rendazo.MeinGeld.Services.Dialogs.KategorieAuswahlFilterDialog;
using Rendazo.MeinGeld.Services.Dialogs.KontoAuswahlDialog;
using Rendazo.MeinGeld.Services.Hinweise;
using Rendazo.MeinGeld.Services.Interfaces;
using Rendazo.MeinGeld.Services.PocoEntities;
using Rendazo.Utils.Classes;
using Microsoft.Practices.Prism.Commands;
using Rendazo.MeinGeld.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.Utils.Interfaces;

namespace Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.Dialog
{
    /// <summary>
    /// ViewModel fuer den Tankbeleg-Dialog
    /// </summary>
    public class TankbelegDialogViewModel : TankbelegBaseViewModel
    {
        #region privater Mitglieder

        /// <summary>
        /// Result codes of HinweisProvider.Show that the checks compare against; every other return
        /// value is handled like a cancel and makes the check fail.
        /// </summary>
        private const int HinweisErgebnisErsteOption = 1;
        private const int HinweisErgebnisZweiteOption = 2;
        private const int HinweisErgebnisJa = 4;

        /// <summary>
        /// While true, UpdateUhrzeitWarning only clears the warning. It is set in the constructor
        /// and before a "next receipt" reset, and cleared later by a deferred dispatcher call.
        /// </summary>
        private bool _lockUpdateWarning;
        private bool _buchungErzeugen;
        private IEnumerable<Konto> _kontoCollection;
        private Konto _selectedKonto;
        private Baum _baum;
        private Kategorie _selectedKategorie;

        #endregion privater Mitglieder

        #region Konstruktoren

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="isNew">Faelt die Anlage-Variante an?</param>
        /// <param name="forMobse">Gibt an, ob der Dialog fuer die Mobse angezeigt wird oder nicht.</param>
        public TankbelegDialogViewModel(bool isNew, bool forMobse)
            : this(isNew, forMobse, null)
        {
        }

        /// <summary>
        /// Used only to defer clearing _lockUpdateWarning until the dispatcher is idle.
        /// </summary>
        private readonly DispatcherManager _dispatcher = new DispatcherManager();
        /// <summary>
        /// constructor
        /// </summary>
        public TankbelegDialogViewModel(bool isNew, bool forMobse, CreateAndSaveTankbelegDelegate createAndSaveTankbelegDelegate)
            : base(isNew, forMobse)
        {
            // Subscribing here means every later change of SelectedFahrzeug prefills account,
            // category and booking flag from that vehicle's receipts.
            PropertyChanged += OnTankbelegDialogViewModel_PropertyChanged;
            // The lock stays on until ResetLockUpdateUhrzeitWarning's queued action runs at
            // ApplicationIdle, so values set during construction and initialization raise no
            // same-time warning.
            _lockUpdateWarning = true;
            CreateAndSaveTankbelegDelegate = createAndSaveTankbelegDelegate;
            // Used by KilometerAnpassen to recalculate consumption after stored receipts were
            // changed.
            CalcEngine = new FahrzeugVerwaltungCalcEngine();

            // NextBeleg_CanExecute depends only on the delegate, which cannot change after
            // construction, so the command's enabled state stays fixed.
            NextBelegCommand = new DelegateCommand<object>(NextBeleg_Execute, NextBeleg_CanExecute);            
            ShowKontenAuswahlDialogCommand = new DelegateCommand<object>(ShowKontenAuswahlDialog);
            ShowCategorySelectionCommand = new DelegateCommand<object>(ShowCategorySelection);
            ResetLockUpdateUhrzeitWarning();
        }

        private void ResetLockUpdateUhrzeitWarning()
        {
            // ApplicationIdle priority runs the unlock only after pending binding and layout work,
            // so changes still queued from the programmatic reset cannot trigger the warning.
            _dispatcher.BeginExecute(() => _lockUpdateWarning = false, System.Windows.Threading.DispatcherPriority.ApplicationIdle, true);
        }

        #endregion Konstruktoren

        #region Eigenschaften

        /// <summary>
        /// wird gesetzt, dieser Dialog mit dem naechsten Beleg geoeffnet werden soll
        /// </summary>
        private CreateAndSaveTankbelegDelegate CreateAndSaveTankbelegDelegate { get; }

        /// <summary>
        /// Created once per dialog in the constructor.
        /// </summary>
        private FahrzeugVerwaltungCalcEngine CalcEngine { get; }

        #endregion Eigenschaften

        #region Basisklassen von PocoBaseKlasse überschriebene Methoden

        /// <summary>
        /// gibt die Empfaengerliste zurueck
        /// </summary>
        /// <returns> Empfaengerliste </returns>
        protected override IEnumerable<Adresse> GetEmpfaenger()
        {
            // Recipients are returned sorted by SpeichernUnter for display.
            return DataProviderContainer.DefaultUnitOfWork.GetRepository<Adresse>().GetAll().OrderBy(a => a.SpeichernUnter);
        }

        /// <summary>
        /// gibt die Standard-Waehrung der einfachen Buchfuehrung zurueck
        /// </summary>
        /// <returns> Hauswaehrung </returns>
        protected override Waehrung GetHauswaehrung()
        {
            // The house currency comes from the currency cache resolved from the container, not
            // from a query.
            return DataProviderContainer.Resolve<IWaehrungsCache>().Hauswaehrung;
        }

        #endregion Basisklassen von PocoBaseKlasse überschriebene Methoden

        #region oeffentliche Methoden

        /// <summary>
        /// Dialog initialisieren
        /// </summary>
        /// <param name="fahrzeuge">Liste der zur auswahl stehenden Fahrzeuge</param>
        /// <param name="fahrzeug">zu bearbeitendes Fahrzeug</param>
        public override void Init(IEnumerable<VDAutoTyp> fahrzeuge, VDAutoTyp fahrzeug)
        {
            // Base initialization runs first; accounts and the category tree are loaded
            // afterwards.
            base.Init(fahrzeuge, fahrzeug);
            SetKonten();
            SetKategorien();
        }

        /// <summary>
        /// ueberschriebene Methode fuer die Suche nach dem Adressen-Dialog
        /// </summary>
        protected override void ShowBankverbindungSucheDialog(object obj)
        {
            // Errors from the address dialog are logged, not passed on. A null result (nothing
            // chosen) leaves Tankstelle unchanged.
            try
            {
                var adresse = AdressenUebersichtDialogViewModel.ShowDialog(false, DataProviderContainer.DefaultUnitOfWork);
                if (adresse != null)
                    Tankstelle = adresse;
            }
            catch(Exception e)
            {
                DefaultLogging.Log(e);
            }
        }

        /// <summary>
        /// reagiert auf Änderungen
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">Argumente</param>
        void OnTankbelegDialogViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Matched by a string literal, so renaming the property breaks this prefill without a
            // compile error.
            if (e.PropertyName == "SelectedFahrzeug")
            {
                // The last receipt in the collection's own order supplies the defaults. Only when
                // it has a booking are account, category and BuchungErzeugen overwritten;
                // otherwise the current values stay.
                var beleg = SelectedFahrzeug.VDAutoBenzins.LastOrDefault();
                if(beleg?.Buchung != null)
                {
                    SelectedKonto = beleg.Buchung.Konto;
                    SelectedKategorie = beleg.Buchung.Kategorie1;
                    BuchungErzeugen = true;
                }
            }
        }

        /// <summary>
        /// Shows a warning when another receipt of the vehicle, other than the one being edited,
        /// has exactly the same Tankdatum as GetTankdatum. For example, an existing 08:15 receipt
        /// and a new entry for 08:15 on the same day gives the text with "08:15". Missing vehicle,
        /// empty time or an active lock only clear the warning.
        /// </summary>
        protected override void UpdateUhrzeitWarning()
        {
            if (SelectedFahrzeug == null || string.IsNullOrEmpty(Uhrzeit) || _lockUpdateWarning)
            {
                ResetUhrzeitWarning();
                return;
            }
            DateTime datumToCheck = GetTankdatum();

            // An exact DateTime comparison: a receipt on the same day at 08:16 does not count as a
            // match.
            if (SelectedFahrzeug.VDAutoBenzins.Where(c => !IsEditedTankbeleg(c) && c.Tankdatum == datumToCheck).ToList().Count == 0)
            {
                ResetUhrzeitWarning(); return;
            }
            ShowUhrzeitWarning = true;
            UhrzeitWarningText = $"Es gibt mindestens noch einen Tankbeleg am Tag mit Uhrzeit {datumToCheck:HH:mm}";
        }

        /// <summary>
        /// prueft den Beleg und schliesst den Dialog nur bei gueltigen Angaben
        /// </summary>
        /// <param name="obj">Dialogfenster</param>
        public override void Ok_Execute(Window obj)
        {
            // The dialog closes only when every check passes or the user confirmed the prompts;
            // otherwise it stays open with the entered values.
            if (CheckBeleg())
                base.Ok_Execute(obj);
        }

        #endregion oeffentliche Methoden

        #region Commands

        /// <summary>
        /// gibt an, ob der naechste Beleg erzeugt werden kann
        /// </summary>
        /// <param name="arg">The parameter is always ignored</param>
        private bool NextBeleg_CanExecute(object arg)
        {
            // Without a save delegate there is nothing to save the current receipt with, so "next"
            // is unavailable.
            return CreateAndSaveTankbelegDelegate != null;
        }

        /// <summary>
        /// beleg erzeugen und neuen Tankbeleg prüfen
        /// </summary>
        /// <param name="obj">The parameter is always ignored</param>
        private void NextBeleg_Execute(object obj)
        {
            // Validation is the same as for OK, including any odometer corrections of stored
            // receipts the user accepts.
            var gueltig = CheckBeleg();
            if (gueltig && CreateAndSaveTankbelegDelegate != null)
            {
                // Locking before the save and reset stops the cleared fields from raising the
                // same-time warning.
                _lockUpdateWarning = true;
                // Wenn der Dialog für einen neuen Tankbeleg benutzt wird, kopieren wir den aktuellen Tankbeleg in state
                // und setzen die Felder in diesem Dialog entsprechend neu
                var state = CreateAndSaveTankbelegDelegate(this);
                // The saved receipt returned by the delegate is published so subscribed lists can
                // refresh without closing this dialog.
                DataProviderContainer.Resolve<ISubscriberListContainer>().Publish(new UpdateListArg{CurrentBeleg =  state});


                // Only trip, amount and liters are cleared. Vehicle, date, account, category and
                // booking flag are kept for the next entry.
                ResetBeleg();
                // The reference receipt is read again after the save so the next CheckTankbeleg
                // compares against current data.
                SetLastTankbeleg();                    
                // Focus moves to the date field, where the next entry starts.
                RaiseMoveFocus("Tankdatum");
                // Queues the unlock again, so the warning works once the reset has settled.
                ResetLockUpdateUhrzeitWarning();
            }
        }

        /// <summary>
        /// zeigt den Dialog zur Auswahl des Kontos an
        /// </summary>
        /// <param name="obj">The parameter is always ignored</param>
        private void ShowKontenAuswahlDialog(object obj)
        {
            try
            {
                // The selection view model is disposed after use. SelectedKonto changes only when
                // the dialog reports a confirmed choice.
                using (var viewModel = new KontoAuswahlDialogViewModel(KontoCollection))
                {
                    if (KontoAuswahlDialogViewModel.ShowDialogByViewModel(viewModel))
                        SelectedKonto = viewModel.SelectedKonto;
                }
            }
            catch (Exception e)
            {
                DefaultLogging.Log(e);
            }
        }

        /// <summary>
        /// zeigt den Dialog zur Auswahl der Kategorie an
        /// </summary>
        /// <param name="arg">The parameter is always ignored</param>
        private void ShowCategorySelection(object arg)
        {
            try
            {
                using (var viewModel = new CategoryFilterSelectionViewModel())
                {
                    // Single selection in the category tree, preselecting the current category, or
                    // id 0 when none is set.
                    var settings = new KategorieFilterSettings
                    {
                        BaumId = CategoryTrees.Kategorien,
                        MultiSelect = false,
                        Ids = new List<int> { SelectedKategorie?.KategorieID ?? 0 }
                    };
                    // A cancelled dialog, or one without a focused row, leaves SelectedKategorie
                    // unchanged.
                    if (!viewModel.Execute(settings) || viewModel.FocusedRow == null)
                        return;

                    SelectedKategorie = viewModel.FocusedRow.Kategorie;
                }
            }
            catch (Exception e)
            {
                // Errors are logged and the current category is kept.
                DefaultLogging.Log(e);
            }
        }

        /// <summary>
        /// gets called when the NextBelegButton should get visible. if new = true && noMobseDialog
        /// </summary>
        public bool NextBelegButtonVisible => IsNew && !ForMobse && CreateAndSaveTankbelegDelegate != null;

        /// <summary>
        /// erzeugt ein Command für die Berechnung des nächsten Beleges
        /// </summary>
        public DelegateCommand<object> NextBelegCommand { get; private set; }

        /// <summary>
        /// Command fuer die Auswahl des Kontos
        /// </summary>
        public DelegateCommand<object> ShowKontenAuswahlDialogCommand { set; get; }

        public DelegateCommand<object> ShowCategorySelectionCommand { get; private set; }

        #endregion Commands

        #region Eigenschaften

        /// <summary>
        /// gibt an, ob ein Buchung erzeugt werden soll
        /// </summary>
        public bool BuchungErzeugen
        {
            get
            {
                return _buchungErzeugen;
            }
            set
            {
                // Like the other setters below, this one notifies only on a real change. For
                // entities that means a different reference.
                if (value != _buchungErzeugen)
                {
                    _buchungErzeugen = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Lookup: Konten
        /// </summary>
        public IEnumerable<Konto> KontoCollection
        {
            get
            {
                return _kontoCollection;
            }
            set
            {
                // Uses object.Equals, so a new sequence built by SetKonten notifies unless it is
                // the same instance.
                if (!Equals(value, _kontoCollection))
                {
                    _kontoCollection = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// selektiertes Konto
        /// </summary>
        public Konto SelectedKonto
        {
            get
            {
                return _selectedKonto;
            }
            set
            {
                // Setting the same entity again raises no notification.
                if (value != _selectedKonto)
                {
                    _selectedKonto = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// ausgewählter Baum
        /// </summary>
        public Baum Baum
        {
            get
            {
                return _baum;
            }
            set
            {
                // Filled once by SetKategorien; null when no tree with the category id exists.
                if (value != _baum)
                {
                    _baum = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// selected Kategorie
        /// </summary>
        public Kategorie SelectedKategorie
        {
            get
            {
                return _selectedKategorie;
            }
            set
            {
                // Also set from the last receipt's booking when the vehicle changes.
                if (value != _selectedKategorie)
                {
                    _selectedKategorie = value;
                    OnPropertyChanged();
                }
            }
        }

        #endregion Eigenschaften

        #region private Methoden

        /// <summary>
        /// daten die im Tankbeleg vorkommen muessen leer gemacht werden
        /// </summary>
        private void ResetBeleg()
        {
            // Leaves the next entry with zero amount and liters, so CheckBeleg rejects it until
            // they are entered.
            SetTrip(0);
            Rechnungsbetrag = 0;
            Liter = 0;
        }

        /// <summary>
        /// checkt den beleg und gibt entsprechende hinweise an den anwender aus
        /// </summary>
        private bool CheckBeleg()
        {
            // The first failing check shows its hint and ends validation with false. The cheap
            // field checks run before the checks that can change odometer values.
            if (Rechnungsbetrag <= 0)
            {
                HinweisProvider.Show(HinweisKonstanten.HRechnungsbetragEingeben);
                return false;
            }

            if (Liter <= 0)
            {
                HinweisProvider.Show(HinweisKonstanten.HLiterGetanktAngeben);
                return false;
            }

            // A zero trip is allowed; only negative values are rejected.
            if (Trip < 0)
            {
                HinweisProvider.Show(HinweisKonstanten.HNegativerTageskilometerstand);
                return false;
            }

            if (PreisProLiter <= 0)
            {
                HinweisProvider.Show(HinweisKonstanten.HPreisProLiterAngeben);
                return false;
            }

            // A future date is allowed only when the user answers yes; every other answer keeps
            // the dialog open.
            if (GetTankdatum() > DateTime.Now)
            {
                var ret = HinweisProvider.Show(HinweisKonstanten.HKFZDatumInDerZukunft);
                if (ret != HinweisErgebnisJa)
                    return false;
            }

            // A booking needs an account; without BuchungErzeugen no account is required.
            if (BuchungErzeugen && SelectedKonto == null)
            {
                HinweisProvider.Show(HinweisKonstanten.HZuerstKontoWaehlen);
                return false;
            }

            // May change this receipt's trip or odometer reading before the check against the
            // following receipt runs.
            if (!CheckTankbeleg())
                return false;

            if (!CheckReihenfolge())
                return false;

            // Runs only after all checks passed and never changes the result.
            CheckKraftstoff();

            return true;
        }

        /// <summary>
        /// Falls noch keine KraftstoffArt gesetzt sein sollte, setzen
        /// </summary>
        private void CheckKraftstoff()
        {
            // If any receipt of the vehicle has no fuel type and one is selected here, the user is
            // asked once. On yes, every receipt without a type gets the current one.
            if (SelectedFahrzeug.VDAutoBenzins.Any(t => t.KraftstoffArt == null))
            {
                if (Kraftstoff != null && HinweisProvider.Show(HinweisKonstanten.HKraftstoffArtAnpassen, EnumHelper.ConvertEnumToString(Kraftstoff)) == HinweisErgebnisJa)
                {
                    foreach (var tankbeleg in SelectedFahrzeug.VDAutoBenzins.Where(t => t.KraftstoffArt == null))
                    {
                        tankbeleg.KraftstoffArtEnum = Kraftstoff;
                    }
                }
            }
        }


        /// <summary>
        /// prueft ob der neue beleg nach dem bereits im system vorhandenen beleg kommt
        /// falls nein, kann der nutzer die kilometer anpassen
        /// </summary>
        /// <returns></returns>
        private bool CheckReihenfolge()
        {
            // Finds the earliest receipt dated strictly after this one. If that is the receipt
            // being edited, the order check is skipped.
            VDAutoBenzin next = SelectedFahrzeug.VDAutoBenzins.OrderBy(t => t.Tankdatum).FirstOrDefault(t => t.Tankdatum > GetTankdatum());
            if (next != null && !IsEditedTankbeleg(next))
            {
                // Odometer reading above the next receipt's total: on yes, the following totals
                // are rebuilt from this reading. For example, 10,500 km here and a next receipt
                // with total 10,400 and trip 300 gives a new total of 10,800, unless
                // CheckIfKonsistent stops the loop first.
                if (CheckKilometerstand(next))
                {
                    if (HinweisProvider.Show(HinweisKonstanten.HGesamtkilometerstandZuGross) == HinweisErgebnisJa)
                    {
                        GesamtKilometerAnpassen(next);
                    }
                    else
                    {
                        return false;
                    }
                }

                // Runs on the possibly adjusted values. Continuing that example, 10,500 is not
                // above 10,800 and 300 + 10,500 is not above 10,800, so no second prompt appears.
                if (CheckTrip(next))
                {
                    var button = HinweisProvider.Show(HinweisKonstanten.HKilometerstandUnschluessigHochrechnen);

                    // The first option recalculates the trips of the following receipts and the
                    // second option recalculates their totals. Any other answer fails validation.
                    if (button == HinweisErgebnisErsteOption)
                    {
                        TageskilometerAnpassen(next);
                    } else if (button == HinweisErgebnisZweiteOption)
                    {
                        GesamtKilometerAnpassen(next);
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// prüft den letzten Tankbeleg
        /// </summary>
        private bool CheckTankbeleg()
        {
            // The previous receipt is read again first, so the check uses the current reference
            // receipt.
            SetLastTankbeleg();
            if (LastTankbeleg != null)
            {
                // With a previous total of 10,000, trip 600 and reading 10,500, the sum 10,600
                // exceeds the reading. The offer is trip 500 (10,500 - 10,000) or reading 10,600.
                // If the previous total is null, the lifted sum is null, the comparison is false
                // and nothing is checked.
                if (LastTankbeleg.KilometerGesamt + Trip > KilometerStand)
                {
                    decimal calculatedTrip = (KilometerStand - LastTankbeleg.KilometerGesamt.Value);
                    var calculatedKilometerGesamt = (LastTankbeleg.KilometerGesamt.Value + Trip);

                    // The hint text gets old and new values formatted with one decimal and group
                    // separators in the current culture.
                    HinweisProvider.SetParameter("TripAlt", Trip.ToString("#,#0.0", CultureInfo.CurrentCulture));
                    HinweisProvider.SetParameter("GesamtkilometerAlt", KilometerStand.ToString("#,#0.0", CultureInfo.CurrentCulture));
                    HinweisProvider.SetParameter("TripNeu", calculatedTrip.ToString("#,#0.0", CultureInfo.CurrentCulture));
                    HinweisProvider.SetParameter("GesamtkilometerNeu", calculatedKilometerGesamt.ToString("#,#0.0", CultureInfo.CurrentCulture));
                    var button = HinweisProvider.Show(HinweisKonstanten.HTripUnpassendZuGesamtkilometer);
                    if (button == HinweisErgebnisErsteOption)
                    {
                        SetTrip(calculatedTrip);
                    }
                    else if (button == HinweisErgebnisZweiteOption)
                    {
                        SetKilometerStand(calculatedKilometerGesamt);
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        private bool IsEditedTankbeleg(VDAutoBenzin belegToCheck)
        {
            // A null id means a new receipt, so no stored receipt counts as the edited one.
            if (EditedTankbelegId == null)
                return false;
            return belegToCheck.VDAutoBenzinID == EditedTankbelegId.Value;
        }

        /// <summary>
        /// ueberprueft ob man den trip noch hochrechnen muss
        /// </summary>
        /// <param name="next"></param>
        /// <returns></returns>
        private bool CheckTrip(VDAutoBenzin next)
        {
            // True when either the reading or the reading plus the next trip exceeds the next
            // receipt's total.
            if (CheckKilometerstand(next))
            {
                return true;
            }

            if (CheckTageskilometer(next))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// checkt ob der angegebene Kilometerstand passend ist
        /// </summary>
        /// <param name="next"></param>
        /// <returns></returns>
        private bool CheckKilometerstand(VDAutoBenzin next)
        {
            // A lifted comparison: a next receipt without a total never triggers.
            if (KilometerStand > next.KilometerGesamt)
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// ueberprueft ob die eingegebenen tageskilometer ausreichen
        /// </summary>
        /// <param name="next"></param>
        /// <returns></returns>
        private bool CheckTageskilometer(VDAutoBenzin next)
        {
            // The next trip must fit between this reading and the next total. For example, 10,500
            // + 300 = 10,800 > 10,700 triggers, offering trip 200 or total 10,800.
            if (next.Trip + KilometerStand > next.KilometerGesamt)
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// passt die tageskilometer an
        /// </summary>
        /// <param name="next"></param>
        private void TageskilometerAnpassen(VDAutoBenzin next)
        {
            KilometerAnpassen(next, true);
        }

        /// <summary>
        /// passt den gesamtkilometer an
        /// </summary>
        /// <param name="next"></param>
        private void GesamtKilometerAnpassen(VDAutoBenzin next)
        {
            KilometerAnpassen(next, false);
        }

        /// <summary>
        /// passt die kilometer anhand des parameters an
        /// </summary>
        /// <param name="next"></param>
        /// <param name="changeTrip"></param>
        private void KilometerAnpassen(VDAutoBenzin next, bool changeTrip)
        {
            if (SelectedFahrzeug.VDAutoBenzins.Any())
            {
                // The receipt being edited is excluded, and the list starts at the next receipt
                // found by CheckReihenfolge.
                var nextList = SelectedFahrzeug.VDAutoBenzins
                    .OrderBy(t => t.Tankdatum)
                    .Where(t => t.Tankdatum >= next.Tankdatum && t.VDAutoBenzinID != EditedTankbelegId).ToList();
                var firstTankbeleg = nextList.FirstOrDefault();
                decimal? lastKilometerGesamt = null;
                // Falls derzeit definierte Kilometer über dem ersten Tankbeleg liegen, müssen wir mit den Kilometern des ersten Tankbelegs anfangen.
                if (Tankdatum <= firstTankbeleg?.Tankdatum)
                {
                    // The starting reference for CheckIfKonsistent is this reading only when this
                    // receipt is not dated after the first listed one; otherwise it stays null.
                    lastKilometerGesamt = KilometerStand;
                }
                // diff carries the total of the previous receipt in the chain, starting with this
                // reading.
                var diff = KilometerStand;
                foreach (VDAutoBenzin b in nextList)
                {
                    // The chain stops at the first receipt that CheckIfKonsistent accepts, so
                    // later receipts keep their values.
                    if (CheckIfKonsistent(b.Trip ?? 0, b.KilometerGesamt ?? 0, lastKilometerGesamt))
                        break;
                    if (changeTrip)
                        b.Trip = b.KilometerGesamt - diff;
                    else
                        b.KilometerGesamt = diff + b.Trip;
                    diff = b.KilometerGesamt ?? 0;
                    lastKilometerGesamt = b.KilometerGesamt;
                }

                // Consumption values of the vehicle's receipts are recalculated after odometer
                // changes.
                CalcEngine.RecalcAllLiterPro100(SelectedFahrzeug.VDAutoTypID);
            }
        }
        #endregion private Methoden

        #region DALArbeit

        /// <summary>
        /// Konten besorgen
        /// </summary>
        private void SetKonten()
        {
            // Only accounts with KontoAktiv set to true can be chosen.
            KontoCollection = DataProviderContainer.DefaultUnitOfWork.GetRepository<Konto>().Where(k => k.KontoAktiv == true);
        }

        /// <summary>
        /// Kategorien besorgen
        /// </summary>
        private void SetKategorien()
        {
            // Loads the category tree whose id matches CategoryTrees.Kategorien; null when none is
            // found.
            Baum = DataProviderContainer.DefaultUnitOfWork.GetRepository<Baum>().FirstOrDefault(b => b.BaumID == (int)CategoryTrees.Kategorien);
        }

        #endregion DALArbeit
    }
}
