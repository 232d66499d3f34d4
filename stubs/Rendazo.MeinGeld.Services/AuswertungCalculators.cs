// Stand-in for the MeinGeld host's category calculators (Rendazo.MeinGeld.Services.Auswertung.Calculators).
using System;
using System.Collections.Generic;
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

    public class VerbrauchKatsBuchung
    {
        public VerbrauchKatsBuchung(List<Kategorie> kategorien, string waehrungskuerzel)
        {
        }

        public List<Kategorie> GetKatsWithFahrzeug(List<Kategorie> kategorien, int fahrzeugId)
        {
            throw new NotImplementedException();
        }

        public void FillBuchungenListsWithKatIdAndDate(IEnumerable<Buchung> buchungen, DateTime? start, DateTime? end, List<Kategorie> kategorien)
        {
            throw new NotImplementedException();
        }

        public void MakeRoots()
        {
            throw new NotImplementedException();
        }

        public void Calculate()
        {
            throw new NotImplementedException();
        }

        public void MergeLists()
        {
            throw new NotImplementedException();
        }

        public List<IAuswertungTabelleBerechnungForNebenkosten> GetTabelleList()
        {
            throw new NotImplementedException();
        }
    }
}
