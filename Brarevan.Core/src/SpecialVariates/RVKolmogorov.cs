/*
 * Kolmogorov distribution: the CDF is the alternating series 1 + 2Σ(−1)^k e^(−2k²x²) and the
 * density is its derivative, each summed until a term drops below a tolerance.
 */
using System;
using Brarevan.Optimization;

namespace Brarevan.Core.SpecialVariates
{
    public class RVKolmogorov : RVariateBase
    {
        public RVKolmogorov()
        {
            Name = Properties.Resources.NameKolmogorov;
            Domain = new ContinuousDomain(new Expression(0.2), BoundType.Closed);
        }

        protected override double FInDomain(double x)
        {
            int k = 1;
            int sign = 1;
            double lastItem = 2 * Math.Exp(-2 * k * k * x * x);
            // Example: at x = 1 the terms 0.2707 and 0.0007 give about 0.730, and the next term,
            // 3·10⁻⁸, ends the loop.
            double sum = 1;
            while (Math.Abs(lastItem) > 1e-7)
            {
                sign *= -1;
                sum += sign * lastItem;
                ++k;

                lastItem = 2 * Math.Exp(-2 * k * k * x * x);
            }
            return sum;
        }

        protected override double fInDomain(double x)
        {
            int k = 1;
            // sign starts at −1, so the first term enters as positive: 8x(e^(−2x²) − 4e^(−8x²) +
            // …).
            int sign = -1;
            double lastItem = Math.Exp(-2 * k * k * x * x);
            double sum = 0;
            while (Math.Abs(lastItem) > 1e-14)
            {
                sign *= -1;
                sum += sign * k * k * lastItem;
                ++k;

                lastItem = Math.Exp(-2 * k * k * x * x);
            }
            return 8 * x * sum;
        }
    }
}
