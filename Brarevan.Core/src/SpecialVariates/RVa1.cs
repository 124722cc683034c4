/*
 * Defines a distribution on (0, 2.48] whose CDF is summed as a series of I_Bessel terms and whose
 * density comes from that CDF.
 */
using System;
using Brarevan.Core.Properties;
using Brarevan.Optimization;
using static Brarevan.SpecialFunctionsWrapper.SpecialFunctions;

namespace Brarevan.Core.SpecialVariates
{
    public sealed class RVa1 : RVariateBase
    {
        public RVa1()
        {
            Name = Resources.NameA1;
            Domain = new ContinuousDomain(t0: 0,
                                          t0BoundType: Optimization.BoundType.Open,
                                          t1: new Expression(2.48),
                                          t1BoundType: Optimization.BoundType.Close);
        }

        protected override double FInDomain(double x)
        {
            // Series terminates once a term falls below 1e-12; the domain excludes x = 0, where
            // 1/√(2x) diverges.
            var c = 1 / Math.Sqrt(2 * x);
            var index = 0.5;
            var a = 16 * x;
            var b = 1 / a;
            var sum = c * I_Bessel(b);
            var term = sum;
            var k = 0;
            while (Math.Abs(term) > 1e-12)
            {
                k++;
                // After k steps c equals the product 0.5·1.5·… over k! divided by √(2x); k = 1
                // gives 0.5/√(2x), k = 2 gives 0.375/√(2x).
                c *= index / k;
                index += 1;
                // The argument is (1 + 4k)²/(16x); for k = 1 and x = 1 it is 25/16, and k = 0
                // gives the first term's 1/(16x).
                double t = 1 + 4 * k;
                b = t * t / a;
                term = c * Math.Sqrt(t);
                term *= I_Bessel(b);
                sum += term;
            }
            return sum;
        }

        protected override double fInDomain(double x)
        {
            // Density is taken as a numeric derivative of the series with step 0.001.
            return MathFunctions.NumericDerivative(FInDomain, x, 0.001);
        }

        
    }
}
