// Stand-in for the MeinGeld host's services (Rendazo.MeinGeld.Services.*): currencies, file events, commands, licence and the toolbar.
using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Commands;
using Rendazo.ApplicationModel;
using Rendazo.MeinGeld.Services.PocoEntities;
using Rendazo.MeinGeld.Services.PocoEntitiesInterfaces;
using Rendazo.UI.Controls;

namespace Rendazo.MeinGeld.Services.Interfaces
{
    public interface IWaehrungsCache
    {
        Waehrung Hauswaehrung { get; }
    }

    public class WaehrungsCache : IWaehrungsCache
    {
        public WaehrungsCache(Waehrung hauswaehrung)
        {
            Hauswaehrung = hauswaehrung;
        }

        public Waehrung Hauswaehrung { get; }
    }

    /// <summary>Die Regeln, die der Host auf neue Buchungen anwendet (nur mit freigeschalteten Regeln).</summary>
    public interface IRuleManager
    {
    }

    public interface IUmbuchungChecker
    {
        void Execute(object arg);
    }

    /// <summary>Erfassung von Fahrzeugen und Tankbelegen, die ein Modul den anderen anbietet.</summary>
    public interface ITankbelegErfassung
    {
        VDAutoTyp CreateNewFahrzeug();

        VDAutoBenzin CreateNewTankbeleg(VDAutoTyp fahrzeug);

        bool CreateFromMobse(ITankbeleg tankbeleg);
    }
}

namespace Rendazo.MeinGeld.Services.Interface
{
    /// <summary>Eine druckbare Tabellenspalte.</summary>
    public interface IPrintableGridItem
    {
        string Header { get; }

        string DisplayHeader { get; }

        string PropertyName { get; }

        string StringFormat { get; }

        bool IsVisible { get; }

        int Position { get; }
    }
}

namespace Rendazo.MeinGeld.Services.FileAccess
{
    public enum FileEventReason
    {
        FileInitializationFinished,
        FileClosing
    }

    public class FileEventArgs : EventArgs
    {
        public FileEventArgs(FileEventReason reason)
        {
            Reason = reason;
        }

        public FileEventReason Reason { get; }
    }

    public interface IFileAccess
    {
        event EventHandler<FileEventArgs> FileEvent;
    }
}

namespace Rendazo.MeinGeld.Services.Commands
{
    public class RegisterAnsichtMenuCommandParameter
    {
        public RegisterAnsichtMenuCommandParameter(ActiveAwareModuleApplicationController moduleApplication)
        {
            ModuleApplication = moduleApplication;
        }

        public ActiveAwareModuleApplicationController ModuleApplication { get; }

        public List<RendazoMenuItem> RendazoMenuItems { get; set; }
    }

    /// <summary>Befehle, über die sich die Module gegenseitig aufrufen.</summary>
    public static class MainCommands
    {
        public static readonly CompositeCommand CreateNewTankbelegCommand = new CompositeCommand();
        public static readonly CompositeCommand ActivateFahrzeugeByTankbeleg = new CompositeCommand();
        public static readonly CompositeCommand ActivateFahrzeugeByFahrzeug = new CompositeCommand();
        public static readonly CompositeCommand RegisterAnsichtMenuCommand = new CompositeCommand();
        public static readonly CompositeCommand ActivateAdressverwaltungByAdresseCommand = new CompositeCommand();
    }

    public static class TransactionCommands
    {
        public static readonly CompositeCommand ActivateBuchungsverwaltungByBuchung = new CompositeCommand();
    }
}

namespace Rendazo.MeinGeld.Services.LicenseAccess
{
    public enum BasicFeatures
    {
        Regeln,
        DocumentAssignmentModule
    }

    /// <summary>Lizenzprüfung der Produktstufe: in dieser Umgebung ist kein Merkmal freigeschaltet.</summary>
    public static class LicenseService
    {
        public static ProduktConfig ProduktConfig { get; } = new ProduktConfig();
    }

    public class ProduktConfig
    {
        public ProduktFeatures Features { get; } = new ProduktFeatures();
    }

    public class ProduktFeatures
    {
        public bool IsAllowed(BasicFeatures feature)
        {
            return false;
        }
    }
}

namespace Rendazo.MeinGeld.Services.BaseClasses
{
    /// <summary>Ein Eintrag der konfigurierbaren Toolbar; die Toolbar folgt seiner Sichtbarkeit.</summary>
    public class CustomizableBaseItem : System.ComponentModel.INotifyPropertyChanged
    {
        private bool _isVisible;

        public CustomizableBaseItem(string module, bool isVisible, string name)
        {
            Module = module;
            IsVisible = isVisible;
            Name = name;
        }

        public string Module { get; }

        public string Name { get; }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                if (value != _isVisible)
                {
                    _isVisible = value;
                    PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(IsVisible)));
                }
            }
        }

        public string DisplayHeader { get; set; }

        /// <summary>Die angezeigte Überschrift: DisplayHeader, sonst der Name.</summary>
        public string Header => DisplayHeader ?? Name;

        public List<CustomizableBaseItem> Children { get; set; } = new List<CustomizableBaseItem>();
    }
}

namespace Rendazo.MeinGeld.Services
{
    using Rendazo.MeinGeld.Services.BaseClasses;

    public class ToolbarItem : CustomizableBaseItem
    {
        public ToolbarItem(string module, bool isVisible, string name, ToolbarItem parent, bool isCommand = false)
            : base(module, isVisible, name)
        {
            Parent = parent;
            IsCommand = isCommand;
        }

        public ToolbarItem Parent { get; }

        public bool IsCommand { get; }
    }
}
