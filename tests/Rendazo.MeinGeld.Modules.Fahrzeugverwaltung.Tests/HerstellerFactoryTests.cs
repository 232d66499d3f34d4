/*
 * Checks the manufacturer catalogue from HerstellerFactory, including ids, model names and ids,
 * and the back reference from each model to its manufacturer, and checks the flat list of all
 * models across manufacturers.
 */
using System.Linq;
using Xunit;

namespace Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.Tests
{
    public class HerstellerFactoryTests
    {
        private readonly HerstellerFactory _factory = new HerstellerFactory();

        [Fact]
        public void GetHersteller_LiestDieHerstellerMitIhrenModellenAusDemKatalog()
        {
            var hersteller = _factory.GetHersteller().ToList();

            Assert.Equal(12, hersteller.Count);
            var volkswagen = hersteller.Single(h => h.Bezeichnung == "Volkswagen");
            Assert.Equal(12, volkswagen.Id);
            Assert.Equal(new[] { "Golf", "Passat", "Polo", "Tiguan" }, volkswagen.Modelle.Select(m => m.Bezeichnung));
            // Volkswagen has id 12, so its expected model ids 1201 to 1204 are 12 × 100 plus the
            // model's position.
            Assert.Equal(new[] { 1201, 1202, 1203, 1204 }, volkswagen.Modelle.Select(m => m.Id));
            // Assert.Same compares references, so a model whose Hersteller is only an equal copy
            // of the manufacturer fails here.
            Assert.All(hersteller, h => Assert.All(h.Modelle, m => Assert.Same(h, m.Hersteller)));
        }

        [Fact]
        public void GetFahrzeugTypen_ListetDieModelleAllerHersteller()
        {
            var typen = _factory.GetFahrzeugTypen().ToList();

            // 12 Hersteller mit je 4 Modellen: 48
            Assert.Equal(48, typen.Count);
            // Taking the first four only works if the flat list is grouped by manufacturer with
            // Audi first.
            Assert.Equal(new[] { "A1", "A3", "A4", "Q5" }, typen.Take(4).Select(t => t.Bezeichnung));
            Assert.All(typen.Take(4), t => Assert.Equal("Audi", t.Hersteller.Bezeichnung));
        }
    }
}
