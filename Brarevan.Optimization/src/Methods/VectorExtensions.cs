using System;
using Brarevan.LinearAlgebra;

// ReSharper disable once CheckNamespace
namespace Brarevan.Optimization.Methods
{
    /// <summary>
    /// Класс, содержащий функции расширения для Vector.
    /// </summary>
    public static class VectorExtensions
    {
        /// <summary>
        /// Вычисляет норму вектора.
        /// </summary>
        public static double Norm(this Vector a)
        {
            // Euclidean length: the square root of Square(). For example, the vector (3, 4) gives
            // 5.
            return Math.Sqrt(a.Square());
        }
    }
}
