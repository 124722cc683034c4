using Brarevan.Core.Attributes;
using Brarevan.Core.Properties;
using System;

namespace Brarevan.Core.ContinuousVariates
{
    /// <summary>
    /// class RVPareto representing the Pareto distribution
    /// domain for shift (resp. scale, form) parameter = real (resp. strictly positive, above 1)
    /// default values of shift, scale and form parameters = 0, 1 and 2 
    /// calculation of the cdf F (resp. density f) at x: FInDomain(x) (resp. fInDomain(x))
    /// calculation of the hazard rate at x: hInDomain(x)
    /// calculation of the cumulative hazard rate at x: HInDomain(x)
    /// </summary>
    [StatsObject("NamePareto", "Images/ContinuousVariates/RVPareto.gif")]
    public class RVPareto : RVContinuous
    {
        //cdf F_\theta with \theta parameter vector
        //F(x) = 1-(1+(x-shift)/scale)^(1-form)
        /// <summary>
        /// constructor: set the shift/scale/form parameters with the specified values
        /// and set the type of the object
        /// </summary>
        public RVPareto(double shift, double scale, double form)
            : base(shift, scale)
        {
            Name = Resources.NamePareto;
            // Form is kept in (1, 100000]; the open lower bound keeps it above 1, since form = 1
            // gives a zero density and a division by zero in the inverse functions.
            var formDomain = new Brarevan.Optimization.ContinuousDomain(new Brarevan.Optimization.Expression(1),
                Brarevan.Optimization.BoundType.Open, new Brarevan.Optimization.Expression(Constants.BigParameterValue), Brarevan.Optimization.BoundType.Closed);
            this.Parameters.Add(ParameterType.Form, new RVParameter(ParameterType.Form, formDomain, form));
            RVParameter pShift = this.Parameters[ParameterType.Shift];
            // The domain starts at the current shift value and is open there, so it moves with the
            // shift parameter and x = shift itself lies outside.
            Domain = new Brarevan.Optimization.ContinuousDomain(new Brarevan.Optimization.Expression(pShift),
                Brarevan.Optimization.BoundType.Open);
            // Shift is marked non-regular because it also sets the domain bound, so the fit cannot
            // treat it like scale and form.
            this.Parameters[ParameterType.Shift].IsRegular = false;
        }
        /// <summary>
        /// constructor: set the shift, scale and form parameters to 0, 1 and 2 (form 1 would give a zero density)
        /// and set the type of the object
        /// </summary>
        public RVPareto()
            : this(0, 1, 2)
        {
        }


        /// <summary>
        /// Calculate the value of the cdf at point x:
        /// assumes the parameters are given such that the domain is [shift,+\infty)
        /// </summary>
        protected override double FInDomain(double x) // c.d.f.
        {
            double shift = this.Parameters[ParameterType.Shift].Value;
            double scale = this.Parameters[ParameterType.Scale].Value;
            double form = this.Parameters[ParameterType.Form].Value;
            // With y = 1 + (x - shift)/scale the survival is y^(1-form); for shift 0, scale 1,
            // form 3 and x = 1, F = 1 - 2^-2 = 0.75.
            return 1 - Math.Pow((1 + (x - shift) / scale), 1 - form);
        }
        //dF/dx(\theta,x) = f_\theta(x) with f_\theta the density function
        //0 if x < shift
        //\frac{form-1}{scale}*(1+\frac{x-shift}{scale})^(-form) if x >= shift
        /// <summary>
        /// Calculate the value of the density function at point x:
        /// assumes the parameters are given such that the domain is [shift,+\infty)
        /// </summary>
        protected override double fInDomain(double x) // p.d.f.
        {
            double shift = this.Parameters[ParameterType.Shift].Value;
            double scale = this.Parameters[ParameterType.Scale].Value;
            double form = this.Parameters[ParameterType.Form].Value;
            // This is the x-derivative of FInDomain; for shift 0, scale 1, form 3 and x = 1 it
            // gives 2 * 2^-3 = 0.25.
            return (form - 1) * Math.Pow((1 + (x - shift) / scale), -form) / scale;
        }

