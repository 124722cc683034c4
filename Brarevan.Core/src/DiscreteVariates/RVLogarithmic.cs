/*
 * A logarithmic discrete law on k = 1, 2, ..., whose single parameter p in (0, 1] is stored under
 * ParameterType.Shift. The probability, the distribution function and the ratio r of successive
 * probabilities all read it from there, and the first two truncate x to an integer.
 */
using System;
using Brarevan.Core.Attributes;
using Brarevan.Core.Properties;
using Brarevan.LinearAlgebra;
using Brarevan.Optimization;
using Brarevan.SpecialFunctionsWrapper;

namespace Brarevan.Core.DiscreteVariates
{
    /// <summary>
    /// Логарифмический закон распределения
    /// <para>param: p</para>
    /// </summary>
    public sealed class RVLogarithmic : RVDiscrete
    {
        #region Constructors

        /// <summary>
        /// Логарифмический закон
        /// </summary>
        /// <param name="p">Параметр распределения, 0 &lt; p &lt;= 1</param>
        public RVLogarithmic(double p)
        {
            Name = Resources.NameLogarithmic;
            var domainShift = new ContinuousDomain(new Expression(0), BoundType.Open, new Expression(1), BoundType.OpenClosed);
            Parameters.Add(ParameterType.Shift, new RVParameter(ParameterType.Shift, domainShift, p));
            Domain = new ContinuousDomain(new Expression(1), BoundType.Closed);
        }
        #endregion

        protected override double fInDomain(double x)
        {
            var k = (int)x;
            var p = Parameters[ParameterType.Shift].Value;
            // With p = 0.5 and k = 1 this is -0.5/ln 0.5 ≈ 0.721.
            return -Math.Pow(p, k) / (k * Math.Log(1 - p));
        }

        protected override double FInDomain(double x)
        {
            var k = (int)x;
            var p = Parameters[ParameterType.Shift].Value;
            return 1 + SpecialFunctions.IncBeta(p, k + 1, 0) / Math.Log(1 - p);
        }

        internal override double r(int k)
        {
            var p = Parameters[ParameterType.Shift].Value;
            // Ratio f(k+1)/f(k) = p·k/(k+1); at p = 0.5 and k = 1 it is 0.25, matching
            // 0.180/0.721.
            return p * k / (k + 1);
        }
    }
}
