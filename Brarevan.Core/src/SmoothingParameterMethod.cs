using System.ComponentModel;

namespace Brarevan.Core
{
    /// <summary>
    /// Методы для выбора оптимального сглаживающего параметра
    /// </summary>
    public enum SmoothingParameterMethod
    {
        /// <summary>
        /// Асимптотический
        /// </summary>
        [Description("Asymptotic")]
        Asymptotic,
        /// <summary>
        /// Метод нормального масштаба
        /// </summary>
        [Description("NormalScale")]
        NormalScale,
        /// <summary>
        /// Метод максимальной гладкости
        /// </summary>
        [Description("MaximumSmoothness")]
        MaximumSmoothness,
        /// <summary>
        /// Метод скользящего контроля
        /// </summary>
        [Description("CrossValidation")]
        CrossValidation,
        /// <summary>
        /// Метод Байеса
        /// </summary>
        Bayes,
        /// <summary>
        /// Метод ближайшего соседа
        /// </summary>
        [Description("NearestNeighbour")]
        NearestNeighbour,
    }
}
