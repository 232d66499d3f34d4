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
        public static readonly DependencyProperty MaxLengthProperty = DependencyProperty.Register(nameof(MaxLength), typeof(int),
            typeof(RendazoAutoCompleteTextBox), new PropertyMetadata(0, (d, e) => ((RendazoAutoCompleteTextBox)d).SetMaxLength()));

        public RendazoAutoCompleteTextBox()
        {
            IsEditable = true;
            IsTextSearchEnabled = true;
        }

        /// <summary>Die höchste Zahl der Zeichen im Eingabefeld (0: unbegrenzt).</summary>
        public int MaxLength
        {
            get => (int)GetValue(MaxLengthProperty);
            set => SetValue(MaxLengthProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            SetMaxLength();
        }

        private void SetMaxLength()
        {
            if (GetTemplateChild("PART_EditableTextBox") is TextBox textBox)
            {
                textBox.MaxLength = MaxLength;
            }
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
