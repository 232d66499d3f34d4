/*
 * Code-behind for the vehicle dialog that toggles the Hersteller and Modell popups on each click
 * and passes elements to FocusHelper once they load.
 */
using System.Windows;
using Rendazo.UI.Controls;

namespace Rendazo.MeinGeld.Modules.Fahrzeugverwaltung.Dialog
{
    public partial class FahrzeugDialogView
    {
        public FahrzeugDialogView()
        {
            InitializeComponent();
        }

        private void Hersteller_OnClick(object sender, RoutedEventArgs e)
        {
            // Inverting the current value lets one button both open and close the popup.
            Hersteller.OpenPopup = !Hersteller.OpenPopup;
        }

        private void Modell_OnClick(object sender, RoutedEventArgs e)
        {
            Modell.OpenPopup = !Modell.OpenPopup;
        }

        private void FrameworkElement_OnLoaded(object sender, RoutedEventArgs e)
        {
            // A sender that is not a UIElement reaches FocusHelper as null.
            FocusHelper.Focus(sender as UIElement);
        }
    }
}
