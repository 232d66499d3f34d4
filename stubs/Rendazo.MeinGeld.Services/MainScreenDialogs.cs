// Stand-in for the MeinGeld host's dialogs and helpers of the main screen (column chooser, toolbar, markers, documents, reminders).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Practices.Prism.Commands;
using Rendazo.MeinGeld.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.MeinGeld.Services.Base.Enums;
using Rendazo.MeinGeld.Services.BaseClasses;

namespace Rendazo.MeinGeld.Services.Dialogs.GridColumnChooserDialog
{
    /// <summary>Das Fenster, das der Host als Popup "GridColumnChooserDialog" registriert.</summary>
    public class GridColumnChooserDialogView : Rendazo.ApplicationModel.Controls.WindowExtHost
    {
    }

    public class GridColumnChooserViewModel : IDisposable
    {
        public GridColumnChooserViewModel(IEnumerable<GridSettingItemV2> columns, bool showAll)
        {
        }

        public void Dispose()
        {
        }
    }
}

namespace Rendazo.MeinGeld.Services.Dialogs.ToolbarConfigurationDialog
{
    public static class ToolbarConfigurationDialogViewModel
    {
        public static bool ShowDialog(IEnumerable<CustomizableBaseItem> toolbarConfig)
        {
            throw new NotImplementedException();
        }
    }
}

namespace Rendazo.MeinGeld.Services.Dialogs.KennzeichnungenDialog
{
    public static class KennzeichnungenAnpassenViewModel
    {
        public static bool ShowDialog(BereichKennzeichnung bereich)
        {
            throw new NotImplementedException();
        }
    }
}

namespace Rendazo.MeinGeld.Services.DokumentService.ViewModel
{
    public class DocumentTableViewModel : IDisposable
    {
        public DocumentTableViewModel(IUnitOfWork unitOfWork, bool a, bool b)
        {
            CreateRelationshipCommand = new DelegateCommand<object>(o => throw new NotImplementedException());
            CaptureDocumentCommand = new DelegateCommand<object>(o => throw new NotImplementedException());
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