        /// <summary>
        ///  Calculate the value of the inverted cdf at point alpha: 
        ///  assumes the domain is [shift,+\infty)
        /// </summary>
        public override double FInv(double alpha) //Finv is inverted cdf
        {
            double shift = this.Parameters[ParameterType.Shift].Value;
            double scale = this.Parameters[ParameterType.Scale].Value;
            double form = this.Parameters[ParameterType.Form].Value;
            // Solves 1 - y^(1-form) = alpha for x; alpha = 0.75 with shift 0, scale 1, form 3
            // gives 0.25^(-0.5) - 1 = 1.
            return shift + scale * (Math.Pow(1 - alpha, 1 / (1 - form)) - 1);
        }
        /// <summary>
        /// Calculate the value of the inverted survival fonction at point alpha: 
        /// assumes the parameters are given such that the domain is [shift,+\infty)
        /// </summary>
        public override double SInv(double alpha)
        {
            double shift = this.Parameters[ParameterType.Shift].Value;
            double scale = this.Parameters[ParameterType.Scale].Value;
            double form = this.Parameters[ParameterType.Form].Value;
            // Same as FInv with the survival level alpha in place of 1 - alpha.
            return shift + scale * (Math.Pow(alpha, 1 / (1 - form)) - 1);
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
                    derivative = fInDomain(x) * (shift - x) / scale;
                    break;
                case ParameterType.Form:
                    double y = 1 + (x - shift) / scale;
                    // y^(-form) * y equals y^(1-form), the survival, so this is S(x) * ln(y).
                    derivative = Math.Pow(y, -form) * y * Math.Log(y);
                    break;
                default:
                    derivative = 0;
                    break;
            }

            return derivative;
        }
        /// <summary>
        ///  Calculate the derivative 2nd order of the cdf on the domain [shift,+\infty) at point x, 
        ///  with respect to x
        /// </summary>
        protected override double ddFInDomain(double x)
        {
            double form = this.Parameters[ParameterType.Form].Value;
            double shift = this.Parameters[ParameterType.Shift].Value;
            double scale = this.Parameters[ParameterType.Scale].Value;
            double y = 1 + (x - shift) / scale;
            // d/dx of y^(-form) brings the factor -form/(scale*y), which is applied to the
            // density.
            return -fInDomain(x) * form / (scale * y);
        }
        /// <summary>
        /// Calculate the derivative 2nd order of the cdf on the domain [shift,+\infty) at point x, 
        /// with respect to parameter pt1 and pt2
        /// </summary>
        protected override double ddFInDomain(ParameterType pt1, ParameterType pt2, double x)
        {
            double form = this.Parameters[ParameterType.Form].Value;
            double shift = this.Parameters[ParameterType.Shift].Value;
            double scale = this.Parameters[ParameterType.Scale].Value;
            double y = 1 + (x - shift) / scale;
            // F depends on x - shift, so the shift-shift derivative is the second x-derivative.
            if (pt1 == ParameterType.Shift && pt2 == ParameterType.Shift)
            {
                return ddFInDomain(x);
            }
            else if ((pt1 == ParameterType.Shift && pt2 == ParameterType.Scale) ||
                (pt1 == ParameterType.Scale && pt2 == ParameterType.Shift))
            {
                // The pairs (shift, scale) and (scale, shift) share one branch and return the same
                // value.
                return fInDomain(x) * (1 - (y - 1) * form / y) / scale;
            }
            else if ((pt1 == ParameterType.Shift && pt2 == ParameterType.Form) ||
                (pt1 == ParameterType.Form && pt2 == ParameterType.Shift))
            {
                return fInDomain(x) * (Math.Log(y) - 1 / (form - 1));
            }
            else if (pt1 == ParameterType.Scale && pt2 == ParameterType.Scale)
            {
                return fInDomain(x) * (y - 1) * (2 - form * (y - 1) / y) / scale;
            }
            else if ((pt1 == ParameterType.Scale && pt2 == ParameterType.Form) ||
                (pt1 == ParameterType.Form && pt2 == ParameterType.Scale))
            {
                // This divides by form - 1, so form = 1 gives a division by zero.
                return fInDomain(x) * (x - shift) * ((form - 1) * Math.Log(y) - 1) / (scale * (form - 1));
            }
            else if (pt1 == ParameterType.Form && pt2 == ParameterType.Form)
            {
                return -Math.Pow(y, 1 - form) * Math.Pow(Math.Log(y), 2);
            }
            // Any pair not listed, including reversed orders such as (Shift, F), returns 0.
            return 0;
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
            double y = 1 + (x - shift) / scale;
            double derivative;
            switch (pt)
            {
                case ParameterType.Shift:
                    derivative = fInDomain(x) * form / (scale * y);
                    break;
                case ParameterType.Scale:
                    derivative = fInDomain(x) * (-1 + form * (y - 1) / y) / scale;
                    break;
                case ParameterType.Form:
                    // The density is (form-1)/scale * y^(-form), so the product rule gives
                    // y^(-form)/scale * (1 - (form-1) ln y).
                    derivative = Math.Pow(y, -form) * (1 - (form - 1) * Math.Log(y)) / scale;
                    break;
                default:
                    derivative = 0;
                    break;
            }

            return derivative;
        }
        /// <summary>
        /// Calculate the derivative 2nd order of the pdf on the domain [shift,+\infty) at point x, 
        /// with respect to x
        /// </summary>
        protected override double ddfInDomain(double x)
        {
            double form = this.Parameters[ParameterType.Form].Value;
            double shift = this.Parameters[ParameterType.Shift].Value;
            double scale = this.Parameters[ParameterType.Scale].Value;
            double y = 1 + (x - shift) / scale;
            // Second x-derivative of y^(-form) gives form*(form+1)/(scale*y)^2 times the density.
            return fInDomain(x) * form * (form + 1) / (scale * scale * y * y);
        }

