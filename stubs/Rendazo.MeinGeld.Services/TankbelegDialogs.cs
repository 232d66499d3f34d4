// Stand-in for the MeinGeld host's pickers of the fuel receipt dialog (accounts, categories, addresses) and its enum helper.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Rendazo.MeinGeld.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.MeinGeld.Services.Base.Enums;
using Rendazo.MeinGeld.Services.PocoEntities;

namespace Rendazo.MeinGeld.Services.Dialogs
{
    /// <summary>Ein kleines Fenster mit einer Liste zur Auswahl eines Eintrags.</summary>
    internal static class AuswahlFenster
    {
        /// <summary>Zeigt die Einträge; gibt den gewählten zurück, oder null bei Abbrechen.</summary>
        public static object Zeigen(string titel, IEnumerable eintraege, object vorauswahl)
        {
            var liste = new ListBox { ItemsSource = eintraege, SelectedItem = vorauswahl, Height = 300, MinWidth = 250 };
            var ok = new Button { Content = "OK", IsDefault = true, MinWidth = 80, Margin = new Thickness(4) };
            var abbrechen = new Button { Content = "Abbrechen", IsCancel = true, MinWidth = 80, Margin = new Thickness(4) };
            var knoepfe = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            knoepfe.Children.Add(ok);
            knoepfe.Children.Add(abbrechen);
            var inhalt = new StackPanel { Margin = new Thickness(8) };
            inhalt.Children.Add(liste);
            inhalt.Children.Add(knoepfe);
            var fenster = new Window
            {
                Title = titel,
                Content = inhalt,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive)
            };
            ok.Click += (s, e) => fenster.DialogResult = liste.SelectedItem != null;
            liste.MouseDoubleClick += (s, e) => fenster.DialogResult = liste.SelectedItem != null;
            return fenster.ShowDialog() == true ? liste.SelectedItem : null;
        }
    }
}

namespace Rendazo.MeinGeld.Services.Dialogs.KontoAuswahlDialog
{
    /// <summary>Auswahl eines Kontos aus den übergebenen.</summary>
    public class KontoAuswahlDialogViewModel : IDisposable
    {
        public KontoAuswahlDialogViewModel(IEnumerable<Konto> konten)
        {
            Konten = konten?.ToList() ?? new List<Konto>();
        }

        public List<Konto> Konten { get; }

        public Konto SelectedKonto { get; set; }

        public static bool ShowDialogByViewModel(KontoAuswahlDialogViewModel viewModel)
        {
            var konto = Dialogs.AuswahlFenster.Zeigen("Konto auswählen", viewModel.Konten, viewModel.SelectedKonto) as Konto;
            if (konto == null)
            {
                return false;
            }
            viewModel.SelectedKonto = konto;
            return true;
        }

        public void Dispose()
        {
        }
    }
}

namespace Rendazo.MeinGeld.Services.Dialogs.KategorieAuswahlFilterDialog
{
    public enum CategoryTrees
    {
        Kategorien = 1
    }

    public class KategorieFilterSettings
    {
        public CategoryTrees BaumId { get; set; }

        public bool MultiSelect { get; set; }

        public List<int> Ids { get; set; }
    }

    public class CategoryRow
    {
        public Kategorie Kategorie { get; set; }
    }

    /// <summary>Auswahl einer Kategorie des Baums aus der Unit of Work; die gewählte steht danach in FocusedRow.</summary>
    public class CategoryFilterSelectionViewModel : IDisposable
    {
        public CategoryRow FocusedRow { get; set; }

        public bool Execute(KategorieFilterSettings settings)
        {
            var kategorien = DataProviderContainer.DefaultUnitOfWork.GetRepository<Kategorie>()
                .Where(k => k.BaumID == (int)settings.BaumId).OrderBy(k => k.Name).ToList();
            var vorauswahl = kategorien.FirstOrDefault(k => settings.Ids?.Contains(k.KategorieID) == true);
            var kategorie = Dialogs.AuswahlFenster.Zeigen("Kategorie auswählen", kategorien, vorauswahl) as Kategorie;
            if (kategorie == null)
            {
                return false;
            }
            FocusedRow = new CategoryRow { Kategorie = kategorie };
            return true;
        }

        public void Dispose()
        {
        }
    }
}

namespace Rendazo.MeinGeld.Services.Dialogs.AdressenUebersichtDialog
{
    /// <summary>Auswahl einer Adresse aus der Unit of Work.</summary>
    public static class AdressenUebersichtDialogViewModel
    {
        public static Adresse ShowDialog(bool multiSelect, IUnitOfWork unitOfWork)
        {
            var adressen = unitOfWork.GetRepository<Adresse>().OrderBy(a => a.SpeichernUnter).ToList();
            return Dialogs.AuswahlFenster.Zeigen("Adresse auswählen", adressen, null) as Adresse;
        }
    }
}

namespace Rendazo.MeinGeld.Services.Base.Helper
{
    public static class EnumHelper
    {
        /// <summary>Der Name der Kraftstoffart (KraftstoffType) zum gespeicherten Wert.</summary>
        public static string ConvertEnumToString(int? kraftstoffArt)
        {
            return kraftstoffArt.HasValue ? ((KraftstoffType)kraftstoffArt.Value).ToString() : string.Empty;
        }
    }
}
