using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Brarevan.Core
{
    /// <summary>
    /// Описания значений перечислений, заданные атрибутом Description (или имя значения, если его нет).
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary>
        /// Возвращает описание значения перечисления.
        /// </summary>
        public static string GetDescription(this Type enumType, object value)
        {
            string name = Enum.GetName(enumType, value);
            var attribute = (DescriptionAttribute)Attribute.GetCustomAttribute(enumType.GetField(name), typeof(DescriptionAttribute));
            return attribute == null ? name : attribute.Description;
        }

        /// <summary>
        /// Возвращает описания всех значений перечисления в порядке их объявления.
        /// </summary>
        public static IEnumerable<string> GetDescriptions(Type enumType)
        {
            return Enum.GetValues(enumType).Cast<object>().Select(value => enumType.GetDescription(value)).ToList();
        }

        /// <summary>
        /// Возвращает значение перечисления по его описанию.
        /// </summary>
        /// <exception cref="ArgumentException">Ни одно значение не имеет такого описания.</exception>
        public static object ParseDescription(Type enumType, string description)
        {
            foreach (var value in Enum.GetValues(enumType))
            {
                if (enumType.GetDescription(value) == description)
                    return value;
            }
            throw new ArgumentException(string.Format("Значение с описанием \"{0}\" не найдено.", description), "description");
        }
    }
}
