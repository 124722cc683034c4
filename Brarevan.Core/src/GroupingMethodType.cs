namespace Brarevan.Core
{
    /// <summary>
    /// Типы группирования
    /// </summary>
    public enum GroupingMethodType
    {
        /// <summary>
        /// По критерию Никулина
        /// </summary>
        Nikulin,
        /// <summary>
        /// Равновероятностное (критерий Пирсона), определяется теоретическая функция распределения
        /// </summary>
        EquiProbable,
        /// <summary>
        /// Равновероятностное, определяется выборочная функция распределения
        /// </summary>
        EquiProbableSample,
        /// <summary>
        /// Равноинтервальное
        /// </summary>
        EquiFrequent
    }
}
