/*
 * Models the logistic distribution with location Shift and scale Scale. The constructor sets no
 * Domain of its own. The overrides give closed forms for the CDF, density, quantile, hazard,
 * cumulative hazard and derivatives. Throughout, e is exp(-z) with z = (x - shift)/scale, and most
 * derivatives are the density times a factor in e or z, so they reuse fInDomain. The mixed second
 * derivatives of F are built from ddFInDomain(x), so that one formula feeds three cases.
 */
using System;
using Brarevan.Optimization;

using Brarevan.Core.Attributes;
using Brarevan.Core.Properties;

namespace Brarevan.Core.ContinuousVariates
{
    /// <summary>
    /// Непрерывная случайная величина с логистическим распределением
    /// </summary>
	[StatsObject("NameLogist", "Images/ContinuousVariates/RVLogist.gif")]
    public class RVLogist : RVContinuous
    {
        public RVLogist(double shift, double scale) : base(shift, scale)
        {
			Name = Resources.NameLogist;
        }

        public RVLogist() : this(0, 1) { }

        protected override double FInDomain(double x)
        {
            double shift = Parameters[ParameterType.Shift].Value;
            double scale = Parameters[ParameterType.Scale].Value;

            // At x = shift, e = 1, so F = 0.5.
            return 1/(1 + Math.Exp(-(x - shift) / scale));
        }

        protected override double fInDomain(double x)
        {
            double shift = Parameters[ParameterType.Shift].Value;
            double scale = Parameters[ParameterType.Scale].Value;

            double e = Math.Exp(-(x - shift) / scale);
            // Equals F(1 - F)/scale. Its peak is at x = shift, where f = 1/(4·scale).
            return e / ((1 + e) * (1 + e) * scale);
        }

        public override double FInv(double alpha)
        {
            double shift = Parameters[ParameterType.Shift].Value;
            double scale = Parameters[ParameterType.Scale].Value;

            // Solves 1/(1 + e^{-z}) = alpha for z, giving z = -ln(1/alpha - 1). Alpha 0.5 returns
            // shift, and alpha 0.75 returns shift + scale·ln 3. Alpha 0 and 1 produce negative and
            // positive infinity.
            return -scale*Math.Log(1/alpha - 1) + shift;
        }

        protected override double dFInDomain(ParameterType pt, double x)
        {
            switch (pt)
            {
                case ParameterType.Shift:
                    // F depends only on x - shift, so its Shift derivative is -f.
                    return -fInDomain(x);
                case ParameterType.Scale:
                    double shift = Parameters[ParameterType.Shift].Value;
                    double scale = Parameters[ParameterType.Scale].Value;
                    // The chain rule through dz/dScale = -z/scale gives -f·z.
                    return -fInDomain(x) * (x - shift) / scale;
                default:
                    return 0;
            }
        }

        protected override double ddFInDomain(double x)
        {
            double shift = Parameters[ParameterType.Shift].Value;
            double scale = Parameters[ParameterType.Scale].Value;

            double e = Math.Exp(-(x - shift) / scale);

            // The factor 2e/(1 + e) - 1 equals (e - 1)/(1 + e). It vanishes at x = shift, the
            // density's peak.
            return fInDomain(x) * (2 * e / (1 + e) - 1) / scale;
        }

        protected override double ddFInDomain(ParameterType pt1, ParameterType pt2, double x)
        {
            double shift = Parameters[ParameterType.Shift].Value;
            double scale = Parameters[ParameterType.Scale].Value;

            double z = (x - shift) / scale;

            if (pt1 == ParameterType.Shift && pt2 == ParameterType.Shift)
            {
                // Because F depends on x - shift, the second derivative in Shift equals the second
                // derivative in x.
                return ddFInDomain(x);
            }
            else if (pt1 == ParameterType.Shift && pt2 == ParameterType.Scale ||
                     pt1 == ParameterType.Scale && pt2 == ParameterType.Shift)
            {
                // Writing f as g(z)/scale gives df/dScale = -z·f' - f/scale, where f' =
                // ddFInDomain(x). The Scale derivative of -f is then z·f' + f/scale.
                return ddFInDomain(x) * z + fInDomain(x) / scale;
            }
            else if (pt1 == ParameterType.Scale && pt2 == ParameterType.Scale)
            {
                return z * (ddFInDomain(x) * z + 2 * fInDomain(x) / scale);
            }
            return 0;
        }

