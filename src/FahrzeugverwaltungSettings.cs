/*
 * Holds the user settings of the vehicle management module under the module key
 * Fahrzeugverwaltung. Scalar values such as docking, sizes and the selected vehicle id are read
 * from the configuration store on each access. A default applies when nothing is stored, and each
 * value is written back in user scope when set. The grid columns of the tank receipt list are kept
 * as GridSettingItemV2 fields, each raising a property change only when a different instance is
 * assigned. InitColumns empties the base class column list and rebuilds thirteen default columns
 * at positions 0 to 12. The price and total columns take their header symbol from the house
 * currency cache.
 */
using System.Diagnostics.CodeAnalysis;
using Rendazo.MeinGeld.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.MeinGeld.Services.BaseClasses;
using Rendazo.MeinGeld.Services.Configurations;
using Rendazo.MeinGeld.Services.Interfaces;
using Rendazo.UI.Controls;

namespace Rendazo.MeinGeld.Modules.Fahrzeugverwaltung
{
    public class  FahrzeugverwaltungSettings : SettingsBaseV2
    {
        public FahrzeugverwaltungSettings()
            : base("Fahrzeugverwaltung")
        {
        }

        #region DockingSettings
        /// <summary>
        /// Stored as an int, so the getter casts it back to DockStates and falls back to Bottom
        /// when nothing is stored. Reads pass no scope, while writes go to user scope.
        /// </summary>
        public DockStates DetailDockSide
        {
            get { return (DockStates) Config.GetIntProperty(Module, "DockSide", (int) DockStates.Bottom); }
            set { Config.SetProperty(Services.Configurations.Config.Scope.UserSetting, Module, "DockSide", (int) value); }
        }

        /// <summary>
        /// Falls back to true when no value is stored.
        /// </summary>
        public bool DetailsVisibility
        {
            get { return Config.GetBoolProperty(Module, "DetailsVisibility", true); }
            set { Config.SetProperty(Services.Configurations.Config.Scope.UserSetting, Module, "DetailsVisibility", value); }
        }

        /// <summary>
        /// Falls back to 0.25 when no value is stored, and nothing here limits the stored value to
        /// a range.
        /// </summary>
        public double PropertyGridHeight
        {
            get { return Config.GetDoubleProperty(Module, "PropertyGridHeight", 0.25); }
            set { Config.SetProperty(Services.Configurations.Config.Scope.UserSetting, Module, "PropertyGridHeight", value); }
        }

        /// <summary>
        /// Falls back to 0.25 like the height, and it is likewise stored in user scope without a
        /// range check.
        /// </summary>
        public double PropertyGridWidth
        {
            get { return Config.GetDoubleProperty(Module, "PropertyGridWidth", 0.25); }
            set { Config.SetProperty(Services.Configurations.Config.Scope.UserSetting, Module, "PropertyGridWidth", value); }
        }
        #endregion
        /// <summary>
        /// Unlike the properties above, the column settings live only on this instance and are not
        /// read from the configuration store here. They stay null until InitColumns builds them.
        /// </summary>
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private GridSettingItemV2 _tankdatum;
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private GridSettingItemV2 _trip;
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private GridSettingItemV2 _gesamt;
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private GridSettingItemV2 _tankfuellung;
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private GridSettingItemV2 _preis;
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private GridSettingItemV2 _gesamtbetrag;
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private GridSettingItemV2 _durchschnitt;
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private GridSettingItemV2 _notizen;
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private GridSettingItemV2 _vollgetankt;
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private GridSettingItemV2 _kennzeichnung;
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private GridSettingItemV2 _kennzeichnungText;
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private GridSettingItemV2 _kraftstoff;
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private GridSettingItemV2 _tankstelle;

        /// <summary>
        /// Each column property compares by reference, so assigning the same instance raises no
        /// PropertyChanged while any new instance does.
        /// </summary>
        public GridSettingItemV2 Tankdatum
        {
            get { return _tankdatum; }
            set
            {
                if (value != _tankdatum)
                {
                    _tankdatum = value;
                    OnPropertyChanged();
                }
            }
        }

