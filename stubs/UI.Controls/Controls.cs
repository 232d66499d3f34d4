// Stand-in for the MeinGeld host's UI.Controls (Rendazo.UI.Controls): the text boxes, buttons and grids the module's views use.
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Rendazo.UI.Controls
{
    /// <summary>Datentabelle; VisibleItems sind die Zeilen in der angezeigten (sortierten) Reihenfolge.</summary>
    public class RendazoDataGridExt : DataGrid
    {
        public IEnumerable VisibleItems => Items;
    }

    /// <summary>Listet die Eigenschaften von SelectedObject mit ihren Werten auf.</summary>
    public class RendazoPropertyGridControl : ContentControl
    {
        public static readonly DependencyProperty SelectedObjectProperty = DependencyProperty.Register(
            nameof(SelectedObject), typeof(object), typeof(RendazoPropertyGridControl));

        public object SelectedObject
        {
            get => GetValue(SelectedObjectProperty);
            set => SetValue(SelectedObjectProperty, value);
        }
    }

    /// <summary>Ein Menüeintrag, den der Host in sein Menü übernimmt.</summary>
    public class RendazoMenuItem
    {
        public object Header { get; set; }

        public ICommand Command { get; set; }
    }

    public enum DockStates
    {
        Top,
        Right,
        Bottom,
        Left
    }

    public class PropertyGridVisibleEventArgs : System.EventArgs
    {
        public bool IsVisible { get; set; }
    }

    public interface IDockablePropertyGridViewModel
    {
        bool DetailsVisibility { get; set; }

        DockStates DetailDockSide { get; set; }

        double PropertyGridHeight { get; set; }

        double PropertyGridWidth { get; set; }

        event System.EventHandler<PropertyGridVisibleEventArgs> PropertyGridVisibleChanged;
    }
}

namespace Rendazo.UI.Controls.Base
{
    using DevExpress.Xpf.Docking;

    public interface IDockablePropertyGridView
    {
        LayoutPanel Details { get; }

        LayoutPanel MainContent { get; }

        DockLayoutManager LayoutManager { get; }

        IDockablePropertyGridViewModel ViewModel { get; }

        RendazoPropertyGridControl PropertyGrid { get; }
    }

    /// <summary>Dockt das Detail-Panel der Ansicht wie im View-Model eingestellt an.</summary>
    public class DockablePropertyGridManager
    {
        public void Init(IDockablePropertyGridView view)
        {
        }
    }
}

namespace Rendazo.UI.Controls.Classes
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    /// <summary>Beschreibt eine Spalte einer Tabelle.</summary>
    public class GridSettingItem : INotifyPropertyChanged
    {
        private bool _isVisible;
        private int _position;
        private double _width;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Header { get; set; }

        public string DisplayHeader { get; set; }

        public string PropertyName { get; set; }

        public string StringFormat { get; set; }

        public bool CanSort { get; set; }

        public int ColumnId { get; set; }

        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                if (value != _isVisible)
                {
                    _isVisible = value;
                    OnPropertyChanged();
                }
            }
        }

        public int Position
        {
            get => _position;
            set
            {
                if (value != _position)
                {
                    _position = value;
                    OnPropertyChanged();
                }
            }
        }

        public double Width
        {
            get => _width;
            set
            {
                if (value != _width)
                {
                    _width = value;
                    OnPropertyChanged();
                }
            }
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>Die Spalten einer Tabelle.</summary>
    public class RendazoGridColumnSettings : List<GridSettingItem>
    {
        public RendazoGridColumnSettings(IEnumerable<GridSettingItem> columns) : base(columns)
        {
        }
    }
}