        protected override double dfInDomain(ParameterType pt, double x)
        {
            double shift = Parameters[ParameterType.Shift].Value;
            double scale = Parameters[ParameterType.Scale].Value;
            double z = (x - shift) / scale;
            double e = Math.Exp(-z);
            switch (pt)
            {
                case ParameterType.Shift:
                    // Equals -ddFInDomain(x), since moving Shift mirrors moving x.
                    return fInDomain(x) * (1 - 2 * e / (1 + e)) / scale;
                case ParameterType.Scale:
                    // Comes from d ln f/dScale = (z - 1 - 2ez/(1 + e))/scale, regrouped over (1 +
                    // e).
                    return -fInDomain(x) * (e * (z + 1) - z + 1) / ((1 + e) * scale);
                default:
                    return 0;
            }

        }

        protected override double ddfInDomain(double x)
        {
            double shift = Parameters[ParameterType.Shift].Value;
            double scale = Parameters[ParameterType.Scale].Value;

            double z = (x - shift) / scale;
            double survival = Math.Exp(-z) / (1+ Math.Exp(-z));

            // Survival e/(1 + e) equals 1 - F. At x = shift it is 0.5, so the factor is 1 - 3 +
            // 1.5 = -0.5.
            return fInDomain(x) * (1 - 6*survival + 6*survival*survival) / (scale*scale);
        }

        protected override double ddfInDomain(ParameterType pt1, ParameterType pt2, double x)
        {
            double shift = Parameters[ParameterType.Shift].Value;
            double scale = Parameters[ParameterType.Scale].Value;

            double z = (x - shift) / scale;

            double e = Math.Exp(-z);

            double e2 = e*e;

            double divider = (1 + e)*(1 + e);

            if (pt1 == ParameterType.Shift && pt2 == ParameterType.Shift)
            {
                // At x = shift, e = 1 and the factor is (1 - 4 + 1)/4 = -0.5. This matches
                // ddfInDomain(x), as it must, since f depends on x - shift.
                return fInDomain(x) * (e2 - 4*e + 1) / (divider * scale * scale);
            }
            else if (pt1 == ParameterType.Shift && pt2 == ParameterType.Scale ||
                     pt1 == ParameterType.Scale && pt2 == ParameterType.Shift)
            {
                return fInDomain(x) * (e2 * (z + 2) - 4 * e * z - 2 + z) / (divider * scale * scale);
            }
            else if (pt1 == ParameterType.Scale && pt2 == ParameterType.Scale)
            {
                return fInDomain(x) * (6*fInDomain(x) * e * z * (x - shift) + 
                    8d * e * z / (1 + e) - 
                    6d * e * z * z / (1 + e) + 2 - 4 * z + z * z) / (scale * scale);
            }
            return 0;
        }

        protected override double hInDomain(double x)
        {
            double shift = Parameters[ParameterType.Shift].Value;
            double scale = Parameters[ParameterType.Scale].Value;

            // The hazard f/(1 - F) simplifies to 1/(scale(1 + e)), which is F/scale. It rises from
            // 0 toward 1/scale as x grows.
            return 1 / (scale * (1 + Math.Exp(-(x - shift) / scale)));
        }

        protected override double HInDomain(double x)
        {
            double shift = Parameters[ParameterType.Shift].Value;
            double scale = Parameters[ParameterType.Scale].Value;

            double y = -(x - shift)/scale;
            // -ln(1 - F) rewritten as z + ln(1 + e^{-z}). At x = shift it gives ln 2 ≈ 0.693.
            return -y + Math.Log(1 + Math.Exp(y));
        }
    }
}
