#region Using directives

using System;
using Brarevan.Core.Attributes;
using Brarevan.Optimization;
using Brarevan.SpecialFunctionsWrapper;
using Brarevan.Core.Properties;

#endregion Using directives

namespace Brarevan.Core.ContinuousVariates
{
    /// <summary>
    /// Class of inverse Gaussian RVs
    /// </summary>
    [StatsObject("NameInvGauss", "Images/ContinuousVariates/RVInvGauss.gif")]
    public class RVInvGauss : RVContinuous
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RVInvGauss"/> class.
        /// </summary>
        /// <param name="shift">The shift.</param>
        /// <param name="scale">The scale.</param>
        /// <param name="form1">The form1.</param>
        /// <param name="form2">The form2.</param>
        public RVInvGauss(double shift, double scale, double form1, double form2)
            : base(shift, scale)
        {
            Name = Resources.NameInvGauss;
            // Both form parameters use a closed lower bound of 0.00001; the code divides by each
            // and takes square roots of alpha.
            ContinuousDomain dForm = new ContinuousDomain(new Expression(Constants.SmallParameterValue), BoundType.Close, new Expression(Constants.BigParameterValue), BoundType.Infinite);
            Parameters.Add(ParameterType.Form, new RVParameter(ParameterType.Form, dForm, form1, ""));
            ContinuousDomain dForm2 = new ContinuousDomain(new Expression(Constants.SmallParameterValue), BoundType.Close, new Expression(Constants.BigParameterValue), BoundType.Infinite);
            Parameters.Add(ParameterType.Form2, new RVParameter(ParameterType.Form2, dForm2, form2, ""));
            RVParameter pShift = Parameters[ParameterType.Shift];
            // The support is open at the shift, because the density divides by (x - theta) raised
            // to the power 1.5 and at x equal to theta that is zero.
            Domain = new ContinuousDomain(new Expression(pShift), BoundType.Open);
            // The shift is marked not regular, since the support boundary moves with it.
            Parameters[ParameterType.Shift].IsRegular = false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RVInvGauss"/> class.
        /// </summary>
        public RVInvGauss()
            : this(0, 1.0, 1.0, 1.0)
        {
        }
        #endregion Constructors

        #region Public methods

        /// <summary>
        /// Return the cumulative distribution function value at x with the current parameter value
        /// the value is undefined if x is not in domain of the rv
        /// </summary>
        /// <param name="x">abscissa</param>
        /// <returns></returns>
        protected override double FInDomain(double x)
        {
            // F = Phi(x1) + exp(2*alpha/nu)*Phi(x2), with z = (x - theta)/sigma, x1 =
            // sqrt(alpha/z)*(z/nu - 1) and x2 = -sqrt(alpha/z)*(z/nu + 1).
            double alpha = Parameters[ParameterType.Form].Value;
            double nu = Parameters[ParameterType.Form2].Value;
            double theta = Parameters[ParameterType.Shift].Value;
            double sigma = Parameters[ParameterType.Scale].Value;

            double xTheta = (x - theta) / sigma;
            double x1 = Math.Sqrt(alpha / xTheta) * (xTheta / nu - 1.0);
            double x2 = -Math.Sqrt(alpha / xTheta) * (xTheta / nu + 1.0);
            // The standard normal CDF is built from the incomplete gamma as 0.5 +
            // 0.5*sign(t)*P(1/2, t^2/2), taking IncGamma(t^2/2, 0.5)/sqrt(pi) as that regularized
            // value; the sign picks the half of the curve. At t 0 this gives 0.5.
            double N1 = 0.5 + 0.5 * Math.Sign(x1) * SpecialFunctions.IncGamma(0.5 * x1 * x1, 0.5) / Math.Sqrt(Math.PI);
            double N2 = 0.5 + 0.5 * Math.Sign(x2) * SpecialFunctions.IncGamma(0.5 * x2 * x2, 0.5) / Math.Sqrt(Math.PI);
            // For large alpha/nu N2 is a difference of nearly equal numbers that the factor
            // exp(2*alpha/nu) magnifies, or overflows to NaN. Below x2 = -3 the product is taken as
            // phi(x1) times the Mills ratio of -x2, since exp(2*alpha/nu)*phi(x2) = phi(x1); the
            // ratio is the continued fraction 1/(t + 1/(t + 2/(t + ...))), summed from its tail.
            if (x2 < -3.0)
            {
                double m = -x2;
                for (int k = 100; k > 0; k--) m = -x2 + k / m;
                return N1 + Math.Exp(-0.5 * x1 * x1) / (Math.Sqrt(2.0 * Math.PI) * m);
            }
            return N1 + Math.Exp(2.0 * alpha / nu) * N2;
        }

        protected override double fInDomain(double x)
        {
            double alpha = Parameters[ParameterType.Form].Value;
            double nu = Parameters[ParameterType.Form2].Value;
            double theta = Parameters[ParameterType.Shift].Value;
            double sigma = Parameters[ParameterType.Scale].Value;

            double xTheta = (x - theta) / sigma;
            // f = sqrt(alpha/(2*pi*z^3)) * exp(-alpha*(z - nu)^2/(2*nu^2*z)) / sigma, where the
            // final 1/sigma comes from the change of variable from z to x.
            return Math.Sqrt(alpha / (2.0 * Math.PI * xTheta * xTheta * xTheta)) * Math.Exp(-0.5 * alpha * (xTheta - nu) * (xTheta - nu) / (nu * nu * xTheta)) / sigma;
        }

        /// <summary>
        /// Returns the second derivative of the cumulative distribution function with respect to x
        /// at x with the current parameter value.
        /// the value is undefined if x is not in domain of the rv
        /// </summary>
        /// <param name="x">abscissa</param>
        /// <returns></returns>
        protected override double ddFInDomain(double x)
        {
            double alpha = Parameters[ParameterType.Form].Value;
            double nu = Parameters[ParameterType.Form2].Value;
            double theta = Parameters[ParameterType.Shift].Value;
            double sigma = Parameters[ParameterType.Scale].Value;

            double xTheta = (x - theta) / sigma;
            // d(ln f)/dx = (-1.5 + alpha*(z - nu)*(0.5*(z - nu)/z - 1)/nu^2)/(x - theta), because
            // sigma/(x - theta) = 1/z.
            return fInDomain(x) * ((xTheta - nu) * alpha * (0.5 * (xTheta - nu) * sigma / (x - theta) - 1.0) / (nu * nu) - 1.5) / (x - theta);
        }

        /// <summary>
        /// Returns the partial derivative of the probability density function with respect to the parameter value
        /// at x with the current parameter value.
        /// the value is undefined if x is not in domain of the rv
        /// </summary>
        /// <param name="pt">parameter</param>
        /// <param name="x">abscissa</param>
        /// <returns></returns>
        protected override double dfInDomain(ParameterType pt, double x)
        {
            double alpha = Parameters[ParameterType.Form].Value;
            double nu = Parameters[ParameterType.Form2].Value;
            double theta = Parameters[ParameterType.Shift].Value;
            double sigma = Parameters[ParameterType.Scale].Value;

            // Unlike the other methods, xTheta here is the raw difference x - theta and is not
            // divided by sigma; sigmaJx is its reciprocal scaled by sigma, that is 1/z.
            double xTheta = x - theta;
            double xThetaSigma = xTheta / sigma;
            double sigmaJx = sigma / xTheta;

            switch (pt)
            {
                case ParameterType.Shift: //Theta
                    // The shift enters only through x - theta, so df/dtheta = -df/dx = -F''(x).
                    return -ddFInDomain(x);
                case ParameterType.Scale: //Sigma
                    return 0.5 * fInDomain(x) * (alpha * x * x + nu * nu * sigma * x - 2.0 * alpha * theta * x - nu * nu * theta * sigma - alpha * nu * nu * sigma * sigma + alpha * theta * theta) / (nu * nu * sigma * sigma * xTheta);
                case ParameterType.Form: //Alpha
                    return 0.5 * fInDomain(x) * (1.0 / alpha - (xThetaSigma - nu) * (xThetaSigma - nu) * sigmaJx / (nu * nu));
                case ParameterType.Form2: //k
                    return fInDomain(x) * sigmaJx * alpha * (xThetaSigma - nu) * (1.0 + (xThetaSigma - nu) / nu) / (nu * nu);
                default:
                    return 0.0;
            }
        }

        /// <summary>
        /// Returns the second derivative of the probability density function with respect to x
        /// at x with the current parameter value.
        /// the value is undefined if x is not in domain of the rv
        /// </summary>
        /// <param name="x">abscissa</param>
        /// <returns></returns>
        protected override double ddfInDomain(double x)
        {
            double alpha = Parameters[ParameterType.Form].Value;
            double nu = Parameters[ParameterType.Form2].Value;
            double theta = Parameters[ParameterType.Shift].Value;
            double sigma = Parameters[ParameterType.Scale].Value;

            double xTheta = x - theta;
            double xThetaSigma = xTheta / sigma;
            double sigmaJx = sigma / xTheta;

            // Second x-derivative of f written over (x - theta)^2; it uses the same (z - nu) and
            // 1/z terms as ddFInDomain.
            return fInDomain(x) * (-2.25 - (3.0 * alpha * (xThetaSigma - nu) * (0.5 * (xThetaSigma - nu) * sigma / xTheta - 1.0) / (nu * nu)) + 6.0 + ((-alpha * xThetaSigma + 2.0 * alpha * (xThetaSigma - nu) - alpha * (xThetaSigma - nu) * (xThetaSigma - nu) * sigma / xTheta) / (nu * nu)) + (alpha * alpha * (xThetaSigma - nu) * (xThetaSigma - nu) * Math.Pow(0.5 * (xThetaSigma - nu) * sigmaJx - 1.0, 2.0) / Math.Pow(nu, 4.0))) / (xTheta * xTheta);
        }

        #endregion Public methods
    }
}
