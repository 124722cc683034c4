namespace Brarevan.Core.NonparametricMethods
{
    /// <summary>
    /// Интерфейс, отражающий ядерную функцию
    /// </summary>
    public interface IKernelFunction
    {
        /// <summary>
        /// Вычисляет значение ядерной функции
        /// </summary>
        double K(double x);
    }
}
