#region Using directives

using System;

using Brarevan.Core.Attributes;
using Brarevan.Optimization;
using Brarevan.Core.Properties;

#endregion Using directives

namespace Brarevan.Core.ContinuousVariates
{
    /// <summary>
    /// Class of log-logistic distributions
    /// </summary>
    [StatsObject("NameLogLogist", "Images/ContinuousVariates/RVLogLogist.gif")]
    public class RVLogLogist : RVContinuous
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RVLogLogist"/> class.
        /// </summary>
        /// <param name="shift">The shift.</param>
        /// <param name="scale">The scale.</param>
        /// <param name="form">The form.</param>
        public RVLogLogist(double shift, double scale, double form)
            : base(shift, scale)
        {
            Name = Resources.NameLogLogist;
            // The form parameter's lower bound at 0.00001 is open, so it stays strictly positive,
            // which the 1/form exponent in the quantiles requires.
            ContinuousDomain dForm = new ContinuousDomain(new Expression(Constants.SmallParameterValue), BoundType.Open, new Expression(Constants.BigParameterValue), BoundType.Infinite);
            Parameters.Add(ParameterType.Form, new RVParameter(ParameterType.Form, dForm, form, ""));
            RVParameter pShift = Parameters[ParameterType.Shift];
            // Open support at the shift: at x equal to theta, u^(form - 1) and log u are infinite
            // or undefined for some forms.
            Domain = new ContinuousDomain(new Expression(pShift), BoundType.Open);
            // The shift is marked not regular, since the support boundary moves with it.
            Parameters[ParameterType.Shift].IsRegular = false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RVLogLogist"/> class.
        /// </summary>
        public RVLogLogist()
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
            double shift = Parameters[ParameterType.Shift].Value;
            double scale = Parameters[ParameterType.Scale].Value;
            double form = Parameters[ParameterType.Form].Value;

            // u = (x - shift)/scale. F = u^b/(1 + u^b); example: u 1 gives F 0.5 for any form, so
            // the median is shift + scale.
            double u = (x - shift) / scale;
            return 1.0 - 1.0 / (1.0 + Math.Pow(u, form));
        }

        protected override double fInDomain(double x)
        {
            double shift = Parameters[ParameterType.Shift].Value;
            double scale = Parameters[ParameterType.Scale].Value;
            double form = Parameters[ParameterType.Form].Value;

            double u = (x - shift) / scale;
            // f = b*u^(b-1)/(1 + u^b)^2/scale. Example: u 1, b 1, scale 1 gives 0.25.
            return form * Math.Pow(u, form - 1) / Math.Pow(1.0 + Math.Pow(u, form), 2) / scale;
        }

        /// <summary>
        /// Gets the continuous quantile.
        /// </summary>
        /// <param name="alpha">The alpha.</param>
        /// <returns></returns>
        public override double FInv(double alpha)
        {
            double shift = Parameters[ParameterType.Shift].Value;
            double scale = Parameters[ParameterType.Scale].Value;
            double form = Parameters[ParameterType.Form].Value;
            // Inverse of F: u = (p/(1 - p))^(1/b), written as 1/(1 - p) - 1. At p 0 this gives
            // shift; at p 1 it divides by zero and gives infinity.
            return scale * Math.Pow((1.0 / (1.0 - alpha) - 1.0), 1.0 / form) + shift;
        }

