/*
 * Parses a number string under the current culture after swapping its decimal mark: with a "."
 * culture every comma becomes a dot, and with a "," culture every dot becomes a comma, so "3.5"
 * and "3,5" both parse as 3.5.
 */
using System;
using System.Globalization;

namespace Brarevan.Optimization
{
    /// <summary>
    /// Вспомогательный класс-костыль, поправляющий потенциальные
    /// ошибки конвертирования double в string в зависимости от
    /// локали системы и наоборот.
    /// </summary>
    public static class Convert
    {
        public static double StringToDouble(string value)
        {
            string numberDecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

            switch (numberDecimalSeparator)
            {
                case ".":
                    value = value.Replace(',', '.');
                    break;
                case ",":
                    value = value.Replace('.', ',');
                    break;
                // Any other culture separator is rejected before any parsing is tried.
                default:
                    throw new FormatException(
                        string.Format("Convert.StringToDouble: unknown NumberDecimalSeparator '{0}'", numberDecimalSeparator));
            }

            return System.Convert.ToDouble(value);
        }
    }
}
