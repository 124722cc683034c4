using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Brarevan.Core.Properties;

namespace Brarevan.Shell.Controls
{
    /// <summary>
    ///   Числовое поле. Позволяет вводить только числа с десятичной точкой
    /// </summary>
    public class NumericBox : TextBox
    {
        /// <summary>
        ///   Свойство, содержащее введённое число
        /// </summary>
        public static DependencyProperty ValueProperty;

        /// <summary>
        ///   Свойство, содержащее количество цифр после десятичной точки
        /// </summary>
        public static DependencyProperty DecimalPlacesProperty;

        /// <summary>
        ///   Число
        /// </summary>
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        ///   Количество цифр после десятичной точки
        /// </summary>
        public int DecimalPlaces
        {
            get { return (int)GetValue(DecimalPlacesProperty); }
            set { SetValue(DecimalPlacesProperty, value); }
        }

        /// <summary>
        ///   Свойство, содержащее подпись над полем
        /// </summary>
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(string),
            typeof(NumericBox), new PropertyMetadata(null, (d, e) => ((NumericBox)d).Template = HeaderTemplate));

        /// <summary>
        ///   Шаблон поля с подписью над ним; поля без подписи сохраняют обычный вид
        /// </summary>
        private static readonly ControlTemplate HeaderTemplate = (ControlTemplate)XamlReader.Parse(
            "<ControlTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' " +
            "xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' TargetType='TextBox'><DockPanel>" +
            "<TextBlock DockPanel.Dock='Top' Margin='0,0,0,2' Text='{Binding Header, RelativeSource={RelativeSource TemplatedParent}}'/>" +
            "<Border BorderBrush='{TemplateBinding BorderBrush}' BorderThickness='{TemplateBinding BorderThickness}' " +
            "Background='{TemplateBinding Background}'><ScrollViewer x:Name='PART_ContentHost'/></Border></DockPanel></ControlTemplate>");

        /// <summary>
        ///   Подпись над полем
        /// </summary>
        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>
        ///   Наименьшее допустимое число; меньшее заменяется им при потере фокуса
        /// </summary>
        public double MinValue { get; set; }

        /// <summary>
        ///   Наибольшее допустимое число; большее заменяется им при потере фокуса
        /// </summary>
        public double MaxValue { get; set; }

        /// <summary>
        ///   Количество цифр после десятичной точки (то же, что <see cref="DecimalPlaces"/>)
        /// </summary>
        public int Precision
        {
            get { return DecimalPlaces; }
            set { DecimalPlaces = value; }
        }

        /// <summary>
        ///   Событие, возникающее при изменении значения
        /// </summary>
        public event DoubleValueEventHadler ValueChanged;

        /// <summary>
        ///   Вызов событие, возникающего при изменении значения
        /// </summary>
        /// <param name="e"> Аргументы события </param>
        protected void OnValueChanged(ValueEventArgs<double> e)
        {
            // The handler is copied first so that an unsubscription between the check and the call
            // cannot produce a null call.
            var handler = ValueChanged;
            if (handler != null) handler(this, e);
        }

        /// <summary>
        ///   Вызов события изменения значения по старому и новому значению
        /// </summary>
        /// <param name="oldValue"> Старое значение </param>
        /// <param name="newValue"> Новое значение </param>
        private void ChangeValue(double oldValue, double newValue)
        {
            OnValueChanged(new ValueEventArgs<double>(oldValue, newValue));
        }


        //Сохранение положения курсора перед изменеием текста
        private int _caretIndex;

        #region Конструкторы

