namespace Brarevan.Core
{
    /// <summary>
    /// Параметры проверки статистических гипотез
    /// </summary>
    public enum HypotesisTestParameters
    {
        /// <summary>
        /// Проверяются параметры на адекватность моделирования
        /// </summary>
        Modelling,
        /// <summary>
        /// Проверяются параметры на точность аппроксимации
        /// </summary>
        Approximation
    }
}
