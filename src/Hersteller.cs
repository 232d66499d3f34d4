using System.Collections.Generic;

namespace Rendazo.MeinGeld.Modules.Fahrzeugverwaltung
{
    /// <summary>
    /// Dient als Datenspeicher für die Hersteller Daten
    /// </summary>
    public class Hersteller
    {
        /// <summary>
        /// Eindeutige ID für den Hersteller
        /// </summary>
        public int Id { get; set; }
        
        /// <summary>
        /// Eindeutige Anzeigebezeichnung für den Hersteller
        /// </summary>
        public string Bezeichnung { get; set; }
        
        /// <summary>
        /// Liste der Modelle für diesen Hersteller.
        /// </summary>
        public IList<Fahrzeugtyp> Modelle { get; }

        /// <summary>
        /// Modelle has no setter and is created here, so it is never null; callers fill this list
        /// instead of replacing it.
        /// </summary>
        public Hersteller()
        {
            Modelle = new List<Fahrzeugtyp>();
        }
    }
}
