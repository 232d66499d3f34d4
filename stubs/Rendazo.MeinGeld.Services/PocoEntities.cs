// Stand-in for the MeinGeld host's entities (Rendazo.MeinGeld.Services.PocoEntities): vehicles, fuel receipts, bookings and what they refer to.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Rendazo.MeinGeld.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.MeinGeld.Services.Base.Enums;
using Rendazo.MeinGeld.Services.PocoEntitiesInterfaces;

namespace Rendazo.MeinGeld.Services.PocoEntitiesInterfaces
{
    /// <summary>Ein Tankbeleg, wie ihn die Fahrzeugverwaltung oder die mobile App liefert.</summary>
    public interface ITankbeleg
    {
        int? FahrzeugID { get; set; }

        DateTime? Tankdatum { get; set; }

        decimal? KilometerGesamt { get; set; }

        decimal? Trip { get; set; }

        decimal? Liter { get; set; }

        decimal? GesamtPreis { get; set; }

        decimal? LiterPreis { get; set; }

        bool? Vollgetankt { get; set; }

        int? KraftstoffArt { get; set; }

        string Notiz { get; set; }
    }
}

namespace Rendazo.MeinGeld.Services.PocoEntities
{
    /// <summary>Basis der Entitäten; UnitOfWork ist gesetzt, sobald die Entität einem Repository hinzugefügt wurde.</summary>
    public abstract class PocoBase : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public IUnitOfWork UnitOfWork { get; set; }

