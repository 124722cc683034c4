/*
 * Models the half-normal distribution folded at Shift with scale Scale. The constructor starts the
 * support at Shift inclusive and flags Shift as non-regular. The overrides give the CDF, the
 * density, and their first and second derivatives in x, Shift and Scale. Every derivative is
 * fInDomain(x) times a polynomial in z = (x - shift)/scale, so the density is the only place here
 * that calls Math.Exp.
 */
using System;
using Brarevan.Optimization;
using Brarevan.SpecialFunctionsWrapper;

using Brarevan.Core.Attributes;
using Brarevan.Core.Properties;

namespace Brarevan.Core.ContinuousVariates
{
    /// <summary>
    /// Непрерывная случайная величина с полунормальным распределением
    /// </summary>
	[StatsObject("NameSemiNormal", "Images/ContinuousVariates/RVSemiNormal.gif")]
    public class RVSemiNormal : RVContinuous
    {
        public RVSemiNormal(double shift, double scale)
            : base(shift, scale)
        {
            Name = Resources.NameSemiNormal;
            // самым сложным при работе с непрерывными с.в. является правильное определение
            // области определения случайной величины
            var shiftParam = Parameters[ParameterType.Shift];
            Domain = new ContinuousDomain(new Expression(shiftParam), BoundType.LeftClosed);
            // Shift, which is also the lower bound of the support set above, is flagged as
            // non-regular.
            Parameters[ParameterType.Shift].IsRegular = false;
        }

        public RVSemiNormal()
            : this(0, 1)
        {
        }

        protected override double FInDomain(double x)
        {
            //F(x) = \mathrm{sign}(\frac{x - \theta}{\omega}) \frac{\gamma(\frac{1}{2}, \frac{(x - \theta)^2}{2\omega^2})}{\sqrt{\pi}}
            double shift = Parameters[ParameterType.Shift].Value;
            double scale = Parameters[ParameterType.Scale].Value;
            double z = (x - shift) / scale;

            // Dividing by √π, which equals Γ(1/2), normalizes the incomplete gamma value. z = 0
            // gives 0, and z = 1 gives about 0.683.
            return Math.Sign(z) * SpecialFunctions.IncGamma(0.5*z*z, 0.5)/ Math.Sqrt(Math.PI);
        }

        protected override double fInDomain(double x)
        {
            double shift = Parameters[ParameterType.Shift].Value;
            double scale = Parameters[ParameterType.Scale].Value;
            double z = (x - shift) / scale;

            //f(x) = \frac{2 e^{-\frac{(x - \theta)^2}{2\omega^2}}}{\sqrt{2\pi} \omega}
            return 2d*Math.Exp(-0.5*z * z)/Math.Sqrt(2 * Math.PI)/scale;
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

            // Equals -f·z/scale. It is zero at x = shift, where the density is largest.
            return -fInDomain(x) * (x - shift) / (scale*scale);
        }

        protected override double ddFInDomain(ParameterType pt1, ParameterType pt2, double x)
        {
            double shift = Parameters[ParameterType.Shift].Value;
            double scale = Parameters[ParameterType.Scale].Value;
            double z = (x - shift) / scale;

            if (pt1 == ParameterType.Shift && pt2 == ParameterType.Shift)
            {
                // Because F depends on x - shift, the second Shift derivative equals the second x
                // derivative.
                return ddFInDomain(x);
            }
            else if (pt1 == ParameterType.Shift && pt2 == ParameterType.Scale ||
                     pt1 == ParameterType.Scale && pt2 == ParameterType.Shift)
            {
                // The Scale derivative of -f, using df/dScale = f(z² - 1)/scale.
                return fInDomain(x) * (1 - z*z) / scale;
            }
            else if (pt1 == ParameterType.Scale && pt2 == ParameterType.Scale)
            {
                // Product rule on -f·z, with dz/dScale = -z/scale.
                return fInDomain(x) * z * (2 - z * z) / scale;
            }
            return 0;
        }


        protected override double dfInDomain(ParameterType pt, double x)
        {
            double shift = Parameters[ParameterType.Shift].Value;
            double scale = Parameters[ParameterType.Scale].Value;
            double z = (x - shift) / scale;

            switch (pt)
            {
                case ParameterType.Shift:
                    // df/dz = -z·f and dz/dShift = -1/scale, which give f·z/scale.
                    return fInDomain(x) * z / scale;
                case ParameterType.Scale:
                    // The -1 comes from the 1/scale factor and z² from the exponent.
                    return fInDomain(x) * (z * z - 1) / scale;
                default:
                    return 0;
            }
        }

        protected override double ddfInDomain(double x)
        {
            double shift = Parameters[ParameterType.Shift].Value;
            double scale = Parameters[ParameterType.Scale].Value;
            double z = (x - shift) / scale;

            return fInDomain(x) * (z * z - 1) / (scale * scale);
        }

        protected override double ddfInDomain(ParameterType pt1, ParameterType pt2, double x)
        {
            double shift = Parameters[ParameterType.Shift].Value;
            double scale = Parameters[ParameterType.Scale].Value;
            double z = (x - shift) / scale;

            if (pt1 == ParameterType.Shift && pt2 == ParameterType.Shift)
            {
                // Equals ddfInDomain(x), since f depends on x only through x - shift.
                return fInDomain(x) * (z * z - 1) / (scale * scale);
            }
            else if (pt1 == ParameterType.Shift && pt2 == ParameterType.Scale ||
                     pt1 == ParameterType.Scale && pt2 == ParameterType.Shift)
            {
                return fInDomain(x) * z * (z * z - 3) / (scale * scale);
            }
            else if (pt1 == ParameterType.Scale && pt2 == ParameterType.Scale)
            {
                // Example: z = 1 gives -5 + 1 + 2 = -2, so the value is -2f/scale².
                return fInDomain(x) * (-5 * z * z + Math.Pow(z, 4) + 2) / (scale * scale);
            }

            return 0;
        }
    }
}
