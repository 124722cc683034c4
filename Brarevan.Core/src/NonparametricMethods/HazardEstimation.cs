/*
 * Builds kernel estimates over the sample's observation values, with the smoothing parameter
 * (bandwidth) chosen by a method picked in the constructor. Asymptotic, cross-validation, maximum
 * smoothness and normal scale fix one bandwidth at construction. Nearest neighbour and Bayes
 * instead store a per-point routine in CalculateSmoothingParameter, so a caller evaluating at t
 * with those methods invokes it first; for the others it is null. Cross-validation has a
 * golden-section optimizer call back into this object, each call overwriting SmoothingParameter as
 * shared state.
 */
using System;
using System.Linq;
using Brarevan.Core.ContinuousVariates;
using Brarevan.LinearAlgebra;
using Brarevan.Optimization;
using Brarevan.Optimization.Methods;

namespace Brarevan.Core.NonparametricMethods
{
    public abstract class HazardEstimation : NonParametricMethod<Observation>
    {
        /// <summary>
        /// Constant offset subtracted in GetHfunc, which shifts the level the kernel estimate must
        /// reach.
        /// </summary>
        private const double ReliabilityCoefficient = 0.05; // Коэффициент надежности

        protected readonly IKernelFunction Kernel;

        /// <summary>
        /// Null when the bandwidth is fixed at construction; otherwise sets SmoothingParameter for
        /// a given point t.
        /// </summary>
        protected readonly Action<double> CalculateSmoothingParameter;

        /// <summary>
        /// Alpha and Beta are the first two entries returned by BayesOptimization and are set only
        /// for the Bayes method.
        /// </summary>
        internal double Alpha;

        internal double Beta;

        private double _smoothingParameter;

        public double SmoothingParameter
        {
            get { return _smoothingParameter; }
            protected set { _smoothingParameter = value; }
        }

        private int _neighboursNumber;

        public int NearestNeighboursNumber
        {
            get { return _neighboursNumber; }
            private set { _neighboursNumber = value; }
        }

        /// <summary>
        /// Standard normal used as the reference density in GetHfunc.
        /// </summary>
        private readonly RVNormal _distribution = new RVNormal(0.0, 1.0);

        protected HazardEstimation(Sample<Observation> sample, IKernelFunction kernel, SmoothingParameterMethod smoothingMethod, int neighboursNumber = 5)
            :base(sample)
        {
            Sample = sample;
            Kernel = kernel;

            switch (smoothingMethod)
            {
                case SmoothingParameterMethod.Asymptotic:
                        SmoothingParameter = AsymptoticMethod();
                        CalculateSmoothingParameter = null;
                    break;
                case SmoothingParameterMethod.Bayes:
                        CalculateSmoothingParameter = BayesMethod;
                        // This override runs inside the base constructor, before any derived
                        // constructor body, so it can rely only on Sample and Kernel.
                        var par = BayesOptimization();
                        Alpha = par[0];
                        Beta = par[1];
                    break;
                case SmoothingParameterMethod.CrossValidation:
                        SmoothingParameter = CrossValidationMethod();
                        CalculateSmoothingParameter = null;
                    break;
                case SmoothingParameterMethod.MaximumSmoothness:
                        SmoothingParameter = MaximumSmoothnessMethod();
                        CalculateSmoothingParameter = null;
                    break;
                case SmoothingParameterMethod.NearestNeighbour:
                        // Only the neighbour count is stored; SmoothingParameter stays 0 until
                        // NearestNeighbourMethod is called for a point.
                        NearestNeighboursNumber = neighboursNumber;
                        CalculateSmoothingParameter = NearestNeighbourMethod;
                    break;
                case SmoothingParameterMethod.NormalScale:
                        SmoothingParameter = NormalScaleMethod();
                        CalculateSmoothingParameter = null;
                    break;
                default:
                    throw new ArgumentException("Неизвестный метод выбора параметра сглаживания.");
            }
        }

        protected abstract void BayesMethod(double t);
        protected abstract Vector BayesOptimization();

        #region Asymptotic

        /// <summary>
        /// Bandwidth n^(-1/5) from sample size alone: for n = 32, 32^0.2 = 2, so h = 0.5.
        /// </summary>
        private double AsymptoticMethod()
        {
            var n = Sample.Size;
            return 1 / Math.Pow(n, 0.2);
        }

        #endregion

        #region CV
        
        private double CrossValidationMethod()
        {
            // One-variable golden-section search starting at 0.01; each trial overwrites
            // SmoothingParameter until the constructor assigns the returned optimum.
            var optimizer = new GoldenSectionSearch(new CrossValidationOptimizableFunction(this))
                                                    {
                                                        X0 = new Vector(0.01)
                                                    };

            return optimizer.Optimize()[0];
        }

