/*
 * Runs coordinate descent. Each sweep takes the non-fixed variables in index order and minimizes
 * along each one with the method in UnivariateMethod, starting from the current point. It stops
 * after a sweep in which every coordinate is either fixed or has a relative error within Eps.
 */
using Brarevan.LinearAlgebra;

// ReSharper disable once CheckNamespace
namespace Brarevan.Optimization.Methods
{
    /// <summary>
    /// Метод Гаусса поиска минимума.
    /// </summary>
    public class Gaussian : MultivariateOptimizator
    {
        public Gaussian(OptimizableFunction function) : base(function)
        {}

        public override Vector Optimize()
        {
            if (X0 == null)
            {
                CreateX0();
            }

            int n = Function.Dimension;
            var x = new Vector(X0);
            var y = Function.F(x);

            int i = 0, count = 0;
            IterationNumber = 1;

            do
            {
                // A new sweep resets count, so all n coordinates must converge within one sweep.
                // IterationNumber counts sweeps starting from 1.
                if (i == n)
                {
                    i = 0;
                    count = 0;

                    IterationNumber++;
                }

                // A fixed variable counts as converged without a search.
                if (Function.Variables[i].Type == VariableType.Fixed)
                {
                    count++;
                    i++;
                    continue;
                }

                var yPrevious = y;

                var optimization = UnivariateOptimizator.CreateOptimizator(UnivariateMethod, Function, i);

                optimization.Eps = Eps;
                optimization.X0 = x;
                // This copy keeps the start point for the rollback below.
                var previous = new Vector(x);
                x = optimization.Optimize();
                y = Function.F(x);
                // A search that ends beside a jump of a step function may return a higher point;
                // the descent keeps the lower one.
                if (y > yPrevious)
                {
                    x = previous;
                    y = yPrevious;
                }

                CurrentX = x;
                CurrentEps = RelativeError(yPrevious, y);

                if (CurrentEps <= Eps) count++;

                i++;
            } while (count < n);

            return x;
        }
    }
}