        /// <summary>Nach dem Speichern: jeder Wert kann sich geändert haben, gebundene Ansichten lesen neu.</summary>
        internal void OnSaved()
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(string.Empty));
        }

        protected internal virtual void OnDeleted()
        {
        }
    }

    public class VDAutoTyp : PocoBase
    {
        public int VDAutoTypID { get; set; }

        public string Name { get; set; }

        public string Beschreibung { get; set; }

        public bool Inactive { get; set; }

        public int? HerstellerID { get; set; }

        public string Hersteller { get; set; }

        public int? ModellID { get; set; }

        public string Modell { get; set; }

        public int? Hubraum { get; set; }

        public int? Baujahr { get; set; }

        public int? KW { get; set; }

        public int? PS { get; set; }

        public int? Getriebe { get; set; }

        public decimal? FahrleistungPA { get; set; }

        public decimal? Kilometerstand { get; set; }

        public DateTime? Kaufdatum { get; set; }

        public ObservableCollection<VDAutoBenzin> VDAutoBenzins { get; } = new ObservableCollection<VDAutoBenzin>();

        /// <summary>Mit dem Fahrzeug werden seine Tankbelege gelöscht.</summary>
        protected internal override void OnDeleted()
        {
            foreach (var beleg in VDAutoBenzins.ToList())
            {
                UnitOfWork?.GetRepository<VDAutoBenzin>().Delete(beleg);
            }
        }

        public override string ToString() => Name;
    }

    /// <summary>Ein Tankbeleg. Gleiche gespeicherte Werte unter zwei Namen teilen sich ein Feld.</summary>
    public class VDAutoBenzin : PocoBase, ITankbeleg
    {
        private VDAutoTyp _vdAutoTyp;
        private int? _fahrzeugId;
        private Kennzeichnung _kennzeichnung;

        public int VDAutoBenzinID { get; set; }

        /// <summary>Das Fahrzeug; der Beleg steht in dessen VDAutoBenzins.</summary>
        public VDAutoTyp VDAutoTyp
        {
            get => _vdAutoTyp;
            set
            {
                if (value == _vdAutoTyp)
                {
                    return;
                }
                _vdAutoTyp?.VDAutoBenzins.Remove(this);
                _vdAutoTyp = value;
                _vdAutoTyp?.VDAutoBenzins.Add(this);
            }
        }

        public int? FahrzeugID
        {
            get => _vdAutoTyp?.VDAutoTypID ?? _fahrzeugId;
            set => _fahrzeugId = value;
        }

        public int? AutoTypID
        {
            get => FahrzeugID;
            set => FahrzeugID = value;
        }

        public DateTime? Tankdatum { get; set; }

        public DateTime? Kaufdatum
        {
            get => Tankdatum;
            set => Tankdatum = value;
        }

        public decimal? KilometerGesamt { get; set; }

        public decimal? Trip { get; set; }

        public decimal? Tageskilometer
        {
            get => Trip;
            set => Trip = value;
        }

        public decimal? Liter { get; set; }

        public decimal? GesamtPreis { get; set; }

        // ReSharper disable once InconsistentNaming
        public decimal? gesamteur
        {
            get => GesamtPreis;
            set => GesamtPreis = value;
        }

        public decimal? LiterPreis { get; set; }

        public decimal? Preis
        {
            get => LiterPreis;
            set => LiterPreis = value;
        }

        // ReSharper disable once InconsistentNaming
        public decimal? literPro100 { get; set; }

        public bool? Vollgetankt { get; set; }

        public string VollgetanktString => Vollgetankt == true ? "Ja" : "Nein";

        public int? KraftstoffArt { get; set; }

        public int? KraftstoffArtEnum
        {
            get => KraftstoffArt;
            set => KraftstoffArt = value;
        }

        public string KraftstoffArtString => KraftstoffArt.HasValue ? ((KraftstoffType)KraftstoffArt.Value).ToString() : string.Empty;

        public string Notiz { get; set; }

        public int? KennzeichnungID { get; set; }

        public Kennzeichnung Kennzeichnung
        {
            get => _kennzeichnung;
            set
            {
                _kennzeichnung = value;
                KennzeichnungID = value?.KennzeichnungID;
            }
        }

        public string KennzeichnungString => Kennzeichnung?.Bezeichnung ?? string.Empty;

        public int? TankstelleID { get; set; }

        public string Tankstelle { get; set; }

        public Buchung Buchung { get; set; }

        public void SetTankstelleSafe(string tankstelle)
        {
            Tankstelle = tankstelle ?? string.Empty;
        }

        protected internal override void OnDeleted()
        {
            VDAutoTyp = null;
        }
    }

    public class Adresse : PocoBase
    {
        public int AdresseID { get; set; }

        public string SpeichernUnter { get; set; }

        public override string ToString() => SpeichernUnter;
    }

    public class Waehrung
    {
        public string Name { get; set; }

        public string Kuerzel { get; set; }

        public string Symbol { get; set; }
    }

    public class Baum : PocoBase
    {
        public int BaumID { get; set; }

        public string Name { get; set; }
    }

    /// <summary>Eine Kategorie; ParentID nennt die übergeordnete, FahrzeugID das Fahrzeug, zu dem sie gehört.</summary>
    public class Kategorie : PocoBase
    {
        public int KategorieID { get; set; }

        public string Name { get; set; }

        public int? ParentID { get; set; }

        public int BaumID { get; set; }

        public int? FahrzeugID { get; set; }

        public override string ToString() => Name;
    }

    public class Konto : PocoBase
    {
        public int KontoID { get; set; }

        public string Bezeichnung { get; set; }

        public bool? KontoAktiv { get; set; }

        public bool IsOfflineKonto { get; set; }

        public decimal Kontostand { get; set; }

        /// <summary>Der Buchungstag: der Tag selbst, oder der Montag danach, wenn er auf ein Wochenende fällt.</summary>
        public DateTime GetNextBuchungsdatum(DateTime datum)
        {
            var tag = datum.Date;
            while (tag.DayOfWeek == DayOfWeek.Saturday || tag.DayOfWeek == DayOfWeek.Sunday)
            {
                tag = tag.AddDays(1);
            }
            return tag;
        }

        public DateTime GetNextValuta(DateTime datum)
        {
            return GetNextBuchungsdatum(datum);
        }

        /// <summary>Der Kontostand ist die Summe der Buchungen des Kontos.</summary>
        public void CalculateAccountBalance(bool save)
        {
            var unitOfWork = UnitOfWork ?? DataProviderContainer.DefaultUnitOfWork;
            Kontostand = unitOfWork.GetRepository<Buchung>().Where(b => b.Konto == this).Sum(b => b.Betrag);
            if (save)
            {
                unitOfWork.Save();
            }
        }

        public override string ToString() => Bezeichnung;
    }

    public class Buchung : PocoBase
    {
        public int BuchungID { get; set; }

        public Konto Konto { get; set; }

        public DateTime? Buchungsdatum { get; set; }

        public DateTime? Valuta { get; set; }

        public Adresse Adresse { get; set; }

        public string Empfaenger { get; set; }

        public string Vorgang { get; set; }

        public Kategorie Kategorie1 { get; set; }

        public int? KategorieID1 { get; set; }

        public string Verwendungszweck { get; set; }

        public decimal Kurs { get; set; }

        public decimal Betrag { get; set; }

        public decimal BetragHauswaehrung { get; set; }

        public bool Legitimiert { get; set; }

        public BuchungsTyp BuchungstypEnum { get; set; }

        public Buchungsart ArtEnum { get; set; }

        /// <summary>Übernimmt die Kategorie als erste Kategorie der Buchung.</summary>
        public void SetCategoryRelatedData(Kategorie kategorie, bool useCategory)
        {
            if (!useCategory)
            {
                return;
            }
            Kategorie1 = kategorie;
            KategorieID1 = kategorie?.KategorieID;
        }

        /// <summary>Der Betrag in Hauswährung ist Betrag × Kurs.</summary>
        public void SetHauswaehrungsBetraege()
        {
            BetragHauswaehrung = Betrag * Kurs;
        }
    }

    public class Kennzeichnung : PocoBase
    {
        public int KennzeichnungID { get; set; }

        public string Bezeichnung { get; set; }

        public BereichKennzeichnung Bereich { get; set; }

        /// <summary>Die Kennzeichnungen eines Bereichs aus der Unit of Work.</summary>
        public static IEnumerable<Kennzeichnung> GetByBereich(BereichKennzeichnung bereich)
        {
            return DataProviderContainer.DefaultUnitOfWork.GetRepository<Kennzeichnung>().Where(k => k.Bereich == bereich).ToList();
        }

        public override string ToString() => Bezeichnung;
    }
}

namespace Rendazo.MeinGeld.Services.Base.Enums
{
    public enum KraftstoffType
    {
        Super = 0,
        SuperPlus = 1,
        Normal = 2,
        Diesel = 3,
        Autogas = 4,
        Erdgas = 5,
        Strom = 6
    }

    public enum GetriebeEnum
    {
        Schaltgetriebe = 0,
        Automatik = 1
    }

    public enum BuchungsTyp
    {
        Girokonto,
        Offline
    }

    public enum Buchungsart
    {
        Vorgabe
    }

    public enum BereichKennzeichnung
    {
        AutoBenzin
    }
}
