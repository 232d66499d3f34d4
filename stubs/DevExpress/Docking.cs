// Stand-in for DevExpress WPF docking (DevExpress.Xpf.Docking): a layout manager holding panels.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/docking", "DevExpress.Xpf.Docking")]

namespace DevExpress.Xpf.Docking
{
    /// <summary>Hält die Layout-Gruppe; ShowingMenu wird vor dem Menü einer Panel-Überschrift ausgelöst.
    /// Rechtsklicks in den Inhalt eines Panels bleiben dessen eigenen Kontextmenüs.</summary>
    public class DockLayoutManager : ContentControl
    {
        public event EventHandler<Base.ShowingMenuEventArgs> ShowingMenu;

        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            for (var element = e.OriginalSource as DependencyObject; element is Visual; element = VisualTreeHelper.GetParent(element))
            {
                if (element is FrameworkElement { Name: LayoutPanel.CaptionPartName, TemplatedParent: LayoutPanel })
                {
                    var args = new Base.ShowingMenuEventArgs();
                    ShowingMenu?.Invoke(this, args);
                    e.Handled = args.Handled;
                    break;
                }
            }
            base.OnMouseRightButtonUp(e);
        }
    }

    /// <summary>Ordnet ihre Panels an: jedes an seiner Seite (DockPanel.Dock), das letzte füllt den Rest.</summary>
    public class LayoutGroup : ItemsControl
    {
        public LayoutGroup()
        {
            // This stub lays its panels out in a DockPanel, each at its DockPanel.Dock side; the
            // DevExpress LayoutGroup instead arranges its items in a row or a column according to
            // its Orientation.
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(DockPanel)));
        }
    }

    /// <summary>Ein Panel mit Überschrift über seinem Inhalt.</summary>
    public class LayoutPanel : HeaderedContentControl
    {
        internal const string CaptionPartName = "PART_Caption";

        private static readonly ControlTemplate PanelTemplate = CreateTemplate();

        public LayoutPanel()
        {
            Template = PanelTemplate;
        }

        public object Caption
        {
            get => Header;
            set => Header = value;
        }

        private static ControlTemplate CreateTemplate()
        {
            var caption = new FrameworkElementFactory(typeof(ContentPresenter), CaptionPartName);
            caption.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(HeaderProperty));
            caption.SetValue(DockPanel.DockProperty, Dock.Top);
            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(ContentProperty));
            var panel = new FrameworkElementFactory(typeof(DockPanel));
            panel.AppendChild(caption);
            panel.AppendChild(content);
            return new ControlTemplate(typeof(LayoutPanel)) { VisualTree = panel };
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
