/*
 * Models the uniform distribution on the interval from Shift to Shift + Scale. The constructor
 * ties both ends of the support to the parameters and flags both as non-regular. The overrides
 * give closed forms for the CDF, density, quantiles, hazard, cumulative hazard and their
 * derivatives. The hazard derivatives are written through hInDomain, which grows without bound as
 * x nears the right end. EstimateNonregularParameter sets both parameters directly from the
 * sample's MeanLeft and MeanRight.
 */
using System;
using Brarevan.Optimization;

using Brarevan.Core.Attributes;
using Brarevan.Core.Properties;

namespace Brarevan.Core.ContinuousVariates
{
    /// <summary>
    /// Непрерывная случайная величина с равномерным распределением
    /// </summary>
	[StatsObject("NameUniform", "Images/ContinuousVariates/RVUniform.gif")]
    public class RVUniform : RVContinuous
    {
        public RVUniform(double shift, double scale)
            : base(shift, scale)
        {
            Name = Resources.NameUniform;
            // самым сложным при работе с непрерывными с.в. является правильное определение
            // области определения случайной величины

            var shiftParam = Parameters[ParameterType.Shift];
            var scaleParam = Parameters[ParameterType.Scale];
            // The upper bound is the expression "Shift+Scale", with its two variables bound to the
            // Shift and Scale parameter objects.
            Expression expression = new Expression("Shift+Scale");
            expression.AddVariable(shiftParam, "Shift");
            expression.AddVariable(scaleParam, "Scale");
            // The left end is open and the right end closed, so the support is (shift, shift +
            // scale].
            Domain = new ContinuousDomain(new Expression(shiftParam), BoundType.Open, expression, BoundType.RightClosed);
            Parameters[ParameterType.Shift].IsRegular = false;
            // Scale sets the right end of the support, and it is flagged as non-regular too.
            Parameters[ParameterType.Scale].IsRegular = false;
        }

        public RVUniform()
            : this(0, 1)
        {
        }

        protected override double FInDomain(double x)
        {
            double shift = Parameters[ParameterType.Shift].Value;
            double scale = Parameters[ParameterType.Scale].Value;

            // Example: shift 2, scale 4, x 3 give 0.25.
            return (x - shift)/scale;
        }

        protected override double fInDomain(double x)
        {
            return 1d/Parameters[ParameterType.Scale].Value;
        }

        public override double FInv(double alpha)
        {
            double shift = Parameters[ParameterType.Shift].Value;
            double scale = Parameters[ParameterType.Scale].Value;

            // Example: shift 2, scale 4, alpha 0.5 give 4.
            return scale*alpha + shift;
        }

        public override double SInv(double alpha)
        {
            double shift = Parameters[ParameterType.Shift].Value;
            double scale = Parameters[ParameterType.Scale].Value;

            // Equals FInv(1 - alpha). Example: shift 2, scale 4, alpha 0.25 give 5.
            return scale - scale*alpha + shift;
        }

        protected override double dFInDomain(ParameterType pt, double x)
        {
            switch (pt)
            {
                case ParameterType.Shift:
                    return -fInDomain(x);
                case ParameterType.Scale:
                    double shift = Parameters[ParameterType.Shift].Value;
                    double scale = Parameters[ParameterType.Scale].Value;
                    // Equals -z/scale. With shift 2, scale 4, x 3 this is -(1/4)/4 = -1/16.
                    return fInDomain(x) * (shift - x) / scale;
                default:
                    return 0;
            }
        }

        protected override double ddFInDomain(double x)
        {
            // The density is constant in x, so its x derivative is zero.
            return 0;
        }

        protected override double ddFInDomain(ParameterType pt1, ParameterType pt2, double x)
        {
            double shift = Parameters[ParameterType.Shift].Value;
            double scale = Parameters[ParameterType.Scale].Value;

            if (pt1 == ParameterType.Shift && pt2 == ParameterType.Shift)
            {
                return 0;
            }
            else if (pt1 == ParameterType.Shift && pt2 == ParameterType.Scale ||
                     pt1 == ParameterType.Scale && pt2 == ParameterType.Shift)
            {
                // The Scale derivative of -1/scale, which is 1/scale².
                return fInDomain(x)/scale;
            }
            else if (pt1 == ParameterType.Scale && pt2 == ParameterType.Scale)
            {
                // The Scale derivative of -(x - shift)/scale², which is 2(x - shift)/scale³.
                return 2*fInDomain(x) * (x - shift) / (scale * scale);
            }
            return 0;
        }


        protected override double dfInDomain(ParameterType pt, double x)
        {
            switch (pt)
            {
                case ParameterType.Shift:
                    // The density does not involve Shift, so this derivative is zero.
                    return 0;
                case ParameterType.Scale:
                    double scale = Parameters[ParameterType.Scale].Value;
                    return -fInDomain(x) / scale;
                default:
                    return 0;
            }
        }