        /// <summary>
        /// Cross-validation score for bandwidth p: integral of the squared kernel estimate minus
        /// twice the mean leave-one-out estimate at each observation.
        /// </summary>
        private double CrossValidationFunctional(double p)
        {
            SmoothingParameter = p;
            var count = Sample.Size;
            var begin = Sample[0].Value;
            var end = Sample[count - 1].Value;
            var integral = MathFunctions.GaussIntegration(DensityFunction, begin, end, 1000);
            double summarySum = 0;
            for (var i = 0; i < count; i++)
            {
                double sum = 0;
                for (var j = 0; j < count; j++)
                {
                    // Both branches add the same term; together they skip j == i, leaving
                    // observation i out of its own estimate.
                    if (j < i)
                        sum += Kernel.K((Sample[i].Value - Sample[j].Value) / p);
                    else if (j > i)
                        sum += Kernel.K((Sample[i].Value - Sample[j].Value) / p);
                }
                // Divides by p(n-1) because each leave-one-out estimate uses n-1 points; with n =
                // 3 and p = 0.5 the divisor is 1.
                summarySum += sum / (p * (count - 1));
            }
            // With n = 4 and summarySum = 2, the score is integral - 1.
            return integral - 2 * summarySum / count;
        }

        /// <summary>
        /// Adapts the cross-validation score to the optimizer's interface with a single variable.
        /// </summary>
        private class CrossValidationOptimizableFunction : OptimizableFunction
        {
            readonly HazardEstimation _estimation;

            public CrossValidationOptimizableFunction(HazardEstimation estimation)
            {
                _estimation = estimation;
                Variables.Add(new Variable());
            }

            public override double Function(Vector x)
            {
                var p = x[0];
                return _estimation.CrossValidationFunctional(p);
            }
        }

        /// <summary>
        /// Squared kernel estimate at x using the current SmoothingParameter, so it must run after
        /// that property is set.
        /// </summary>
        private double DensityFunction(double x)
        {
            var sum = Sample.Sum(observation => Kernel.K((x - observation.Value) / SmoothingParameter));
            sum /= SmoothingParameter * Sample.Size;
            return sum * sum;
        }

        #region Least squares cross validation method

        /// <summary>
        /// Alternative cross-validation form built from pairwise kernel convolutions integrated
        /// over [0, 1].
        /// </summary>
        private double CrossValidationFunctional_2(double p)
        {
            SmoothingParameter = p;
            var count = Sample.Size;
            // Diagonal term: half of n times the integral of K(x)K(-x).
            var res = 0.5 * count * MathFunctions.GaussIntegration(x => LSCVCompFunc(x, 0), 0, 1, 1000);
            for (var i = 0; i < count - 1; i++)
            {
                for (var j = i + 1; j < count; j++)
                {
                    // Scaled gap for each unordered pair, each visited once since j starts at i +
                    // 1.
                    var y = (Sample[j].Value - Sample[i].Value) / p;
                    res += MathFunctions.GaussIntegration(x => LSCVCompFunc(x, y), 0, 1, 1000);
                    res -= 2 * count * Kernel.K(y) / (count - 1);
                }
            }
            return 2 * res / (count * count * p);
        }

        private double LSCVCompFunc(double x, double y)
        {
            return Kernel.K(x) * Kernel.K(y - x);
        }

        #endregion

        #endregion

        #region MaximumSmoothness

        private double MaximumSmoothnessMethod()
        {
            // Ratio of the integral of K² to n times the squared integral of x·K, both over [0,
            // 1], before its fifth root is taken.
            var sh = 243 * MathFunctions.GaussIntegration(RFunc, 0, 1, 1000) / ((35 * Math.Pow(MathFunctions.GaussIntegration(M2Func, 0, 1, 1000), 2) * Sample.Size));
            sh = Math.Pow(sh, 0.2);
            // Scales by the square root of the sample variance taken about the mean.
            return sh * Math.Sqrt(Sample.Variance(Sample.Mean()));
        }

        #endregion

        #region Nearest neighbourhood

        /// <summary>
        /// Sums the distances from t to the observations NearestNeighboursNumber positions below
        /// and above the observation nearest t, then divides by NearestNeighboursNumber + 2.
        /// </summary>
        public void NearestNeighbourMethod(double t)
        {
            var k = NearestNeighbourIndex(t);
            int kc;
            // Near the lower end, kc shrinks until k - kc is 0, so the lower neighbour becomes
            // Sample[0]; with k = 2 and 5 neighbours, kc ends at 2.
            if (k - NearestNeighboursNumber < 0)
            {
                kc = NearestNeighboursNumber;
                while (k - kc < 0) kc--;
                SmoothingParameter = Math.Abs(t - Sample[k - kc].Value) + Math.Abs(t - Sample[k + NearestNeighboursNumber].Value);
            }
            else if (k + NearestNeighboursNumber >= Sample.Size)
            {
                // Mirror case: kc shrinks until k + kc is Size - 1, so the upper neighbour becomes
                // the last observation.
                kc = NearestNeighboursNumber;
                while (k + kc >= Sample.Size) kc--;
                SmoothingParameter = Math.Abs(t - Sample[k - NearestNeighboursNumber].Value) + Math.Abs(t - Sample[k + kc].Value);
            }
            else
            {
                SmoothingParameter = Math.Abs(t - Sample[k - NearestNeighboursNumber].Value) + Math.Abs(t - Sample[k + NearestNeighboursNumber].Value);
            }
            // Example: 5 neighbours, t = 3, neighbours at 1 and 6 give (2 + 3) / 7 ≈ 0.714.
            SmoothingParameter /= NearestNeighboursNumber + 2;
        }

