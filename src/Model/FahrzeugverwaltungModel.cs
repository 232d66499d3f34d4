/*
 * Manages vehicles and fuel receipts: it builds the summary figures the view shows, runs the add
 * and edit dialogs, and writes changes through the shared default unit of work. Init must run
 * first, because it stores the Unity container that resolves the named popup services and it loads
 * both repositories that nearly every other method reads. GetFahrzeugverwaltungCollectedData fills
 * basic vehicle data, then aggregates either the selected receipts or, for a single selection, all
 * earlier receipts, and finally hands everything to FahrzeugVerwaltungCalcEngine. Receipts can
 * also come from Mobse through CreateFromMobse, which shares CreateTankbeleg, AssignTankstelle and
 * the optional booking path with the manual dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rendazo.ApplicationModel.Services;
using Rendazo.MeinGeld.DatabaseAccess.RepositoryInterfaces;
using Rendazo.MeinGeld.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.Dialog;
using Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.Report;
using Rendazo.MeinGeld.Services;
using Rendazo.MeinGeld.Services.Auswertung;
using Rendazo.MeinGeld.Services.Base.Enums;
using Rendazo.MeinGeld.Services.Configurations;
using Rendazo.MeinGeld.Services.Export;
using Rendazo.MeinGeld.Services.FileAccess;
using Rendazo.MeinGeld.Services.Interface;
using Rendazo.MeinGeld.Services.LicenseAccess;
using Rendazo.MeinGeld.Services.PocoEntities;
using Rendazo.MeinGeld.Services.Dialogs.PrintPreview;
using Rendazo.MeinGeld.Services.Interfaces;
using Rendazo.MeinGeld.Services.PocoEntitiesInterfaces;
using Unity;
using DevExpress.XtraPrinting;
using Rendazo.MeinGeld.Services.Hinweise;
using System.Diagnostics;
using Rendazo.Utils.Classes;
using System.IO;
using Rendazo.Utils.Interfaces;
using Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.ViewModel;

namespace Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.Model
{
    ///<summary>Die Model-Klasse für die Fahrzeugverwaltung.
    /// <para>Remarks: Sie enthält u.a. Datenbankzugriffe.</para></summary>
    public class FahrzeugverwaltungModel : ITankbelegErfassung
    {
        /// <summary>
        /// Set only by Init; every dialog method resolves its popup service from it, so calling one
        /// before Init fails.
        /// </summary>
        private IUnityContainer _container;
        ///<summary>Repository für den Zugriff auf Fahrzeug Daten.</summary>
        public IEntityRepository<VDAutoTyp> FahrzeugRepository { get; set; }
        ///<summary>Repository für den Zugriff auf Tankbeleg Daten.</summary>
        public IEntityRepository<VDAutoBenzin> TankbelegRepository { get; set; }

        ///<summary>Initialisiert die Klasse.</summary>
        public void Init(IUnityContainer container)
        {
            // The container is stored before the repositories are loaded; the repository setters
            // themselves use DataProviderContainer, not this container.
            _container = container;
            SetFahrzeugRepository();
            SetTankbelegRepository();
        }

        ///<summary>Gibt die von der GUI benötigten kombinierten Daten zurück.</summary>
        public FahrzeugverwaltungCollectedData GetFahrzeugverwaltungCollectedData(List<VDAutoBenzin> selectedBenzinBelege, VDAutoTyp fahrzeug, Services.PocoEntities.Waehrung hauswaehrung)
        {
            // The result always carries the house currency, even when it is returned early with no
            // vehicle or no selection.
            var fahrzeugverwaltungCollectedData = new FahrzeugverwaltungCollectedData(hauswaehrung);
            if (fahrzeug == null) return fahrzeugverwaltungCollectedData;
            fahrzeugverwaltungCollectedData = FillBasicData(fahrzeug, selectedBenzinBelege, fahrzeugverwaltungCollectedData);
            // With no selection, only the vehicle name and description from FillBasicData are
            // filled, and the calc engine is not called.
            if ((selectedBenzinBelege == null) || (!selectedBenzinBelege.Any())) return fahrzeugverwaltungCollectedData;
            // More than one receipt aggregates exactly the selection; a single receipt aggregates
            // every receipt of the vehicle up to its date. For receipts dated Jan 5, Feb 3 and Mar
            // 1, selecting Feb 3 sums Jan 5 and Feb 3.
            if (selectedBenzinBelege.Count() > 1)
            {
                fahrzeugverwaltungCollectedData = GetCollectedDataForMoreSelected(selectedBenzinBelege, fahrzeugverwaltungCollectedData);
            }
            else
            {
                fahrzeugverwaltungCollectedData = GetCollectedDataForOneSelected(selectedBenzinBelege[0], fahrzeugverwaltungCollectedData, fahrzeug);
            }

            var calcEngine = new FahrzeugVerwaltungCalcEngine();
            // The calc engine gets the selection, the partly filled data and every receipt of this
            // vehicle, regardless of date.
            var filteredBelege = TankbelegRepository.Where(c => c.FahrzeugID == fahrzeug.VDAutoTypID).ToList();
            fahrzeugverwaltungCollectedData = calcEngine.GetKostenUndVerbrauchProHundertKm(selectedBenzinBelege, fahrzeugverwaltungCollectedData, filteredBelege);
            return fahrzeugverwaltungCollectedData;
        }

        /// <summary>
        /// Copies the vehicle name and description. With exactly one selected receipt it also
        /// copies Trip, Liter, gesamteur as Rechnungsbetrag, LiterPreis and Notiz, and each null
        /// number becomes 0.
        /// </summary>
        private FahrzeugverwaltungCollectedData FillBasicData(VDAutoTyp fahrzeug, List<VDAutoBenzin> selectedData, FahrzeugverwaltungCollectedData fahrzeugverwaltungCollectedData)
        {
            if (fahrzeug == null) return fahrzeugverwaltungCollectedData;
            fahrzeugverwaltungCollectedData.Fahrzeug = fahrzeug.Name;
            fahrzeugverwaltungCollectedData.Beschreibung = fahrzeug.Beschreibung;

            if ((selectedData != null) && (selectedData.Any()))
            {
                if (selectedData.Count() == 1)
                {
                    fahrzeugverwaltungCollectedData.Trip = selectedData[0].Trip.GetValueOrDefault();
                    fahrzeugverwaltungCollectedData.Liter = selectedData[0].Liter.GetValueOrDefault();
                    fahrzeugverwaltungCollectedData.Rechnungsbetrag = selectedData[0].gesamteur.GetValueOrDefault();
                    fahrzeugverwaltungCollectedData.Preis = selectedData[0].LiterPreis.GetValueOrDefault();
                    fahrzeugverwaltungCollectedData.Notiz = selectedData[0].Notiz;
                }
            }

            return fahrzeugverwaltungCollectedData;
        }

        /// <summary>
        /// Holt alle Belege die vor oder am Datum des selektierten Tankbelegs liegen 
        /// und berechneten gesammelten Daten für die angezeigten Belege
        /// </summary>
        private FahrzeugverwaltungCollectedData GetCollectedDataForOneSelected(VDAutoBenzin selectedBenzin, FahrzeugverwaltungCollectedData fahrzeugverwaltungCollectedData, VDAutoTyp fahrzeug)
        {
            // Without a repository the data is returned unchanged, so the totals stay at whatever
            // the constructor set.
            if (TankbelegRepository == null) return fahrzeugverwaltungCollectedData;
            // The <= keeps the selected receipt itself and any other receipt on the same date. A
            // null Tankdatum on either side makes the comparison false, so such receipts are left
            // out.
            var filteredBelege = TankbelegRepository.Where(c => c.FahrzeugID == fahrzeug.VDAutoTypID && c.Tankdatum <= selectedBenzin.Tankdatum).ToList();
            if (!filteredBelege.Any()) return fahrzeugverwaltungCollectedData;
            fahrzeugverwaltungCollectedData = GetCollectedDataForMoreSelected(filteredBelege, fahrzeugverwaltungCollectedData);
            return fahrzeugverwaltungCollectedData;
        }

        /// <summary>
        /// Berechnet die gesammelten Daten für mehrere angezeigten Belege
        /// </summary>
        private FahrzeugverwaltungCollectedData GetCollectedDataForMoreSelected(List<VDAutoBenzin> selectedBenzinBelege, FahrzeugverwaltungCollectedData fahrzeugverwaltungCollectedData)
        {
            if (selectedBenzinBelege == null || selectedBenzinBelege.Any() == false) return fahrzeugverwaltungCollectedData;
            var calcEngine = new FahrzeugVerwaltungCalcEngine();

            // Five parallel lists, one entry per receipt, each null value taken as 0, so every
            // receipt counts in every total.
            var literList = new List<decimal>();
            var ausgabenList = new List<decimal>();
            var tripList = new List<decimal>();
            var preisProLiterList = new List<decimal>();
			var gesamtPreisList = new List<decimal>();
            foreach (var beleg in selectedBenzinBelege)
            {
                literList.Add(beleg.Liter.GetValueOrDefault());
                // Gesamtausgaben is summed from GesamtPreis, while the single receipt view in
                // FillBasicData shows gesamteur.
                ausgabenList.Add(beleg.GesamtPreis.GetValueOrDefault());
                tripList.Add(beleg.Trip.GetValueOrDefault());
                preisProLiterList.Add(beleg.LiterPreis.GetValueOrDefault());
				// Recomputed as LiterPreis times Liter rather than read from GesamtPreis: 40 l at
				// 1.80 gives 72.00, and 20 l at 1.50 gives 30.00.
				var gesamtPreis = beleg.LiterPreis.GetValueOrDefault() * beleg.Liter.GetValueOrDefault();
				gesamtPreisList.Add(gesamtPreis);
			}

            fahrzeugverwaltungCollectedData.Gesamtliter = calcEngine.BerechneGesamt(literList);
            fahrzeugverwaltungCollectedData.Gesamtausgaben = calcEngine.BerechneGesamt(ausgabenList);
            fahrzeugverwaltungCollectedData.Gesamtstrecke = calcEngine.BerechneGesamt(tripList);
            fahrzeugverwaltungCollectedData.MaxPreisProLiter = calcEngine.GetMaxPreisProLiter(preisProLiterList);
            fahrzeugverwaltungCollectedData.MinPreisProLiter = calcEngine.GetMinPreisProLiter(preisProLiterList);
			// Gesamtliter must be set first because it is passed in here; for the two receipts
			// above the list holds 72 and 30 and Gesamtliter is the sum of 40 and 20.
			fahrzeugverwaltungCollectedData.DurchschnittspreisProLiter = calcEngine.GetDurchschnittspreisProLiter(gesamtPreisList, fahrzeugverwaltungCollectedData.Gesamtliter);

			return fahrzeugverwaltungCollectedData;
        }

        ///<summary>Fügt ein neues leeres Fahrzeug hinzu.</summary>
        public VDAutoTyp CreateNewFahrzeug()
        {
            // Named registration; the tankbeleg methods resolve a different name,
            // "TankbelegDialog".
            var popupService = _container.Resolve<IPopupService>("FahrzeugDialog");

            var popupArgs = new PopupArgs("Neues Fahrzeug")
            {
                CanResize = false,
                Icon = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri("pack://application:,,,/MG_MAINICON.ico"))
            };

            // The view model is disposed when the dialog closes, so its data must be copied out
            // inside the using block.
            using (var fahrzeugDialogViewModel = new FahrzeugDialogViewModel())
            {
                var result = popupService.ShowViewModelInDialog(fahrzeugDialogViewModel, popupArgs);
                // ShowViewModelInDialog yields a nullable result; only an explicit true creates
                // anything, so a cancelled or closed dialog adds nothing to the unit of work.
                if (result == true)
                {
                    // A new vehicle is always active. Dialog data is assigned before Add, then
                    // Save writes it.
                    var newFahrzeug = GetNewFahrzeug();
                    newFahrzeug.Inactive = false;
                    fahrzeugDialogViewModel.AssignData(newFahrzeug);
                    FahrzeugRepository.Add(newFahrzeug);
                    Save();

                    return newFahrzeug;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Prefills the dialog from the vehicle; AssignData and Save run only on confirmation.
        /// </summary>
        public void EditFahrzeug(VDAutoTyp fahrzeug)
        {
            var popupService = _container.Resolve<IPopupService>("FahrzeugDialog");

            var popupArgs = new PopupArgs("Fahrzeug bearbeiten")
            {
                CanResize = false,
                Icon = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri("pack://application:,,,/MG_MAINICON.ico"))
            };

            using (var fahrzeugDialogViewModel = new FahrzeugDialogViewModel())
            {
                fahrzeugDialogViewModel.SetData(fahrzeug);

                var result = popupService.ShowViewModelInDialog(fahrzeugDialogViewModel, popupArgs);
                if (result == true)
                {
                    fahrzeugDialogViewModel.AssignData(fahrzeug);
                    Save();
                }
            }
        }

        ///<summary>Toggled die Aktivität des selektierten Fahrzeugs.</summary>
        public void ToggleFahrzeugActivity(VDAutoTyp fahrzeug)
        {
            if (fahrzeug == null) return;

            // Flips the flag and saves at once, so two calls restore the previous state.
            fahrzeug.Inactive = !fahrzeug.Inactive;
            Save();
        }

        /// <summary>Die ID des Fahrzeugs, der in der Fahrzeugverwaltung angezeigt wird.</summary>
        public static int SelectedFahrzeugId
        {
            // Stored per user under the FahrzeugVerwaltung section; 1 is returned when nothing is
            // stored. Being static, it is shared by all instances.
            get { return Config.GetIntProperty("FahrzeugVerwaltung", "SelectedFahrzeugID", 1); }
            set { Config.SetProperty(Config.Scope.User, "FahrzeugVerwaltung", "SelectedFahrzeugID", value); }
        }

        /// <summary>Setzt in die dafür bestimmte Property das als Parameter übergene Fahrzeug als SelectedFahrzeug.</summary>
        /// <param name="selectedFahrzeug">Das Fahrzeug das als SelectedFahrzeug gesetzt werden soll.</param>
        public void SetSelectedFahrzeug(VDAutoTyp selectedFahrzeug)
        {
            // The setter runs once for each repository entry with the same ID. When none matches,
            // the stored ID stays as it was, yet Save still runs.
            if (selectedFahrzeug != null)
            {
                foreach (var fahrzeug in FahrzeugRepository.GetAll().Where(c => c.VDAutoTypID == selectedFahrzeug.VDAutoTypID))
                {
                    SelectedFahrzeugId = fahrzeug.VDAutoTypID;
                }
                Save();
            }
        }

        ///<summary>Löscht das Fahrzeug.</summary>
        public void DeleteFahrzeug(VDAutoTyp fahrzeug)
        {
            // Deletes and saves immediately; no liter per 100 km recalculation is done here,
            // unlike DeleteTankbeleg.
            FahrzeugRepository.Delete(fahrzeug);
            Save();
        }

        ///<summary>Fügt einen neuen VDAutobenzinbeleg hinzu.</summary>
        public VDAutoBenzin CreateNewTankbeleg(VDAutoTyp fahrzeug)
        {
            var popupService = _container.Resolve<IPopupService>("TankbelegDialog");

            var popupArgs = new PopupArgs("Neuer Tankbeleg")
            {
                CanResize = false,
                Icon = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri("pack://application:,,,/MG_MAINICON.ico"))
            };

            // CreateAndSaveTankbeleg is handed to the view model as a delegate, and on
            // confirmation it is also called directly below.
            using (var tankbelegDialogViewModel = new TankbelegDialogViewModel(isNew: true, forMobse: false, CreateAndSaveTankbeleg))
            {
                // The dialog receives the full vehicle list and preselects the given vehicle.
                tankbelegDialogViewModel.Init(FahrzeugRepository.GetAll(), fahrzeug);
                var result = popupService.ShowViewModelInDialog(tankbelegDialogViewModel, popupArgs);
                if (result == true)
                {
                    return CreateAndSaveTankbeleg(tankbelegDialogViewModel);
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Order matters here: the receipt is built (with station and optional booking), added to
        /// the repository, its liter per 100 km is calculated, and only then is everything saved in
        /// one Save.
        /// </summary>
        private VDAutoBenzin CreateAndSaveTankbeleg(TankbelegDialogViewModel tankbelegDialogViewModel)
        {
            var newTankBeleg = CreateTankbeleg(tankbelegDialogViewModel);
            TankbelegRepository.Add(newTankBeleg);
            var calcEngine = new FahrzeugVerwaltungCalcEngine();
            calcEngine.CalcLiterPro100(newTankBeleg);
            Save();

            return newTankBeleg;
        }

        /// <summary>Bearbeitet einen VDAutobenzinbeleg.</summary>
        public void EditTankbeleg(VDAutoBenzin tankbeleg)
        {
            // A null receipt returns before any dialog is shown.
            if (tankbeleg == null) return;

            var popupService = _container.Resolve<IPopupService>("TankbelegDialog");

            var popupArgs = new PopupArgs("Tankbeleg bearbeiten")
            {
                CanResize = false,
                Icon = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri("pack://application:,,,/MG_MAINICON.ico"))
            };

            // Positional arguments: not new and not from Mobse, with no save delegate, so saving
            // happens only below.
            using (var tankbelegDialogViewModel = new TankbelegDialogViewModel(false, false))
            {
                tankbelegDialogViewModel.Init(FahrzeugRepository.GetAll(), tankbeleg.VDAutoTyp);
                // The existing receipt ID and the flag true go to the dialog, whereas
                // CreateFromMobse passes -1 and false.
                tankbelegDialogViewModel.SetData(tankbeleg, tankbeleg.VDAutoBenzinID, true);
                var result = popupService.ShowViewModelInDialog(tankbelegDialogViewModel, popupArgs);
                if (result == true)
                {
                    // The edit path writes back data, station and notes, then recalculates, but
                    // never creates a booking even if the dialog offers one.
                    tankbelegDialogViewModel.AssignData(tankbeleg);
                    AssignTankstelle(tankbelegDialogViewModel, tankbeleg);
                    tankbeleg.Notiz = tankbelegDialogViewModel.Notizen;
                    var calcEngine = new FahrzeugVerwaltungCalcEngine();
                    calcEngine.CalcLiterPro100(tankbeleg);
                    Save();
                }
            }
        }

        /// <summary>Löscht einen VDAutoBenzinbelege.</summary>
        public void DeleteTankbeleg(IEnumerable<VDAutoBenzin> tankbelege)
        {
            // The input is materialized once, so it is enumerated a single time and the vehicle
            // IDs are read before the receipts are deleted.
            var belegListe = tankbelege.ToList();
            // A receipt without a vehicle maps to -1 and is skipped below. One ID is kept per
            // receipt, so deleting three receipts of one vehicle recalculates it three times.
            var fahrzeugIdList = belegListe.Select(p => p.FahrzeugID ?? -1).ToList();

            foreach (var beleg in belegListe)
            {
                TankbelegRepository.Delete(beleg);
            }

            var calcEngine = new FahrzeugVerwaltungCalcEngine();
            foreach (var id in fahrzeugIdList.Where(id => id > -1))
            {
                // Recalculation runs after all deletions, so the remaining receipts of the vehicle
                // are the ones it sees.
                calcEngine.RecalcAllLiterPro100(id);
            }

            Save();
        }

        ///<summary>Markiert die selektierten Daten in der Tabelle TankbelegDaten.</summary>
        public void MarkDaten(Kennzeichnung kennzeichnung, IEnumerable<VDAutoBenzin> selectedEntities)
        {
            // A null selection returns without saving; an empty one still calls Save.
            if (selectedEntities == null) return;

            foreach (var tankbeleg in selectedEntities)
            {
                tankbeleg.Kennzeichnung = kennzeichnung;
            }

            Save();
        }

        ///<summary>Exportiert die Tankbelege nach Excel oder Pdf.</summary>
        public void Export(bool pdf, IEnumerable<VDAutoBenzin> tankbelege, IEnumerable<IPrintableGridItem> printableGridItems, VDAutoTyp fahrzeug)
        {
            // Only PDF asks for a target file here; the Excel path leaves fileName empty and lets
            // ExportHelper handle the output.
            var fileExtension = pdf ? ".pdf" : ".xls";
            var fileFilter = pdf ? "Pdf Arbeitsmappe (*.pdf)|*.pdf" : "Excel 97-2003 Arbeitsmappe (*.xls)|*.xls";
            var fileName = string.Empty;

            if (pdf)
            {
                fileName = FileDialog.Save(fileExtension, fileFilter);
            }

            if (pdf)
            {
                // Cancelling the PDF file dialog yields an empty name and ends the export before
                // the report is built.
                if (string.IsNullOrEmpty(fileName)) return;
            }

            // Both sequences are materialized into lists before the report is built from them.
            var printReportViewModel = new PrintReportViewModel(tankbelege.ToList(), printableGridItems.ToList());
            using (var report = new TankbelegReport(printReportViewModel, fahrzeug))
            {
                if (pdf)
                {
                    report.ExportToPdf(fileName);
                    // After the PDF is written, the user is asked whether to open it; any answer
                    // other than Ja ends the export.
                    var res = HinweisProvider.Show(HinweisKonstanten.HErstelltesDokumentOeffnen);

                    if (res == HinweisProvider.Ja)
                    {
                        try
                        {
                            // A missing file shows a message with the file name; any other failure
                            // is only logged, so the export itself still counts as done.
                            Process.Start(fileName);
                        }
                        catch (FileNotFoundException)
                        {
                            HinweisProvider.Show(HinweisKonstanten.HFehlerDateiOeffnen, fileName);
                        }
                        catch (Exception exception)
                        {
                            DefaultLogging.Log(exception);
                        }
                    }
                }
                else
                {
                    var exportHelper = new ExportHelper();
                    exportHelper.ExportToExcel(report);
                }
            }
        }

        ///<summary>Speichert die Änderungen.</summary>
        protected virtual void Save()
        {
            // Commits every pending change of the shared default unit of work, not only the
            // changes made by this class. It is virtual, so a derived class can replace it.
            DataProviderContainer.DefaultUnitOfWork.Save();
        }

        ///<summary>Holt das Repository der Fahrzeugtypdaten aus dem UnitOfWork.</summary>
        protected virtual void SetFahrzeugRepository()
        {
            // Virtual so a derived class can supply another repository; Init calls it.
            FahrzeugRepository = DataProviderContainer.DefaultUnitOfWork.GetRepository<VDAutoTyp>();
        }

        ///<summary>Holt das Repository der Tankbelegdaten aus dem UnitOfWork.</summary>
        protected virtual void SetTankbelegRepository()
        {
            TankbelegRepository = DataProviderContainer.DefaultUnitOfWork.GetRepository<VDAutoBenzin>();
        }

        ///<summary>Erzeugt einen neuen Tankbeleg.</summary>
        private VDAutoBenzin CreateTankbeleg(TankbelegDialogViewModel tankbelegDialog)
        {
            // The station is assigned first, so the booking below can link that address and use
            // its name as recipient.
            var newTankbeleg = GetNewTankbeleg();
            tankbelegDialog.AssignData(newTankbeleg);
            var tankstelle = AssignTankstelle(tankbelegDialog, newTankbeleg);
            // A booking and the rule run happen only when the dialog's BuchungErzeugen is set;
            // otherwise only the receipt is created.
            if (tankbelegDialog.BuchungErzeugen)
            {
                var buchung = CreateBooking(tankbelegDialog, newTankbeleg, tankstelle);
                ApplyRules(buchung, DataProviderContainer.DefaultUnitOfWork);
            }
            return newTankbeleg;
        }

        /// <summary>Erzeugt eine Buchung mit Referenz auf den Tankbeleg und den Tankstellen-Adresseintrag.</summary>
        /// <param name="tankbelegDialog">Der TankbelegDialogViewModel aus dem die benötigten Daten geholt werden sollen.</param>
        /// <param name="tankbeleg">Der VDAutoBenzin aus dem die benötigten Daten geholt werden sollen.</param>
        /// <param name="adresse">Die Tankstelle aus der Adresstabelle die mit der Buchung verknüpft werden soll.</param>
        private Buchung CreateBooking(TankbelegDialogViewModel tankbelegDialog, VDAutoBenzin tankbeleg, Adresse adresse)
        {
            var buchung = GetNewBuchung();
            buchung.Konto = tankbelegDialog.SelectedKonto;
            // Booking date and value date come from the account, based on the fuel date, or today
            // when the fuel date is missing.
            buchung.Buchungsdatum = buchung.Konto.GetNextBuchungsdatum(tankbeleg.Tankdatum ?? DateTime.Today);
            buchung.Valuta = buchung.Konto.GetNextValuta(tankbeleg.Tankdatum ?? DateTime.Today);
            if (adresse != null)
            {
                buchung.Adresse = adresse;
                buchung.Empfaenger = adresse.SpeichernUnter;
            }
            buchung.Vorgang = "Ausgabe";
            if (tankbelegDialog.SelectedKategorie != null)
                buchung.SetCategoryRelatedData(tankbelegDialog.SelectedKategorie, useCategory: true);
            // With no category set, KategorieID1 is forced to 0.
            if (buchung.Kategorie1 == null)
                buchung.KategorieID1 = 0;
           buchung.Verwendungszweck = tankbelegDialog.SelectedFahrzeug == null  ? "" : tankbelegDialog.SelectedFahrzeug.Name;
            buchung.Kurs = 1;
            // Unary minus binds before ??: gesamteur 72.00 gives -72.00 as an expense, and a null
            // gesamteur gives 0.
            buchung.Betrag = -tankbeleg.gesamteur ?? 0;
            var type = BuchungsTyp.Girokonto;
            // Girokonto is the default booking type; offline accounts get Offline instead.
            if (buchung.Konto != null && buchung.Konto.IsOfflineKonto)
                type = BuchungsTyp.Offline;
            buchung.Legitimiert = true;
            buchung.BuchungstypEnum = type;
            buchung.ArtEnum = Buchungsart.Vorgabe;
            // House currency amounts are derived after Betrag and Kurs 1 are set, so this call
            // must follow them.
            buchung.SetHauswaehrungsBetraege();
            // The booking is added to its own repository and linked to the receipt; both are
            // written by the caller's later Save.
            DataProviderContainer.DefaultUnitOfWork.GetRepository<Buchung>().Add(buchung);

            tankbeleg.Buchung = buchung;

            if (buchung.Konto != null)
                buchung.Konto.CalculateAccountBalance(false);

            return buchung;
        }

        /// <summary>
        /// Ruft, falls die Regeln für die aktuelle Produktstufe verfügbar sind, die Regeln für die übergebene Buchung auf.
        /// </summary>
        /// <param name="booking">Buchung auf die die Regeln angewendet werden sollen.</param>
        /// <param name="unitOfWork">Die UnitOfWork über welche die Transaktion laufen soll.</param>
        private void ApplyRules(Buchung booking, IUnitOfWork unitOfWork)
        {
            if (booking == null) return;
            // Rules run only when the license feature Regeln is allowed; otherwise the booking
            // stays as created.
            if (LicenseService.ProduktConfig.Features.IsAllowed(BasicFeatures.Regeln) == false) return;
            // The rule manager takes an untyped argument list: a one element booking list, the
            // unit of work and false, in that order.
            var arg = new ArrayList { new List<Buchung> { booking }, unitOfWork, false };

            var umbucher = DataProviderContainer.Resolve<IRuleManager>();
            // An explicit cast throws if the resolved rule manager lacks IUmbuchungChecker, so the
            // null check below only covers a null resolve.
            var checker = (IUmbuchungChecker)umbucher;
            if (checker != null)
                checker.Execute(arg);
        }

        private Adresse AssignTankstelle(TankbelegDialogViewModel tankbelegDialog, VDAutoBenzin tankbeleg)
        {
            // Without a station name the receipt's station fields stay unchanged and null is
            // returned, so no address is linked to the booking.
            if (string.IsNullOrEmpty(tankbelegDialog.Tankstelle?.SpeichernUnter))
                return null;

            // An address not yet attached to any unit of work is added to the default address
            // repository, so it is stored with the next Save.
            if (tankbelegDialog.Tankstelle.UnitOfWork == null)
            {
                var addressRepository = DataProviderContainer.DefaultUnitOfWork.GetRepository<Adresse>();
                addressRepository.Add(tankbelegDialog.Tankstelle);
            }

            tankbeleg.TankstelleID = tankbelegDialog.Tankstelle.AdresseID;
            // Name and ID are both copied, so the receipt keeps the station name as text as well
            // as the reference.
            tankbeleg.SetTankstelleSafe(tankbelegDialog.Tankstelle.SpeichernUnter);
            return tankbelegDialog.Tankstelle;
        }

        /// <summary>
        /// Entities are created through the default unit of work when one exists; otherwise a plain
        /// detached instance is returned.
        /// </summary>
        private VDAutoTyp GetNewFahrzeug()
        {
            if (DataProviderContainer.DefaultUnitOfWork != null)
            {
                return DataProviderContainer.DefaultUnitOfWork.CreateObject<VDAutoTyp>();
            }

            return new VDAutoTyp();
        }

        private VDAutoBenzin GetNewTankbeleg()
        {
            if (DataProviderContainer.DefaultUnitOfWork != null)
            {
                return DataProviderContainer.DefaultUnitOfWork.CreateObject<VDAutoBenzin>();
            }

            return new VDAutoBenzin();
        }

        private Buchung GetNewBuchung()
        {
            if (DataProviderContainer.DefaultUnitOfWork != null)
                return DataProviderContainer.DefaultUnitOfWork.CreateObject<Buchung>();

            return new Buchung();
        }

        /// <summary>
        /// Erzeugt einen Tankbeleg von Mobse
        /// </summary>
        public bool CreateFromMobse(ITankbeleg tankbeleg)
        {
            // Every exception in this method is logged and reported as false, so the caller only
            // learns whether a receipt was created.
            try
            {
                var popupService = _container.Resolve<IPopupService>("TankbelegDialog");

                var popupArgs = new PopupArgs("Neuer Tankbeleg")
                {
                    CanResize = false,
                    Icon = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri("pack://application:,,,/MG_MAINICON.ico"))
                };
                // The Mobse receipt must name an existing vehicle; if not, no dialog opens and
                // false is returned.
                var fahrzeug = FahrzeugRepository.FirstOrDefault(f => f.VDAutoTypID == tankbeleg.FahrzeugID);
                if (fahrzeug == null) return false;
                using (var tankbelegDialogViewModel = new TankbelegDialogViewModel(isNew: true, forMobse: true))
                {
                    tankbelegDialogViewModel.Init(FahrzeugRepository.GetAll(), fahrzeug);
                    // The incoming object is changed in place: 72.345 becomes 72.35, since
                    // midpoints round away from zero.
                    if (tankbeleg.GesamtPreis.HasValue)
                        tankbeleg.GesamtPreis = Math.Round(tankbeleg.GesamtPreis.Value, 2, MidpointRounding.AwayFromZero);
                    // -1 and false are passed to SetData for a receipt that has no stored ID yet.
                    tankbelegDialogViewModel.SetData(tankbeleg, -1, false);
                    var result = popupService.ShowViewModelInDialog(tankbelegDialogViewModel, popupArgs);
                    if (result == true)
                    {
                        // Same creation steps as CreateAndSaveTankbeleg except Save: this path
                        // does not call Save, so the new receipt and any booking stay pending in
                        // the unit of work.
                        var newTankBeleg = CreateTankbeleg(tankbelegDialogViewModel);
                        TankbelegRepository.Add(newTankBeleg);
                        var calcEngine = new FahrzeugVerwaltungCalcEngine();
                        calcEngine.CalcLiterPro100(newTankBeleg);
                        // Subscribers are told about the new receipt; if no list container is
                        // resolved, nothing is published.
                        DataProviderContainer.Resolve<ISubscriberListContainer>()?.Publish(new UpdateListArg
                        { CurrentBeleg = newTankBeleg});

                        return true;
                    }
                    // A cancelled dialog returns false and adds nothing.
                    return false;
                }
            }

            catch (Exception ex)
            {
                DefaultLogging.Log(ex);
                return false;
            }
        }
    }
}
