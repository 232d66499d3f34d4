namespace Rendazo.MeinGeld.Modules.Fahrzeugverwaltung
{
    /// <summary>
    /// Stellt ein Modell (Fahrzeugtyp) dar. (Personenkraftwagen, Lastkraftwagen, Krafträder)
    /// </summary>
    public class Fahrzeugtyp
    {
        /// <summary>
        /// Eindeutige ID für den Fahrzeugtyp
        /// </summary>
        public int Id { get; set; }
        
        /// <summary>
        /// Eindeutige Anzeigebezeichnung für den Fahrzeugtyp
        /// </summary>
        public string Bezeichnung { get; set; }
        
        /// <summary>
        /// Der dazugehörige Hersteller. Der Fahrzeugtyp ist an eine einmaligen Hersteller gebunden
        /// </summary>
        public Hersteller Hersteller { get; set; }
    }
}
