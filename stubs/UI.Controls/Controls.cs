// Stand-in for the MeinGeld host's UI.Controls (Rendazo.UI.Controls): the data grid, the property grid and the docking helper the main screen uses.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Rendazo.UI.Controls.Classes;

namespace Rendazo.UI.Controls
{
    /// <summary>Datentabelle: Spalten aus ColumnSettings, Auswahl mit SelectedItemsList abgeglichen;
    /// VisibleItems sind die Zeilen in der angezeigten (sortierten) Reihenfolge. Verschiebt der Benutzer eine Spalte
    /// oder ändert ihre Breite, gehen Position und Breite zurück in ihre Einstellung.</summary>
    public class RendazoDataGridExt : DataGrid
    {
        public static readonly DependencyProperty ColumnSettingsProperty = DependencyProperty.Register(
            nameof(ColumnSettings), typeof(RendazoGridColumnSettings), typeof(RendazoDataGridExt),
            new PropertyMetadata(null, (d, e) => ((RendazoDataGridExt)d).OnColumnSettingsChanged((RendazoGridColumnSettings)e.OldValue)));

        public static readonly DependencyProperty SelectedItemsListProperty = DependencyProperty.Register(
            nameof(SelectedItemsList), typeof(IList), typeof(RendazoDataGridExt),
            new PropertyMetadata(null, (d, e) => ((RendazoDataGridExt)d).OnSelectedItemsListChanged((IList)e.OldValue)));

        public static readonly DependencyProperty ItemToFocusProperty = DependencyProperty.Register(
            nameof(ItemToFocus), typeof(object), typeof(RendazoDataGridExt),
            new PropertyMetadata(null, (d, e) => ((RendazoDataGridExt)d).OnItemToFocusChanged()));

        private readonly Dictionary<DataGridColumn, GridSettingItem> _spalten = new Dictionary<DataGridColumn, GridSettingItem>();

        private bool _abgleich;

        private bool _zurueckschreiben;

        public RendazoDataGridExt()
        {
            AutoGenerateColumns = false;
            ColumnReordered += (sender, e) => SpaltenZurueckschreiben();
            // Das Ziehen am Rand eines Spaltenkopfs endet mit DragCompleted seines Greifers (den der Spaltenkopf schon behandelt).
            AddHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler((sender, e) => SpaltenZurueckschreiben()), true);
        }

        public IEnumerable VisibleItems => Items;

        /// <summary>Die Spalten; angezeigt werden die sichtbaren, nach Position geordnet.</summary>
        public RendazoGridColumnSettings ColumnSettings
        {
            get => (RendazoGridColumnSettings)GetValue(ColumnSettingsProperty);
            set => SetValue(ColumnSettingsProperty, value);
        }

        /// <summary>Die Liste der ausgewählten Zeilen, in beide Richtungen mit der Auswahl abgeglichen.</summary>
        public IList SelectedItemsList
        {
            get => (IList)GetValue(SelectedItemsListProperty);
            set => SetValue(SelectedItemsListProperty, value);
        }

        /// <summary>Die Zeile, zu der geblättert wird.</summary>
        public object ItemToFocus
        {
            get => GetValue(ItemToFocusProperty);
            set => SetValue(ItemToFocusProperty, value);
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            AuswahlUebernehmen();
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);

            if (_abgleich || SelectedItemsList == null)
            {
                return;
            }

