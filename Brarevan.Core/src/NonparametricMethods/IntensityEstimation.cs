/*
 * Kernel estimate of the hazard rate that treats the first and last sample values as the range of
 * the data. The smoothing parameter comes from the base class's mechanisms: an optional per-point
 * delegate, a local Bayesian formula driven by Alpha and Beta, or a search over Alpha and Beta.
 * The search scores each pair by the largest gap, on a 101-point grid over the sample range,
 * between this estimate and the hazard of a fixed Weibull-type law, and it writes Alpha and Beta
 * into the estimation on every evaluation.
 */
using System;
using System.Linq;
using Brarevan.Core.ContinuousVariates;
using Brarevan.LinearAlgebra;
using Brarevan.Optimization;
using Brarevan.Optimization.Methods;
using Brarevan.SpecialFunctionsWrapper;

namespace Brarevan.Core.NonparametricMethods
{
    public sealed class IntensityEstimation : HazardEstimation
    {
        #region Constructors

        public IntensityEstimation(Sample<Observation> sample, IKernelFunction kernel, SmoothingParameterMethod smoothingMethod, int neighboursNumber = 5)
            : base(sample, kernel, smoothingMethod, neighboursNumber)
        {
        }

        #endregion

        #region Methods

        public override double NonParametricEstimation(double t)
        {
            // Outside the span from the first to the last sample value the estimate is 0.
            if (t < Sample[0].Value || t > Sample[Sample.Size - 1].Value)
                return 0;

            // An optional delegate may recompute SmoothingParameter for this t before the sum.
            if (CalculateSmoothingParameter != null)
                CalculateSmoothingParameter(t);

            double result = 0;
            int n = Sample.Size;
            for (int i = 0; i < n; i++)
            {
                // Observation i is weighted by 1/(n - i), one over the count of observations from
                // i onward; with n = 5 the first gets 1/5 and the last gets 1.
                result += Kernel.K((t - Sample[i].Value) / SmoothingParameter) / (n - i);
            }

            return result / SmoothingParameter;
        }

        protected override void BayesMethod(double t)
        {
            var numerator = 0d;
            var denumerator = 0d;
            int n = Sample.Size;
            // Each term uses 1/(Beta·(X_i - t)² + 2) raised to Alpha and to Alpha + 0.5, with the
            // same 1/(n - i) weights as the estimate; the ratio of the two sums times this gamma
            // factor becomes the smoothing parameter at t.
            var gammaMultiplicator = SpecialFunctions.Gamma(Alpha) / (Math.Sqrt(2 * Beta) * SpecialFunctions.Gamma(Alpha + 0.5));
            for (int i = 0; i < n; i++)
            {
                var multiplicator = 1 / (Beta * (Sample[i].Value - t) * (Sample[i].Value - t) + 2);
                numerator += Math.Pow(multiplicator, Alpha) / (n - i);
                denumerator += Math.Pow(multiplicator, Alpha + 0.5) / (n - i);
            }

            SmoothingParameter = gammaMultiplicator * numerator / denumerator;
        }

        private class BayesOptimizableFunction : OptimizableFunction
        {
            private readonly HazardEstimation _estimation;
            private readonly Sample<Observation> _sample;
            /// <summary>
            /// Reference law whose hazard the estimate is compared with; its arguments are fixed.
            /// </summary>
            private readonly RVOWeibull _distribution = new RVOWeibull(0, 1, 1.5, 2);
            public BayesOptimizableFunction(HazardEstimation estimation, Sample<Observation> sample)
            {
                _estimation = estimation;
                _sample = sample;
                Variables.Add(new Variable());
                Variables.Add(new Variable());
            }

            public override double Function(Vector x)
            {
                // Alpha and Beta are written into the shared estimation before the grid is
                // evaluated, so after the search they hold the last point tried.
                _estimation.Alpha = x[0];
                _estimation.Beta = x[1];
                double a = _sample[0].Value;
                double b = _sample[_sample.Size - 1].Value;
                const int n = 100; //точек разбиения
                double[] web = new double[n + 1];
                double[] diffs = new double[n + 1];
                GetWeb(n, a, b, web);
                for (int i = 0; i < web.Length; i++)
                    diffs[i] = Math.Abs(_estimation.NonParametricEstimation(web[i]) - _distribution.h(web[i]));
                return diffs.Max();
            }
        }

        protected override Vector BayesOptimization()
        {
            var optimizableFunction = new BayesOptimizableFunction(this, Sample);
            // The Gaussian search starts at Alpha = Beta = 1 and is capped at 1000 iterations.
            var optimizator = new Gaussian(optimizableFunction)
                {
                    X0 = new Vector(new double[] { 1, 1 }),
                    MaxIterationNumber = 1000
                };
            return optimizator.Optimize();
        }

        #endregion
    }
}
