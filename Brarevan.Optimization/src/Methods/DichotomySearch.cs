/*
 * Minimizes along coordinate VariableIndex, with the other coordinates held at X0, by shrinking an
 * interval. Two points Eps/2 apart around its middle are compared, and the half holding the larger
 * value is dropped.
 */
using System;
using Brarevan.LinearAlgebra;

// ReSharper disable once CheckNamespace
namespace Brarevan.Optimization.Methods
{
    /// <summary>
    /// Класс, реализующий метод дихотомии для поиска минимума
    /// целевой функции одной независимой переменной.
    /// </summary>
    public sealed class DichotomySearch : UnivariateOptimizator
    {
        public DichotomySearch(OptimizableFunction function, int variableIndex, Interval interval = null)
            : base(function, variableIndex, interval) {}

        public override Vector Optimize()
        {
            // The base class builds a missing X0 or Interval before the search starts.
            if (X0 == null)
            {
                CreateX0();
            }

            if (Interval == null)
            {
                FindInterval();
            }

            double a = Interval.A;
            double b = Interval.B;
            double delta = Eps*0.5;

            CurrentX = new Vector(X0);

            IterationNumber = 0;
            do
            {
                // A width w becomes w/2 + Eps/4, which tends to Eps/2, below Eps. Example: [0; 1]
                // with Eps = 0.1 gives x1 = 0.475 and x2 = 0.525; f1 < f2 keeps [0; 0.525].
                var x1 = 0.5*(a + b - delta);
                var x2 = 0.5*(a + b + delta);
                var f1 = UnivariateFunction(x1);
                var f2 = UnivariateFunction(x2);

                // On a tie the right part is kept.
                if (f1 < f2)
                {
                    b = x2;
                }
                else 
                    a = x1;

                CurrentX[VariableIndex] = 0.5*(a + b);
                CurrentEps = Math.Abs(b - a);


                IterationNumber++;
            } while (CurrentEps > Eps);

            return CurrentX;
        }
    }
}