        public GridSettingItemV2 Trip
        {
            get { return _trip; }
            set
            {
                if (value != _trip)
                {
                    _trip = value;
                    OnPropertyChanged();
                }
            }
        }

        public GridSettingItemV2 Gesamt
        {
            get { return _gesamt; }
            set
            {
                if (value != _gesamt)
                {
                    _gesamt = value;
                    OnPropertyChanged();
                }
            }
        }

        public GridSettingItemV2 Tankfuellung
        {
            get { return _tankfuellung; }
            set
            {
                if (value != _tankfuellung)
                {
                    _tankfuellung = value;
                    OnPropertyChanged();
                }
            }
        }

        public GridSettingItemV2 Preis
        {
            get { return _preis; }
            set
            {
                if (value != _preis)
                {
                    _preis = value;
                    OnPropertyChanged();
                }
            }
        }

        public GridSettingItemV2 Gesamtbetrag
        {
            get { return _gesamtbetrag; }
            set
            {
                if (value != _gesamtbetrag)
                {
                    _gesamtbetrag = value;
                    OnPropertyChanged();
                }
            }
        }

        public GridSettingItemV2 Durchschnitt
        {
            get { return _durchschnitt; }
            set
            {
                if (value != _durchschnitt)
                {
                    _durchschnitt = value;
                    OnPropertyChanged();
                }
            }
        }

        public GridSettingItemV2 Notizen
        {
            get { return _notizen; }
            set
            {
                if (value != _notizen)
                {
                    _notizen = value;
                    OnPropertyChanged();
                }
            }
        }
        public GridSettingItemV2 Vollgetankt
        {
            get { return _vollgetankt; }
            set
            {
                if (value != _vollgetankt)
                {
                    _vollgetankt = value;
                    OnPropertyChanged();
                }
            }
        }
        public GridSettingItemV2 Kennzeichnung
        {
            get { return _kennzeichnung; }
            set
            {
                if (value != _kennzeichnung)
                {
                    _kennzeichnung = value;
                    OnPropertyChanged();
                }
            }
        }

