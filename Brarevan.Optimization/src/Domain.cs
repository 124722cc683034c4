using System.Diagnostics;


namespace Brarevan.Optimization
{
    /// <summary>
    /// Область определения переменной
    /// </summary>
    [DebuggerDisplay("[{Min}; {Max}], Type={Type}")]
    public abstract class Domain
    {
        /// <summary>
        /// Нижняя граница области
        /// </summary>
        public abstract double Min { get; }
        /// <summary>
        /// Верхняя граница области
        /// </summary>
        public abstract double Max { get; }

        /// <summary>
        /// Проверяет принадлежность значения области
        /// </summary>
        /// <param name="value">Значение</param>
        public abstract bool IsCorrect(double value);
    }
}
