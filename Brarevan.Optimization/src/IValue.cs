namespace Brarevan.Optimization
{
    /// <summary>
    /// Интерфейс, который обязаны реализовывать классы, 
    /// участвующие в вычислении выражений.
    /// </summary>
    public interface IValue
    {
        /// <summary>
        /// Численное значение выражения в точке.
        /// </summary>
        double Value { get; }
    }
}
