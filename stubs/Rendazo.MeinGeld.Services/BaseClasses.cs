// Stand-in for the MeinGeld host's base classes (Rendazo.MeinGeld.Services.BaseClasses): settings, grid columns and the multi-select view model.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Threading;
using Rendazo.ApplicationModel.Contracts;
using Rendazo.MeinGeld.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.MeinGeld.Services.Configurations;
using Rendazo.MeinGeld.Services.Interface;
using Rendazo.UI.Controls.Classes;
using Rendazo.Utils.Classes;
using Unity;

namespace Rendazo.MeinGeld.Services.BaseClasses
{
    public class RendazoUserControl : System.Windows.Controls.UserControl
    {
    }

    /// <summary>Eine Tabellenspalte mit Überschrift, Sichtbarkeit, Position und Breite.</summary>
    public class GridSettingItemV2 : GridSettingItem, IPrintableGridItem
    {
        public GridSettingItemV2(string header, bool isVisible, int position, double width)
        {
            Header = header;
            IsVisible = isVisible;
            Position = position;
            Width = width;
        }
    }

    /// <summary>Einstellungen eines Moduls; die Spalten werden mit CheckSaveSettings in der Konfiguration gehalten.</summary>
    public abstract class SettingsBaseV2 : INotifyPropertyChanged
    {
        protected SettingsBaseV2(string module)
        {
            Module = module;
            InitColumns();
            foreach (var column in Columns)
            {
                column.IsVisible = Config.GetBoolProperty(Module, ColumnKey(column, "IsVisible"), column.IsVisible);
                column.Position = Config.GetIntProperty(Module, ColumnKey(column, "Position"), column.Position);
                column.Width = Config.GetDoubleProperty(Module, ColumnKey(column, "Width"), column.Width);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Module { get; }

        public List<GridSettingItemV2> Columns { get; } = new List<GridSettingItemV2>();

        protected abstract void InitColumns();

        /// <summary>Die Spalten in ihrer Reihenfolge für die Tabelle.</summary>
        public RendazoGridColumnSettings GetColumnSettings()
        {
            return new RendazoGridColumnSettings(Columns.OrderBy(c => c.Position));
        }

        public void CheckSaveSettings()
        {
            foreach (var column in Columns)
            {
                Config.SetProperty(Config.Scope.UserSetting, Module, ColumnKey(column, "IsVisible"), column.IsVisible);
                Config.SetProperty(Config.Scope.UserSetting, Module, ColumnKey(column, "Position"), column.Position);
                Config.SetProperty(Config.Scope.UserSetting, Module, ColumnKey(column, "Width"), column.Width);
            }
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private static string ColumnKey(GridSettingItem column, string name)
        {
            return "Column" + column.ColumnId + "." + name;
        }
    }

    /// <summary>View-Model einer Tabelle mit Mehrfachauswahl.</summary>
    public abstract class MultiSelectViewModel<T> : INotifyPropertyChanged, IDisposable
    {
        private bool _isActive;
        private readonly DispatcherManager _dispatcherManager = new DispatcherManager();

        protected MultiSelectViewModel(IUnityContainer container, string moduleApplicationName)
        {
            Container = container;
            ModuleApplicationName = moduleApplicationName;
            SelectedEntities = new ObservableCollection<T>();
            SelectedEntities.CollectionChanged += (sender, e) => OnSelectedEntitiesChanged(sender, e);
            Register();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler IsActiveChanged;

        protected IUnityContainer Container { get; }

        public string ModuleApplicationName { get; }

        public IUnitOfWork UnitOfWork => DataProviderContainer.DefaultUnitOfWork;

        public ObservableCollection<T> SelectedEntities { get; }

        public bool IsActive
        {
            get => _isActive;
            set
            {
                if (value != _isActive)
                {
                    _isActive = value;
                    OnIsActiveChanged(this, EventArgs.Empty);
                }
            }
        }

        protected virtual void Register()
        {
        }

        protected virtual void OnSelectedEntitiesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(SelectedEntities));
        }

        protected virtual void OnIsActiveChanged(object sender, EventArgs e)
        {
            IsActiveChanged?.Invoke(sender, e);
        }

        public virtual bool Validate(ValidationReason reason)
        {
            return true;
        }

        protected void BeginExecute(Action action, DispatcherPriority priority)
        {
            _dispatcherManager.BeginExecute(action, priority);
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void OnPropertyChanged(params string[] propertyNames)
        {
            foreach (var propertyName in propertyNames)
            {
                OnPropertyChanged(propertyName);
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}

namespace Rendazo.MeinGeld.Services.Base.BaseViewModel
{
    using System.Windows;

    /// <summary>View-Model eines Dialogs; Ok_Execute schließt das Fenster mit DialogResult true.</summary>
    public abstract class DialogBaseViewModel : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void Ok_Execute(Window obj)
        {
            if (obj != null)
            {
                obj.DialogResult = true;
            }
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
