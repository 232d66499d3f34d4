/*
 * Checks the calc engine's kW/PS conversion both ways, rounded to whole numbers: 100 kW gives 136
 * PS, and 136 PS converts back to 100 kW.
 */
using Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.Model;
using Xunit;

namespace Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.Tests
{
    public class FahrzeugVerwaltungCalcEngineTests
    {
        private readonly FahrzeugVerwaltungCalcEngine _calcEngine = new FahrzeugVerwaltungCalcEngine();

        [Fact]
        public void GetPsFromKwUndGetKwFromPs_RechnenWieDerFahrzeugDialog()
        {
            // 100 kW × 1,35962162 = 135,96 PS → 136; 136 PS / 1,35962162 = 100,03 kW → 100
            Assert.Equal(136, _calcEngine.GetPsFromKw(100));
            Assert.Equal(100, _calcEngine.GetKwFromPs(136));
        }
    }
}
