using System;
using System.Collections.Generic;
using Brarevan.LinearAlgebra;

// ReSharper disable once CheckNamespace
namespace Brarevan.Optimization.Methods
{
    /// <summary>
    /// Метод Розенброка.
    /// </summary>
    public sealed class Rosenbrok : MultivariateOptimizator
    {
        public Rosenbrok(OptimizableFunction function) : base(function)
        {}

        /// <summary>
        /// Метод Розенброка (вращающихся координат). Шаг по направлению после удачной пробы
        /// увеличивается втрое, после неудачной уменьшается вдвое и меняет знак. Этап кончается,
        /// когда по каждому направлению была и удача, и неудача; затем направления поворачиваются
        /// по Граму–Шмидту так, что первое идёт вдоль смещения за этап.
        /// </summary>
        /// <returns>Возвращает точку минимума</returns>
        public override Vector Optimize()
        {
            if (X0 == null) CreateX0();

            // Only the non-fixed variables get a direction, so the fixed ones keep their X0 values.
            var d = new List<Vector>();
            for (int i = 0; i < Function.Dimension; i++)
                if (Function.Variables[i].Type != VariableType.Fixed)
                {
                    var e = new Vector(Function.Dimension);
                    e[i] = 1;
                    d.Add(e);
                }
            int n = d.Count;
            var x = new Vector(X0);
            var y = Function.F(x);
            CurrentX = x;
            bool moving;

            IterationNumber = 0;
            do
            {
                IterationNumber++;
                var xStage = x;
                var s = new double[n];
                var lambda = new double[n];
                var success = new bool[n];
                var failure = new bool[n];
                for (int i = 0; i < n; i++) s[i] = 0.1;
                bool done;
                // A stage also ends when every step has shrunk below Eps.
                do
                {
                    done = true;
                    moving = false;
                    for (int i = 0; i < n; i++)
                    {
                        var xNew = x + s[i] * d[i];
                        // A trial point outside a domain is a failure.
                        var yNew = IsCorrect(xNew) ? Function.F(xNew) : Double.NaN;
                        if (yNew < y)
                        {
                            x = xNew;
                            y = yNew;
                            lambda[i] += s[i];
                            s[i] *= 3;
                            success[i] = true;
                        }
                        else
                        {
                            s[i] *= -0.5;
                            failure[i] = true;
                        }
                        done &= success[i] && failure[i];
                        moving |= Math.Abs(s[i]) > Eps;
                    }
                } while (!done && moving);

                CurrentX = x;
                CurrentEps = Math.Sqrt((x - xStage).Square());

                // A_i = sum of lambda_j d_j over j >= i; with every lambda non-zero they are
                // independent, and Gram–Schmidt makes them the new orthonormal directions.
                if (Array.TrueForAll(lambda, l => l != 0))
                {
                    var a = new Vector[n];
                    for (int i = n - 1; i >= 0; i--)
                        a[i] = i == n - 1 ? lambda[i] * d[i] : a[i + 1] + lambda[i] * d[i];
                    for (int i = 0; i < n; i++)
                    {
                        var b = a[i];
                        for (int j = 0; j < i; j++)
                            b = b - (b * d[j]) * d[j];
                        d[i] = (1 / Math.Sqrt(b.Square())) * b;
                    }
                }
            } while (CurrentEps > Eps && moving);

            return x;
        }

        private bool IsCorrect(Vector x)
        {
            for (int i = 0; i < Function.Dimension; i++)
                if (Function.Variables[i].Type != VariableType.Fixed && !Function.Variables[i].IsCorrect(x[i]))
                    return false;
            return true;
        }
    }
}
