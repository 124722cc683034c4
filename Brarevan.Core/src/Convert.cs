/*
 * Formats doubles, intervals and vectors as text and parses text back to doubles; the double and
 * vector paths call Utilites.ChangeCulture before formatting or parsing, and interval formatting
 * inherits it through the double formatter. Scalars use the decimal digit count from Settings in
 * either exponential or fixed-point form, and the interval and bracketed vector formats reuse that
 * scalar formatter.
 */
using System;
using System.Text;
using Brarevan.Core.Properties;
using Brarevan.LinearAlgebra;
using Brarevan.Optimization;

namespace Brarevan.Core
{
    public static class Convert
    {
        public static string ToString(double value)
        {
            Utilites.ChangeCulture();
            // Magnitudes of 1e10 and above switch to exponential notation, so 12345678901 prints
            // as a mantissa and exponent while 123.456 prints in fixed-point.
            if(Math.Abs(value) >= 10000000000)
            {
                return value.ToString("E" + Settings.Default.NumberDecimalDigits);
            }
            return value.ToString("F" + Settings.Default.NumberDecimalDigits);
        }

        public static string ToString(Optimization.Interval value)
        {
            // Only a null interval or one with both ends NaN gives an empty string; a single NaN
            // end is still printed.
            if(value == null || (double.IsNaN(value.A) && double.IsNaN(value.B)))
            {
                return "";
            }
            return string.Format("[{0}, {1}]", ToString(value.A), ToString(value.B));
        }

        public static double ToDouble(string value)
        {
            Utilites.ChangeCulture();
            // Commas become dots so "3,5" and "3.5" parse the same way.
            value = value.Replace(',', '.');
            double valueDouble;
            // The TryParse result is ignored, so text that fails to parse returns 0.
            double.TryParse(value, out valueDouble);
            return valueDouble;
        }

        public static string ToString(Vector x)
        {
            Utilites.ChangeCulture();
            var sb = new StringBuilder();
            for(int i = 0; i < x.Size; i++)
            {
                // NaN components are skipped but numbering keeps the original index: [1, NaN, 3]
                // gives "x1=1.00, x3=3.00", always with two decimals rather than the Settings
                // digit count.
                if(!double.IsNaN(x[i]))
                {
                    if(sb.Length != 0)
                    {
                        sb.Append(", ");
                    }
                    sb.AppendFormat("x{0}={1:F2}", i + 1, x[i]);
                }
            }
            return sb.ToString();
        }

        public static string VectorToString(Vector x, int startIndex = 0)
        {
            Utilites.ChangeCulture();
            var sb = new StringBuilder("[");
            for(int i = startIndex; i < x.Size; i++)
            {
                // The builder starts as "[", so length 1 means nothing has been appended yet; [1,
                // 2, 3] with startIndex 1 gives "[2, 3]".
                if(sb.Length != 1)
                {
                    sb.Append(", ");
                }
                sb.Append(ToString(x[i]));
            }
            sb.Append("]");
            return sb.ToString();
        }
    }
}
