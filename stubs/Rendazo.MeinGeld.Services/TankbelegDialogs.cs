// Stand-in for the MeinGeld host's pickers of the fuel receipt dialog (accounts, categories, addresses) and its enum helper.
using System;
using System.Collections.Generic;
using System.Linq;
using Rendazo.MeinGeld.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.MeinGeld.Services.Base.Enums;
using Rendazo.MeinGeld.Services.Dialogs;
using Rendazo.MeinGeld.Services.PocoEntities;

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
            var konto = Auswahlfenster.Waehlen("Konto auswählen", viewModel.Konten, viewModel.SelectedKonto) as Konto;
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
            var kategorie = Auswahlfenster.Waehlen("Kategorie auswählen", kategorien, vorauswahl) as Kategorie;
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
            return Auswahlfenster.Waehlen("Adresse auswählen", adressen, null) as Adresse;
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
