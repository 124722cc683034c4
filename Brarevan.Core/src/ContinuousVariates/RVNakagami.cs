/*
 * Models the Nakagami distribution, shifted by Shift and standardized by Scale, with a third Form
 * parameter m. The constructor adds m, whose closed range is bounded by
 * Constants.SmallParameterValue and Constants.BigParameterValue. It also makes the support start
 * at Shift inclusive and flags Shift as non-regular. Only the CDF and density are defined here,
 * both through the special-functions wrapper applied to z = (x - shift)/scale.
 */
using System;
using Brarevan.Optimization;
using Brarevan.SpecialFunctionsWrapper;

using Brarevan.Core.Attributes;
using Brarevan.Core.Properties;

namespace Brarevan.Core.ContinuousVariates
{
    /// <summary>
    /// Непрерывная случайная величина с распределением Накагами
    /// </summary>
	[StatsObject("NameNakagami", "Images/ContinuousVariates/RVNakagami.gif")]
    public class RVNakagami : RVContinuous
    {
        public RVNakagami(double shift, double scale, double form)
            : base(shift, scale)
        {
            Name = Resources.NameNakagami;

            var parameterDomain = new ContinuousDomain(
                        new Expression(Constants.SmallParameterValue), BoundType.LeftClosed,
                        new Expression(Constants.BigParameterValue), BoundType.RightClosed);

            // Form is added after the base constructor has set up Shift and Scale.
            Parameters.Add(ParameterType.Form, new RVParameter(ParameterType.Form, parameterDomain, form));

            var shiftParam = Parameters[ParameterType.Shift];
            Domain = new ContinuousDomain(new Expression(shiftParam), BoundType.LeftClosed);
            Parameters[ParameterType.Shift].IsRegular = false;
        }

        public RVNakagami()
            : this(0, 1, 1)
        {
        }

        protected override double FInDomain(double x)
        {
            //F(x) = \frac{\gamma(m, \frac{mx^2}{\omega})}{ \Gamma(m)}

            double m = Parameters[ParameterType.Form].Value;
            double shift = Parameters[ParameterType.Shift].Value;
            double scale = Parameters[ParameterType.Scale].Value;
            double z = (x - shift)/scale;

            // m·z² takes the place of m·x²/ω in the formula above, so Scale plays the role of √ω.
            // IncGamma receives the point m·z² first and the shape m second.
            return SpecialFunctions.IncGamma(m * z * z, m) / SpecialFunctions.Gamma(m);
        }

        protected override double fInDomain(double x)
        {
            double m = Parameters[ParameterType.Form].Value;
            double shift = Parameters[ParameterType.Shift].Value;
            double scale = Parameters[ParameterType.Scale].Value;
            double z = (x - shift) / scale;

            // f(x) = \frac{2 m^m x^{2m - 1}}{\Gamma(m) \omega^m} e^{- \frac{m x^2}{\omega}}
            return 2d*Math.Pow(m, m)*Math.Pow(z, 2*m - 1)*Math.Exp(-m*z*z)/SpecialFunctions.Gamma(m)/scale;
        }
    }
}
