/*
 * One-way WPF value converter that turns an Interval into display text through
 * Core.Convert.ToString; converting text back is not supported and throws.
 */
using System;
using System.Windows.Data;

using Brarevan.Core;
using Brarevan.Optimization;

namespace Brarevan.Shell.Converters
{
	public sealed class IntervalToStringConverter : IValueConverter
	{
		#region **** Methods ****

		public object Convert(object value, Type targetType, object parameter,
							  System.Globalization.CultureInfo culture)
		{
			// The direct cast requires the bound value to be an Interval; a value of any other
			// type makes it throw.
			return Core.Convert.ToString((Interval)value);
		}

		public object ConvertBack(object value, Type targetType, object parameter,
								  System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		#endregion
	}
}