            _abgleich = true;
            try
            {
                foreach (var item in e.RemovedItems)
                {
                    SelectedItemsList.Remove(item);
                }
                foreach (var item in e.AddedItems)
                {
                    if (!SelectedItemsList.Contains(item))
                    {
                        SelectedItemsList.Add(item);
                    }
                }
            }
            finally
            {
                _abgleich = false;
            }
        }

        private void OnColumnSettingsChanged(RendazoGridColumnSettings alt)
        {
            foreach (var spalte in alt ?? Enumerable.Empty<GridSettingItem>())
            {
                spalte.PropertyChanged -= OnColumnSettingChanged;
            }
            foreach (var spalte in ColumnSettings ?? Enumerable.Empty<GridSettingItem>())
            {
                spalte.PropertyChanged += OnColumnSettingChanged;
            }
            SpaltenAufbauen();
        }

        private void OnColumnSettingChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!_zurueckschreiben && (e.PropertyName == nameof(GridSettingItem.IsVisible) || e.PropertyName == nameof(GridSettingItem.Position)))
            {
                SpaltenAufbauen();
            }
        }

        private void SpaltenAufbauen()
        {
            Columns.Clear();
            _spalten.Clear();
            foreach (var spalte in (ColumnSettings ?? Enumerable.Empty<GridSettingItem>()).Where(c => c.IsVisible).OrderBy(c => c.Position))
            {
                var column = new DataGridTextColumn
                {
                    Header = spalte.DisplayHeader ?? spalte.Header,
                    Binding = new Binding(spalte.PropertyName) { StringFormat = spalte.StringFormat, Mode = BindingMode.OneWay },
                    Width = spalte.Width,
                    CanUserSort = spalte.CanSort,
                    SortMemberPath = spalte.PropertyName
                };
                _spalten[column] = spalte;
                Columns.Add(column);
            }
        }

        /// <summary>Die angezeigten Spalten nehmen ihre bisherigen Positionen in der neuen Reihenfolge ein
        /// (die der ausgeblendeten bleiben frei) und behalten ihre jetzige Breite.</summary>
        private void SpaltenZurueckschreiben()
        {
            var positionen = _spalten.Values.Select(s => s.Position).OrderBy(p => p).ToList();
            _zurueckschreiben = true;
            try
            {
                foreach (var column in Columns)
                {
                    _spalten[column].Position = positionen[column.DisplayIndex];
                    _spalten[column].Width = column.ActualWidth;
                }
            }
            finally
            {
                _zurueckschreiben = false;
            }
        }

        private void OnSelectedItemsListChanged(IList alt)
        {
            if (alt is INotifyCollectionChanged alteListe)
            {
                alteListe.CollectionChanged -= OnSelectedItemsListCollectionChanged;
            }
            if (SelectedItemsList is INotifyCollectionChanged neueListe)
            {
                neueListe.CollectionChanged += OnSelectedItemsListCollectionChanged;
            }
            AuswahlUebernehmen();
        }

        private void OnSelectedItemsListCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!_abgleich)
            {
                AuswahlUebernehmen();
            }
        }

        private void AuswahlUebernehmen()
        {
            _abgleich = true;
            try
            {
                SelectedItems.Clear();
                foreach (var item in SelectedItemsList ?? new object[0])
                {
                    if (Items.Contains(item))
                    {
                        SelectedItems.Add(item);
                    }
                }
            }
            finally
            {
                _abgleich = false;
            }
        }

        private void OnItemToFocusChanged()
        {
            if (ItemToFocus != null && Items.Contains(ItemToFocus))
            {
                ScrollIntoView(ItemToFocus);
            }
        }
    }

    /// <summary>Listet die Eigenschaften von SelectedObject mit ihren Werten auf.</summary>
    public class RendazoPropertyGridControl : ContentControl
    {
        public static readonly DependencyProperty SelectedObjectProperty = DependencyProperty.Register(
            nameof(SelectedObject), typeof(object), typeof(RendazoPropertyGridControl),
            new PropertyMetadata(null, (d, e) => ((RendazoPropertyGridControl)d).EigenschaftenAnzeigen()));

        public object SelectedObject
        {
            get => GetValue(SelectedObjectProperty);
            set => SetValue(SelectedObjectProperty, value);
        }

        private void EigenschaftenAnzeigen()
        {
            var tabelle = new Grid();
            tabelle.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            tabelle.ColumnDefinitions.Add(new ColumnDefinition());

            if (SelectedObject != null)
            {
                foreach (PropertyDescriptor eigenschaft in TypeDescriptor.GetProperties(SelectedObject))
                {
                    var wert = eigenschaft.GetValue(SelectedObject);
                    tabelle.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    Zelle(tabelle, 0, eigenschaft.DisplayName);
                    Zelle(tabelle, 1, wert is decimal betrag ? betrag.ToString("#,0.###") : System.Convert.ToString(wert));
                }
            }

            Content = new ScrollViewer { Content = tabelle, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        }

        private static void Zelle(Grid tabelle, int spalte, string text)
        {
            var zelle = new TextBlock { Text = text, Margin = new Thickness(4, 1, 4, 1) };
            Grid.SetRow(zelle, tabelle.RowDefinitions.Count - 1);
            Grid.SetColumn(zelle, spalte);
            tabelle.Children.Add(zelle);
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

    /// <summary>Dockt das Detail-Panel der Ansicht wie im View-Model eingestellt an: Seite, Sichtbarkeit und
    /// Anteil an Höhe (oben/unten) oder Breite (links/rechts) der Ansicht. Seite und Anteil wählt der Benutzer
    /// in der Überschrift des Panels.</summary>
    public class DockablePropertyGridManager
    {
        private IDockablePropertyGridView _view;

        private Slider _groesse;

        public void Init(IDockablePropertyGridView view)
        {
            _view = view;
            if (view.ViewModel == null)
            {
                return;
            }

            // Das angedockte Panel steht vor dem Inhalt, der den Rest füllt.
            if (LogicalTreeHelper.GetParent(view.Details) is ItemsControl gruppe
                && gruppe.Items.IndexOf(view.Details) > 0)
            {
                gruppe.Items.Remove(view.Details);
                gruppe.Items.Insert(0, view.Details);
            }

            // Wie die Andockleiste des Hosts: Seite und Größe des Detail-Panels wählen; beides geht ins View-Model.
            var seite = new ComboBox { ItemsSource = System.Enum.GetValues(typeof(DockStates)), SelectedItem = view.ViewModel.DetailDockSide };
            seite.SelectionChanged += (sender, e) =>
            {
                _view.ViewModel.DetailDockSide = (DockStates)seite.SelectedItem;
                Anordnen();
            };
            _groesse = new Slider { Minimum = 0.1, Maximum = 0.9, Width = 120, VerticalAlignment = VerticalAlignment.Center };
            _groesse.ValueChanged += (sender, e) => GroesseUebernehmen();
            view.Details.Header = new StackPanel { Orientation = Orientation.Horizontal, Children = { new Label { Content = "Details:" }, seite, _groesse } };

            view.LayoutManager.SizeChanged += (sender, e) => Anordnen();
            view.ViewModel.PropertyGridVisibleChanged += (sender, e) => Anordnen();
            Anordnen();
        }

        /// <summary>Der Anteil des Schiebereglers wird die Höhe (oben/unten) oder Breite (links/rechts) des Panels.</summary>
        private void GroesseUebernehmen()
        {
            var viewModel = _view.ViewModel;
            if (viewModel.DetailDockSide == DockStates.Top || viewModel.DetailDockSide == DockStates.Bottom)
            {
                viewModel.PropertyGridHeight = _groesse.Value;
            }
            else
            {
                viewModel.PropertyGridWidth = _groesse.Value;
            }
            Anordnen();
        }

        private void Anordnen()
        {
            var viewModel = _view.ViewModel;
            var details = _view.Details;
            var seite = viewModel.DetailDockSide;
            var obenOderUnten = seite == DockStates.Top || seite == DockStates.Bottom;

            details.Visibility = viewModel.DetailsVisibility ? Visibility.Visible : Visibility.Collapsed;
            DockPanel.SetDock(details, seite == DockStates.Top ? Dock.Top
                : seite == DockStates.Left ? Dock.Left
                : seite == DockStates.Right ? Dock.Right
                : Dock.Bottom);
            details.Height = obenOderUnten ? viewModel.PropertyGridHeight * _view.LayoutManager.ActualHeight : double.NaN;
            details.Width = obenOderUnten ? double.NaN : viewModel.PropertyGridWidth * _view.LayoutManager.ActualWidth;
            _groesse.Value = obenOderUnten ? viewModel.PropertyGridHeight : viewModel.PropertyGridWidth;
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
