/*
 * Gives a distribution on the open interval (0, 13.18) whose distribution function is an
 * alternating series summed until a term falls to 1e-12 in size, with the density as its numerical
 * derivative.
 */
using System;
using Brarevan.Core.ContinuousVariates;
using Brarevan.Optimization;
using Brarevan.SpecialFunctionsWrapper;

namespace Brarevan.Core.SpecialVariates
{
    /// <summary>
    /// Representing A2 statistical criterion
    /// </summary>
    public sealed class RVa2 : RVariateBase
    {
        /// <summary>
        /// Constructor of A2 statistical criterion instance.
        /// </summary>
        public RVa2()
        {
            Name = Properties.Resources.NameA2;
            Domain = new ContinuousDomain(new Expression(0), BoundType.LeftNotInclosed,
                                          new Expression(13.18), BoundType.RightNotInclosed);
        }

        protected override double FInDomain(double x)
        {
            double c = 2.506628274631 / (x);
            double fi = 0.5;
            double r = 9.86960440108936 / (8 * x);
            double r2 = r;
            double sum = c * SpecialFunctions.I_A2(x / 8, r2);
            double term = sum;
            int sign = 1;
            int n = 0;
            while (Math.Abs(term) > 1e-12)
            {
                n++;
                sign = sign * (-1);
                // Across passes c becomes c0 times (1/2)(3/2)…(n−1/2)/n!, so it is 0.5·c0 at n = 1
                // and 0.375·c0 at n = 2.
                c = c * fi / n;
                fi = fi + 1;
                // Term n is scaled by t = 4n + 1 and evaluated at t²·r, so n = 1 uses 5 and 25·r.
                double t = (1 + 4 * n);
                r2 = (t * t) * r;
                term = (sign) * c * (t);
                term = term * SpecialFunctions.I_A2(x / 8, r2);
                sum += term;
            }
            return sum;
        }

        protected override double fInDomain(double x)
        {
            return MathFunctions.NumericDerivative(FInDomain, x, 0.001);
        }
    }
}
