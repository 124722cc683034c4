/*
 * Provides one-dimensional searches along a single coordinate, VariableIndex, of a multivariate
 * function. UnivariateFunction writes the trial value into X0 and evaluates the whole vector, so
 * X0 must exist before any evaluation and ends up holding the last trial value. FindInterval uses
 * those evaluations to bracket a minimum and stores it through the Interval setter, which rejects
 * ends outside the variable's domain. The static factory builds the search without an interval,
 * leaving GoldenSectionSearch to call FindInterval itself.
 */
using System;

using Brarevan.LinearAlgebra;


namespace Brarevan.Optimization
{

    /// <summary>
    /// Одномерный оптимизатор
    /// </summary>
    public abstract class UnivariateOptimizator : Optimizator
    {
        /// <summary>
        /// Номер переменной которую мы хотим найти функции
        /// </summary>
        protected readonly int VariableIndex;
        /// <summary>
        /// Интересующий интервал содержащий оптимум
        /// </summary>
        private Interval _interval;

        /// <summary>
        /// Интересующий интервал содержащий оптимум
        /// </summary>
        public Interval Interval
        {
            get { return _interval; }
            protected set
            {
                // Assigning null while none is set compares equal and skips the checks, which lets
                // the constructor accept the default null interval.
                if (_interval != value)
                {
                    if (!Function.Variables[VariableIndex].IsCorrect(value.A))
                        throw new ArgumentException("Левая граница интервала выходит за область определения функции");
                    if (!Function.Variables[VariableIndex].IsCorrect(value.B))
                        throw new ArgumentException("Правая граница интервала выходит за область определения функции");
                    _interval = value;
                }
            }
        }


        protected UnivariateOptimizator(OptimizableFunction function, int variableIndex, Interval interval)
            : base(function)
        {
            // Checked before the index is stored and before Interval is assigned, because the
            // setter reads Function.Variables[VariableIndex].
            if (variableIndex < 0 || variableIndex >= Function.Dimension)
                throw new ArgumentOutOfRangeException("variableIndex");

            VariableIndex = variableIndex;
            Interval = interval;
        }

        /// <summary>
        /// Функция зависящая от выбранной переменной
        /// </summary>
        /// <param name="x">Аргумент</param>
        /// <returns>Возвращает значение функции в точке x</returns>
        protected double UnivariateFunction(double x)
        {
            X0[VariableIndex] = x;
            return Function.F(X0);
        }
        /// <summary>
        /// Ищет интервал содержащий минимум
        /// </summary>
        protected void FindInterval()
        {
            // Phase one probes x0 + h and x0 - h, starting from h = 0.1, to find a descent
            // direction. Phase two doubles the step along that direction until the value stops
            // falling.
            double h = 0.1, a = Function.Variables[VariableIndex].Domain.Min,
                    b = Function.Variables[VariableIndex].Domain.Max, x0 = X0[VariableIndex];
            int k = 0;
            bool directionFound = false;
            // Ищем минимум
            double x, y, fx0, fx, fy;
            var ai = h;
            do
            {
                int i = 0;
                var alphaRight = h;
                do
                {
                    // A probe past b is retried with the offset halved, up to ten tries, and after
                    // ten tries it is set to b. Because the offset is halved after each use,
                    // alphaRight ends at half the step used, and the first doubling in phase two
                    // restores it.
                    x = x0 + alphaRight;
                    alphaRight *= 0.5;
                    i++;
                } while (x > b && i < 10);
                if (i == 10) x = b;
                i = 0;
                var alphaLeft = -h;
                do
                {
                    y = x0 + alphaLeft;
                    alphaLeft *= 0.5;
                    i++;
                } while (y < a && i < 10);
                if (i == 10) y = a;
                fx0 = UnivariateFunction(x0);
                fx = UnivariateFunction(x);
                fy = UnivariateFunction(y);
                if (fx0 > fx)
                {
                    ai = alphaRight;
                    directionFound = true;
                }
                else
                {
                    if (fx0 > fy)
                    {
                        ai = alphaLeft;
                        directionFound = true;
                    }
                    else
                    {
                        // x0 strictly below both probes already brackets a minimum. Ties give no
                        // direction, so h doubles and the probes widen, at most ten times.
                        if (fx0 < fy && fx0 < fx)
                        {
                            Interval = new Interval(y, x);
                            return;
                        }
                        k++;
                        h *= 2;
                    }
                }
            } while (!directionFound && k < 10);

            // After ten tied rounds no direction has been found, and the last probes form the
            // interval.
            if (k == 10)
            {
                Interval = new Interval(y, x);
                return;
            }

            // Увеличиваем шаг в найденном направлении убывания
            var xprev = x0;
            var xcur = x0;
            var vxcur = fx0;
            double vxprev;

            // Example: x0 = 0 with ai = 0.05 gives xcur = 0.1. If that decreases, the next step is
            // 0.2, reaching 0.3. If f(0.3) is not lower than f(0.1), the interval is [0, 0.3],
            // running from two points back to the first rise.
            do
            {
                xprev = x0;
                x0 = xcur;
                vxprev = vxcur;
                ai *= 2;
                xcur = x0 + ai;
                // An open bound is not admissible, so the interval then ends halfway to it.
                if (xcur > b)
                {
                    Interval = new Interval(xprev, Function.Variables[VariableIndex].IsCorrect(b) ? b : 0.5 * (x0 + b));
                    return;
                }
                if (xcur < a)
                {
                    Interval = new Interval(Function.Variables[VariableIndex].IsCorrect(a) ? a : 0.5 * (x0 + a), xprev);
                    return;
                }
                vxcur = UnivariateFunction(xcur);
            } while (vxprev > vxcur);
            Interval = new Interval(xprev, xcur);
        }

        /// <summary>
        /// Создает одномерный оптимизатор функции
        /// </summary>
        /// <param name="method">Метод оптимизации</param>
        /// <param name="function">Оптимизируемая функция</param>
        /// <param name="variableIndex">Индекс переменной</param>
        /// <returns>Возвращает созданный оптимизатор</returns>
        public static UnivariateOptimizator CreateOptimizator(UnivariateMethod method, OptimizableFunction function, int variableIndex)
        {
            // The variable index is passed on, and any method other than the two listed throws
            // ArgumentException.
            switch (method)
            {
                case UnivariateMethod.GoldenSection:
                    return new Methods.GoldenSectionSearch(function, variableIndex);
                case UnivariateMethod.Dichotomy:
                    return new Methods.DichotomySearch(function, variableIndex);
                default:
                    throw new ArgumentException("Неизвестный метод оптимизации", "method");
            }
        }
    }
}
