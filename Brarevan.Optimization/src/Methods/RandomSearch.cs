/*
 * Looks for a global optimum by restarting a local multivariate method, chosen by the enum, from
 * random points inside the variable domains, and keeps the point whose raw function value is best.
 * IterationNumber here counts restarts, and each local run gets the same Eps, iteration limit and
 * OptimumType. The local optimizers share this Function, so setting their OptimumType writes the
 * same object, and each one's constructor resets the function's calculation counters.
 */
using System;

using Brarevan.LinearAlgebra;


namespace Brarevan.Optimization.Methods
{

    public sealed class RandomSearch : MultivariateOptimizator
    {
        readonly Random _rnd;

        readonly RandomOptimizationMethod _optimizationMethod;


        public RandomSearch(OptimizableFunction function, RandomOptimizationMethod optimizationMethod)
            : base(function)
        {
            _rnd = new Random();
            _optimizationMethod = optimizationMethod;
        }

        public override Vector Optimize()
        {
            if (X0 == null)
            {
                CreateX0();
            }

            Vector result = null;

            // CurrentF evaluates Function.Function without the sign flip, so values are compared
            // in their own sign. The start value is the extreme double on the losing side, so the
            // first better finite value replaces it.
            var value = OptimumType == OptimumType.Minimum ? Double.MaxValue : Double.MinValue;
            // Затем получаем несколько точек

            IterationNumber = 0;
            while (IterationNumber < MaxIterationNumber)
            {
                var optimizator = CreateMultivariateOptimizator();
                optimizator.X0 = CreateRandomPoint();
                optimizator.Eps = Eps;
                optimizator.MaxIterationNumber = MaxIterationNumber;
                optimizator.OptimumType = OptimumType;
                try
                {
                    // If the local run exceeds its iteration limit, the exception is swallowed and
                    // the point and value it reached are still compared.
                    CurrentX = optimizator.Optimize();
                }
                catch (OptimizationException)
                {
                    CurrentX = optimizator.CurrentX;
                }
                var F = optimizator.CurrentF;
                if ((OptimumType == OptimumType.Minimum && F < value)
                    || (OptimumType == OptimumType.Maximum && F > value))
                {
                    result = CurrentX;
                    value = F;
                }
                IterationNumber++;
            }

            // Null when the loop does not run, or when no run yields a value that compares better,
            // such as when every value is NaN.
            return result;
        }

        private MultivariateOptimizator CreateMultivariateOptimizator()
        {
            switch (_optimizationMethod)
            {
                case RandomOptimizationMethod.Gauss:
                    return new Gaussian(Function);
                case RandomOptimizationMethod.СonjugateGradients:
                    return new MSG(Function);
                case RandomOptimizationMethod.Rosenbrok:
                    return new Rosenbrok(Function);
                default:
                    throw new ArgumentException("Неизвестный метод оптимизации");
            }
        }

        /// <summary>
        /// Draws each non-Fixed variable uniformly from [Min, Max) of its domain, while other
        /// components keep their X0 values. It redraws up to 100 times until F is finite; setting
        /// count to 100 ends the loop, and after 100 failures the last draw is returned anyway.
        /// </summary>
        private Vector CreateRandomPoint()
        {
            var point = new Vector(X0);
            var count = 0;
            while (count < 100)
            {
                for (int i = 0; i < Function.Dimension; i++)
                {
                    if (Function.Variables[i].Type != VariableType.Fixed)
                    {
                        var min = Function.Variables[i].Domain.Min;
                        var max = Function.Variables[i].Domain.Max;
                        point[i] = _rnd.NextDouble() * (max - min) + min;
                    }
                }
                var value = Function.F(point);
                if (!(Double.IsInfinity(value) || Double.IsNaN(value)))
                    count = 100;
                count++;
            }
            return point;
        }
    }
}
