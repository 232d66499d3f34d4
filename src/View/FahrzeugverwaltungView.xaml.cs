/*
 * Code-behind for the vehicle management view. It exposes its docking panels, layout manager and
 * property grid through the view interfaces, and hands itself to a new DockablePropertyGridManager
 * whenever a non-null data context arrives. It also reads back the grid's visible VDAutoBenzin
 * rows in their displayed order.
 */
using System;
using System.Collections.Generic;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Docking.Base;
using Rendazo.ApplicationModel.AutomationId;
using Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.Interface;
using Rendazo.MeinGeld.Services;
using Rendazo.MeinGeld.Services.BaseClasses;
using Rendazo.MeinGeld.Services.PocoEntities;
using Rendazo.UI.Controls;
using Rendazo.UI.Controls.Base;
using Rendazo.Utils.Classes;

namespace Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.View
{
    public partial class FahrzeugverwaltungView: RendazoUserControl, IFahrzeugverwaltungView, IAutomationIdProvider, IDockablePropertyGridView
    {
        public FahrzeugverwaltungView()
        {
            InitializeComponent();

            DataContextChanged += OnFahrzeugverwaltungView_DataContextChanged;
        }

        /// <summary>
        /// Runs on every DataContext change; each new non-null context gets a fresh manager
        /// initialized against this view, which is not kept in a field, and a change to null does
        /// nothing.
        /// </summary>
        private void OnFahrzeugverwaltungView_DataContextChanged(Object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if (DataContext != null)
            {
                var dockablePropertyGridManager = new DockablePropertyGridManager();
                dockablePropertyGridManager.Init(this);
            }
        }

        #region IAutomationIdProvider Member

        public void CreateAutomationIds()
        {
            

        }

        #endregion
        
        /// <summary>
        /// Marks every docking menu request as handled, so the layout manager shows no context menu
        /// of its own.
        /// </summary>
        private void DockingDockLayoutManager_OnShowingMenu(Object sender, ShowingMenuEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Copies the grid's visible items in the order the grid yields them. Returns an empty list
        /// when TableView does not hold a RendazoDataGridExt, and also when the loop throws, for
        /// instance when a visible item is not a VDAutoBenzin and the explicit foreach cast fails;
        /// the exception is logged first.
        /// </summary>
        public IEnumerable<VDAutoBenzin> GetSortedList()
        {
            try
            {
                var sortedList = new List<VDAutoBenzin>();
                var dataGridExt = TableView.Content as RendazoDataGridExt;
                if (dataGridExt == null)
                {
                    return sortedList;
                }

                foreach (VDAutoBenzin item in dataGridExt.VisibleItems)
                {
                    sortedList.Add(item);
                }
                return sortedList;
            }
            catch (Exception ex)
            {
                DefaultLogging.Log(ex);
                return new List<VDAutoBenzin>();
            }
        }

        #region Properties

        public LayoutPanel Details
        {
            get { return details; }
        }

        public LayoutPanel MainContent
        {
            get { return content; }
        }

        public DockLayoutManager LayoutManager
        {
            get { return DockingDockLayoutManager; }
        }

        /// <summary>
        /// Null when DataContext is absent or does not implement IDockablePropertyGridViewModel.
        /// </summary>
        public IDockablePropertyGridViewModel ViewModel
        {
            get
            {
                return DataContext as IDockablePropertyGridViewModel;
            }
        }

        public RendazoPropertyGridControl PropertyGrid
        {
            get { return propertyGrid; }
        }

        #endregion
    }
}
