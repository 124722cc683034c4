using System.Globalization;
using System.Threading;
using Brarevan.Core.Properties;

namespace Brarevan.Core
{
    /// <summary>
    /// Вспомогательные функции
    /// </summary>
    public static class Utilites
    {
        /// <summary>
        /// Переключает текущий поток на инвариантную культуру, чтобы числа читались и выводились
        /// с десятичной точкой.
        /// </summary>
        public static void ChangeCulture()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        /// <summary>
        /// Возвращает строку ресурса по ключу, или сам ключ, если такого ресурса нет.
        /// </summary>
        public static string GetResource(string key)
        {
            return Resources.ResourceManager.GetString(key, Resources.Culture) ?? key;
        }
    }
}
