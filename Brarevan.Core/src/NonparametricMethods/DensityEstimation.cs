/*
 * Kernel estimate of a density over a sample, computed as f(t) = ΣK((t−x_i)/h)/(h·n) and zero
 * outside the first-to-last observation range. An optional per-point callback may reset the shared
 * SmoothingParameter h before each evaluation, and BayesMethod sets h from Alpha and Beta.
 * BayesOptimization picks Alpha and Beta by running a Gaussian optimizer on a nested function.
 * That function writes each candidate pair into the estimator and scores the maximum deviation
 * from a fixed Su Johnson density over 101 grid points.
 */
using System;
using System.Linq;
using Brarevan.LinearAlgebra;
using Brarevan.Optimization;
using Brarevan.Optimization.Methods;
using Brarevan.Core.ContinuousVariates;
using Brarevan.SpecialFunctionsWrapper;

namespace Brarevan.Core.NonparametricMethods
{
    /// <summary>
    /// Непараметрическое оценивание функции плотности распределения.
    /// </summary>
    public sealed class DensityEstimation : HazardEstimation
    {
        /// <summary>
        /// Создает объект для непараметрического оценивания функции плотности распределения,
        /// в котором <paramref name="sample"/> - выборка,
        /// <paramref name="kernel"/> - ядро, <paramref name="smoothingMethod"/> -
        /// метод порядкового коэффициента сглаживания и <paramref name="neighboursNumber"/> -
        /// количество ближайших соседей.
        /// </summary>
        public DensityEstimation(Sample<Observation> sample, IKernelFunction kernel,
            SmoothingParameterMethod smoothingMethod, int neighboursNumber = 5): base(sample, kernel, smoothingMethod,
                neighboursNumber)
        {
        }

        /// <summary>
        /// Возвращает непараметрическую оценку функции плотности распределения в заданной точке <paramref name="t"/>.
        /// </summary>
        public override double NonParametricEstimation(double t)
        {
            // The first and last observations serve as range bounds, and points outside get 0
            // without running the smoothing step.
            if(t < Sample[0].Value || t > Sample[Sample.Size - 1].Value)
            {
                return 0;
            }
            // When no callback is set, the current SmoothingParameter is used unchanged; otherwise
            // h is overwritten for this t and stays changed afterwards.
            if(CalculateSmoothingParameter != null)
            {
                CalculateSmoothingParameter(t);
            }
            // With the Gauss kernel, sample {0, 1}, h=1 and t=0, the result is (0.3989+0.2420)/2 ≈
            // 0.3205.
            return Sample.Sum(observation => Kernel.K((t - observation.Value)/SmoothingParameter))/
                (SmoothingParameter*Sample.Size);
        }

        #region Расчет параметра сглаживания

        /// <summary>
        /// Байесовский метод вычисления порядкового коэффициента.
        /// </summary>
        /// <param name="t">
        /// Аргумент неизвестной дважды дифференцируемой функции плотности распределенияэ.
        /// </param>
        protected override void BayesMethod(double t)
        {
            double numerator = 0, denominator = 0;
            int sampleSize = Sample.Size;
            // The factor Γ(α)/(√(2β)·Γ(α+0.5)) scales the ratio of weight sums below.
            var correction = SpecialFunctions.Gamma(Alpha)/(Math.Sqrt(2*Beta)*SpecialFunctions.Gamma(Alpha + 0.5));
            for(int i = 0; i < sampleSize; i++)
            {
                // Each observation gets weight w = 1/(β(x−t)²+2), so nearer points weigh more; h =
                // correction·Σw^α/Σw^(α+0.5).
                var currentExpr = 1/(Beta*Math.Pow(Sample[i].Value - t, 2) + 2);
                numerator += Math.Pow(currentExpr, Alpha);
                denominator += Math.Pow(currentExpr, Alpha + 0.5);
            }
            SmoothingParameter = correction*numerator/denominator;
        }

        /// <summary>
        /// Байесовский метод оптимизации для получения коэффициента сглаживания.
        /// </summary>
        protected override Vector BayesOptimization()
        {
            var optimizableFunction = new BayesOptimizableFunction(this, Sample);
            var method = new Gaussian(optimizableFunction);
            // The search starts at Alpha = Beta = 5 and is capped at 1000 iterations; because
            // Function writes its input into the estimator, Alpha and Beta afterwards hold the
            // last evaluated pair.
            method.X0 = new Vector(new[] {5.0, 5.0});
            method.MaxIterationNumber = 1000;
            return method.Optimize();
        }

        private class BayesOptimizableFunction : OptimizableFunction
        {
            /// <summary>
            /// Fixed reference density that the estimate is measured against.
            /// </summary>
            private readonly RVSuJohnson _distribution = new RVSuJohnson(0, 1, 0, 0.6);
            private readonly HazardEstimation _estimation;
            private readonly Sample<Observation> _sample;

            public BayesOptimizableFunction(HazardEstimation estimation, Sample<Observation> sample)
            {
                _estimation = estimation;
                _sample = sample;
                // Two variables: x[0] becomes Alpha and x[1] becomes Beta.
                Variables.Add(new Variable());
                Variables.Add(new Variable());
            }

            public override double Function(Vector x)
            {
                // These assignments change the shared estimator, so the evaluations below see them
                // through whatever smoothing callback is installed.
                _estimation.Alpha = x[0];
                _estimation.Beta = x[1];
                var a = _sample[0].Value;
                var b = _sample[_sample.Size - 1].Value; 
                var web = new double[101];
                var values = new double[101];
                // Fills the 101-slot web array with grid points over [a, b].
                GetWeb(100, a, b, web);
                for (int i = 0; i < web.Length; i++)
                    values[i] = Math.Abs(_estimation.NonParametricEstimation(web[i]) - _distribution.f(web[i]));
                // The objective is the largest absolute gap over the grid, the quantity the
                // optimizer minimizes.
                return values.Max();
            }
        }

        #endregion
    }
}
