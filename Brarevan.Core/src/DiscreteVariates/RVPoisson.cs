using System;
using Brarevan.Optimization;
using Brarevan.SpecialFunctionsWrapper;

namespace Brarevan.Core.DiscreteVariates
{
    /// <summary>
    /// Representing poisson discrete distribution
    /// </summary>
    public sealed class RVPoisson : RVDiscrete
    {
        /// <summary>
        /// Constructor of Poisson discrete distribution instance.
        /// </summary>
        /// <param name="lambda">lambda parameter</param>
        public RVPoisson(double lambda)
        {
            Name = Properties.Resources.NamePoisson;
            // The Shift slot holds lambda, which must be above zero and at most 100000.
            var dShift = new ContinuousDomain(new Expression(0), BoundType.LeftNotInclosed,
                                   new Expression(100000), BoundType.RightInclosed);
            Parameters.Add(ParameterType.Shift, new RVParameter(ParameterType.Shift, dShift, lambda, ""));
            Domain = new ContinuousDomain(new Expression(0), BoundType.LeftInclosed);
        }

        protected override double fInDomain(double x)
        {
            // Fractional arguments are truncated to the integer below them.
            var k = (int) x;
            var lambda = Parameters[ParameterType.Shift].Value;
            return Math.Exp(-lambda)* Math.Pow(lambda,k)/ MathFunctions.Factorial(k);
        }

        protected override double FInDomain(double x)
        {
            var k = (int)x;
            var lambda = Parameters[ParameterType.Shift].Value;
            // P(X ≤ k) = Γ(k+1, λ)/k! = 1 − γ(k+1, λ)/k!, IncGamma being the lower incomplete gamma in its
            // (λ, k+1) order.
            return 1 - SpecialFunctions.IncGamma(lambda,k+1) / MathFunctions.Factorial(k);
        }

        /// <summary>
        /// Ratio p(k+1)/p(k) = λ/(k+1), used for recursive evaluation.
        /// </summary>
        internal override double r(int k)
        {
            var lambda = Parameters[ParameterType.Shift].Value;
            return lambda / (k + 1);
        }
    }
}
