/*
 * Maps bound values to WPF Visibility: a bool directly, and a Mode value so that line-style and
 * dot-style controls show in opposite cases. Each converter has a shared instance in a static
 * field for bindings to reuse.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Brarevan.Graphs
{
    abstract class Converters
    {
        /// <summary>
        /// One instance per converter can be shared because none holds state.
        /// </summary>
        public static BoolToVisibilityConverter BoolToVisibilityConverter = new BoolToVisibilityConverter();
        public static LineTypeVisibilityConverter LineTypeVisibilityConverter = new LineTypeVisibilityConverter();
        public static DotTypeVisibilityConverter DotTypeVisibilityConverter = new DotTypeVisibilityConverter();
    }

    /// <summary>
    /// true → Visible, false → Collapsed
    /// </summary>
    sealed class BoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // False, null and any non-bool value all give Collapsed.
            return value is bool && (bool) value ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only Visible maps back to true; Hidden and Collapsed both give false.
            return value is Visibility && (Visibility) value == Visibility.Visible;
        }
    }

    /// <summary>
    /// Line styles apply to every mode but Dotted
    /// </summary>
    sealed class LineTypeVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-Mode value such as null gives Collapsed here and in the dot converter, so
            // neither style set shows.
            return value is Mode && (Mode) value != Mode.Dotted ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only: a two-way binding throws when the target changes.
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Dot styles apply to the Dotted mode only
    /// </summary>
    sealed class DotTypeVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // For any Mode value this gives the opposite of the line-style converter.
            return value is Mode && (Mode) value == Mode.Dotted ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
