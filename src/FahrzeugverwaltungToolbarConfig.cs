/*
 * Builds the module's toolbar layout as a list of ToolbarItem objects. The constructor adds seven
 * top-level entries in display order. Each entry is created lazily by its property getter and
 * cached in a backing field, so repeated reads return the same instance. The two group entries,
 * Fahrzeug and Tankbeleg, build their child lists on first access, and each child names its group
 * as parent by reading the group property back. Divider entries are ordinary items whose header is
 * set to "-- Trennlinie --".
 */
using System.Collections.Generic;
using Rendazo.MeinGeld.Services;
using Rendazo.MeinGeld.Services.BaseClasses;

namespace Rendazo.MeinGeld.Modules.Fahrzeugverwaltung
{
    /// <summary>
    /// Being a List&lt;ToolbarItem&gt; itself, an instance is the configuration; its element order
    /// is the order of the Add calls in the constructor. Child items are never added to this list
    /// directly and appear only inside their group's Children.
    /// </summary>
    public class FahrzeugverwaltungToolbarConfig : List<ToolbarItem>
    {
        /// <summary>
        /// Passed as the first constructor argument to every item, so all entries carry the same
        /// module key.
        /// </summary>
        private const string Module = "Fahrzeugverwaltung";

        /// <summary>
        /// Each backing field stays null until its property is first read; the null check in the
        /// getter is what limits creation to once per instance.
        /// </summary>
        private ToolbarItem _fahrzeug;
        private ToolbarItem _neuesFahrzeug;
        private ToolbarItem _fahrzeugBearbeiten;
        private ToolbarItem _fahrzeugLoeschen;
        private ToolbarItem _fahrzeugToggle;
        private ToolbarItem _dokumentErfassen;
        private ToolbarItem _dokumentZuordnen;
        private ToolbarItem _verbraucherSeparator;
        private ToolbarItem _dokumentSeparator;
        private ToolbarItem _tankbeleg;
        private ToolbarItem _neuerTankbeleg;
        private ToolbarItem _tankbelegBearbeiten;
        private ToolbarItem _tankbelegLoeschen;
        private ToolbarItem _tankbelegSeparator;
        private ToolbarItem _pdfAusgeben;
        private ToolbarItem _pdfSeparator;
        private ToolbarItem _excelExport;

        /// <summary>
        /// Reading Fahrzeug and Tankbeleg here also creates their children, so after construction
        /// all seventeen cached items exist: seven top-level entries, seven Fahrzeug children and
        /// three Tankbeleg children.
        /// </summary>
        public FahrzeugverwaltungToolbarConfig()
        {
            Add(Fahrzeug);
            Add(VerbraucherSeparator);
            Add(Tankbeleg);
            Add(TankbelegSeparator);
            Add(PdfAusgeben);
            Add(PdfSeparator);
            Add(ExcelExport);
        }

        #region Toolbar Items

        //Main
        public ToolbarItem Fahrzeug
        {
            get
            {
                // If the child list were built before _fahrzeug is set, each child's getter would
                // read Fahrzeug, find the field still null and start building the group again,
                // recursing until the stack overflows.
                if (_fahrzeug == null)
                {
                       // erst zuweisen, dann die Kinder anlegen: sie nennen Fahrzeug als ihre Gruppe
                       (_fahrzeug = new ToolbarItem(Module, true, "Verbraucher", null)
                       {
                           DisplayHeader = "Fahrzeug",
                       }).Children = new List<CustomizableBaseItem>
                           {
                               NeuesFahrzeug,
                               FahrzeugBearbeiten,
                               FahrzeugLoeschen,
                               FahrzeugToggle,
                               DokumentSeparator,
                               DokumentErfassen,
                               DokumentZuordnen

                           };
                }
                return _fahrzeug;
            }
        }

        public ToolbarItem NeuesFahrzeug
        {
            get
            {
                // Among the action children, only this one and NeuerTankbeleg pass true as the
                // second argument; their siblings Bearbeiten, Loeschen, Toggle, Erfassen and
                // Zuordnen pass false.
                return _neuesFahrzeug ??
                       (_neuesFahrzeug = new ToolbarItem(Module, true, "Neues Fahrzeug", Fahrzeug, true));
            }
        }

        public ToolbarItem FahrzeugBearbeiten
        {
            get
            {
                return _fahrzeugBearbeiten ??
                       (_fahrzeugBearbeiten = new ToolbarItem(Module, false, "Fahrzeug bearbeiten", Fahrzeug, true));
            }
        }