        public override double SInv(double alpha)
        {
            double shift = Parameters[ParameterType.Shift].Value;
            double scale = Parameters[ParameterType.Scale].Value;
            double form = Parameters[ParameterType.Form].Value;
            // Inverse of the survival function: u = (1/p - 1)^(1/b), so SInv(p) equals FInv(1 -
            // p).
            return scale * Math.Pow((1.0 / alpha - 1.0), 1.0 / form) + shift;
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
            double shift = Parameters[ParameterType.Shift].Value;
            double scale = Parameters[ParameterType.Scale].Value;
            double form = Parameters[ParameterType.Form].Value;

            switch (pt)
            {
                case ParameterType.Shift: //Theta
                    return -fInDomain(x);
                case ParameterType.Scale: //Sigma
                    // dF/dscale = f*du/dscale*scale = -f*u, written as f*(x - shift)/scale.
                    return -fInDomain(x) * (x - shift) / scale;
                case ParameterType.Form: //Alpha
                    double u = (x - shift) / scale;
                    // dF/db = F*(1 - F)*ln u = f*u*ln(u)*scale/b. For u = 1 the log is 0, so the
                    // median does not move when b changes.
                    return fInDomain(x) * u * Math.Log(u) * scale / form;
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
            double beta = Parameters[ParameterType.Form].Value;

            double expt = Math.Pow((x - theta) / sigma, beta);
            // d(ln f)/dx = ((b - 1) - 2*b*u^b/(1 + u^b))/(x - theta).
            return fInDomain(x) * (-1.0 + beta - 2.0 * beta * expt / (1.0 + expt)) / (x - theta);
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
            double beta = Parameters[ParameterType.Form].Value;
            double theta = Parameters[ParameterType.Shift].Value;
            double sigma = Parameters[ParameterType.Scale].Value;

            // Shared terms: Xh = u^b, quotientDen = 1/(1 + u^b), so Xh*quotientDen equals F(x).
            double xTheta_sigma = (x - theta) / sigma;
            double Xh = Math.Pow(xTheta_sigma, beta);
            double quotientDen = 1.0 / (1.0 + Xh);
            // ln u requires x greater than theta; at the open boundary it is minus infinity.
            double logTheta_sigma = Math.Log(xTheta_sigma);

            if (pt1 == ParameterType.Shift && pt2 == ParameterType.Shift)
            {
                // As with the other shift pairs, d2F/dtheta2 equals d2F/dx2, because theta enters
                // only through x - theta.
                return ddFInDomain(x);
            }
            else if ((pt1 == ParameterType.Shift && pt2 == ParameterType.Scale) || (pt1 == ParameterType.Scale && pt2 == ParameterType.Shift))
            {
                return fInDomain(x) * beta * (1.0 - 2.0 * Xh * quotientDen) / sigma;
            }
            else if ((pt1 == ParameterType.Shift && pt2 == ParameterType.Form) || (pt1 == ParameterType.Form && pt2 == ParameterType.Shift))
            {
                return fInDomain(x) * (2.0 * Xh * logTheta_sigma * quotientDen - logTheta_sigma - 1.0 / beta);
            }
            else if (pt1 == ParameterType.Scale && pt2 == ParameterType.Scale)
            {
                return fInDomain(x) * xTheta_sigma * (-2.0 * Xh * beta * quotientDen + beta + 1.0) / sigma;
            }
            else if ((pt1 == ParameterType.Scale && pt2 == ParameterType.Form) || (pt1 == ParameterType.Form && pt2 == ParameterType.Scale))
            {
                return fInDomain(x) * xTheta_sigma * (2.0 * Xh * logTheta_sigma * quotientDen - logTheta_sigma - 1.0 / beta);
            }
            else if (pt1 == ParameterType.Form && pt2 == ParameterType.Form)
            {
                return (x - theta) * fInDomain(x) * Math.Pow(logTheta_sigma, 2.0) * (1.0 - 2.0 * Xh * quotientDen) / beta;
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
            double beta = Parameters[ParameterType.Form].Value;
            double theta = Parameters[ParameterType.Shift].Value;
            double sigma = Parameters[ParameterType.Scale].Value;

            double xTheta_sigma = (x - theta) / sigma;
            double Xh = Math.Pow(xTheta_sigma, beta);

            switch (pt)
            {
                case ParameterType.Shift: //Theta
                    // Opposite sign to d(ln f)/dx in ddFInDomain, since the shift enters only as x
                    // - theta.
                    return fInDomain(x) * (1.0 - beta + 2.0 * beta * Xh / (1.0 + Xh)) / (x - theta);
                case ParameterType.Scale: //Sigma
                    return fInDomain(x) * beta * (2.0 * Xh / (1.0 + Xh) - 1.0) / sigma;
                case ParameterType.Form: //Alpha 
                    return fInDomain(x) * (1.0 / beta + Math.Log(xTheta_sigma) * (1.0 - 2.0 * Xh / (1.0 + Xh)));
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

            double expt = Math.Pow((x - theta) / sigma, beta);
            // Second x-derivative of f over (x - theta)^2, with expt = u^b. Example: b 1, u 1
            // gives 2 + 1 - 3 + 6*0.5*(0 + 0.5) = 1.5, times f.
            return fInDomain(x) * (2.0 + beta * beta - 3.0 * beta + 6.0 * expt * (-beta * beta + beta + beta * beta * expt / (1.0 + expt)) / (1.0 + expt)) / ((x - theta) * (x - theta));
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
            double beta = Parameters[ParameterType.Form].Value;
            double theta = Parameters[ParameterType.Shift].Value;
            double sigma = Parameters[ParameterType.Scale].Value;

            double xTheta_sigma = (x - theta) / sigma;
            double Xh = Math.Pow(xTheta_sigma, beta);
            double quotientDen = 1.0 / (1.0 + Xh);
            double logTheta_sigma = Math.Log(xTheta_sigma);
            double logTheta_sigma_beta = logTheta_sigma * beta;

            if (pt1 == ParameterType.Shift && pt2 == ParameterType.Shift)
            {
                // The same expression as ddfInDomain(x) with F = Xh*quotientDen, because the shift
                // enters only through x - theta.
                return fInDomain(x) * (beta * beta * (1.0 + 6.0 * Xh * quotientDen * (Xh * quotientDen - 1)) - 3.0 * beta + 6.0 * beta * Xh * quotientDen + 2.0) / ((x - theta) * (x - theta));
            }
            else if ((pt1 == ParameterType.Shift && pt2 == ParameterType.Scale) || (pt1 == ParameterType.Scale && pt2 == ParameterType.Shift))
            {
                return fInDomain(x) * (beta * beta * (1.0 + 6.0 * Xh * quotientDen * (Xh * quotientDen - 1)) - beta + 2.0 * beta * Xh * quotientDen) / ((x - theta) * sigma);
            }
            else if ((pt1 == ParameterType.Shift && pt2 == ParameterType.Form) || (pt1 == ParameterType.Form && pt2 == ParameterType.Shift))
            {
                return fInDomain(x) * (-2.0 + 1.0 / beta + Xh * quotientDen * (4.0 - 6.0 * beta * logTheta_sigma * Xh * quotientDen - 2.0 * logTheta_sigma + 6.0 * beta * logTheta_sigma) - logTheta_sigma * (beta - 1.0)) / (x - theta);
            }
            else if (pt1 == ParameterType.Scale && pt2 == ParameterType.Scale)
            {
                return fInDomain(x) * beta * (beta + 1.0 + Xh * quotientDen * (-6.0 * beta - 2.0 + 6.0 * beta * Xh * quotientDen)) / (sigma * sigma);
            }
            else if ((pt1 == ParameterType.Form && pt2 == ParameterType.Scale) || (pt1 == ParameterType.Scale && pt2 == ParameterType.Form))
            {
                return fInDomain(x) * (-2.0 + Xh * quotientDen * (4.0 + 6.0 * logTheta_sigma_beta * (1.0 - Xh * quotientDen)) - logTheta_sigma_beta) / sigma;
            }
            else if (pt1 == ParameterType.Form && pt2 == ParameterType.Form)
            {
                return fInDomain(x) * (2.0 * logTheta_sigma / beta - 4.0 * Xh * quotientDen * logTheta_sigma / beta + logTheta_sigma * logTheta_sigma * (1.0 - 6.0 * Xh * quotientDen + 6.0 * Xh * Xh * quotientDen * quotientDen));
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
            double beta = Parameters[ParameterType.Form].Value;

            double xTheta_sigma = (x - theta) / sigma;
            // h = f/(1 - F) = b*u^(b-1)/((1 + u^b)*scale). Example: u 1, b 1, scale 1 gives 0.5.
            return beta * Math.Pow(xTheta_sigma, beta - 1.0) / (1.0 + Math.Pow(xTheta_sigma, beta)) / sigma;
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
            double beta = Parameters[ParameterType.Form].Value;

            double xTheta_sigma = (x - theta) / sigma;
            // Cumulative hazard H = -ln(1 - F) = ln(1 + u^b), zero at u = 0.
            return Math.Log(1.0 + Math.Pow(xTheta_sigma, beta));
        }
        #endregion Public methods
    }
}
