// Stand-in for DevExpress WPF docking (DevExpress.Xpf.Docking): a layout manager holding panels.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/docking", "DevExpress.Xpf.Docking")]

namespace DevExpress.Xpf.Docking
{
    /// <summary>Hält die Layout-Gruppe; ShowingMenu wird vor dem Kontextmenü der Panels ausgelöst.</summary>
    public class DockLayoutManager : ContentControl
    {
        public event EventHandler<Base.ShowingMenuEventArgs> ShowingMenu;

        protected override void OnMouseRightButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            var args = new Base.ShowingMenuEventArgs();
            ShowingMenu?.Invoke(this, args);
            e.Handled = args.Handled;
            base.OnMouseRightButtonUp(e);
        }
    }

    /// <summary>Ordnet ihre Panels nebeneinander (Horizontal) oder untereinander (Vertical) an.</summary>
    public class LayoutGroup : ItemsControl
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
            nameof(Orientation), typeof(Orientation), typeof(LayoutGroup),
            new PropertyMetadata(Orientation.Horizontal, (d, e) => ((LayoutGroup)d).SetPanel()));

        public LayoutGroup()
        {
            SetPanel();
        }

        public Orientation Orientation
        {
            get => (Orientation)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        private void SetPanel()
        {
            var grid = new FrameworkElementFactory(typeof(UniformGrid));
            grid.SetValue(UniformGrid.RowsProperty, Orientation == Orientation.Vertical ? 0 : 1);
            grid.SetValue(UniformGrid.ColumnsProperty, Orientation == Orientation.Vertical ? 1 : 0);
            ItemsPanel = new ItemsPanelTemplate(grid);
        }
    }

    /// <summary>Ein Panel mit Überschrift.</summary>
    public class LayoutPanel : HeaderedContentControl
    {
        public object Caption
        {
            get => Header;
            set => Header = value;
        }
    }
}

namespace DevExpress.Xpf.Docking.Base
{
    public class ShowingMenuEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }
}
