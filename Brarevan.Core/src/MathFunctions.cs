using System;
using Brarevan.LinearAlgebra;

namespace Brarevan.Core
{
    /// <summary>
    /// Класс расширяющий возможности математических функций
    /// </summary>
    public abstract class MathFunctions
    {
        #region Methods

        #region Static

        /// <summary>
        /// Расширенная экспонента. Если результат примет бесконечное значение заменяет его на <see cref="Constants.BigValue"/>
        /// </summary>
        /// <param name="x">Аргумент экспоненциальной функции</param>
        public static double Exp(double x)
        {
            var result = Math.Exp(x);
            // Only overflow is capped; large negative arguments still give values near 0.
            return result > Constants.BigValue ? Constants.BigValue : result;
        }

        /// <summary>
        /// Расширенный логарифм натуральный. Если результат примет бесконечное значение заменяет его на <see cref="Constants.BigValue"/>
        /// </summary>
        /// <param name="x">Аргумент логарифмической функции</param>
        public static double Log(double x)
        {
            var result = Math.Log(x);
            // Log(0) returns -BigValue instead of negative infinity; negative arguments still give
            // NaN.
            if (double.IsNegativeInfinity(result)) return -Constants.BigValue;
            return double.IsPositiveInfinity(result) ? Constants.BigValue : result;
        }

        /// <summary>
        /// Метод вычисления факториала целого неотрицательного числа
        /// </summary>
        /// <param name="k">Целое неотрицательное число</param>
        /// <returns>Значение факториала</returns>
        public static double Factorial(int k)
        {
            double result = 1;
            // Returns 1 for k <= 1; in double precision it overflows to infinity above 170.
            for (int i = 2; i <= k; i++)
            {
                result *= i;
            }
            return result;
        }

        /// <summary>
        /// Калькулятор числа сочетаний чисел Cnk
        /// </summary>
        /// <param name="n">Целое число больше 0</param>
        /// <param name="k">Целое число больше либо равно 0</param>
        /// <returns>Cnk</returns>
        public static double Combination(int n, int k)
        {
            if ((0 <= k) && (k <= n))
            {
                // Computed through factorials, so it overflows for n above 170 even when the
                // result fits.
                return Factorial(n) / (Factorial(k) * Factorial(n - k));
            }
            else if ((k < 0) || ((0 <= n) && (n < k)))
            {
                return 0.0;
            }
            // Negative n uses the generalised identity C(n, k) = (-1)^k C(k - n - 1, k).
            return Math.Pow(-1, k) * Factorial(k - n - 1) / (Factorial(k) * Factorial(-n - 1));
        }

        /// <summary>
        /// Численное интегрирование методом трапеций
        /// </summary>
        /// <param name="f">integrand</param>
        /// <param name="a">lower bound of the interval</param>
        /// <param name="b">upper bound of the interval</param>
        /// <param name="n">number of intervals</param>
        public static double TrapeziumIntegration(Func<double, double> f, double a, double b, int n)
        {
            double step = (b - a) / n;
            double integral = 0;
            for (int i = 1; i < n; i++)
            {
                integral += f(a + step * i);
            }
            // Endpoints get weight one half; n must be positive.
            return step * (0.5 * (f(a) + f(b)) + integral);
        }

        /// <summary>
        /// Численное интегрирование методом Гаусса
        /// </summary>
        /// <param name="f">integrand</param>
        /// <param name="a">lower bound of the interval</param>
        /// <param name="b">upper bound of the interval</param>
        /// <param name="n">number of intervals</param>
        public static double GaussIntegration(Func<double, double> f, double a, double b, int n)
        {
            double integral = 0;
            var step = (b - a) / n;
            // Four-point Gauss-Legendre weights paired with the nodes below.
            var coefficient = new[] { 0.652145154862546, 0.652145154862546, 0.347854845137454, 0.347854845137454 };
            var z = new[] { 0.339981043584856, -0.339981043584856, 0.861136311594053, -0.861136311594053 };
            for (int i = 0; i < 4; i++)
            {
                double integrand = 0;
                for (int j = 0; j < n; j++)
                {
                    // Sum of the subinterval bounds, so 0.5 * t is the subinterval midpoint.
                    var t = (a + j * step + (a + (j + 1) * step));
                    integrand += step * f(0.5 * t + 0.5 * z[i] * step);
                }
                integral += coefficient[i] * integrand;
            }
            // The 0.5 is the Jacobian mapping [-1, 1] onto each subinterval of width step.
            return 0.5 * integral;
        }

        /// <summary>
        /// Метод вычисления производной функции одной переменной
        /// </summary>
        /// <param name="f">Функция одной переменной</param>
        /// <param name="x">Значение для которого строится производная</param>
        /// <param name="h">Маленький отличный от нуля шаг</param>
        /// <returns>Производная функции</returns>
        public static double NumericDerivative(Func<double, double> f, double x, double h)
        {
            // Central difference with error of order h^2.
            return (0.5 * (f(x + h) - f(x - h)) / h);
        }

        /// <summary> Метод вычисляет вторую производную функции одной переменной
        /// <para>(Вычисление происходит по формуле [f(x - h) - 2f(x) + f(x + h)]/h^2)</para>
        /// </summary>
        /// <param name="f">Функция одной переменной</param>
        /// <param name="x">Значение для которого строится производная</param>
        /// <param name="h">Маленький отличный от нуля шаг</param>
        /// <returns>Производная функции</returns>
        public static double NumericSecondDerivative(Func<double, double> f, double x, double h)
        {
            return ((f(x + h) - 2 * f(x) + f(x - h)) / (h * h));
        }

        /// <summary>
        /// Метод Ньютона поиска корня уравнения f(x) = 0 с дроблением шага
        /// </summary>
        /// <param name="f">Функция одной переменной</param>
        /// <param name="x0">Начальное приближение</param>
        /// <param name="iterations">Число выполненных итераций</param>
        /// <returns>Найденный корень</returns>
        public static double NewtonSolution(Func<double, double> f, double x0, out int iterations)
        {
            double x;
            double xNext = x0;
            iterations = 0;
            do
            {
                x = xNext;
                // A zero numeric derivative makes dx infinite or NaN.
                double dx = -f(x) / NumericDerivative(f, x, 1E-4);
                // Starts at 2 so the first halving tries the full Newton step.
                double alpha = 2;
                double f0 = f(x);
                double f1 = f0;
                // Halves the step until |f| decreases, stopping below 1e-8 to avoid looping
                // forever.
                while ((Math.Abs(f1) >= Math.Abs(f0)) && (alpha > 1E-8))
                {
                    alpha *= 0.5;
                    xNext = x + alpha * dx;
                    f1 = f(xNext);
                }
                iterations++;
            } while ((Math.Abs(xNext - x) > 1.0E-4) && (iterations < 5000));

            return xNext;
        }

        #endregion
        #endregion
    }
}
