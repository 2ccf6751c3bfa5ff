/*
 * Restricts a text box to decimal numbers, using the current culture's decimal separator and
 * negative sign. ValidateInput screens typed and pasted text before it reaches the box, and
 * records the text and caret as they were. OnTextChanged then either reformats the new text to at
 * most DecimalPlace decimals or restores the recorded text. Value and Text are kept in step in
 * both directions, and empty text gives a null Value. Setting IsSelected swaps the Style for
 * StyleSelected and back.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Markup;

namespace ValreTra.FarmManager.Controls
{
    public class NumericTextBox : TextBox
    {
        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register("MaxValue",typeof(decimal),typeof(NumericTextBox)); 
        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register("MinValue", typeof(decimal), typeof(NumericTextBox));
        /// <summary>
        /// Any change to Value rewrites Text through OnValueChanged.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value",typeof(decimal?),typeof(NumericTextBox),new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnValueChanged)));
        /// <summary>
        /// The default of -1 turns off reformatting in OnTextChanged. Because IsValidInput needs a
        /// positive count, it also makes a typed decimal separator be rejected.
        /// </summary>
        public static readonly DependencyProperty DecimalPlaceProperty = DependencyProperty.Register("DecimalPlace", typeof(int), typeof(NumericTextBox), new UIPropertyMetadata(defaultDecimalPlace));
        public static readonly DependencyProperty RestrictToFloatValueProperty = DependencyProperty.Register("RestrictToFloatValue", typeof(bool), typeof(NumericTextBox), new UIPropertyMetadata(false));
        public static readonly DependencyProperty IncludeNegativeValueProperty = DependencyProperty.Register("IncludeNegativeValue", typeof(bool), typeof(NumericTextBox), new UIPropertyMetadata(true));
        public decimal MaxValue
        {
            get { return (decimal)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }
        public decimal MinValue
        {
            get { return (decimal)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }
        public decimal? Value
        {
            get { return (decimal?)GetValue(ValueProperty); }
            set {
                    SetValue(ValueProperty, value); 
                this.Text = value == null ? string.Empty : value.ToString();
                }
        }
        public int DecimalPlace
        {
            get { return (int)GetValue(DecimalPlaceProperty); }
            set { SetValue(DecimalPlaceProperty, value); }
        }
        public bool RestrictToFloatValue
        {
            get { return (bool)GetValue(RestrictToFloatValueProperty); }
            set { SetValue(RestrictToFloatValueProperty, value); }
        }
        public bool IncludeNegativeValue
        {
            get { return (bool)GetValue(IncludeNegativeValueProperty); }
            set { SetValue(IncludeNegativeValueProperty, value); }
        }

        private static void OnValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((NumericTextBox)sender).Text = e.NewValue == null ? null : e.NewValue.ToString();
        }

        private string previousValue;
        private int cursorPosition;
        private const int defaultDecimalPlace = -1;
        /// <summary>
        /// The separator and sign are read once, from the culture that is current at construction.
        /// </summary>
        private readonly string decimalSeparator;
        private readonly string negativeSign;

        public NumericTextBox()
        {
            decimalSeparator = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
            negativeSign = NumberFormatInfo.CurrentInfo.NegativeSign;
            TextCompositionManager.AddPreviewTextInputHandler(this, OnPreviewTextInput);
            DataObject.AddPastingHandler(this, OnPaste);
        }

        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            ValidateInput(sender, e.Text, e);
        }

        private void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            var pasteData = e.SourceDataObject.GetDataPresent(DataFormats.Text, true);
            if (!pasteData) { return; }
            string text = e.SourceDataObject.GetData(DataFormats.Text) as string;
            ValidateInput(sender, text, e);
            // Marking the paste as handled does not stop it by itself; cancelling the command is
            // what keeps the text out.
            if (e.Handled) { e.CancelCommand(); }
        }
       
        private void ValidateInput(object sender, string text, RoutedEventArgs e)
        {
            var textBox = (TextBox)sender;
            // The text and caret before the edit are stored so OnTextChanged can restore them if
            // the edited text fails ValidAndFormatted.
            previousValue = textBox.Text;
            cursorPosition = textBox.CaretIndex;
            if (string.IsNullOrEmpty(text)) { e.Handled = true; return; }

            // The length check treats the new text as appended at the end, whatever the caret
            // position.
            if (!IsValidInput(text) || (RestrictToFloatValue && !IsValidFloatInput(previousValue + text)))
            {
                e.Handled = true; return;
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            // Setting Text below re-enters this method, so the pre-edit text and caret are copied
            // into locals first.
            var previousTextString = previousValue;
            var previousCursorPosition = cursorPosition;
            base.OnTextChanged(e);

            // Empty text clears Value. With DecimalPlace left at -1, the text is kept exactly as
            // typed.
            if (string.IsNullOrEmpty(Text)) { Value = null; return; }
            if (DecimalPlace == defaultDecimalPlace) { return; }

            var txt = Text;
            bool textTrimmed;
            if (ValidAndFormatted(ref txt, out textTrimmed))
            {
                previousCursorPosition = CaretIndex;
                if (Text.CompareTo(txt) != 0)
                {
                    Text = txt;
                    CaretIndex = previousCursorPosition;
                }
            }
            else
            {
                // Invalid text is undone by restoring the text and caret recorded in
                // ValidateInput.
                Text = previousTextString;
                CaretIndex = previousCursorPosition;
            }
            previousValue = Text;
            cursorPosition = CaretIndex;
        }

        /// <summary>
        /// Returns whether the text is acceptable and, on success, rewrites it to its formatted
        /// form. textTrimmed reports whether Text was cut to DecimalPlace decimals.
        /// </summary>
        private bool ValidAndFormatted(ref string text, out bool textTrimmed)//ref ie [in,out]
        {
            textTrimmed = false;
            int signIndex = text.IndexOf(negativeSign);
            int dpIndex = text.IndexOf(decimalSeparator);

            //negative sign first, then the decimal sep. will be 0 or 0 / 1 when such sequence
            if (signIndex > -1)
            {
                // A sign is allowed only at index 0 and only when negatives are enabled. A lone
                // sign is accepted so typing can continue.
                if (!IncludeNegativeValue) { return false; }
                if (signIndex == 0 && text.Length == 1) { return true; }
                if (signIndex > 0) { return false; }
            }
            // A lone separator is accepted as a partial entry.
            if (dpIndex == 0 && text.Length == 1) { return true; }
            // When the separator directly follows the sign, both are cut off: "-.5" becomes "5",
            // while "-." on its own is rejected.
            if (dpIndex > -1 && signIndex > -1 && dpIndex - signIndex <= 1)
            {
                if (text.Length > 2)
                {
                    text = text.Substring(2);
                }
                else
                {
                    return false;
                }
            }
             
            if (RestrictToFloatValue)
            {
                bool valid = IsValidFloatInput(text);
                if (!valid) { return false; }
            }


            var digitsAfterDP = 0;
            //if ends with decimal point then valid and leave string alone
            if (DecimalPlace > 0)
            {
                // Text ending in the separator, such as "12.", is left unformatted so more digits
                // can be typed.
                if (text.EndsWith(decimalSeparator))
                    return true;
                if (text.Contains(decimalSeparator))
                { //valid
                    // Example: "12.345" with DecimalPlace 2 has 3 digits after the separator, so
                    // Text is set to "12.34" while the local text still holds all three digits.
                    digitsAfterDP = text.Length - text.IndexOf(decimalSeparator) - 1;
                    if (digitsAfterDP > DecimalPlace)
                    {
                        //trim the string to required decimal places
                        Text = text.Substring(0, text.Length - (digitsAfterDP - DecimalPlace));
                        textTrimmed = true;
                    }
                }
            }
             
            decimal d;
            // Parsing uses NumberStyles.Any, and the result is written back with the fixed-point
            // format from CreateFormat, so "007" becomes "7".
            if (decimal.TryParse(text,NumberStyles.Any, CultureInfo.CurrentCulture, out d))
            {
                string format = CreateFormat(digitsAfterDP);
                text = d.ToString(format);
                return true;
            }
            return false;
        }

        private string CreateFormat(int digitsAfterDP)
        {
            // The number of decimals shown is the smaller of the digits typed and DecimalPlace.
            // With DecimalPlace 2, one typed digit gives "F1", three give "F2" and none gives
            // "F0".
            if (DecimalPlace <= 0 || Math.Min(digitsAfterDP, DecimalPlace) <= 0) { return "F0"; }
            return "F" + Math.Min(digitsAfterDP, DecimalPlace).ToString(); //decide on no of DP 
        }

        private bool IsValidInput(string text)
        {
            // Only the first character is tested here; for longer pasted text, the parse below
            // decides.
            if (!char.IsDigit(text[0]))
            {
                // A non-digit is accepted in two cases. It may be the negative sign, if negatives
                // are enabled and the text has no sign yet. It may be the separator, if
                // DecimalPlace is positive and the text has no separator yet.
                if (!IncludeNegativeValue || text != negativeSign || previousValue.Contains(text))
                    return DecimalPlace > 0 && text == decimalSeparator && !previousValue.Contains(text);
                return true;
            }
            decimal d;
            // Text that starts with a digit must parse with at most a decimal point, so "1a" is
            // rejected.
            return decimal.TryParse(text, NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture, out d);
        }

        private bool IsValidFloatInput(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return true;
            }
            // Allows 7 characters, plus one for a separator and one for a sign, so "-123.4567"
            // with 9 characters passes.
            int maxLength = 7; // for float: 7 for double: 15 //http://msdn.microsoft.com/en-us/library/vstudio/tt760229.aspx
            if (text.IndexOf(decimalSeparator) > -1) { maxLength++; }
            if (text.IndexOf(negativeSign) > -1) { maxLength++; }
            return text.Length <= maxLength;
        }

         
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register
            ("IsSelected", typeof(bool), typeof(NumericTextBox), new UIPropertyMetadata(false, PropertyChangedCallback));


        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }
        public static readonly DependencyProperty StyleSelectedProperty = DependencyProperty.Register ("StyleSelected", typeof(Style), typeof(NumericTextBox), new UIPropertyMetadata(null));
        public Style StyleSelected
        {
            get { return (Style)GetValue(StyleSelectedProperty); }
            set { SetValue(StyleSelectedProperty, value); }
        }
        private static void PropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var textBox = dependencyObject as NumericTextBox;
            // Nothing is swapped unless StyleSelected is set.
            if (textBox.StyleSelected != null)
            {
                var val = (bool)dependencyPropertyChangedEventArgs.NewValue;
                if (val)
                {
                    // The current style is saved before the swap so that deselecting can put it
                    // back.
                    textBox.orgStyle = textBox.Style;
                    textBox.Style = textBox.StyleSelected;
                }
                else
                    textBox.Style = textBox.orgStyle;
            }
        }

        /// <summary>
        /// Holds the style that was in use before the last selection.
        /// </summary>
        private Style orgStyle;
    }
      
}
