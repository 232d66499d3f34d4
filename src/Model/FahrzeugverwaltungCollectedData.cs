using Rendazo.MeinGeld.Services.PocoEntities;

namespace Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.Model
{
    ///<summary>Die für die Details der Fahrzeugverwaltung gesammelten und berechneten Daten.</summary>
    public class FahrzeugverwaltungCollectedData
    {
        ///<summary>Erzeugt die Daten ohne Angabe der Hauswährung.</summary>
        public FahrzeugverwaltungCollectedData()
        {
        }

        ///<summary>Erzeugt die Daten; die Beträge lauten auf die Hauswährung.</summary>
        public FahrzeugverwaltungCollectedData(Waehrung hauswaehrung)
        {
            // Waehrung is get-only and set only here. It stays null when no Hauswährung is passed,
            // when that Hauswährung is null, or when the parameterless constructor is used.
            // Callers that show the symbol next to the amounts must therefore expect null. Every
            // other property keeps its default of 0 or null until the model fills it in.
            Waehrung = hauswaehrung?.Symbol;
        }

        #region Fahrzeug und ausgewählter Beleg
        ///<summary>Name des Fahrzeugs.</summary>
        public string Fahrzeug { get; set; }
        ///<summary>Beschreibung des Fahrzeugs.</summary>
        public string Beschreibung { get; set; }
        ///<summary>Symbol der Hauswährung, auf die die Beträge lauten.</summary>
        public string Waehrung { get; }
        ///<summary>Gefahrene Kilometer des ausgewählten Belegs.</summary>
        public decimal Trip { get; set; }
        ///<summary>Getankte Liter des ausgewählten Belegs.</summary>
        public decimal Liter { get; set; }
        ///<summary>Rechnungsbetrag des ausgewählten Belegs.</summary>
        public decimal Rechnungsbetrag { get; set; }
        ///<summary>Preis pro Liter des ausgewählten Belegs.</summary>
        public decimal Preis { get; set; }
        ///<summary>Notiz des ausgewählten Belegs.</summary>
        public string Notiz { get; set; }
        #endregion // Fahrzeug und ausgewählter Beleg

        #region Summen und Literpreise
        ///<summary>Summe der getankten Liter.</summary>
        public decimal Gesamtliter { get; set; }
        ///<summary>Summe der Ausgaben.</summary>
        public decimal Gesamtausgaben { get; set; }
        ///<summary>Summe der gefahrenen Kilometer.</summary>
        public decimal Gesamtstrecke { get; set; }
        ///<summary>Höchster Preis pro Liter.</summary>
        public decimal MaxPreisProLiter { get; set; }
        ///<summary>Niedrigster Preis pro Liter.</summary>
        public decimal MinPreisProLiter { get; set; }
        ///<summary>Durchschnittlicher Preis pro Liter.</summary>
        public decimal DurchschnittspreisProLiter { get; set; }
        #endregion // Summen und Literpreise

        #region Kosten und Verbrauch pro 100 km
        ///<summary>Niedrigste Kosten pro 100 km.</summary>
        public decimal MinPreisProHundertKm { get; set; }
        ///<summary>Höchste Kosten pro 100 km.</summary>
        public decimal MaxPreisProHundertKm { get; set; }
        ///<summary>Durchschnittliche Kosten pro 100 km.</summary>
        public decimal PreisProHundertKm { get; set; }
        ///<summary>Höchster Verbrauch in Litern pro 100 km.</summary>
        public decimal VerbrauchMaxLiter { get; set; }
        ///<summary>Niedrigster Verbrauch in Litern pro 100 km.</summary>
        public decimal VerbrauchMinLiter { get; set; }
        ///<summary>Durchschnittlicher Verbrauch in Litern pro 100 km.</summary>
        public decimal VerbrauchDurchschnittsliter { get; set; }
        #endregion // Kosten und Verbrauch pro 100 km
    }
}