        /// <summary>
        /// Calculate the derivative 2nd order of the pdf on the domain [shift,+\infty) at point x, 
        /// with respect to parameter pt1 and pt2
        /// </summary>
        protected override double ddfInDomain(ParameterType pt1, ParameterType pt2, double x)
        {
            double form = this.Parameters[ParameterType.Form].Value;
            double shift = this.Parameters[ParameterType.Shift].Value;
            double scale = this.Parameters[ParameterType.Scale].Value;
            double y = 1 + (x - shift) / scale;
            if (pt1 == ParameterType.Shift && pt2 == ParameterType.Shift)
            {
                return fInDomain(x) * form * (form + 1) / (scale * scale * y * y);
            }
            else if ((pt1 == ParameterType.Shift && pt2 == ParameterType.Scale) ||
                (pt1 == ParameterType.Scale && pt2 == ParameterType.Shift))
            {
                double factor = form * (y - 1) * (form + 1) / (scale * scale * y * y);
                // The first term is the d/dx of the density's shift derivative, and the second
                // comes from the d/dx of its 1/y factor.
                return fInDomain(x) * factor - 2 * fInDomain(x) * form / (scale * scale * y);
            }
            else if ((pt1 == ParameterType.Shift && pt2 == ParameterType.Form) ||
                (pt1 == ParameterType.Form && pt2 == ParameterType.Shift))
            {
                return fInDomain(x) * (1 - form * Math.Log(y)) / (scale * y) + form * Math.Pow(y, -form) / (scale * scale * y);
            }
            else if (pt1 == ParameterType.Scale && pt2 == ParameterType.Scale)
            {
                double factor = form * form * (y - 1) * (y - 1) / (y * y) - 4 * form * (y - 1) / y;
                return fInDomain(x) * (factor + form * (y - 1) * (y - 1) / (y * y) + 2) / (scale * scale);
            }
            else if ((pt1 == ParameterType.Scale && pt2 == ParameterType.Form) ||
                (pt1 == ParameterType.Form && pt2 == ParameterType.Scale))
            {
                double factor = 2 * (shift - x) * (form - 1) + scale + Math.Log(y) * ((x - shift) * form * (form - 2) - scale * (form - 1) + x - shift);
                // scale + x - shift equals scale * y, and the divisor form - 1 makes this branch
                // fail at form = 1.
                return -fInDomain(x) * factor / ((scale + x - shift) * (form - 1) * scale);
            }
            else if (pt1 == ParameterType.Form && pt2 == ParameterType.Form)
            {
                return Math.Pow(y, -form) * Math.Log(y) * ((form - 1) * Math.Log(y) - 2) / scale;
            }

            // Pairs not listed above fall through to 0.
            return 0;
        }

        /// <summary>
        /// Calculate the value of the hazard rate at point x
        /// </summary>
        protected override double hInDomain(double x)
        {
            double form = this.Parameters[ParameterType.Form].Value;
            double shift = this.Parameters[ParameterType.Shift].Value;
            double scale = this.Parameters[ParameterType.Scale].Value;
            // This is f/S, which reduces to (form-1)/(scale*y), so the hazard falls as x grows.
            return (form - 1) / (scale + x - shift);
        }
        /// <summary>
        /// Calculate the value of the cumulative hazard fonction at point x
        /// </summary>
        protected override double HInDomain(double x)
        {
            double form = this.Parameters[ParameterType.Form].Value;
            double shift = this.Parameters[ParameterType.Shift].Value;
            double scale = this.Parameters[ParameterType.Scale].Value;
            // This equals -ln S(x), which is 0 at x = shift.
            return (-1 + form) * Math.Log(1 + (x - shift) / scale);
        }


