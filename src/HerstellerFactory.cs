/*
 * Builds manufacturer and vehicle model objects from an XML resource embedded in the assembly. The
 * constructor loads the whole document once. GetHersteller reads each child of the root as a
 * manufacturer with id and name attributes, and for each one scans the document again for that
 * manufacturer's model nodes. GetFahrzeugTypen builds the full manufacturer list and flattens its
 * models, each of which points back to its manufacturer.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml;

namespace Rendazo.MeinGeld.Modules.Fahrzeugverwaltung
{
    /// <summary>
    /// Erstellt die Herstellerdaten aus der XML Datei. Enthält die Fahrzeugtypen (Personenkraftwagen, Lastkraftwagen, Krafträder) 
    /// und deren Modelle.
    /// </summary>
    public class HerstellerFactory
    {
        /// <summary>
        /// XML-Dokument mit den Daten.
        /// </summary>
        private readonly XmlDocument _document;

        public HerstellerFactory()
        {
            // The resource is looked up by its full manifest name, so renaming the file or its
            // folder path changes the name this lookup needs.
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.CarData.Kfz.xml"))
            {
                _document = new XmlDocument();
                _document.Load(stream);
            }
        }

        /// <summary>
        /// Holt die Herstellerinformationen mit den Fahrzeugmodellen.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<Hersteller> GetHersteller()
        {
            // Each call parses the document into new objects, so two calls return distinct
            // instances. Each model gets a back reference to the manufacturer it is added to.
            var hersteller = new List<Hersteller>();
        
            foreach (var herstellerXml in GetHerstellerFromXml())
            {
                var h = new Hersteller
                {
                    Id = herstellerXml.Key, 
                    Bezeichnung = herstellerXml.Value
                };

                foreach (var modellXml in GetModellByHerstellerIdFromXml(herstellerXml.Key))
                {
                    h.Modelle.Add(new Fahrzeugtyp()
                    {
                        Id = modellXml.Key,
                        Bezeichnung = modellXml.Value,
                        Hersteller = h
                    });
                }

                hersteller.Add(h);
            }
        
            return hersteller;
        }
        
        
        /// <summary>
        /// Holt alle Fahrzeugtypen.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<Fahrzeugtyp> GetFahrzeugTypen()
        {
            // Calls GetHersteller, so the whole document is turned into fresh objects on every
            // call.
            var fahrzeugTypen = new List<Fahrzeugtyp>();
        
            foreach (var h in GetHersteller())
            {
                foreach (var f in h.Modelle)
                {
                    fahrzeugTypen.Add(f);
                }
            }
        
            return fahrzeugTypen;
        }
        
        /// <summary>
        /// Holt alle zum Laden notwendigen Hersteller aus der Extension-XML Datei.
        /// </summary>
        /// <returns>Liste mit Hersteller ID und Hersteller Bezeichnung</returns>
        private Dictionary<int, string> GetHerstellerFromXml()
        {
            // Each child of the root needs numeric id and name attributes, otherwise reading them
            // throws. A repeated manufacturer id makes Dictionary.Add throw.
            var root = _document.DocumentElement;
            var hersteller = new Dictionary<int, string>();
            if (root != null)
            {
                foreach (XmlNode manufacturer in root.ChildNodes)
                {
                    hersteller.Add(System.Convert.ToInt32(manufacturer.Attributes["id"].Value,
                            CultureInfo.InvariantCulture), 
                        manufacturer.Attributes["name"].Value);
                }
            }

            return hersteller;
        }

        /// <summary>
        /// Holt alle Modelle für eine Herstellerid aus der Extensions-XML Datei.
        /// </summary>
        /// <returns>Liste mit Modell ID und Modell Bezeichnung</returns>
        private Dictionary<int, string> GetModellByHerstellerIdFromXml(int id)
        {
            // Scans the manufacturers up to the first one whose id matches and then stops, and an
            // unknown id yields an empty dictionary. For example, looking for id 3 among ids 1, 2
            // and 3 parses all three ids before reading the models of 3.
            var root = _document.DocumentElement;
            var modellTypes = new Dictionary<int, string>();
            if (root != null)
            {
                foreach (XmlNode manufacturer in root.ChildNodes)
                {
                    var manufacturerId =
                        System.Convert.ToInt32(manufacturer.Attributes["id"].Value, CultureInfo.InvariantCulture);

                    if (manufacturerId == id)
                    {
                        foreach (XmlNode manufacturerModell in manufacturer.ChildNodes)
                        {
                            // Model ids must be unique within one manufacturer or Add throws. The
                            // same id under different manufacturers is accepted because each call
                            // uses a new dictionary.
                            modellTypes.Add(
                                System.Convert.ToInt32(manufacturerModell.Attributes["id"].Value,
                                        CultureInfo.InvariantCulture),
                                manufacturerModell.Attributes["name"].Value);
                        }

                        break;
                    }
                }
            }

            return modellTypes;
        }
    }
}