        public ToolbarItem FahrzeugLoeschen
        {
            get
            {
                return _fahrzeugLoeschen ??
                       (_fahrzeugLoeschen = new ToolbarItem(Module, false, "Fahrzeug löschen", Fahrzeug, true));
            }
        }

        public ToolbarItem FahrzeugToggle
        {
            get
            {
                return _fahrzeugToggle ??
                       (_fahrzeugToggle =
                           new ToolbarItem(Module, false, "Fahrzeug aktivieren/deaktivieren", Fahrzeug, true));
            }
        }
        public ToolbarItem DokumentErfassen
        {
            get
            {
                return _dokumentErfassen ??
                       (_dokumentErfassen = new ToolbarItem(Module, false, "Dokument erfassen", Fahrzeug, true));
            }
        }
        public ToolbarItem DokumentZuordnen
        {
            get
            {
                return _dokumentZuordnen ??
                       (_dokumentZuordnen =
                           new ToolbarItem(Module, false, "Dokument zuordnen", Fahrzeug, true));
            }
        }



        /// <summary>
        /// Top-level divider placed between the Fahrzeug group and the Tankbeleg group by the
        /// constructor's Add order.
        /// </summary>
        public ToolbarItem VerbraucherSeparator
        {
            get
            {
                return _verbraucherSeparator ??
                       (_verbraucherSeparator = new ToolbarItem(Module, true, "VerbraucherSeparator", null)
                       {
                           DisplayHeader = "-- Trennlinie --"
                       });
            }
        }

        /// <summary>
        /// Listed among Fahrzeug's children between the vehicle actions and the document actions,
        /// yet created like the top-level dividers, with a null parent and no trailing true
        /// argument.
        /// </summary>
        public ToolbarItem DokumentSeparator
        {
            get
            {
                return _dokumentSeparator ??
                       (_dokumentSeparator = new ToolbarItem(Module, true, "DokumentSeperator", null)
                       {
                           DisplayHeader = "-- Trennlinie --"
                       });
            }
        }

        public ToolbarItem Tankbeleg
        {
            get
            {
                // The child list order below fixes the order of the new, edit and delete entries
                // inside this group.
                if (_tankbeleg == null)
                {
                       // erst zuweisen, dann die Kinder anlegen: sie nennen Tankbeleg als ihre Gruppe
                       (_tankbeleg = new ToolbarItem(Module, true, "Tankbeleg", null)
                       {
                           DisplayHeader = "Tankbeleg",
                       }).Children = new List<CustomizableBaseItem>
                           {
                               NeuerTankbeleg,
                               TankbelegBearbeiten,
                               TankbelegLoeschen
                           };
                }
                return _tankbeleg;
            }
        }

        public ToolbarItem NeuerTankbeleg
        {
            get
            {
                return _neuerTankbeleg ??
                       (_neuerTankbeleg = new ToolbarItem(Module, true, "Neuer Tankbeleg", Tankbeleg, true));
            }
        }

        public ToolbarItem TankbelegBearbeiten
        {
            get
            {
                return _tankbelegBearbeiten ??
                       (_tankbelegBearbeiten = new ToolbarItem(Module, false, "Tankbeleg bearbeiten", Tankbeleg, true));
            }
        }

        public ToolbarItem TankbelegLoeschen
        {
            get
            {
                return _tankbelegLoeschen ??
                       (_tankbelegLoeschen = new ToolbarItem(Module, false, "Tankbeleg löschen", Tankbeleg, true));
            }
        }

        public ToolbarItem TankbelegSeparator
        {
            get
            {
                return _tankbelegSeparator ??
                       (_tankbelegSeparator = new ToolbarItem(Module, true, "TankbelegSeparator", null)
                       {
                           DisplayHeader = "-- Trennlinie --"
                       });
            }
        }

        public ToolbarItem PdfAusgeben
        {
            get
            {
                // The header is set to "PDF erstellen" while the name argument is "PDF ausgeben",
                // so the two strings differ for this entry.
                return _pdfAusgeben ??
                       (_pdfAusgeben = new ToolbarItem(Module, true, "PDF ausgeben", null, true)
                           { DisplayHeader = "PDF erstellen" });
            }
        }

        public ToolbarItem PdfSeparator
        {
            get
            {
                return _pdfSeparator ??
                       (_pdfSeparator = new ToolbarItem(Module, true, "PdfSeparator", null)
                       {
                           DisplayHeader = "-- Trennlinie --"
                       });
            }
        }

        public ToolbarItem ExcelExport
        {
            get
            {
                // Of the seven top-level entries, this is the only one created without a
                // DisplayHeader.
                return _excelExport ??
                       (_excelExport = new ToolbarItem(Module, true, "Excel-Export", null, true));
            }
        }
        #endregion
    }
}