        public GridSettingItemV2 KennzeichnungText
        {
            get { return _kennzeichnungText; }
            set
            {
                if (value != _kennzeichnungText)
                {
                    _kennzeichnungText = value;
                    OnPropertyChanged();
                }
            }
        }
        public GridSettingItemV2 Kraftstoff
        {
            get { return _kraftstoff; }
            set
            {
                if (value != _kraftstoff)
                {
                    _kraftstoff = value;
                    OnPropertyChanged();
                }
            }
        }
        public GridSettingItemV2 Tankstelle
        {
            get { return _tankstelle; }
            set
            {
                if (value != _tankstelle)
                {
                    _tankstelle = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Read by CreateNewTankbeleg_Execute to pick the vehicle for a new receipt. The default 0
        /// makes that caller keep the first vehicle in the repository.
        /// </summary>
        public int SelectedFahrzeugId
        {
            get { return Config.GetIntProperty(Module, "SelectedFahrzeugId", 0); }
            set { Config.SetProperty(Services.Configurations.Config.Scope.UserSetting, Module, "SelectedFahrzeugId", value); }
        }

        /// <summary>
        /// Resolves the currency cache first because the price and total headers show the house
        /// currency symbol. Each column gets a title, a boolean, a position and width 200.0, and is
        /// then added to Columns. The boolean is true for the first nine columns and false for the
        /// last four.
        /// </summary>
        void SetDefaultValues()
        {
            var waehrungsCache = DataProviderContainer.Resolve<IWaehrungsCache>();
            Tankdatum =
                new GridSettingItemV2("Tankdatum", true, 0, 200.0)
                {
                    CanSort = true,
                    PropertyName = "Tankdatum",
                    ColumnId = 1
                };

            Columns.Add(Tankdatum);
            // Trip binds to Tageskilometer and is formatted with one decimal, so a value of 412.34
            // is shown as 412.3.
            Trip = new GridSettingItemV2("Trip", true, 1, 200.0)
            {
                CanSort = true,
                StringFormat = "{0:0.0}",
                PropertyName = "Tageskilometer",
                ColumnId = 2
            };

            Columns.Add(Trip);
            Gesamt = new GridSettingItemV2("Gesamt [km]", true, 2, 200.0)
                     {
                         CanSort = true, 
                         StringFormat = "{0:0.0}", 
                         PropertyName = "KilometerGesamt",
                         ColumnId = 3
                     };

            Columns.Add(Gesamt);
            Tankfuellung = new GridSettingItemV2("Tankfüllung", true, 3, 200.0) { CanSort = true, StringFormat = "{0:0.0}", PropertyName = "Liter", ColumnId = 4};
            Columns.Add(Tankfuellung);
            // The title keeps a euro sign, while DisplayHeader uses the house currency symbol. The
            // format {0:#,#0.000} adds digit grouping and three decimals, so 1234.5 becomes
            // 1,234.500 in a culture that groups with commas.
            Preis = new GridSettingItemV2("Preis/l [€]", true, 4, 200.0) { CanSort = true, StringFormat = "{0:#,#0.000}", PropertyName = "Preis", DisplayHeader = "Preis/l [" + waehrungsCache.Hauswaehrung.Symbol + "]", ColumnId = 5};
            Columns.Add(Preis);
            // Follows the same pattern as Preis, but with two decimals and bound to gesamteur.
            Gesamtbetrag = new GridSettingItemV2("Gesamt [€]", true, 5, 200.0) { CanSort = true, StringFormat = "{0:#,#0.00}", PropertyName = "gesamteur", DisplayHeader = "Gesamt [" + waehrungsCache.Hauswaehrung.Symbol + "]", ColumnId = 6};
            Columns.Add(Gesamtbetrag);
            Durchschnitt = new GridSettingItemV2("l/100 km [l]", true, 6, 200.0) { CanSort = true, PropertyName = "literPro100", StringFormat = "{0:0.0}", ColumnId = 7};
            Columns.Add(Durchschnitt);
            Notizen = new GridSettingItemV2("Notizen", true, 7, 200.0) { CanSort = true, PropertyName = "Notiz", ColumnId = 8};
            Columns.Add(Notizen);
            Vollgetankt = new GridSettingItemV2("Vollgetankt?", true, 8, 200.0) { CanSort = true, PropertyName = "VollgetanktString", ColumnId = 9};
            Columns.Add(Vollgetankt);
            // Both identification columns bind to KennzeichnungString and differ only in title,
            // position and id.
            Kennzeichnung = new GridSettingItemV2("Kennzeichnung", false, 9, 200.0) { CanSort = true, PropertyName = "KennzeichnungString", ColumnId = 10};
            Columns.Add(Kennzeichnung);
            KennzeichnungText = new GridSettingItemV2("Kennzeichnung (Text)", false, 10, 200.0) { CanSort = true, PropertyName = "KennzeichnungString", ColumnId = 11};
            Columns.Add(KennzeichnungText);
            // ColumnId skips 12 here, so from this column on the id and the position differ:
            // Kraftstoff has position 11 and id 13, Tankstelle position 12 and id 14.
            Kraftstoff = new GridSettingItemV2("Kraftstoff", false, 11, 200.0) { CanSort = true, PropertyName = "KraftstoffArtString", ColumnId = 13};
            Columns.Add(Kraftstoff);
            Tankstelle = new GridSettingItemV2("Tankstelle", false, 12, 200.0) { CanSort = true, PropertyName = "Tankstelle", ColumnId = 14};
            Columns.Add(Tankstelle);
        }

        /// <summary>
        /// Clearing first keeps repeated calls from adding a second set of columns.
        /// </summary>
        protected override void InitColumns()
        {
            Columns.Clear();
            SetDefaultValues();
        }


    }
}
