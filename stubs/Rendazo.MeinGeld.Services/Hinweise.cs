// Stand-in for the MeinGeld host's hints (Rendazo.MeinGeld.Services.Hinweise): a message box in the program, an answer set by the test under test.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Rendazo.MeinGeld.Services.Hinweise
{
    public enum HinweisButtons
    {
        Ok,
        JaNein,
        ZweiOptionen
    }

    /// <summary>Ein Hinweis: Text mit Platzhaltern ({0}, {1} … und {Name}) und seine Schaltflächen.</summary>
    public class Hinweis
    {
        public Hinweis(string text, HinweisButtons buttons = HinweisButtons.Ok, string ersteOption = null, string zweiteOption = null)
        {
            Text = text;
            Buttons = buttons;
            ErsteOption = ersteOption;
            ZweiteOption = zweiteOption;
        }

        public string Text { get; }

        public HinweisButtons Buttons { get; }

        public string ErsteOption { get; }

        public string ZweiteOption { get; }
    }

    public static class HinweisProvider
    {
        public const int Ja = 4;
        public const int ErsteOption = 1;
        public const int ZweiteOption = 2;
        public const int Abbrechen = 0;

        private static readonly Dictionary<string, string> Parameter = new Dictionary<string, string>();

        /// <summary>Unter Test: liefert statt des Fensters die Antwort auf den Hinweis mit seinem fertigen Text.</summary>
        public static Func<Hinweis, string, int> Antwort { get; set; }

        /// <summary>Füllt den Platzhalter {name} des nächsten Hinweises.</summary>
        public static void SetParameter(string name, string value)
        {
            Parameter[name] = value;
        }

        /// <summary>Zeigt den Hinweis und gibt die gedrückte Schaltfläche zurück (Ja = 4, erste/zweite Option = 1/2, sonst 0).</summary>
        public static int Show(Hinweis hinweis, params object[] parameters)
        {
            var text = hinweis.Buttons == HinweisButtons.ZweiOptionen
                ? hinweis.Text + "\n\nJa: " + hinweis.ErsteOption + "\nNein: " + hinweis.ZweiteOption
                : hinweis.Text;
            for (var i = 0; i < (parameters?.Length ?? 0); i++)
            {
                text = text.Replace("{" + i + "}", Convert.ToString(parameters[i]));
            }
            text = Parameter.Aggregate(text, (current, p) => current.Replace("{" + p.Key + "}", p.Value));
            Parameter.Clear();

            return Antwort != null ? Antwort(hinweis, text) : ShowMessageBox(hinweis, text);
        }

        private static int ShowMessageBox(Hinweis hinweis, string text)
        {
            switch (hinweis.Buttons)
            {
                case HinweisButtons.JaNein:
                    return MessageBox.Show(text, "MeinGeld", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes ? Ja : Abbrechen;
                case HinweisButtons.ZweiOptionen:
                    var result = MessageBox.Show(text, "MeinGeld", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                    return result == MessageBoxResult.Yes ? ErsteOption : result == MessageBoxResult.No ? ZweiteOption : Abbrechen;
                default:
                    MessageBox.Show(text, "MeinGeld", MessageBoxButton.OK, MessageBoxImage.Information);
                    return Abbrechen;
            }
        }
    }

    public static class HinweisKonstanten
    {
        public static readonly Hinweis HErstelltesDokumentOeffnen = new Hinweis("Das Dokument wurde erstellt. Möchten Sie es öffnen?", HinweisButtons.JaNein);
        public static readonly Hinweis HFehlerDateiOeffnen = new Hinweis("Die Datei {0} konnte nicht geöffnet werden.");
        public static readonly Hinweis HFahrzeugLoeschen = new Hinweis("Möchten Sie das Fahrzeug \"{0}\" mit allen Tankbelegen löschen?", HinweisButtons.JaNein);
        public static readonly Hinweis HErzeugteTankbelegbuchungAnzeigen = new Hinweis("Zum Tankbeleg wurde eine Buchung erzeugt. Möchten Sie sie anzeigen?", HinweisButtons.JaNein);
        public static readonly Hinweis HBenzindatenLoeschen = new Hinweis("Möchten Sie die ausgewählten Tankbelege löschen?", HinweisButtons.JaNein);
        public static readonly Hinweis HRechnungsbetragEingeben = new Hinweis("Bitte geben Sie den Rechnungsbetrag ein.");
        public static readonly Hinweis HLiterGetanktAngeben = new Hinweis("Bitte geben Sie die getankten Liter an.");
        public static readonly Hinweis HNegativerTageskilometerstand = new Hinweis("Der Tageskilometerstand darf nicht negativ sein.");
        public static readonly Hinweis HPreisProLiterAngeben = new Hinweis("Bitte geben Sie den Preis pro Liter an.");
        public static readonly Hinweis HKFZDatumInDerZukunft = new Hinweis("Das Datum liegt in der Zukunft. Möchten Sie den Beleg trotzdem speichern?", HinweisButtons.JaNein);
        public static readonly Hinweis HZuerstKontoWaehlen = new Hinweis("Bitte wählen Sie zuerst ein Konto für die Buchung.");
        public static readonly Hinweis HKraftstoffArtAnpassen = new Hinweis("Einige Tankbelege des Fahrzeugs haben keine Kraftstoffart. Soll die Kraftstoffart dieser Tankbelege auf {0} gesetzt werden?", HinweisButtons.JaNein);
        public static readonly Hinweis HGesamtkilometerstandZuGross = new Hinweis("Der Gesamtkilometerstand ist größer als der des folgenden Belegs. Sollen die folgenden Belege angepasst werden?", HinweisButtons.JaNein);
        public static readonly Hinweis HKilometerstandUnschluessigHochrechnen = new Hinweis("Der Kilometerstand passt nicht zum folgenden Beleg. Was soll angepasst werden?", HinweisButtons.ZweiOptionen, "Tageskilometer anpassen", "Gesamtkilometer anpassen");
        public static readonly Hinweis HTripUnpassendZuGesamtkilometer = new Hinweis("Der Trip {TripAlt} passt nicht zum Gesamtkilometerstand {GesamtkilometerAlt}.", HinweisButtons.ZweiOptionen, "Trip auf {TripNeu} setzen", "Gesamtkilometer auf {GesamtkilometerNeu} setzen");
        public static readonly Hinweis HFahrzeugnamenEingeben = new Hinweis("Bitte geben Sie einen Namen für das Fahrzeug ein.");
        public static readonly Hinweis HFahrzeugNameExistiertBereits = new Hinweis("Ein Fahrzeug mit diesem Namen existiert bereits.");
    }
}
