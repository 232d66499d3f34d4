// Stand-in for the MeinGeld host's dialogs and helpers of the main screen (column chooser, toolbar, markers, documents, reminders).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Microsoft.Practices.Prism.Commands;
using Rendazo.ApplicationModel.Controls;
using Rendazo.MeinGeld.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.MeinGeld.Services.Base.Enums;
using Rendazo.MeinGeld.Services.BaseClasses;
using Rendazo.MeinGeld.Services.Dialogs;
using Rendazo.MeinGeld.Services.PocoEntities;

namespace Rendazo.MeinGeld.Services.Dialogs
{
    /// <summary>Ein Eintrag einer Auswahlliste: was er meint, sein Text und ob er gewählt ist.</summary>
    public sealed class Auswahl
    {
        public Auswahl(object objekt, string text, bool gewaehlt)
        {
            Objekt = objekt;
            Text = text;
            Gewaehlt = gewaehlt;
        }

        public object Objekt { get; }

        public string Text { get; }

        public bool Gewaehlt { get; set; }
    }

    /// <summary>Die kleinen Auswahlfenster der Dialoge: eine Liste (von Kästchen), OK und Abbrechen.</summary>
    internal static class Auswahlfenster
    {
        /// <summary>Kästchen für die Auswahl-Einträge, die unter dem Pfad im DataContext stehen.</summary>
        public static FrameworkElement Liste(string pfad)
        {
            var kaestchen = new FrameworkElementFactory(typeof(CheckBox));
            kaestchen.SetBinding(ContentControl.ContentProperty, new Binding(nameof(Auswahl.Text)));
            kaestchen.SetBinding(ToggleButton.IsCheckedProperty, new Binding(nameof(Auswahl.Gewaehlt)));
            kaestchen.SetValue(FrameworkElement.MarginProperty, new Thickness(2));
            var liste = new ItemsControl { ItemTemplate = new DataTemplate { VisualTree = kaestchen }, MinWidth = 250 };
            liste.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(pfad));
            return new ScrollViewer { Content = liste, MaxHeight = 500, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        }

        /// <summary>Zeigt die Einträge zur Auswahl; true, wenn mit OK bestätigt.</summary>
        public static bool Auswaehlen(string titel, List<Auswahl> eintraege)
        {
            return Zeigen(new WindowExtHost { Title = titel, DataContext = eintraege, Content = Liste(".") });
        }

        /// <summary>Zeigt die Einträge zur Wahl eines einzelnen; gibt den gewählten zurück, oder null bei Abbrechen.</summary>
        public static object Waehlen(string titel, IEnumerable eintraege, object vorauswahl)
        {
            var liste = new ListBox { ItemsSource = eintraege, SelectedItem = vorauswahl, Height = 300, MinWidth = 250 };
            var fenster = new WindowExtHost { Title = titel, Content = liste };
            liste.MouseDoubleClick += (sender, e) => fenster.DialogResult = liste.SelectedItem != null;
            return Zeigen(fenster) ? liste.SelectedItem : null;
        }

        /// <summary>Zeigt das Fenster modal über dem aktiven Fenster; true, wenn mit OK bestätigt.</summary>
        public static bool Zeigen(Window fenster)
        {
            fenster.Owner = Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);
            return fenster.ShowDialog() == true;
        }
    }
}

namespace Rendazo.MeinGeld.Services.Dialogs.GridColumnChooserDialog
{
    /// <summary>Das Fenster, das der Host als Popup "GridColumnChooserDialog" registriert: die Spalten zum An- und Abwählen.</summary>
    public class GridColumnChooserDialogView : WindowExtHost
    {
        public GridColumnChooserDialogView()
        {
            Content = Auswahlfenster.Liste(nameof(GridColumnChooserViewModel.Spalten));
        }
    }

    /// <summary>Die Spalten in ihrer Reihenfolge; OK übernimmt, welche sichtbar sind.</summary>
    public class GridColumnChooserViewModel : IDisposable
    {
        public GridColumnChooserViewModel(IEnumerable<GridSettingItemV2> columns, bool showAll)
        {
            Spalten = columns.OrderBy(c => c.Position).Select(c => new Auswahl(c, c.DisplayHeader ?? c.Header, c.IsVisible)).ToList();
        }

        public List<Auswahl> Spalten { get; }

        public void Ok_Execute(Window window)
        {
            foreach (var spalte in Spalten)
            {
                ((GridSettingItemV2)spalte.Objekt).IsVisible = spalte.Gewaehlt;
            }
            window.DialogResult = true;
        }

        public void Dispose()
        {
        }
    }
}

namespace Rendazo.MeinGeld.Services.Dialogs.ToolbarConfigurationDialog
{
    /// <summary>Die Einträge der Toolbar und ihre Untereinträge zum An- und Abwählen.</summary>
    public static class ToolbarConfigurationDialogViewModel
    {
        public static bool ShowDialog(IEnumerable<CustomizableBaseItem> toolbarConfig)
        {
            var eintraege = new List<Auswahl>();
            foreach (var item in toolbarConfig)
            {
                eintraege.Add(new Auswahl(item, item.Header, item.IsVisible));
                eintraege.AddRange(item.Children.Select(kind => new Auswahl(kind, "      " + kind.Header, kind.IsVisible)));
            }

            if (!Auswahlfenster.Auswaehlen("Toolbar konfigurieren", eintraege))
            {
                return false;
            }

            foreach (var eintrag in eintraege)
            {
                ((CustomizableBaseItem)eintrag.Objekt).IsVisible = eintrag.Gewaehlt;
            }
            return true;
        }
    }
}

