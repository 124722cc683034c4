namespace Brarevan.Core
{
    /// <summary>
    /// Варианты параметров. Используется при передачи ограничения.
    /// </summary>
    public enum ParameterType
    {
        /// <summary>
        /// Параметр сдвига.
        /// </summary>
        Shift,
        /// <summary>
        /// Параметр масштаба.
        /// </summary>
        Scale,
        /// <summary>
        /// Параметр формы.
        /// </summary>
        Form,
        /// <summary>
        /// Параметр формы 2.
        /// </summary>
        Form2,
        /// <summary>
        /// Параметр формы 3.
        /// </summary>
        Form3,
        /// <summary>
        /// Первый параметр дискретного распределения.
        /// </summary>
        DiscreteFirst = 0,
        /// <summary>
        /// Второй параметр дискретного распределения.
        /// </summary>
        DiscreteSecond = 1,
        /// <summary>
        /// Третий параметр дискретного распределения.
        /// </summary>
        DiscreteThird = 2,
    }
}