        /// <summary>
        /// Index of the observation nearest t, skipping any equal to t; the start is 1 when t
        /// equals Sample[0], so the initial distance is not zero, and on ties the earliest index
        /// wins.
        /// </summary>
        private int NearestNeighbourIndex(double t)
        {
            var k = 0; 
            if (t == Sample[0].Value) k = 1;
            var range = Math.Abs(t - Sample[k].Value);
            for (int i = 1; i < Sample.Size; i++)
            {
                if (Math.Abs(t - Sample[i].Value) < range && t != Sample[i].Value)
                {
                    range = Math.Abs(t - Sample[i].Value);
                    k = i;
                }
            }
            return k;
        }

        #endregion

        #region NormalScale

        /// <summary>
        /// Bandwidth (8√π·∫K² / (3n·(∫xK)²))^(1/5), scaled by the interquartile range rather than
        /// the variance.
        /// </summary>
        private double NormalScaleMethod()
        {
            var r = InterquartileRange() / 1.35;
            var sh = 8 * Math.Sqrt(Math.PI) * MathFunctions.GaussIntegration(RFunc, 0, 1, 1000) / (3 * Sample.Size * Math.Pow(MathFunctions.GaussIntegration(M2Func, 0, 1, 1000), 2));
            return Math.Pow(sh, 0.2) * r;
        }

        private double InterquartileRange()
        {
            return Sample.Quantile(0.75) - Sample.Quantile(0.25);
        }

        #endregion
        
        /// <summary> Получение выборки Hest(t) в заданной точке t </summary>
        public double GetHthroughT(double t)
        {
            // Receives the iteration count reported by NewtonSolution.
            int i;
            var t1 = Sample[0].Value - t;
            var t2 = t - Sample[0].Value;
            for (var j = 1; j < Sample.Size; ++j)
            {
                var t3 = Math.Abs(t - Sample[j].Value);
                if (-t3 < t1) t1 = -t3;
                if (t3 > t2) t2 = t3;
            }
            // t2 ends as the largest of t - Sample[0] and each |t - Sample[j]|, so Newton starts
            // 0.01 above a bandwidth spanning the sample.
            var x0 = t2 + 0.01;
            //весь наш интервал, может быть плохим началом --> необходимо изменить значения интервала 
            var h = MathFunctions.NewtonSolution(u => GetHfunc(u, t), x0, out i);
            // Retries with the start raised by 0.5 while the root lies outside [-10, 10] or the
            // count equals 500, which the loop treats as non-convergence.
            while (h < -10.0 || h > 10.0 || i == 500)
            {
                x0 += 0.5;
                h = MathFunctions.NewtonSolution(u => GetHfunc(u, t), x0, out i);
            }
            return h;
        }

        /// <summary>
        /// Kernel estimate at t with bandwidth h minus the reference level; GetHthroughT solves for
        /// h where this is zero.
        /// </summary>
        private double GetHfunc(double h, double t) 
        {
            var ch = Sample.Sum(observation => Kernel.K((t - observation.Value) / h));
            ch = ch/ (h * Sample.Size);
            // Root where the kernel density at t exceeds the standard normal density by ReliabilityCoefficient.
            return ch - _distribution.f(t) - ReliabilityCoefficient;
        }

        /// <summary>
        /// Integrand x·K(x) for the second-moment term in both bandwidth formulas.
        /// </summary>
        private double M2Func(double x) { return x * Kernel.K(x); }

        /// <summary>
        /// Integrand K(x)² for the roughness term in both bandwidth formulas.
        /// </summary>
        private double RFunc(double x) { return Math.Pow(Kernel.K(x), 2); }

        /// <summary>
        /// Fills countSteps + 1 equally spaced points from beginValue to endValue; web
        /// must hold at least that many items.
        /// </summary>
        public static void GetWeb(double countSteps, double beginValue, double endValue, double[] web)
        {
            // Example: countSteps 4 from 0 to 1 gives step 0.25 and points 0, 0.25, 0.5, 0.75, 1.
            var step = (endValue - beginValue) / countSteps;
            web[0] = beginValue;
            for (var i = 1; i < countSteps + 1; i++)
                web[i] = web[i - 1] + step;
        }
    }
}
