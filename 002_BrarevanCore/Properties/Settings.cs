using System.Configuration;

namespace Brarevan.Core.Properties
{
    /// <summary>
    /// Настройки библиотеки
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings _default = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return _default; }
        }

        /// <summary>
        /// Число знаков после десятичной точки при выводе чисел
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("4")]
        public int NumberDecimalDigits
        {
            get { return (int)this["NumberDecimalDigits"]; }
        }

        /// <summary>
        /// Метод построения доверительных интервалов
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("LikelihoodRatio")]
        public ConfidenceIntervalMethod ConfidenceIntervalMethod
        {
            get { return (ConfidenceIntervalMethod)this["ConfidenceIntervalMethod"]; }
        }
    }
}
