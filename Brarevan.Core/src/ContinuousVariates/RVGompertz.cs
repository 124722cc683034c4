#region Using directives

using System;

using Brarevan.Optimization;
using Brarevan.Core.Properties;

#endregion Using directives

namespace Brarevan.Core.ContinuousVariates
{
    /// <summary>
    /// A class of Gompertz distributions
    /// </summary>
    public class RVGompertz : RVContinuous
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RVGompertz"/> class.
        /// </summary>
        /// <param name="shift">The shift.</param>
        /// <param name="scale">The scale.</param>
        /// <param name="form">The form.</param>
        public RVGompertz(double shift, double scale, double form)
            : base(shift, scale)
        {
            // The form parameter is only bounded below, by an open bound at 0.00001, so it stays
            // strictly positive; every formula in this class divides by it or scales by it.
            Name = Resources.NameGompertz;
            ContinuousDomain dForm = new ContinuousDomain(new Expression(Constants.SmallParameterValue), BoundType.Open);
            Parameters.Add(ParameterType.Form, new RVParameter(ParameterType.Form, dForm, form, ""));
            RVParameter pShift = Parameters[ParameterType.Shift];
            // The support starts at the current shift value and includes it; at x equal to the
            // shift, F is 0 and the density equals the form parameter.
            Domain = new ContinuousDomain(new Expression(pShift), BoundType.Close);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RVGompertz"/> class.
        /// </summary>
        private RVGompertz()
            : this(0.0, 1.0, 1.0)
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
            // In this class F(x) = 1 - exp(-alpha*sigma*(e^z - 1)) with z = (x - theta)/sigma.
            // Example: theta 0, sigma 1, alpha 1, x 0 gives F 0; x = ln 2 gives F = 1 - e^-1,
            // about 0.632.
            double theta = Parameters[ParameterType.Shift].Value;
            double sigma = Parameters[ParameterType.Scale].Value;
            double alpha = Parameters[ParameterType.Form].Value;

            double xTheta = (x - theta) / sigma;
            double exp = Math.Exp(xTheta);

            // The exponent is minus the cumulative hazard HInDomain, so F = 1 - exp(-H) holds;
            // edits here must stay consistent with HInDomain.
            return (1.0 - Math.Exp(-alpha * sigma * (exp - 1.0)));
        }

        /// <summary>
        /// Density f = alpha * e^z * exp(-alpha*sigma*(e^z - 1)), the hazard times the survival;
        /// the 1/sigma from dz/dx cancels against the sigma in the exponent.
        /// </summary>
        protected override double fInDomain(double x)
        {
            double theta = Parameters[ParameterType.Shift].Value;
            double sigma = Parameters[ParameterType.Scale].Value;
            double alpha = Parameters[ParameterType.Form].Value;

            double xTheta = (x - theta) / sigma;
            double exp = Math.Exp(xTheta);

            return alpha * Math.Exp(-alpha * sigma * (exp - 1.0)) * exp;
        }

        /// <summary>
        /// Gets the continuous quantile.
        /// </summary>
        /// <param name="alpha">The alpha.</param>
        /// <returns></returns>
        public override double FInv(double alpha)
        {
            // Solves p = F(x) for x: x = theta + sigma*ln(1 - ln(1 - p)/(alpha*sigma)). Example:
            // theta 0, sigma 1, alpha 1, p = 1 - e^-1 gives ln 2. At p 0 the result is theta; at p
            // 1 the logarithm of zero makes it infinite.
            double theta = Parameters[ParameterType.Shift].Value;
            double sigma = Parameters[ParameterType.Scale].Value;
            double beta = Parameters[ParameterType.Form].Value;
            return sigma * Math.Log(1.0 - Math.Log(1.0 - alpha) / (beta * sigma)) + theta;
        }
        
        /// <summary>
        /// Inverse of the survival function: same formula as FInv with ln(p) in place of ln(1 - p),
        /// so SInv(p) equals FInv(1 - p).
        /// </summary>
        public override double SInv(double alpha)
        {
            double theta = Parameters[ParameterType.Shift].Value;
            double sigma = Parameters[ParameterType.Scale].Value;
            double beta = Parameters[ParameterType.Form].Value;
            return sigma * Math.Log(1.0 - Math.Log(alpha) / (beta * sigma)) + theta;
        }