        static NumericBox()
        {
            // The default is NaN, so the first assignment of any number, including 0, counts as a
            // change and raises ValueChanged.
            ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(NumericBox),
                                                        new PropertyMetadata(double.NaN, ValuePropertyChanged));
            DecimalPlacesProperty = DependencyProperty.Register("DecimalPlaces", typeof(int),
                                                                typeof(NumericBox),
                                                                new PropertyMetadata(2, DecimalPlacesPropertyChanged),
                                                                DecimalPlacesValidate);
        }

        /// <summary>
        /// Создание <see cref="NumericBox"/>
        /// </summary>
        public NumericBox()
        {
            MinValue = double.NegativeInfinity;
            MaxValue = double.PositiveInfinity;
        }

        #endregion

        #region Обработка свойств

        /// <summary>
        ///   Вызывается при изменении значения <see cref="Value"/>
        /// </summary>
        /// <param name="d"> <see cref="NumericBox"/> </param>
        /// <param name="e"> Аргументы события </param>
        private static void ValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            //Перевод числа в текст
            var numericBox = (NumericBox)d;
            numericBox.ValueToText();

            //Вызов события, возникающего при изменении значения
            numericBox.ChangeValue((double)e.OldValue, (double)e.NewValue);
        }

        /// <summary>
        ///   Вызывается при изменении значения <see cref="DecimalPlaces"/>
        /// </summary>
        /// <param name="d"> <see cref="NumericBox"/> </param>
        /// <param name="e"> Аргументы события </param>
        private static void DecimalPlacesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (NumericBox)d;
            box.ValueToText();
        }

        /// <summary>
        ///   Ограничение для количества цифер после десятичной точки
        /// </summary>
        private static bool DecimalPlacesValidate(Object value)
        {
            // Negative digit counts are rejected, and WPF then throws ArgumentException on
            // assignment.
            return (int)value >= 0;
        }

        #endregion

        #region TextBox Events

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(Text))
            {
                // Value is set before clearing the text because the value change rewrites Text
                // through ValueToText; clearing afterwards keeps the field empty. The nested
                // change events stop because the value and text are then unchanged.
                Value = 0.0;
                Text = "";
            }
            else if (Text == "-")
            {
            }
            else
            {
                //Сохранение положения курсора перед изменеием текста
                SaveCaret(e.Changes.First().Offset);

                //Проверка что текст введен правильно
                var text = ChangeDecimalSeparator(Text);

                double value;
                // Parsing uses the current culture, so ChangeDecimalSeparator runs first and both
                // a comma and a point are accepted.
                var parsed = double.TryParse(text, out value);
                if (parsed == false)
                {
                    // Invalid input is discarded by rewriting the text from the last accepted
                    // Value, with the cursor put back where the edit happened.
                    ValueToText();
                    RestoreCaret();
                }
                else //Текст введен правильно
                {
                    //Сохранение положения курсора перед изменеием текста
                    SaveCaret(CaretIndex);

                    //Установка нового значения
                    Value = value;

                    //Изменение текста
                    if (text != Text)
                    {
                        Text = text;
                        RestoreCaret();
                    }
                }
            }
            base.OnTextChanged(e);
        }

        #region Изменение текста при взаимодействии с пользователем

        /// <summary>
        ///   Выод чистого числа во время ввобра. Без формата.
        /// </summary>
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            // Entering the field re-renders the text from Value, dropping any partly typed text.
            ValueToText();
            base.OnGotFocus(e);
        }

        /// <summary>
        ///   Перевод числа в текст при потере фокуса
        /// </summary>
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            if (Value < MinValue) Value = MinValue;
            if (Value > MaxValue) Value = MaxValue;
            // Leaving the field re-renders as well, so a lone minus sign does not stay in the
            // field.
            ValueToText();
            base.OnLostFocus(e);
        }

        #region Перевод числа в текст

        /// <summary>
        /// Перевод числа в текст
        /// </summary>
        private void ValueToText()
        {
            // Nonzero values of magnitude 0.001 or less are shown in exponential form. For
            // example, 0.0005 with three digits becomes "5.000E-004". NaN fails this test and
            // takes the plain branch.
            if ((Math.Abs(Value) <= 0.001) && (Value != 0.0))
            {
                Text = Value.ToString("E" + Settings.Default.NumberDecimalDigits);
            }
            else
            {
                Text = Brarevan.Core.Convert.ToString(Value);
            }
        }

        #endregion

        #region Изменение символа разделителя дробной часи

        /// <summary>
        ///   Изменение разделителя дробной части
        /// </summary>
        private static string ChangeDecimalSeparator(string text)
        {
            //Сперва запоминается разделитель действующей культуры
            var separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            // Cultures with any other separator get the text unchanged.
            switch (separator)
            {
                case ".":
                    text = text.Replace(',', '.');
                    break;
                case ",":
                    text = text.Replace('.', ',');
                    break;
            }
            return text;
        }

        #endregion

        #endregion

        #endregion

        #region Сохранение положения курсора

        private void SaveCaret(int index)
        {
            // A zero offset is ignored, so an edit at position zero keeps the previously saved
            // position.
            if (index != 0)
                _caretIndex = index;
        }

        private void RestoreCaret()
        {
            CaretIndex = _caretIndex;
        }

        #endregion
    }
}
