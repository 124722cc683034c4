/*
 * Defines a continuous distribution with shift T, scale gamma and two form parameters m and q.
 * With t = (x − T)/gamma, its density is q·t^(m−1)·exp(−t^q)/(Γ(m/q)·gamma). Its distribution
 * function is SpecialFunctions.IncGamma(t^q, m/q)/Γ(m/q). Only these two in-domain functions are
 * overridden. The constructor registers both forms and ties the lower end of the domain to the
 * shift parameter.
 */
using System;
using Brarevan.Core.Attributes;
using Brarevan.Optimization;
using Brarevan.Core.Properties;
using Brarevan.LinearAlgebra;
using Brarevan.SpecialFunctionsWrapper;

namespace Brarevan.Core.ContinuousVariates
{
    [StatsObject("NameOGamma", "Images/ContinuousVariates/RVOGamma.gif")]
    [FailureDistribution("Images/ContinuousVariates/RVOGammaForModels.gif")]
    public class RVOGamma : RVContinuous
    {
        public RVOGamma(double shift, double scale, double form1, double form2)
            : base(shift, scale)
        {
            Name = Resources.NameOGamma;

            // Add parameters
            Parameters.Add(ParameterType.Form,
                new RVParameter(ParameterType.Form,
                    new ContinuousDomain(new Expression(Constants.SmallParameterValue),
                                         BoundType.CLOSED,
                                         new Expression(Constants.BigParameterValue),
                                         BoundType.OPEN),
                                         form1));

            // Form2 has the same closed lower limit as Form, but its open upper limit is 100
            // rather than BigParameterValue.
            Parameters.Add(ParameterType.Form2,
                new RVParameter(ParameterType.Form2,
                    new ContinuousDomain(new Expression(Constants.SmallParameterValue),
                                         BoundType.CLOSED,
                                         new Expression(100),
                                         BoundType.OPEN),
                                         form2));
            // Set domain
            RVParameter pShift = Parameters[ParameterType.Shift];
            
            // The lower bound is an expression built from the shift parameter object, not from its
            // current number, and it is closed.
            Domain = new ContinuousDomain(new Expression(pShift), BoundType.CLOSED);
            Parameters[ParameterType.Shift].IsRegular = false;

        }

        public RVOGamma() :
            this(0, 1, 1, 1)
        { }


        protected override double FInDomain(double x)
        {
            double T = Parameters[ParameterType.Shift].Value;
            double gamma = Parameters[ParameterType.Scale].Value;
            double m = Parameters[ParameterType.Form].Value;
            double q = Parameters[ParameterType.Form2].Value;
            // For x below T, t is negative, and Math.Pow with a non-integer exponent then returns
            // NaN in both methods.
            double t = (x - T) / gamma;
            return SpecialFunctions.IncGamma(Math.Pow(t, q), m / q) / SpecialFunctions.Gamma(m / q);
        }

        protected override double fInDomain(double x)
        {
            double T = Parameters[ParameterType.Shift].Value;
            double gamma = Parameters[ParameterType.Scale].Value;
            double m = Parameters[ParameterType.Form].Value;
            double q = Parameters[ParameterType.Form2].Value;
            double t = (x - T) / gamma;
            // With the defaults (0, 1, 1, 1), t = x and m/q = 1, so this gives
            // 1·x^0·exp(−x)/Γ(1)/1 = exp(−x).
            return q * Math.Pow(t, m - 1) * Math.Exp(-Math.Pow(t, q)) / SpecialFunctions.Gamma(m / q) / gamma;
        }
    }
}
