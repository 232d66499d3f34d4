// Stand-in for the MeinGeld host's evaluations (Rendazo.MeinGeld.Services.Auswertung): the interfaces the host calls the module through.
using System;
using System.Collections.Generic;
using Rendazo.MeinGeld.Services.Auswertung.Interfaces.Nebenkosten;

namespace Rendazo.MeinGeld.Services.Auswertung.Interfaces.Nebenkosten
{
    /// <summary>Eine Zeile einer Auswertungstabelle.</summary>
    public interface IAuswertungTabelleBerechnungForNebenkosten
    {
        string Bezeichnung { get; set; }

        string Einheit { get; set; }

        decimal Wert { get; set; }

        bool IsRed { get; set; }
    }
}

namespace Rendazo.MeinGeld.Services.Auswertung.Interfaces.Fahrzeuge
{
    public interface IAuswertungFahrzeuge
    {
        int FahrzeugId { get; set; }

        DateTime AbrechungsTag { get; set; }

        decimal Betrag { get; set; }

        string Einheit { get; set; }

        string GruppeAlleEintraege { get; }
    }

    public interface IAuswertungFahrzeugeCollectedData
    {
        List<IAuswertungFahrzeuge> Data { get; }

        List<IAuswertungTabelleBerechnungForNebenkosten> ExtraData { get; }

        List<IAuswertungTabelleBerechnungForNebenkosten> UebersichtVerbrauchKostenData { get; }
    }

    /// <summary>Die Fahrzeugauswertungen, die der Host über das Modul berechnen lässt.</summary>
    public interface IAuswertungFahrzeugCalculator
    {
        IAuswertungFahrzeugeCollectedData GetBenzinpreisEntwicklung(int fahrzeugId, DateTime? min, DateTime? max, bool isKraftstoff);

        IAuswertungFahrzeugeCollectedData GetMonatlicheFahrleistung(int fahrzeugId, DateTime? min, DateTime? max);

        IAuswertungFahrzeugeCollectedData GetTaeglicheFahrleistung(int fahrzeugId, DateTime? min, DateTime? max);

        IAuswertungFahrzeugeCollectedData GetMonatlicheKosten(int fahrzeugId, DateTime? min, DateTime? max);

        IAuswertungFahrzeugeCollectedData GetVerbrauchPro100Km(int fahrzeugId, DateTime? min, DateTime? max);

        IAuswertungFahrzeugeCollectedData GetVerbrauchsuebersicht(int fahrzeugId, DateTime? min, DateTime? max);
    }
}
