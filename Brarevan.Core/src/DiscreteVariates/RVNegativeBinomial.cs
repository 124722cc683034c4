/*
 * Negative binomial discrete variate with integer count r stored as the Shift parameter and
 * probability p as the Scale parameter, supported from 0 upward. The mass function, the CDF and
 * the successive-probability ratio r(k) all truncate their argument and r to int before computing.
 */
using System;
using Brarevan.Core.Attributes;
using Brarevan.Optimization;
using Brarevan.SpecialFunctionsWrapper;
using Brarevan.Core.Properties;
using Brarevan.LinearAlgebra;

namespace Brarevan.Core.DiscreteVariates
{
    /// <summary>
    /// Возвращает реализацию отрицательного биномиального распределения.
    /// </summary>
    public sealed class RVNegativeBinomial: RVDiscrete
    {
        /// <summary>
        /// Создает объект дискретной случайной величины с отрицательным биномиальным распределением,
        /// параметрами которого являются r и p.
        /// </summary>
        public RVNegativeBinomial(int r, double p)
        {
            Name = Resources.NameNegativeBinomial;
            // r is allowed in (1, 100000] and p in (0, 1].
            var d = new ContinuousDomain(1, BoundType.Exclusive, 100000, BoundType.Inclusive);
            Parameters.Add(ParameterType.Shift, new RVDiscreteParameter(ParameterType.Shift, d, r));
            d = new ContinuousDomain(0, BoundType.Exclusive, 1, BoundType.Inclusive);
            Parameters.Add(ParameterType.Scale, new RVParameter(ParameterType.Scale, d, p));
            Domain = new ContinuousDomain(0, BoundType.Inclusive);
        }

        protected override double fInDomain(double x)
        {
            var k = (int)x;
            var r = (int)Parameters[ParameterType.Shift].Value;
            var p = Parameters[ParameterType.Scale].Value;
            // C(k+r-1, k)·p^r·(1-p)^k; for r=2, p=0.5, k=1 this is 2·0.25·0.5 = 0.25.
            return MathFunctions.Combination(k + r - 1, k)*Math.Pow(p, r)*Math.Pow(1 - p, k);
        }

        protected override double FInDomain(double x)
        {
            var k = (int)x;
            var r = (int)Parameters[ParameterType.Shift].Value;
            var p = Parameters[ParameterType.Scale].Value;
            // Dividing the incomplete beta in p by the complete Beta(r, k+1) normalizes it, giving
            // the closed form for P(X ≤ k).
            return SpecialFunctions.IncBeta(p, r, k + 1)/SpecialFunctions.Beta(r, k + 1);
        }

        internal override double r(int k)
        {
            var r = (int)Parameters[ParameterType.Shift].Value;
            var p = Parameters[ParameterType.Scale].Value;
            // Ratio P(k+1)/P(k); for r=2, p=0.5, k=0 it is 0.5·2/1 = 1, so P(1) equals P(0) =
            // 0.25.
            return (1 - p)*(k + r)/(k + 1);
        }
    }
}
