using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Drarenor.Controls
{
    /// <summary>
    /// Checks a text and says whether it is taken.
    /// </summary>
    public delegate bool TextValidationHandler(string text);

    /// <summary>
    /// A text box that takes only text its handlers accept: typing that fails Validate is refused,
    /// and when editing ends a text that fails FinalValidation goes back to the text the box held
    /// when the edit began. A binding on Text reaches its source only when an edit ends with
    /// accepted text.
    /// </summary>
    public class ValidatableTextBox : TextBox
    {
        private static readonly Regex DoubleStart = new Regex(@"^-?\d*([.,]\d*)?$", RegexOptions.Compiled);

        private string _textAtEditStart;

        static ValidatableTextBox()
        {
            TextProperty.OverrideMetadata(typeof(ValidatableTextBox),
                new FrameworkPropertyMetadata { DefaultUpdateSourceTrigger = UpdateSourceTrigger.Explicit });
        }

        public ValidatableTextBox()
        {
            Value = string.Empty;
        }

        /// <summary>
        /// Checks the text while it is typed.
        /// </summary>
        public event TextValidationHandler Validate;

        /// <summary>
        /// Checks the text when editing ends, and any text set in code.
        /// </summary>
        public event TextValidationHandler FinalValidation;

        /// <summary>
        /// The last text that passed FinalValidation, or the edit's starting text once an edit ends
        /// with a text that fails it.
        /// </summary>
        public string Value { get; private set; }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            var text = Text.Remove(SelectionStart, SelectionLength).Insert(SelectionStart, e.Text);
            if (!Passes(Validate, text))
            {
                e.Handled = true;
            }
            base.OnPreviewTextInput(e);
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            if (Passes(FinalValidation, Text))
            {
                Value = Text;
            }
            base.OnTextChanged(e);
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            _textAtEditStart = Text;
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            EndEdit();
            base.OnLostKeyboardFocus(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                EndEdit();
            }
            base.OnKeyDown(e);
        }

        private void EndEdit()
        {
            if (Text != Value)
            {
                Value = _textAtEditStart;
                Text = Value;
            }

            BindingExpression binding = GetBindingExpression(TextProperty);
            if (binding != null && Text != _textAtEditStart)
            {
                binding.UpdateSource();
            }
            _textAtEditStart = Text;
        }

        private static bool Passes(TextValidationHandler handlers, string text)
        {
            return handlers == null || handlers.GetInvocationList().Cast<TextValidationHandler>().All(x => x(text));
        }

        /// <summary>
        /// A number with a comma or a dot as the decimal mark, or the start of one.
        /// </summary>
        public static bool ValidateDouble(string text)
        {
            return DoubleStart.IsMatch(text);
        }

        /// <summary>
        /// Numbers separated by spaces, or the start of such a list.
        /// </summary>
        public static bool ValidateDoubleCollection(string text)
        {
            return text.Split(' ').All(ValidateDouble);
        }

        /// <summary>
        /// The whole text is a number, with a comma or a dot as the decimal mark.
        /// </summary>
        public static bool ParseDouble(string text)
        {
            double value;
            return double.TryParse(text.Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>
        /// The text, commas made dots, is a DoubleCollection; an empty text means a solid line.
        /// </summary>
        public static bool ParseDoubleCollection(string text)
        {
            try
            {
                DoubleCollection.Parse(text.Replace(",", "."));
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (OverflowException)
            {
                return false;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }
    }
}
