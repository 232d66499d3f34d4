// Stand-in for the MeinGeld host's UI.Controls (Rendazo.UI.Controls): the input controls of the dialogs.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Rendazo.UI.Controls
{
    public class RendazoTextBox : TextBox
    {
    }

    public class RendazoButton : Button
    {
    }

    /// <summary>Ein editierbares Eingabefeld mit einer Auswahlliste seiner Einträge.</summary>
    public class RendazoAutoCompleteTextBox : ComboBox
    {
        public RendazoAutoCompleteTextBox()
        {
            IsEditable = true;
            IsTextSearchEnabled = true;
        }

        public bool OpenPopup
        {
            get => IsDropDownOpen;
            set => IsDropDownOpen = value;
        }
    }

    public static class FocusHelper
    {
        public static void Focus(UIElement element)
        {
            if (element == null)
            {
                return;
            }
            element.Focus();
            Keyboard.Focus(element as IInputElement);
        }
    }
}
