// Stand-in for the MeinGeld host's category calculators (Rendazo.MeinGeld.Services.Auswertung.Calculators).
using System;
using System.Collections.Generic;
using System.Linq;
using Rendazo.MeinGeld.Services.Auswertung.Interfaces.Nebenkosten;
using Rendazo.MeinGeld.Services.PocoEntities;

namespace Rendazo.MeinGeld.Services.Auswertung.Calculators
{
    public class VerbrauchsuebersichtKats : IAuswertungTabelleBerechnungForNebenkosten
    {
        public string Bezeichnung { get; set; }

        public string Einheit { get; set; }

        public decimal Wert { get; set; }

        public bool IsRed { get; set; }
    }

    /// <summary>Summiert die Buchungen der Kategorien eines Fahrzeugs, je Kategorie und je oberster Kategorie.</summary>
    public class VerbrauchKatsBuchung
    {
        private readonly List<Kategorie> _alleKategorien;
        private readonly string _waehrungskuerzel;
        private List<Kategorie> _kategorien = new List<Kategorie>();
        private List<Buchung> _buchungen = new List<Buchung>();
        private List<IGrouping<Kategorie, Kategorie>> _roots = new List<IGrouping<Kategorie, Kategorie>>();
        private readonly Dictionary<Kategorie, decimal> _summen = new Dictionary<Kategorie, decimal>();
        private readonly Dictionary<Kategorie, decimal> _rootSummen = new Dictionary<Kategorie, decimal>();
        private readonly List<IAuswertungTabelleBerechnungForNebenkosten> _tabelle = new List<IAuswertungTabelleBerechnungForNebenkosten>();

        public VerbrauchKatsBuchung(List<Kategorie> kategorien, string waehrungskuerzel)
        {
            _alleKategorien = kategorien;
            _waehrungskuerzel = waehrungskuerzel;
        }

        /// <summary>Die Kategorien, die das Fahrzeug nennen.</summary>
        public List<Kategorie> GetKatsWithFahrzeug(List<Kategorie> kategorien, int fahrzeugId)
        {
            return kategorien.Where(k => k.FahrzeugID == fahrzeugId).ToList();
        }

        /// <summary>Behält die Buchungen dieser Kategorien zwischen den beiden Tagen (einschließlich).</summary>
        public void FillBuchungenListsWithKatIdAndDate(IEnumerable<Buchung> buchungen, DateTime? start, DateTime? end, List<Kategorie> kategorien)
        {
            _kategorien = kategorien;
            var ids = kategorien.Select(k => k.KategorieID).ToList();
            _buchungen = buchungen.Where(b => b.KategorieID1.HasValue && ids.Contains(b.KategorieID1.Value)
                && b.Buchungsdatum >= start && b.Buchungsdatum <= end).ToList();
        }

        /// <summary>Ordnet die Kategorien ihrer obersten Kategorie zu.</summary>
        public void MakeRoots()
        {
            _roots = _kategorien.GroupBy(GetRoot).ToList();
        }

        /// <summary>Summe der Beträge je Kategorie und je oberster Kategorie.</summary>
        public void Calculate()
        {
            foreach (var kategorie in _kategorien)
            {
                _summen[kategorie] = _buchungen.Where(b => b.KategorieID1 == kategorie.KategorieID).Sum(b => b.Betrag);
            }
            foreach (var root in _roots)
            {
                _rootSummen[root.Key] = root.Sum(k => _summen[k]);
            }
        }

        /// <summary>Je oberste Kategorie ihre Zeile, darunter die Zeilen ihrer Kategorien.</summary>
        public void MergeLists()
        {
            _tabelle.Clear();
            foreach (var root in _roots)
            {
                _tabelle.Add(Zeile(root.Key, _rootSummen[root.Key]));
                foreach (var kategorie in root.Where(k => k != root.Key))
                {
                    _tabelle.Add(Zeile(kategorie, _summen[kategorie]));
                }
            }
        }

        public List<IAuswertungTabelleBerechnungForNebenkosten> GetTabelleList()
        {
            return _tabelle.ToList();
        }

        private Kategorie GetRoot(Kategorie kategorie)
        {
            var parent = _alleKategorien.FirstOrDefault(k => k.KategorieID == kategorie.ParentID);
            return parent == null ? kategorie : GetRoot(parent);
        }

        private VerbrauchsuebersichtKats Zeile(Kategorie kategorie, decimal wert)
        {
            return new VerbrauchsuebersichtKats { Bezeichnung = kategorie.Name, Einheit = _waehrungskuerzel, Wert = wert };
        }
    }
}
