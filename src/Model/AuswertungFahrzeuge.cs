/*
 * Holds one value of a vehicle evaluation: vehicle id, billing day, amount and unit, plus a fixed
 * group label. Copy returns a separate instance with the same four settable values.
 */
using Rendazo.MeinGeld.Services.Auswertung.Interfaces.Fahrzeuge;
using System;
using System.Diagnostics;

namespace Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.Model
{
    [DebuggerDisplay("Tag: {AbrechungsTag} Betrag: {Betrag}")]
    class AuswertungFahrzeuge : IAuswertungFahrzeuge
    {
        #region IAuswertungFahrzeuge Members
        public int FahrzeugId { get; set; }

        public DateTime AbrechungsTag { get; set; }

        public decimal Betrag { get; set; }

        public string Einheit { get; set; }

        /// <summary>
        /// Computed on each read and the same text for every instance.
        /// </summary>
        public string GruppeAlleEintraege => "Alle Einträge";
        #endregion // IAuswertungFahrzeuge Members

        /// <summary>
        /// Copies only the four settable properties, because the group label is computed and has no
        /// backing value.
        /// </summary>
        public AuswertungFahrzeuge Copy()
        {
            return new AuswertungFahrzeuge()
            {
                Betrag = Betrag,
                Einheit = Einheit,
                FahrzeugId = FahrzeugId,
                AbrechungsTag = AbrechungsTag
            };
        }
    }
}
