using Brarevan.Core.Attributes;
using System;
using Brarevan.LinearAlgebra;
using Brarevan.Core.Properties;
using Brarevan.SpecialFunctionsWrapper;

namespace Brarevan.Core.ContinuousVariates
{
    public class RVBirnbaumSaunders : RVContinuous
    {

        //cdf F_\theta with \theta parameter vector
        //F(x) = \Phi(\frac{1}{form}*(sqrt((x-shift)/scale)-sqrt(scale/(x-shift))) with Phi the cdf N(0,1)
        /// <summary>
        /// constructor: set the shift/scale/form parameters with the specified values
        /// and set the type of the object
        /// </summary>
        public RVBirnbaumSaunders(double shift, double scale, double form)
            : base(shift, scale)
        {
            Name = Resources.NameBirnbaumSaunders;
            // Form is kept in (1e-5, 100000].
            var formDomain = new Brarevan.Optimization.ContinuousDomain(new Brarevan.Optimization.Expression(Constants.SmallParameterValue),
                Brarevan.Optimization.BoundType.Open, new Brarevan.Optimization.Expression(Constants.BigParameterValue), Brarevan.Optimization.BoundType.Closed);
            this.Parameters.Add(ParameterType.Form, new RVParameter(ParameterType.Form, formDomain, form));
            RVParameter pShift = this.Parameters[ParameterType.Shift];
            // The domain begins at the shift value and is open there, because y = 0 would make 1/y
            // infinite.
            Domain = new Brarevan.Optimization.ContinuousDomain(new Brarevan.Optimization.Expression(pShift),
                Brarevan.Optimization.BoundType.Open);
            // Shift is marked non-regular because it is also the domain bound.
            this.Parameters[ParameterType.Shift].IsRegular = false;
        }
        /// <summary>
        /// constructor: set the shift, scale and form parameters to 0, 1 and 1
        /// and set the type of the object
        /// </summary>
        public RVBirnbaumSaunders()
            : this(0, 1, 1)
        {
        }

        /// <summary>
        /// Calculate the value of the cdf at point x:
        /// assumes the parameters are given such that the domain is [shift,+\infty)
        /// </summary>
        protected override double FInDomain(double x) // c.d.f.
        {
            double form = this.Parameters[ParameterType.Form].Value;
            double shift = this.Parameters[ParameterType.Shift].Value;
            double scale = this.Parameters[ParameterType.Scale].Value;
            double y = (x - shift) / scale;
            double z = (Math.Sqrt(y) - Math.Sqrt(1 / y)) / form;
            // Phi(z) = 0.5 + 0.5 * sign(z) * P(1/2, z^2/2), assuming IncGamma returns the lower
            // incomplete gamma divided by Gamma(1/2) = sqrt(pi) itself; at y = 1, z = 0 and F =
            // 0.5.
            return .5 + .5 * Math.Sign(z) * SpecialFunctions.IncGamma(.5 * z * z, .5) / Math.Sqrt(Math.PI);
        }

        //dF/dx(\theta,x) = f_\theta(x) with f_\theta the density function
        //0 if x < shift
        //\frac{1}{2*scale*form*\sqrt{2\pi}}*\exp(-\frac{(y+1/y)-2}{2*form^2})*\sqrt{1/y}*(1+1/y) if x >= shift
        /// <summary>
        /// Calculate the value of the density function at point x:
        /// assumes the parameters are given such that the domain is [shift,+\infty)
        /// </summary>
        protected override double fInDomain(double x) // p.d.f.
        {
            double form = this.Parameters[ParameterType.Form].Value;
            double shift = this.Parameters[ParameterType.Shift].Value;
            double scale = this.Parameters[ParameterType.Scale].Value;
            double y = (x - shift) / scale;
            // At y = 1 with scale 1 and form 1 this gives e^0 * 1 * 2 / sqrt(2pi) / 2 =
            // 1/sqrt(2pi), about 0.399.
            return Math.Exp(-(y + 1 / y - 2) / (2 * Math.Pow(form, 2))) * Math.Sqrt(1 / y) * (1 + 1 / y) / Math.Sqrt(2 * Math.PI) / (2 * scale * form);
        }

        /// <summary>
        /// Calculate the derivative 1st order of the cdf on the domain [shift,+\infty) at point x, 
        /// with respect to parameter pt
        /// </summary>
        protected override double dFInDomain(ParameterType pt, double x)
        {
            double form = this.Parameters[ParameterType.Form].Value;
            double shift = this.Parameters[ParameterType.Shift].Value;
            double scale = this.Parameters[ParameterType.Scale].Value;
            double derivative;
            switch (pt)
            {
                case ParameterType.Shift:
                    derivative = -fInDomain(x);
                    break;
                case ParameterType.Scale:
                    // By the change of variable y = (x - shift)/scale, dF/dscale = -f(x) * (x -
                    // shift)/scale.
                    derivative = -fInDomain(x) * ((x - shift) / scale);
                    break;
                case ParameterType.Form:
                    double y = (x - shift) / scale;
                    // This is phi(z) * dz/dform with dz/dform = -z/form.
                    derivative = -Math.Exp(-(y + 1 / y - 2) / (2 * Math.Pow(form, 2))) * (Math.Sqrt(y) - Math.Sqrt(1 / y)) / Math.Sqrt(2 * Math.PI) / (Math.Pow(form, 2));
                    break;
                default:
                    derivative = 0;
                    break;
            }
            return derivative;
        }

        /// <summary>
        /// Calculate the derivative 1st order of the pdf on the domain [shift,+\infty) at point x, 
        /// with respect to parameter pt
        /// </summary>
        protected override double dfInDomain(ParameterType pt, double x)
        {
            double form = this.Parameters[ParameterType.Form].Value;
            double shift = this.Parameters[ParameterType.Shift].Value;
            double scale = this.Parameters[ParameterType.Scale].Value;
            double y = (x - shift) / scale;
            double derivative;
            switch (pt)
            {
                case ParameterType.Shift:
                    // The first term comes from the derivative of the exponent and the square
                    // root, and the second from the 1/y inside (1 + 1/y).
                    derivative = fInDomain(x) * (Math.Pow(form, 2) - 1 / y + y) / (2 * scale * Math.Pow(form, 2) * y) + Math.Exp(-(y + 1 / y - 2) / (2 * Math.Pow(form, 2))) * Math.Sqrt(1 / y) * (1 / y / Math.Sqrt(2 * Math.PI) / (2 * scale * form) / scale / y);
                    break;
                case ParameterType.Scale:
                    derivative = fInDomain(x) * (-Math.Pow(form, 2) - 1 / y + y) / (2 * scale * Math.Pow(form, 2)) + Math.Exp(-(y + 1 / y - 2) / (2 * Math.Pow(form, 2))) * Math.Sqrt(1 / y) * (1 / y / Math.Sqrt(2 * Math.PI) / (2 * scale * form) / scale);
                    break;
                case ParameterType.Form:
                    // Only the exponent and the 1/form factor depend on form.
                    derivative = fInDomain(x) * ((y + 1 / y - 2) / Math.Pow(form, 3) - 1 / form);
                    break;
                default:
                    derivative = 0;
                    break;
            }

            return derivative;
        }
    }
}