        /// <summary>
        /// Return the partial derivative of the cumulative distribution function 
        /// with respect to the parameter value at x with the current parameter value.
        /// the value is undefined if x is not in domain of the rv
        /// </summary>
        /// <param name="pt">parameter</param>
        /// <param name="x">abscissa</param>
        /// <returns></returns>
        protected override double dFInDomain(ParameterType pt, double x)
        {
            // Partial derivatives of F. Each uses aux = exp(-H), the survival value at x.
            double theta = Parameters[ParameterType.Shift].Value;
            double sigma = Parameters[ParameterType.Scale].Value;
            double alpha = Parameters[ParameterType.Form].Value;

            double xTheta = (x - theta) / sigma;
            double exp = Math.Exp(xTheta);
            double aux = Math.Exp(-alpha * sigma * (exp - 1.0));

            switch (pt)
            {
                case ParameterType.Shift: //Theta
                    // F depends on theta only through x - theta, so dF/dtheta is minus the
                    // density.
                    return -fInDomain(x);
                case ParameterType.Scale: //Sigma
                    // From d/dsigma of -alpha*sigma*(e^z - 1), with dz/dsigma = -z/sigma, giving
                    // -alpha*(e^z - 1 - z*e^z); the outer minus of 1 - exp makes it positive here.
                    return aux * alpha * (exp - 1.0 - xTheta * exp);
                case ParameterType.Form: //Alpha
                    // dH/dalpha is sigma*(e^z - 1), and dF = exp(-H)*dH.
                    return sigma * aux * (exp - 1.0);
                default:
                    return 0.0;
            }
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
            double theta = Parameters[ParameterType.Shift].Value;
            double sigma = Parameters[ParameterType.Scale].Value;
            double alpha = Parameters[ParameterType.Form].Value;

            double xTheta = (x - theta) / sigma;
            double exp = Math.Exp(xTheta);

            // df/dx = f * (1/sigma - alpha*e^z): the e^z factor contributes 1/sigma and the
            // survival factor contributes minus the hazard.
            return fInDomain(x) * (1.0 / sigma - alpha * exp);
        }

