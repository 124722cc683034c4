using Brarevan.LinearAlgebra;

namespace Brarevan.Core
{
    /// <summary>
    /// Представляет ковариатную функцию
    /// </summary>
    public interface ICovariateFunction
    {
        /// <summary>
        /// Признак наличия свободного члена
        /// </summary>
        bool IsHaveFreeTerm { get; }

        /// <summary>
        /// Возвращает имя ковариатной функции
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Вычислять ковариатную функцию
        /// </summary>
        double F(Vector x, Vector beta);

        /// <summary>
        /// Вычислить первую производную ковариатной функции
        /// </summary>
        double dF(int number, Vector x, Vector beta);

        /// <summary>
        /// Вычислить вторую производную ковариатной функции
        /// </summary>
        double ddF(int number1, int number2, Vector x, Vector beta);
    }

}
