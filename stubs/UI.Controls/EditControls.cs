// Stand-in for the MeinGeld host's UI.Controls (Rendazo.UI.Controls): the input controls of the dialogs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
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

    /// <summary>Ein editierbares Eingabefeld mit einer Auswahlliste seiner Einträge. Ist SelectedItem gebunden, wird ein getippter Text,
    /// der keinem Eintrag entspricht, beim Verlassen ein neuer ausgewählter Eintrag vom Typ der Liste mit diesem Text (DisplayMemberPath);
    /// ein ausgewählter Eintrag, der nicht in der Liste steht, wird in der Liste mit angezeigt.</summary>
    public class RendazoAutoCompleteTextBox : ComboBox
    {
        public static readonly DependencyProperty MaxLengthProperty = DependencyProperty.Register(nameof(MaxLength), typeof(int),
            typeof(RendazoAutoCompleteTextBox), new PropertyMetadata(0, (d, e) => ((RendazoAutoCompleteTextBox)d).SetMaxLength()));

        /// <summary>Die gebundene Liste (ItemsSource ohne den fremden Eintrag).</summary>
        private IEnumerable _liste;

        /// <summary>Der ausgewählte Eintrag, der nicht in der gebundenen Liste steht.</summary>
        private object _fremderEintrag;

        static RendazoAutoCompleteTextBox()
        {
            ItemsSourceProperty.OverrideMetadata(typeof(RendazoAutoCompleteTextBox),
                new FrameworkPropertyMetadata(null, null, (d, value) => ((RendazoAutoCompleteTextBox)d).MitFremdemEintrag((IEnumerable)value)));
            SelectedItemProperty.OverrideMetadata(typeof(RendazoAutoCompleteTextBox),
                new FrameworkPropertyMetadata(null, null, (d, value) => ((RendazoAutoCompleteTextBox)d).FremdenEintragAufnehmen(value)));
        }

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

        /// <summary>Die angezeigte Liste: die gebundene, dazu der fremde Eintrag. Eine neue gebundene Liste verwirft ihn.</summary>
        private IEnumerable MitFremdemEintrag(IEnumerable liste)
        {
            if (_liste != null && liste != _liste)
            {
                _fremderEintrag = null;
            }
            _liste = liste;

            if (_fremderEintrag == null)
            {
                return liste;
            }
            var eintraege = liste?.Cast<object>().ToList() ?? new List<object>();
            if (eintraege.Contains(_fremderEintrag))
            {
                return liste;
            }
            eintraege.Add(_fremderEintrag);
            return eintraege;
        }

        /// <summary>Nimmt einen ausgewählten Eintrag, der nicht in der Liste steht, in die angezeigte Liste auf.</summary>
        private object FremdenEintragAufnehmen(object eintrag)
        {
            if (eintrag != null && !Items.Contains(eintrag))
            {
                _fremderEintrag = eintrag;
                CoerceValue(ItemsSourceProperty);
            }
            return eintrag;
        }

        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);
            if (!IsKeyboardFocusWithin)
            {
                TextUebernehmen();
            }
        }

        /// <summary>Wählt den Eintrag mit dem getippten Text aus; gibt es keinen, einen neuen vom Typ der Liste mit diesem Text.</summary>
        private void TextUebernehmen()
        {
            var bindung = GetBindingExpression(SelectedItemProperty);
            if (string.IsNullOrEmpty(Text) || bindung == null || (SelectedItem != null && AnzeigeText(SelectedItem) == Text))
            {
                return;
            }

            var eintrag = Items.Cast<object>().FirstOrDefault(i => string.Equals(AnzeigeText(i), Text, StringComparison.CurrentCultureIgnoreCase));
            if (eintrag == null)
            {
                // der Typ der Listeneinträge; ohne Liste der Typ der an SelectedItem gebundenen Eigenschaft
                var typ = _liste?.GetType().GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))?.GetGenericArguments()[0]
                          ?? (bindung.ResolvedSourcePropertyName == null ? null : bindung.ResolvedSource?.GetType().GetProperty(bindung.ResolvedSourcePropertyName)?.PropertyType);
                var name = typ?.GetProperty(DisplayMemberPath);
                if (name == null || !name.CanWrite || typ.GetConstructor(Type.EmptyTypes) == null)
                {
                    return;
                }
                eintrag = Activator.CreateInstance(typ);
                name.SetValue(eintrag, Text);
            }
            // die Coercion von SelectedItem (FremdenEintragAufnehmen) nimmt einen neuen Eintrag in die Liste auf
            SetCurrentValue(SelectedItemProperty, eintrag);
        }

        private string AnzeigeText(object eintrag)
        {
            return eintrag.GetType().GetProperty(DisplayMemberPath)?.GetValue(eintrag)?.ToString();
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
