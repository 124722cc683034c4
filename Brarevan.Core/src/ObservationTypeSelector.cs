using System;
using System.Globalization;
using System.Windows.Data;

namespace Brarevan.Core
{
	/// <summary>
	/// Тип наблюдения в столбце статуса таблицы выборки (Sample.ToDataTable):
	/// выбирается из Items, 0 — цензурированное, 1 — полное.
	/// </summary>
	public class ObservationTypeSelector
	{
		/// <summary>
		/// Названия типов для выбора: [0] — цензурированное, [1] — полное.
		/// </summary>
		public static readonly string[] Items = { "Цензурированное", "Полное" };

		/// <summary>
		/// Тип наблюдения.
		/// </summary>
		public ObservationType Type { get; private set; }

		/// <summary>
		/// Конструктор.
		/// </summary>
		public ObservationTypeSelector(ObservationType type)
		{
			Type = type;
		}

		/// <summary>
		/// Преобразователь между значением столбца и названием из Items.
		/// </summary>
		public static IValueConverter Converter
		{
			get { return new SelectorConverter(); }
		}

		public override string ToString()
		{
			return Items[Type == ObservationType.Complete ? 1 : 0];
		}

		private class SelectorConverter : IValueConverter
		{
			public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
			{
				return value == null || value == DBNull.Value ? null : value.ToString();
			}

			public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			{
				return new ObservationTypeSelector(Equals(value, Items[1]) ? ObservationType.Complete : ObservationType.RightCensored);
			}
		}
	}
}
