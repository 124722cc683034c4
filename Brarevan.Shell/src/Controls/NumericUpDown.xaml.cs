/*
 * Integer spin box whose Value, Minimum, Maximum and Increment are WPF dependency properties.
 * Coercion keeps Maximum at or above Minimum and Value within Minimum..Maximum. Changing either
 * bound re-coerces the properties that depend on it. Each effective change of Value raises
 * ValueChanged with the old and new numbers. Arrow keys, page keys and the mouse wheel step Value
 * by Increment. The text handlers reject input that does not parse as an int and rewrite the box
 * from Value when focus is lost.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Linq;

namespace Brarevan.Shell.Controls
{
    /// <summary>
    /// Represents custom numeric updown
    /// </summary>
    public partial class NumericUpDown : UserControl
    {
        /// <summary>
        /// Last non-zero offset of a text change; used to put the caret back after unparseable text
        /// is reverted.
        /// </summary>
        private int _caretIndex;
        /// <summary>
        /// The value property
        /// </summary>
        public static DependencyProperty ValueProperty;
        /// <summary>
        /// The property value
        /// </summary>
        public int Value
        {
            get { return (int)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// The minimum property
        /// </summary>
        public static DependencyProperty MinimumProperty;
        /// <summary>
        /// The property value
        /// </summary>
        public int Minimum
        {
            get { return (int)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        /// <summary>
        /// The maximum property
        /// </summary>
        public static DependencyProperty MaximumProperty;
        /// <summary>
        /// The property value
        /// </summary>
        public int Maximum
        {
            get { return (int)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        /// <summary>
        /// The increment property
        /// </summary>
        public static DependencyProperty IncrementProperty;
        /// <summary>
        /// The property value
        /// </summary>
        public int Increment
        {
            get { return (int)GetValue(IncrementProperty); }
            set { SetValue(IncrementProperty, value); }
        }

        /// <summary>
        /// Backing delegate for ValueChanged; it is null until a handler is added, which
        /// OnValueChanged checks before invoking.
        /// </summary>
        private IntValueEventHadler valueChanged;
        public event IntValueEventHadler ValueChanged
        {
            add { valueChanged += value; }
            remove { valueChanged -= value; }
        }

        protected void OnValueChanged(ValueEventArgs<int> e)
        {
            if (valueChanged != null)
                valueChanged(this, e);
        }

        private void ChangeValue(int oldValue, int newValue)
        {
            OnValueChanged(new ValueEventArgs<int>(oldValue, newValue));
        }

        static NumericUpDown()
        {
            ValueProperty = DependencyProperty.Register("Value",
                typeof(int),
                typeof(NumericUpDown),
                new PropertyMetadata(0, new PropertyChangedCallback(ValuePropertyChanged), new CoerceValueCallback(ValueCoerce)));
            MinimumProperty = DependencyProperty.Register("Minimum",
                typeof(int),
                typeof(NumericUpDown),
                new PropertyMetadata(0, new PropertyChangedCallback(MinimumChanged)));
            MaximumProperty = DependencyProperty.Register("Maximum",
                typeof(int),
                typeof(NumericUpDown),
                new PropertyMetadata(100, new PropertyChangedCallback(MaximumChanged), new CoerceValueCallback(MaximumCoerce)));
            // A negative Increment fails validation, so setting it throws ArgumentException
            // instead of storing it. Zero is allowed and makes the step handlers leave Value
            // unchanged.
            IncrementProperty = DependencyProperty.Register("Increment",
                typeof(int),
                typeof(NumericUpDown),
                new PropertyMetadata(1),
                new ValidateValueCallback(IncrementValidate));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NumericUpDown"/> class.
        /// </summary>
        public NumericUpDown()
        {
            InitializeComponent();
        }

        /// <summary>
        /// WPF calls this only when the effective, already coerced value differs, so a clamp that
        /// leaves Value unchanged raises no ValueChanged.
        /// </summary>
        private static void ValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NumericUpDown userControl = (NumericUpDown)d;
            userControl.ChangeValue((int)e.OldValue, (int)e.NewValue);
        }

        /// <summary>
        /// Clamps to Minimum..Maximum, checking Minimum first; with 0..100, 150 becomes 100 and -3
        /// becomes 0.
        /// </summary>
        private static object ValueCoerce(DependencyObject d, object value)
        {
            NumericUpDown userControl = (NumericUpDown)d;
            int newValue = (int)value;

            if (newValue < userControl.Minimum)
                return userControl.Minimum;
            if (newValue > userControl.Maximum)
                return userControl.Maximum;
            else return newValue;
        }

        /// <summary>
        /// Maximum is re-coerced before Value, so Value is clamped against the effective maximum.
        /// For example, with 0..100 and Value 50, setting Minimum to 120 makes Maximum 120 and then
        /// Value 120.
        /// </summary>
        private static void MinimumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NumericUpDown userControl = (NumericUpDown)d;
            userControl.CoerceValue(NumericUpDown.MaximumProperty);
            userControl.CoerceValue(NumericUpDown.ValueProperty);
        }

        /// <summary>
        /// Only Maximum is coerced against Minimum, so raising Minimum lifts Maximum. WPF keeps the
        /// requested maximum as the base value, so lowering Minimum again restores it.
        /// </summary>
        private static object MaximumCoerce(DependencyObject d, object value)
        {
            NumericUpDown userControl = (NumericUpDown)d;
            int maximum = (int)value;

            if (maximum < userControl.Minimum)
                return userControl.Minimum;
            else return value;
        }

        private static void MaximumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NumericUpDown userControl = (NumericUpDown)d;
            userControl.CoerceValue(NumericUpDown.ValueProperty);
        }

        private static bool IncrementValidate(object value)
        {
            return ((int)value) >= 0;
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.PageUp:
                case Key.Up:
                    // The sum is taken as a long so that adding Increment near int.MaxValue cannot
                    // overflow before Min caps it at Maximum. Handled stops the text box from also
                    // acting on the key.
                    Value = (int)Math.Min((long)Value + Increment, Maximum);
                    e.Handled = true;
                    break;
                case Key.PageDown:
                case Key.Down:
                    Value = (int)Math.Max((long)Value - Increment, Minimum);
                    e.Handled = true;
                    break;
                default:
                    break;      
            }
        }

        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Any non-positive Delta, including zero, steps down.
            if (e.Delta > 0)
                Value = (int)Math.Min((long)Value + Increment, Maximum);
            else Value = (int)Math.Max((long)Value - Increment, Minimum);
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            // Clearing the box sets Value to 0, which coercion then clamps into range (with
            // Minimum 5 it becomes 5), while the text stays empty. A lone minus sign is let
            // through untouched so that a negative number can be typed.
            if (textBox.Text == "")
            {
                Value = 0;
                textBox.Text = "";
            }
            else if (textBox.Text == "-")
                return;
            else
            {
                // The offset of the first change is kept as the caret position to restore; an
                // offset of 0 keeps the previous one.
                int index = e.Changes.First().Offset;
                if (index != 0)
                    _caretIndex = index;
                int number;
                // Only unparseable text is handled here: it is replaced by Value's text and the
                // caret is put back. For example, typing 'a' after '12' gives '12a', which reverts
                // with the caret at offset 2. This handler does not write parseable text to Value.
                if (!Int32.TryParse(textBox.Text, out number))
                {
                    textBox.Text = Value.ToString();
                    textBox.CaretIndex = _caretIndex;
                }
            }
        }

        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            // Leaving the box replaces partial input such as '-' or an empty string with the
            // current Value.
            textBox.Text = Value.ToString();
        }
    }
}