        /// <summary>
        /// Returns the second partial derivatives of the cumulative distribution function with respect to the specified
        /// parameter value and to x
        /// at x with the current parameter value.
        /// the value is undefined if x is not in domain of the rv
        /// </summary>
        /// <param name="pt1">parameter</param>
        /// <param name="pt2">parameter</param>
        /// <param name="x">abscissa</param>
        /// <returns></returns>
        protected override double ddFInDomain(ParameterType pt1, ParameterType pt2, double x)
        {
            double theta = Parameters[ParameterType.Shift].Value;
            double sigma = Parameters[ParameterType.Scale].Value;
            double alpha = Parameters[ParameterType.Form].Value;

            double xTheta = (x - theta) / sigma;
            double exp = Math.Exp(xTheta);
            double aux = Math.Exp(-alpha * sigma * (exp - 1.0));

            // Unlisted parameter pairs fall through to 0.0; pairs that mix two parameters accept
            // either order.
            if (pt1 == ParameterType.Shift && pt2 == ParameterType.Shift)
            {
                // Because x and theta enter only through x - theta, d2F/dtheta2 equals d2F/dx2.
                return ddFInDomain(x);
            }
            else if ((pt1 == ParameterType.Shift && pt2 == ParameterType.Scale) || (pt1 == ParameterType.Scale && pt2 == ParameterType.Shift))
            {
                return fInDomain(x) * (xTheta / sigma - alpha * (1.0 - exp + xTheta * exp));
            }
            else if (pt1 == ParameterType.Scale && pt2 == ParameterType.Scale)
            {
                return (fInDomain(x) * xTheta * xTheta / sigma) - alpha * alpha * (1.0 - exp + xTheta * exp) * (1.0 - exp + xTheta * exp) * aux;
            }
            else if ((pt1 == ParameterType.Shift && pt2 == ParameterType.Form) || (pt1 == ParameterType.Form && pt2 == ParameterType.Shift))
            {
                return fInDomain(x) * (sigma * (exp - 1.0) - 1.0 / alpha);
            }
            else if ((pt1 == ParameterType.Scale && pt2 == ParameterType.Form) || (pt1 == ParameterType.Form && pt2 == ParameterType.Scale))
            {
                return aux * (exp - 1.0 - xTheta * exp + alpha * sigma * (exp - 1.0) * (1.0 - exp + xTheta * exp));
            }
            else if (pt1 == ParameterType.Form && pt2 == ParameterType.Form)
            {
                return -sigma * sigma * aux * (exp - 1.0) * (exp - 1.0);
            }
            else return 0.0;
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
            double theta = Parameters[ParameterType.Shift].Value;
            double sigma = Parameters[ParameterType.Scale].Value;

            double xTheta = (x - theta) / sigma;
            double exp = Math.Exp(xTheta);

            switch (pt)
            {
                case ParameterType.Shift: //Theta
                    // df/dtheta is minus df/dx, which is f*(1/sigma - alpha*e^z) from ddFInDomain,
                    // hence the reversed sign.
                    return fInDomain(x) * (alpha * exp - 1.0 / sigma);
                case ParameterType.Scale: //Sigma
                    return fInDomain(x) * (-xTheta / sigma + alpha * (1.0-exp + xTheta * exp));
                case ParameterType.Form: //Alpha
                    // d(ln f)/dalpha = 1/alpha - sigma*(e^z - 1), written here as sigma*(1 - e^z)
                    // + 1/alpha.
                    return fInDomain(x) * (sigma * (1.0 - exp) + 1.0 / alpha);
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
            double beta = Parameters[ParameterType.Form].Value;
            double theta = Parameters[ParameterType.Shift].Value;
            double sigma = Parameters[ParameterType.Scale].Value;

            double xTheta = (x - theta) / sigma;
            double exp = Math.Exp(xTheta);

            // Derivative of f*(1/sigma - beta*e^z): (1/sigma - beta*e^z)^2 - beta*e^z/sigma,
            // expanded to 1/sigma^2 - 3*beta*e^z/sigma + beta^2*e^(2z).
            return fInDomain(x) * (1.0 / (sigma * sigma) - beta * exp * (3.0 / sigma - beta * exp));
        }

        /// <summary>
        /// Returns the second partial derivatives of the probability density function with respect to the specified
        /// parameter value and to x
        /// at x with the current parameter value.
        /// the value is undefined if x is not in domain of the rv
        /// </summary>
        /// <param name="pt1">parameter</param>
        /// <param name="pt2">parameter</param>
        /// <param name="x">abscissa</param>
        /// <returns></returns>
        protected override double ddfInDomain(ParameterType pt1, ParameterType pt2, double x)
        {
            double theta = Parameters[ParameterType.Shift].Value;
            double sigma = Parameters[ParameterType.Scale].Value;
            double alpha = Parameters[ParameterType.Form].Value;

            double xTheta = (x - theta) / sigma;
            double exp = Math.Exp(xTheta);
            double aux = Math.Exp(-alpha * sigma * (exp - 1.0));

            if (pt1 == ParameterType.Shift && pt2 == ParameterType.Shift)
            {
                return fInDomain(x) * (1.0 / (sigma * sigma) - 3.0 * alpha * exp / sigma + alpha * alpha * exp * exp);
            }
            else if ((pt1 == ParameterType.Shift && pt2 == ParameterType.Scale) || (pt1 == ParameterType.Scale && pt2 == ParameterType.Shift))
            {
                return fInDomain(x) * (1.0 / (sigma * sigma) + (xTheta / sigma) * (1.0 / sigma - 2.0 * alpha * exp) - (1.0 - exp + xTheta * exp) * (1.0 / sigma - alpha * exp) * alpha);
            }
            else if ((pt1 == ParameterType.Shift && pt2 == ParameterType.Form) || (pt1 == ParameterType.Form && pt2 == ParameterType.Shift))
            {
                return fInDomain(x) * (-1.0 / (alpha * sigma) + exp * (3.0 - alpha * sigma * (exp - 1.0)) - 1.0);
            }
            else if (pt1 == ParameterType.Scale && pt2 == ParameterType.Scale)
            {
                return fInDomain(x) * (xTheta / sigma * (2.0 / sigma + xTheta / sigma - alpha * exp * xTheta) + alpha * (alpha * (1.0 - exp + xTheta * exp) - 2.0 * xTheta / sigma) * (1.0 - exp + xTheta * exp));
            }
            else if ((pt1 == ParameterType.Scale && pt2 == ParameterType.Form) || (pt1 == ParameterType.Form && pt2 == ParameterType.Scale))
            {
                return fInDomain(x) * (xTheta * (3.0 * exp - 1.0 - 1.0 / (alpha * sigma)) - (exp - 1.0) * (2.0 + sigma * alpha * (1.0 - exp + xTheta * exp)));
            }
            else if (pt1 == ParameterType.Form && pt2 == ParameterType.Form)
            {
                return fInDomain(x) * sigma * (exp - 1.0) * (sigma * (exp - 1.0) - 2.0 / alpha);
            }
            else return 0.0;
        }

        /// <summary>
        /// Return the hazard function value at x with the current parameter value
        /// the value is undefined if x is not in domain of the rv
        /// </summary>
        /// <param name="x">abscissa</param>
        /// <returns></returns>
        protected override double hInDomain(double x)
        {
            double theta = Parameters[ParameterType.Shift].Value;
            double sigma = Parameters[ParameterType.Scale].Value;
            double alpha = Parameters[ParameterType.Form].Value;

            double xTheta = (x - theta) / sigma;
            double exp = Math.Exp(xTheta);

            // The hazard rises exponentially in x; at x equal to theta it equals alpha.
            return alpha * exp;
        }

        /// <summary>
        /// Return the integrated hazard function value at x with the current parameter value
        /// the value is undefined if x is not in domain of the rv
        /// </summary>
        /// <param name="x">abscissa</param>
        /// <returns></returns>
        protected override double HInDomain(double x)
        {
            double theta = Parameters[ParameterType.Shift].Value;
            double sigma = Parameters[ParameterType.Scale].Value;
            double alpha = Parameters[ParameterType.Form].Value;

            double xTheta = (x - theta) / sigma;
            double exp = Math.Exp(xTheta);

            // Cumulative hazard, zero at x equal to theta. Example: alpha 1, sigma 1, z = ln 2
            // gives H 1.
            return alpha * sigma * (exp - 1.0);
        }

        /// <summary>
        /// Return the partial derivative of the hazard function with respect to the parameter value at x
        /// with the current parameter value.
        /// the value is undefined if x is not in domain of the rv
        /// </summary>
        /// <param name="pt">parameter</param>
        /// <param name="x">abscissa</param>
        /// <returns></returns>
        protected override double dhInDomain(ParameterType pt, double x)
        {
            double theta = Parameters[ParameterType.Shift].Value;
            double sigma = Parameters[ParameterType.Scale].Value;
            double alpha = Parameters[ParameterType.Form].Value;

            double xTheta = (x - theta) / sigma;
            double exp = Math.Exp(xTheta);

            switch (pt)
            {
                case ParameterType.Shift: //Theta
                    // dh/dtheta = alpha*e^z*(-1/sigma).
                    return -hInDomain(x) / sigma;
                case ParameterType.Scale: //Sigma
                    return -hInDomain(x) * xTheta / sigma;
                case ParameterType.Form: //Alpha
                    // h is linear in alpha, so its second derivative in alpha is zero, as returned
                    // below.
                    return exp;
                default:
                    return 0.0;
            } 
        }

        /// <summary>
        /// Returns the second partial derivatives of the hazard function with respect to the specified
        /// parameter value and to x
        /// at x with the current parameter value.
        /// the value is undefined if x is not in domain of the rv
        /// </summary>
        /// <param name="pt1">parameter</param>
        /// <param name="pt2">parameter</param>
        /// <param name="x">abscissa</param>
        /// <returns></returns>
        protected override double ddhInDomain(ParameterType pt1, ParameterType pt2, double x)
        {
            double theta = Parameters[ParameterType.Shift].Value;
            double sigma = Parameters[ParameterType.Scale].Value;
            double alpha = Parameters[ParameterType.Form].Value;

            double xTheta = (x - theta) / sigma;
            double exp = Math.Exp(xTheta);

            if (pt1 == ParameterType.Shift && pt2 == ParameterType.Shift)
            {
                return hInDomain(x) / (sigma * sigma);
            }
            else if ((pt1 == ParameterType.Shift && pt2 == ParameterType.Scale) || (pt1 == ParameterType.Scale && pt2 == ParameterType.Shift))
            {
                return hInDomain(x) * (1.0 + xTheta) / (sigma * sigma);
            }
            else if ((pt1 == ParameterType.Shift && pt2 == ParameterType.Form) || (pt1 == ParameterType.Form && pt2 == ParameterType.Shift))
            {
                return -exp / sigma;
            }
            else if (pt1 == ParameterType.Scale && pt2 == ParameterType.Scale)
            {
                return hInDomain(x) * (xTheta * xTheta / (sigma * sigma) + 2.0 * xTheta / (sigma * sigma));
            }
            else if ((pt1 == ParameterType.Scale && pt2 == ParameterType.Form) || (pt1 == ParameterType.Form && pt2 == ParameterType.Scale))
            {
                return -exp * xTheta / sigma;
            }
            else if (pt1 == ParameterType.Form && pt2 == ParameterType.Form)
            {
                return 0.0;
            }
            else return 0.0;
        }

        /// <summary>
        /// Returns the partial derivative of the integrated hazard function with respect to the parameter value
        /// at x with the current parameter value.
        /// the value is undefined if x is not in domain of the rv
        /// </summary>
        /// <param name="pt">parameter</param>
        /// <param name="x">abscissa</param>
        /// <returns></returns>
        protected override double dHInDomain(ParameterType pt, double x)
        {
            double theta = Parameters[ParameterType.Shift].Value;
            double sigma = Parameters[ParameterType.Scale].Value;
            double alpha = Parameters[ParameterType.Form].Value;

            double xTheta = (x - theta) / sigma;
            double exp = Math.Exp(xTheta);

            switch (pt)
            {
                case ParameterType.Shift: //Theta
                    // dH/dtheta = -alpha*e^z, which is the hazard with a minus sign.
                    return -hInDomain(x);
                case ParameterType.Scale: //Sigma
                    // Product rule on alpha*sigma*(e^z - 1): alpha*(e^z - 1) - alpha*e^z*z = h*(1
                    // - z) - alpha.
                    return hInDomain(x) * (1.0 - xTheta) - alpha;
                // Form shares the default branch, so any parameter not listed above gets
                // dH/dalpha.
                case ParameterType.Form: //Alpha 
                default:
                    return sigma * (exp - 1.0);
            }
        }

        /// <summary>
        /// Returns the second partial derivatives of the integrated hazard function with respect to the specified
        /// parameter value and to x
        /// at x with the current parameter value.
        /// the value is undefined if x is not in domain of the rv
        /// </summary>
        /// <param name="pt1">parameter</param>
        /// <param name="pt2">parameter</param>
        /// <param name="x">abscissa</param>
        /// <returns></returns>
        protected override double ddHInDomain(ParameterType pt1, ParameterType pt2, double x)
        {
            double theta = Parameters[ParameterType.Shift].Value;
            double sigma = Parameters[ParameterType.Scale].Value;
            double alpha = Parameters[ParameterType.Form].Value;

            double xTheta = (x - theta) / sigma;
            double exp = Math.Exp(xTheta);

            if (pt1 == ParameterType.Shift && pt2 == ParameterType.Shift)
            {
                return hInDomain(x) / sigma;
            }
            else if ((pt1 == ParameterType.Shift && pt2 == ParameterType.Scale) || (pt1 == ParameterType.Scale && pt2 == ParameterType.Shift))
            {
                return hInDomain(x) * xTheta / sigma;
            }
            else if ((pt1 == ParameterType.Shift && pt2 == ParameterType.Form) || (pt1 == ParameterType.Form && pt2 == ParameterType.Shift))
            {
                return -exp;
            }
            else if (pt1 == ParameterType.Scale && pt2 == ParameterType.Scale)
            {
                return hInDomain(x) * xTheta * xTheta / sigma;
            }
            else if ((pt1 == ParameterType.Scale && pt2 == ParameterType.Form) || (pt1 == ParameterType.Form && pt2 == ParameterType.Scale))
            {
                // Derivative of (e^z - 1 - z*e^z) with respect to sigma is zero, so this is just
                // dH/dsigma divided by alpha.
                return exp * (1.0 - xTheta) - 1.0;
            }
            else if (pt1 == ParameterType.Form && pt2 == ParameterType.Form)
            {
                return 0.0;
            }
            else return 0.0;
        }

        #endregion Public methods
    }
}
