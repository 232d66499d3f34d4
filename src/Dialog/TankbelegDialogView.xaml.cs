/*
 * Hands focus requests from the view model to the view: whenever the DataContext changes, the
 * handler moves from the old TankbelegBaseViewModel to the new one, and each requested name is
 * looked up with FindName and focused by FocusHelper.
 */
using System.Windows;
using Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.ViewModel;
using Rendazo.UI.Controls;

namespace Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.Dialog
{
    public partial class TankbelegDialogView
    {
        public TankbelegDialogView()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Detaching the old view model stops it from moving focus in this view once the
            // DataContext has been replaced.
            if (e.OldValue is TankbelegBaseViewModel alt)
                alt.MoveFocusRequested -= OnMoveFocusRequested;
            if (e.NewValue is TankbelegBaseViewModel neu)
                neu.MoveFocusRequested += OnMoveFocusRequested;
        }

        /// <summary>
        /// fokussiert das Feld, das das View-Model nennt
        /// </summary>
        private void OnMoveFocusRequested(object sender, string name)
        {
            FocusHelper.Focus(FindName(name) as UIElement);
        }
    }
}
