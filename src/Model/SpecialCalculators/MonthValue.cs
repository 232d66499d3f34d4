/*
 * Mutable running total that collects the prorated kilometres for one month.
 */
namespace Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.Model.SpecialCalculators

{
    internal class MonthValue

    {

        public decimal Betrag { get; set; }

    }

}
