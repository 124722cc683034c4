/*
 * Turns a multivariate function into a function of one variable λ, φ(λ) = f(x + λ·s), for line
 * searches along direction s from point x. The single variable's domain holds the λ that keep
 * every non-fixed coordinate of x + λ·s inside its own domain. Its Min and Max are found on each
 * read, first from the coordinate bounds and then stepped until the point is accepted.
 */
using System;
using Brarevan.LinearAlgebra;

namespace Brarevan.Optimization
{
    /// <summary>
    /// Класс, представляющий функцию f(x+?s), используется в методах, требубщих
    /// поиска лямбда так, чтобы функция была минимальна. Домен лямбды вычисляется
    /// доменом функции, ведь должно выполняться x+?s ? D, где D - домен функции.
    /// </summary>
    internal sealed class LambdaFunction : OptimizableFunction
    {
        /// <summary>
        /// Класс, представляющий функцию с доменом независимой переменной лямбда.
        /// </summary>
        private sealed class LambdaDomain : Domain
        {
            /// <summary>
            /// The enclosing function passes the same x and s, so bounds and values refer to one
            /// line.
            /// </summary>
            private readonly Vector _x, _s;
            private readonly OptimizableFunction _func;

            /// <summary>
            /// Each read reruns the search, and so does every ToString call, which reads both
            /// bounds.
            /// </summary>
            public override double Min
            {
                get { return SearchMin(); }
            }

            public override double Max
            {
                get { return SearchMax(); }
            }

            public LambdaDomain(OptimizableFunction func, Vector x, Vector s)
            {
                _func = func;
                _x = x;
                _s = s;
            }

            /// <summary>
            /// Accepts λ when every non-fixed variable accepts its coordinate of x + λ·s; fixed
            /// variables are not checked here.
            /// </summary>
            public override bool IsCorrect(double value)
            {
                Vector point = _x + _s*value;

                for (int i = 0; i < _func.Dimension; i++)
                {
                    if ((_func.Variables[i].Type != VariableType.Fixed) &&
                        !_func.Variables[i].IsCorrect(point[i]))
                    {
                        return false;
                    }
                }

                return true;
            }

            /// <summary>
            /// Поиск минимальной границы лямбды.
            /// </summary>
            private double SearchMin()
            {
                double value = double.MinValue;

                // For each coordinate, lamb1 and lamb2 are the λ at which it reaches its domain's
                // Min and Max. The smaller of the two is its lower limit, and the largest such
                // limit is kept. Example: x = 1, s = 2 and [0; 5] give −0.5 and 2, so −0.5. If
                // every |s| is at most 1e-10, the value stays double.MinValue.
                for (int i = 0; i < _func.Dimension; i++)
                {
                    if (Math.Abs(_s[i]) <= 1e-10)
                    {
                        continue;
                    }
                    double lamb1 = (_func.Variables[i].Domain.Min - _x[i])/_s[i];
                    double lamb2 = (_func.Variables[i].Domain.Max - _x[i])/_s[i];

                    value = Math.Max(Math.Min(lamb1, lamb2), value);
                }

                // Steps grow as 1e-10, 2e-10, 4e-10…, so after k rejections the value has moved by
                // 1e-10·(2^k − 1). If it reaches infinity, OverflowException is thrown.
                double eps = 1e-10;

                while (!IsCorrect(value))
                {
                    value += eps;
                    eps *= 2;

                    if (double.IsInfinity(value))
                    {
                        throw new OverflowException("Не удается найти корректный максимум для Lambda");
                    }
                }

                return value;
            }

            /// <summary>
            /// Поиск максимальной границы лямбды.
            /// </summary>
            private double SearchMax()
            {
                // Mirrors SearchMin: it takes the larger λ per coordinate and the smallest over
                // all coordinates, then steps downward.
                double value = double.MaxValue;

                for (int i = 0; i < _func.Dimension; i++)
                {
                    if (Math.Abs(_s[i]) <= 1e-10)
                    {
                        continue;
                    }
                    double lamb1 = (_func.Variables[i].Domain.Min - _x[i])/_s[i];
                    double lamb2 = (_func.Variables[i].Domain.Max - _x[i])/_s[i];

                    value = Math.Min(Math.Max(lamb1, lamb2), value);
                }

                double eps = 1e-10;

                while (!IsCorrect(value))
                {
                    value -= eps;
                    eps *= 2;

                    if (double.IsInfinity(value))
                    {
                        throw new OverflowException("Не удается найти корректный максимум для Lambda");
                    }
                }

                return value;
            }

            public override string ToString()
            {
                return string.Format("[{0}; {1}]", Min, Max);
            }
        }

        private readonly OptimizableFunction _function;
        private readonly Vector _x;
        private readonly Vector _s;

        public LambdaFunction(OptimizableFunction function, Vector x, Vector s)
        {
            // The only variable, read as lambda[0], carries the LambdaDomain, so optimizers see
            // λ's bounds through Variables.
            Variables.Add(new Variable(VariableType.Domain, new LambdaDomain(function, x, s)));
            _x = x;
            _s = s;
            _function = function;
        }

        public override double Function(Vector lambda)
        {
            return _function.F(_x + _s*lambda[0]);
        }
    }
}