namespace Rendazo.MeinGeld.Services.Dialogs.KennzeichnungenDialog
{
    /// <summary>Eine Zeile der Kennzeichnungstabelle; ohne Kennzeichnung ist sie neu.</summary>
    public sealed class KennzeichnungZeile
    {
        public Kennzeichnung Kennzeichnung { get; set; }

        public string Bezeichnung { get; set; }
    }

    /// <summary>Die Kennzeichnungen eines Bereichs: umbenennen, hinzufügen, löschen.</summary>
    public static class KennzeichnungenAnpassenViewModel
    {
        public static bool ShowDialog(BereichKennzeichnung bereich)
        {
            var unitOfWork = DataProviderContainer.DefaultUnitOfWork;
            var repository = unitOfWork.GetRepository<Kennzeichnung>();
            var zeilen = new ObservableCollection<KennzeichnungZeile>(repository.Where(k => k.Bereich == bereich)
                .Select(k => new KennzeichnungZeile { Kennzeichnung = k, Bezeichnung = k.Bezeichnung }));

            var tabelle = new DataGrid
            {
                ItemsSource = zeilen,
                AutoGenerateColumns = false,
                CanUserAddRows = true,
                CanUserDeleteRows = true,
                MinWidth = 250,
                MinHeight = 200
            };
            tabelle.Columns.Add(new DataGridTextColumn { Header = "Bezeichnung", Binding = new Binding(nameof(KennzeichnungZeile.Bezeichnung)) });

            if (!Auswahlfenster.Zeigen(new WindowExtHost { Title = "Kennzeichnungen anpassen", Content = tabelle }))
            {
                return false;
            }
            tabelle.CommitEdit(DataGridEditingUnit.Row, true);

            foreach (var kennzeichnung in repository.Where(k => k.Bereich == bereich && zeilen.All(z => z.Kennzeichnung != k)))
            {
                foreach (var beleg in unitOfWork.GetRepository<VDAutoBenzin>().Where(b => b.Kennzeichnung == kennzeichnung))
                {
                    beleg.Kennzeichnung = null;
                }
                repository.Delete(kennzeichnung);
            }

            foreach (var zeile in zeilen.Where(z => !string.IsNullOrWhiteSpace(z.Bezeichnung)))
            {
                if (zeile.Kennzeichnung == null)
                {
                    repository.Add(new Kennzeichnung { Bezeichnung = zeile.Bezeichnung, Bereich = bereich });
                }
                else
                {
                    zeile.Kennzeichnung.Bezeichnung = zeile.Bezeichnung;
                }
            }

            unitOfWork.Save();
            return true;
        }
    }
}

namespace Rendazo.MeinGeld.Services.DokumentService.ViewModel
{
    /// <summary>Die Dokumente des gesetzten Objekts: erfassen (eine Datei) oder zuordnen (ein schon erfasstes Dokument).</summary>
    public class DocumentTableViewModel : IDisposable
    {
        private readonly Dictionary<object, List<string>> _dokumente = new Dictionary<object, List<string>>();
        private object _poco;

        public DocumentTableViewModel(IUnitOfWork unitOfWork, bool a, bool b)
        {
            CreateRelationshipCommand = new DelegateCommand<object>(o => Zuordnen(), o => _poco != null);
            CaptureDocumentCommand = new DelegateCommand<object>(o => Erfassen(), o => _poco != null);
        }

        public event EventHandler ItemsSourceChanged;

        public ObservableCollection<string> Documents { get; } = new ObservableCollection<string>();

        public DelegateCommand<object> CreateRelationshipCommand { get; }

        public DelegateCommand<object> CaptureDocumentCommand { get; }

        public void Init()
        {
        }

        public void SetPocos(object poco)
        {
            _poco = poco;
            Anzeigen();
        }

        private void Erfassen()
        {
            var dialog = new Microsoft.Win32.OpenFileDialog { Title = "Dokument erfassen" };
            if (dialog.ShowDialog() == true)
            {
                Hinzufuegen(new[] { dialog.FileName });
            }
        }

        private void Zuordnen()
        {
            var eintraege = _dokumente.Values.SelectMany(d => d).Distinct().Except(Documents)
                .Select(d => new Auswahl(d, Path.GetFileName(d), false)).ToList();
            if (Auswahlfenster.Auswaehlen("Dokument zuordnen", eintraege))
            {
                Hinzufuegen(eintraege.Where(e => e.Gewaehlt).Select(e => (string)e.Objekt));
            }
        }

        private void Hinzufuegen(IEnumerable<string> dateien)
        {
            if (!_dokumente.TryGetValue(_poco, out var liste))
            {
                _dokumente[_poco] = liste = new List<string>();
            }
            liste.AddRange(dateien.Except(liste).ToList());
            Anzeigen();
        }

        private void Anzeigen()
        {
            Documents.Clear();
            if (_poco != null && _dokumente.TryGetValue(_poco, out var liste))
            {
                liste.ForEach(Documents.Add);
            }
            ItemsSourceChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
        }
    }
}

namespace Rendazo.MeinGeld.Services.SharedUI
{
    public class ReminderModel
    {
        public ReminderModel(BereichKennzeichnung bereich)
        {
        }

        public void UpdateSelectedItems(IEnumerable selectedItems)
        {
        }
    }
}
