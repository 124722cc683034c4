namespace Brarevan.Core
{
    using System.ComponentModel;

    /// <summary>
    /// Способы цензурирования при моделировании
    /// </summary>
    public enum ModellingCensoringType
    {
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
    }
}
