namespace Brarevan.Core
{
    using System.ComponentModel;

    /// <summary>
    /// Тип цензурирования
    /// </summary>
    public enum CensoringType
    {
        /// <summary>
        /// Неизвестно
        /// </summary>
        [Description("Unknown")]
        Unknown,
        /// <summary>
        /// Полная выборка
        /// </summary>
        [Description("Complete")]
        Complete,
        /// <summary>
        /// Цензурирование справа первого типа
        /// </summary>
        [Description("RightFirst")]
        RightFirst,
        /// <summary>
        /// Цензурирование справа второго типа
        /// </summary>
        [Description("RightSecond")]
        RightSecond,
        /// <summary>
        /// Цензурирование справа многократное
        /// </summary>
        [Description("RightMulti")]
        RightMulti,
        /// <summary>
        /// Цензурирование справа первого и второго типа
        /// </summary>
        [Description("RightFirstSecond")]
        RightFirstSecond,
        /// <summary>
        /// Цензурирование справа первого многократное
        /// </summary>
        [Description("RightFirstMulti")]
        RightFirstMulti,
        /// <summary>
        /// Цензурирование справа второго многократное
        /// </summary>
        [Description("RightSecondMulti")]
        RightSecondMulti,
        /// <summary>
        /// Цензурирование справа первого, второго и многократное
        /// </summary>
        [Description("RightFirstSecondMulti")]
        RightFirstSecondMulti,
    }
}
