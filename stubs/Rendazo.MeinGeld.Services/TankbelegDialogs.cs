// Stand-in for the MeinGeld host's pickers of the fuel receipt dialog (accounts, categories, addresses) and its enum helper.
using System;
using System.Collections.Generic;
using Rendazo.MeinGeld.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.MeinGeld.Services.PocoEntities;

namespace Rendazo.MeinGeld.Services.Dialogs.KontoAuswahlDialog
{
    public class KontoAuswahlDialogViewModel : IDisposable
    {
        public KontoAuswahlDialogViewModel(IEnumerable<Konto> konten)
        {
        }

        public Konto SelectedKonto { get; set; }

        public static bool ShowDialogByViewModel(KontoAuswahlDialogViewModel viewModel)
        {
            throw new NotImplementedException();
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

    public class CategoryFilterSelectionViewModel : IDisposable
    {
        public CategoryRow FocusedRow { get; set; }

        public bool Execute(KategorieFilterSettings settings)
        {
            throw new NotImplementedException();
        }

        public void Dispose()
        {
        }
    }
}

namespace Rendazo.MeinGeld.Services.Dialogs.AdressenUebersichtDialog
{
    public static class AdressenUebersichtDialogViewModel
    {
        public static Adresse ShowDialog(bool multiSelect, IUnitOfWork unitOfWork)
        {
            throw new NotImplementedException();
        }
    }
}

namespace Rendazo.MeinGeld.Services.Base.Helper
{
    public static class EnumHelper
    {
        public static string ConvertEnumToString(object value)
        {
            return Convert.ToString(value);
        }
    }
}
