using System;
using System.Globalization;
using System.Windows.Data;
using Brarevan.Core;

namespace Brarevan.Shell.Converters
{
    /// <summary>
    /// Предоставляет средства конвертирования значений перечислений.
    /// </summary>
    public sealed class EnumConverter : IValueConverter
    {
        #region Свойства

        /// <summary>
        /// Получает или задает тип перечисления используемый конвертером.
        /// </summary>
        public Type EnumType { get; set; }

        #endregion Свойства

        #region Методы

        /// <summary>
        /// Конвертирует значения перечислений в соответствии с их описанием.
        /// </summary>
        /// <returns>Описание значения перечисления.</returns>
        /// <param name="value">Значение перечисления.</param>
        /// <param name="targetType">Тип возвращаемого значения.</param>
        /// <param name="parameter">Не используется.</param>
        /// <param name="culture">Не используется.</param>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // EnumType has to be set where the converter is declared. The value is passed on as
            // received, and targetType, parameter and culture are ignored.
            return EnumType.GetDescription(value);
        }

        /// <summary>
        /// Не поддерживается.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The converter is one-way only. A TwoWay binding throws when it tries to write a
            // value back.
            throw new NotSupportedException();
        }

        #endregion Методы
    }
}
