using System;
using System.Windows.Data;

using Brarevan.Core;

namespace Brarevan.Shell.Converters
{
	/// <summary>
	/// Shows a table's double cell as text (Core.Convert.ToString) and reads the edited text back
	/// (Core.Convert.ToDouble); a cell without a number (DBNull) shows empty.
	/// </summary>
	public sealed class DoubleToStringConverter : IValueConverter
	{
		#region **** Methods ****

		public object Convert(object value, Type targetType, object parameter,
							  System.Globalization.CultureInfo culture)
		{
			return value is double ? Core.Convert.ToString((double)value) : string.Empty;
		}

		public object ConvertBack(object value, Type targetType, object parameter,
								  System.Globalization.CultureInfo culture)
		{
			return Core.Convert.ToDouble((string)value);
		}

		#endregion
	}
}
