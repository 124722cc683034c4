using System;

namespace Brarevan.Core
{
    /// <summary>
    /// Оцениваемые параметры распределения
    /// </summary>
    [Flags]
    internal enum EstimatedParameter
    {
        /// <summary>
        /// Ни один параметр не оценивается
        /// </summary>
        None = 0,
        /// <summary>
        /// Параметр сдвига
        /// </summary>
        Shift = 1,
        /// <summary>
        /// Параметр масштаба
        /// </summary>
        Scale = 2,
        /// <summary>
        /// Параметр формы
        /// </summary>
        Form = 4,
        /// <summary>
        /// Параметр формы 2
        /// </summary>
        Form2 = 8,
        /// <summary>
        /// Параметр формы 3
        /// </summary>
        Form3 = 16,
    }
}