        /// <summary>
        /// Calculate the derivative 1st order of the hazard rate on the domain [shift,+\infty) at point x, 
        /// with respect to parameter pt
        /// </summary>
        protected override double dhInDomain(ParameterType pt, double x)
        {
            double shift = this.Parameters[ParameterType.Shift].Value;
            double scale = this.Parameters[ParameterType.Scale].Value;
            double derivative;
            switch (pt)
            {
                case ParameterType.Shift:
                    derivative = hInDomain(x) / (scale + x - shift);
                    break;
                case ParameterType.Scale:
                    double y = 1 + (x - shift) / scale;
                    derivative = hInDomain(x) * ((y - 1) / y - 1) / scale;
                    break;
                case ParameterType.Form:
                    // The hazard is linear in form - 1, so its form derivative is 1/(scale*y).
                    derivative = 1 / (scale + x - shift);
                    break;
                default:
                    derivative = 0;
                    break;
            }

            return derivative;
        }
        /// <summary>
        /// Calculate the derivative 2nd order of the hazard rate on the domain [shift,+\infty) at point x, 
        /// with respect to parameter pt1 and pt2
        /// </summary>
        protected override double ddhInDomain(ParameterType pt1, ParameterType pt2, double x)
        {
            double shift = this.Parameters[ParameterType.Shift].Value;
            double scale = this.Parameters[ParameterType.Scale].Value;
            double y = 1 + (x - shift) / scale;
            if (pt1 == ParameterType.Shift && pt2 == ParameterType.Shift)
            {
                return 2 * hInDomain(x) / (scale * scale * y * y);
            }
            else if ((pt1 == ParameterType.Shift && pt2 == ParameterType.Scale) ||
                (pt1 == ParameterType.Scale && pt2 == ParameterType.Shift))
            {
                return 2 * hInDomain(x) * (-1 + (y - 1) / y) / (scale * scale * y);
            }
            else if ((pt1 == ParameterType.Shift && pt2 == ParameterType.Form) ||
                (pt1 == ParameterType.Form && pt2 == ParameterType.Shift))
            {
                return 1 / (scale * scale * y * y);
            }
            else if (pt1 == ParameterType.Scale && pt2 == ParameterType.Scale)
            {
                return 2 * hInDomain(x) * (1 - (y - 1) / y) * (1 - (y - 1) / y) / (scale * scale);
            }
            else if ((pt1 == ParameterType.Scale && pt2 == ParameterType.Form) ||
                (pt1 == ParameterType.Form && pt2 == ParameterType.Scale))
            {
                return (-1 + (y - 1) / y) / (scale * (scale + x - shift));
            }
            else if (pt1 == ParameterType.Form && pt2 == ParameterType.Form)
            {
                // The hazard is linear in form, so its second form derivative is 0.
                return 0;
            }

            return 0;
        }
        /// <summary>
        /// Calculate the derivative 1st order of the cumulative hazard fonction on the domain [shift,+\infty) at point x, 
        /// with respect to parameter pt
        /// </summary>
        protected override double dHInDomain(ParameterType pt, double x)
        {
            double shift = this.Parameters[ParameterType.Shift].Value;
            double scale = this.Parameters[ParameterType.Scale].Value;
            double y = 1 + (x - shift) / scale;
            double derivative;
            switch (pt)
            {
                case ParameterType.Shift:
                    derivative = -hInDomain(x);
                    break;
                case ParameterType.Scale:
                    derivative = -hInDomain(x) * (x - shift) / scale;
                    break;
                case ParameterType.Form:
                    derivative = Math.Log(y);
                    break;
                default:
                    derivative = 0;
                    break;
            }

            return derivative;
        }
        /// <summary>
        /// Calculate the derivative 2nd order of the cumulative hazard fonction on the domain [shift,+\infty) at point x, 
        /// with respect to parameter pt1 and pt2
        /// </summary>
        protected override double ddHInDomain(ParameterType pt1, ParameterType pt2, double x)
        {
            double shift = this.Parameters[ParameterType.Shift].Value;
            double scale = this.Parameters[ParameterType.Scale].Value;
            double y = 1 + (x - shift) / scale;
            if (pt1 == ParameterType.Shift && pt2 == ParameterType.Shift)
            {
                return -hInDomain(x) / (scale + x - shift);
            }
            else if ((pt1 == ParameterType.Shift && pt2 == ParameterType.Scale) ||
                (pt1 == ParameterType.Scale && pt2 == ParameterType.Shift))
            {
                return hInDomain(x) * (1 - (y - 1) / y) / scale;
            }
            else if ((pt1 == ParameterType.Shift && pt2 == ParameterType.Form) ||
                (pt1 == ParameterType.Form && pt2 == ParameterType.Shift))
            {
                // shift - scale - x equals -scale*y, so this is -1/(scale*y).
                return 1 / (shift - scale - x);
            }
            else if (pt1 == ParameterType.Scale && pt2 == ParameterType.Scale)
            {
                return hInDomain(x) * (y - 1) * (2 - (y - 1) / y) / scale;
            }
            else if ((pt1 == ParameterType.Scale && pt2 == ParameterType.Form) ||
                (pt1 == ParameterType.Form && pt2 == ParameterType.Scale))
            {
                return -(y - 1) / (scale + x - shift);
            }
            else if (pt1 == ParameterType.Form && pt2 == ParameterType.Form)
            {
                return 0;
            }
            // Pairs not listed above fall through to 0.
            return 0;
        }
    }
}
