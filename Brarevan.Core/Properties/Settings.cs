/*
 * Keeps the library's user-scoped settings, the number of decimal digits shown for numbers and the
 * confidence-interval method, through ApplicationSettingsBase. Each property reads and writes the
 * base indexer under its own name, and the attribute default applies until a value is stored.
 */
using System.Configuration;

namespace Brarevan.Core.Properties
{
    /// <summary>
    /// Настройки библиотеки
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the one shared instance so that calls from several threads are
        /// serialized.
        /// </summary>
        private static readonly Settings _default = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return _default; }
        }

        /// <summary>
        /// Число знаков после десятичной точки при выводе чисел
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("4")]
        public int NumberDecimalDigits
        {
            get { return (int)this["NumberDecimalDigits"]; }
            set { this["NumberDecimalDigits"] = value; }
        }

        /// <summary>
        /// Метод построения доверительных интервалов
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("LikelihoodRatio")]
        public ConfidenceIntervalMethod ConfidenceIntervalMethod
        {
            get { return (ConfidenceIntervalMethod)this["ConfidenceIntervalMethod"]; }
            set { this["ConfidenceIntervalMethod"] = value; }
        }
    }
}