        protected override double ddfInDomain(double x)
        {
            return 0;
        }

        protected override double ddfInDomain(ParameterType pt1, ParameterType pt2, double x)
        {
            double scale = Parameters[ParameterType.Scale].Value;

            if (pt1 == ParameterType.Shift && pt2 == ParameterType.Shift)
            {
                return 0;
            }
            else if (pt1 == ParameterType.Shift && pt2 == ParameterType.Scale ||
                     pt1 == ParameterType.Scale && pt2 == ParameterType.Shift)
            {
                return 0;
            }
            else if (pt1 == ParameterType.Scale && pt2 == ParameterType.Scale)
            {
                return 2 * fInDomain(x) / (scale * scale);
            }
            return 0;
        }

        protected override double hInDomain(double x)
        {
            double shift = Parameters[ParameterType.Shift].Value;
            double scale = Parameters[ParameterType.Scale].Value;

            // f/(1 - F) simplifies to 1/(shift + scale - x). Shift 2, scale 4, x 3 give 1/3. At x
            // = shift + scale the division is by zero.
            return 1/(shift + scale - x);
        }

        protected override double HInDomain(double x)
        {
            double shift = Parameters[ParameterType.Shift].Value;
            double scale = Parameters[ParameterType.Scale].Value;

            // Shift 2, scale 4, x 3 give -ln 0.75 ≈ 0.288.
            return -Math.Log(1 - (x - shift)/scale);
        }

        protected override double dhInDomain(ParameterType pt, double x)
        {
            switch (pt)
            {
                case ParameterType.Shift:
                case ParameterType.Scale:
                    double h = hInDomain(x);
                    // Shift and Scale both move only the denominator shift + scale - x, so each
                    // derivative is -h².
                    return -h * h;
                default:
                    return 0;
            }
        }

        protected override double ddhInDomain(ParameterType pt1, ParameterType pt2, double x)
        {
            if ((pt1 == ParameterType.Shift || pt1 == ParameterType.Scale) &&
                (pt2 == ParameterType.Shift || pt2 == ParameterType.Scale))
            {
                double h = hInDomain(x);
                // Differentiating -h² once more gives 2h³ for any pair drawn from Shift and Scale.
                return 2 * h * h * h;
            }
            return 0;
        }

        protected override double dHInDomain(ParameterType pt, double x)
        {
            switch (pt)
            {
                case ParameterType.Shift:
                    // H equals -ln(shift + scale - x) + ln(scale), so its Shift derivative is -h.
                    return -hInDomain(x);
                case ParameterType.Scale:
                    double shift = Parameters[ParameterType.Shift].Value;
                    double scale = Parameters[ParameterType.Scale].Value;
                    // -h + 1/scale regrouped as -h·(x - shift)/scale.
                    return -hInDomain(x)*(x - shift)/scale;
                default:
                    return 0;
            }
        }

        protected override double ddHInDomain(ParameterType pt1, ParameterType pt2, double x)
        {
            double h = hInDomain(x);
            if (pt1 == ParameterType.Shift && pt2 == ParameterType.Shift)
            {
                return h * h;
            }
            else if (pt1 == ParameterType.Shift && pt2 == ParameterType.Scale ||
                     pt1 == ParameterType.Scale && pt2 == ParameterType.Shift)
            {
                // The Shift and Scale derivatives of -h both equal h².
                return h * h;
            }
            else if (pt1 == ParameterType.Scale && pt2 == ParameterType.Scale)
            {
                double shift = Parameters[ParameterType.Shift].Value;
                double scale = Parameters[ParameterType.Scale].Value;

                // The Scale derivative of -h + 1/scale is h² - 1/scale², regrouped over the common
                // factor h².
                return -h * h * (x - shift) * (x - shift - 2 * scale) / (scale * scale);
            }
            return 0;
        }

        protected override bool EstimateNonregularParameter<T>(ParameterType parameterType, Sample<T> sample)
        {
            if (parameterType == ParameterType.Shift)
            {
                // Shift takes the sample's MeanLeft value.
                Parameters[parameterType].Value = sample.MeanLeft();
                return true;
            }
            if (parameterType == ParameterType.Scale)
            {
                // Reading MeanLeft again, rather than the Shift value just set, makes the result
                // independent of the order in which the two parameters are estimated. Shift +
                // Scale then equals MeanRight.
                Parameters[parameterType].Value = sample.MeanRight() - sample.MeanLeft();
                return true;
            }
            // Any other parameter type returns false and leaves the parameters unchanged.
            return false;
        }
    }
}
