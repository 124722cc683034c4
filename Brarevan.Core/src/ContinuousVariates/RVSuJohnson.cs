/*
 * Evaluates the Johnson SU distribution by mapping z = (x − shift)/scale through u = form +
 * form2·asinh(z) to a standard normal variable, then builds from u the CDF, the density, and the
 * density's first and second derivatives by x and by the four parameters. Each method reads Shift,
 * Scale, Form and Form2 from Parameters on every call, so a change there takes effect on the next
 * call. Apart from the zero returned for unknown parameters, the derivative methods return
 * fInDomain(x) times a factor built from the shared quantities H, u, dHdz and Rz2, or reuse the x
 * derivatives for shift.
 */
using System;
using Brarevan.Core.Attributes;
using Brarevan.Optimization;
using Brarevan.SpecialFunctionsWrapper;

namespace Brarevan.Core.ContinuousVariates
{
    /// <summary>
    /// Representing Su`s distribution of Johnson.
    /// </summary>
    [StatsObject("NameSuJohnson", "Images/ContinuousVariates/RVSuJohnson.gif")]
    public class RVSuJohnson : RVContinuous
    {
        /// <summary>
        /// Constructor of Johnson Su distribution instance.
        /// </summary>
        /// <param name="shift">shift of distribution</param>
        /// <param name="scale">scale of distribution</param>
        /// <param name="form1">first form parameter of distribution</param>
        /// <param name="form2">second form parameter of distribution</param>
        public RVSuJohnson(double shift, double scale, double form1, double form2)
            :base(shift, scale)
        {
            Name = Properties.Resources.NameSuJohnson;
            // Form and Form2 get separate domain objects with the same inclusive bounds, the
            // library's small and big parameter constants; the Form2 derivatives divide by form2.
            var dForm = new ContinuousDomain(
                new Expression(Constants.SmallParameterValue), BoundType.LeftInclosed,
                new Expression(Constants.BigParameterValue), BoundType.RightInclosed);
            Parameters.Add(ParameterType.Form, new RVParameter(ParameterType.Form, dForm, form1, ""));
            var dForm2 = new ContinuousDomain(
                new Expression(Constants.SmallParameterValue), BoundType.LeftInclosed,
                new Expression(Constants.BigParameterValue), BoundType.RightInclosed);
            Parameters.Add(ParameterType.Form2, new RVParameter(ParameterType.Form2, dForm2, form2, ""));
        }

        /// <summary>
        /// Constructor of Johnson Su distribution instance (0,1,1,1).
        /// </summary>
        public RVSuJohnson()
            :this(0, 1, 1, 1)
        {}

        protected override double FInDomain(double x)
        {
            var form = Parameters[ParameterType.Form].Value;
            var form2 = Parameters[ParameterType.Form2].Value;
            var shift = Parameters[ParameterType.Shift].Value;
            var scale = Parameters[ParameterType.Scale].Value;
            // With the defaults (0, 1, 1, 1) and x = 0, z and u are both 0, Math.Sign(u) is 0 and
            // the result is exactly 0.5.
            var z = (x - shift)/scale;
            // Johnson SU transform: u = γ + δ·asinh(z), written through a log so the result is
            // standard normal.
            var u = form + form2*Math.Log(z + Math.Sqrt(1 + z*z));
            // Normal CDF from the incomplete gamma with a = 1/2, mirrored by the sign of u; this
            // assumes IncGamma is the lower incomplete gamma.
            return 0.5 + 0.5*Math.Sign(u)*SpecialFunctions.IncGamma((0.5*u*u),0.5)/Math.Sqrt(Math.PI);
        }
        /// <summary>
        /// With the defaults and x = 0, u is 0 and the square root is 1, so the result is 1/√(2π) ≈
        /// 0.399.
        /// </summary>
        protected override double  fInDomain(double x)
        {
            var form = Parameters[ParameterType.Form].Value;
            var form2 = Parameters[ParameterType.Form2].Value;
            var shift = Parameters[ParameterType.Shift].Value;
            var scale = Parameters[ParameterType.Scale].Value;
            var z = (x - shift) / scale;
            var u = form + form2 * Math.Log(z + Math.Sqrt(1 + z * z));
            // The square root equals scale·√(1+z²), the Jacobian of the asinh transform.
            return form2 * Math.Exp(-0.5 * u * u) / (Math.Sqrt(2 * Math.PI) * Math.Sqrt((x - shift) * (x - shift) + scale * scale));
        }

        protected override double ddFInDomain(double x)
        {
            var form = Parameters[ParameterType.Form].Value;
            var form2 = Parameters[ParameterType.Form2].Value;
            var shift = Parameters[ParameterType.Shift].Value;
            var scale = Parameters[ParameterType.Scale].Value;
            var z = (x - shift) / scale;
            // Since ln H equals asinh(z), dlnH/dz is dHdz/H, and the bracket below divides it by
            // scale to get a derivative by x.
            var H = z + Math.Sqrt(1 + z * z);
            var u = form + form2 * Math.Log(H);
            // Rz2 equals scale²·(1+z²), the square of the density's denominator root, and its log
            // derivative gives the second term of the bracket.
            var Rz2 = (x - shift) * (x - shift) + scale * scale;
            // ddFInDomain is the derivative of the density with respect to x; -form2·u·(dlnH/dx)
            // comes from the exponent and -(x-shift)/Rz2 from the Jacobian.
            return fInDomain(x)*(-form2*u*(1 + z/Math.Sqrt(1 + z*z))/(H*scale) - (x - shift)/Rz2);
        }

        protected override double dfInDomain(ParameterType pt, double x)
        {
            var form = Parameters[ParameterType.Form].Value;
            var form2 = Parameters[ParameterType.Form2].Value;
            var xShift = x - Parameters[ParameterType.Shift].Value;
            var scale = Parameters[ParameterType.Scale].Value;
            var z = xShift / scale;
            var H = z + Math.Sqrt(1 + z * z);
            var u = form + form2 * Math.Log(H);
            var Rz2 = xShift * xShift + scale * scale;
            var dHdz = 1 + z / Math.Sqrt(1 + z * z);
            // Each case is f times the derivative of ln f by that parameter; z itself depends on
            // scale, which is why the Scale case carries a z·dHdz term.
            switch (pt)
            {
                case (ParameterType.Shift):
                    // The density depends on x - shift only, so the derivative by shift is minus
                    // the derivative by x.
                    return -ddFInDomain(x);
                // With the defaults and x = 0, z is 0, the first term vanishes and the result is
                // −f(0) ≈ −0.399, as the density at the centre is inversely proportional to scale.
                case (ParameterType.Scale):
                    return fInDomain(x) * ((form2 * u * z * dHdz) / (scale * H) - scale / (Rz2));
                case (ParameterType.Form):
                    return -fInDomain(x) * (u);
                case (ParameterType.Form2):
                    // With the defaults and x = 0, ln H is 0 and the result is f(0)/form2, because
                    // at z = 0 the density is proportional to form2.
                    return fInDomain(x) * (1.0 / form2 - u * (Math.Log(H)));
                default:
                    // Parameter types this distribution does not use give zero.
                    return 0;
            }
        }

        protected override double ddfInDomain(double x)
        {
            var form = Parameters[ParameterType.Form].Value;
            var form2 = Parameters[ParameterType.Form2].Value;
            var xShift = x - Parameters[ParameterType.Shift].Value;
            var scale = Parameters[ParameterType.Scale].Value;
            var z = xShift / scale;
            var H = z + Math.Sqrt(1 + z * z);
            var u = form + form2 * Math.Log(H);
            var Rz2 = xShift * xShift + scale * scale;
            var dHdz = 1 + z / Math.Sqrt(1 + z * z);
            // With the defaults and x = 0, z, u and xShift are 0 while H, dHdz and Rz2 are 1, so
            // only −1 from the first term and −1 from the last remain and the value is −2·f(0) ≈
            // −0.798.
            return fInDomain(x) *
                   (-(form2 * form2 * dHdz * dHdz) / (scale * scale * H * H) -
                    (form2 * u * (1 - z * z / (1 + z * z))) / (H * Math.Sqrt(1 + z * z) * scale * scale) +
                    (form2 * u * dHdz * dHdz * (1 + form2 * u)) / (scale * scale * H * H) +
                    ((2 * form2 * u * dHdz * xShift) / (scale * H) + (3 * xShift * xShift) / Rz2 - 1) / Rz2);
        }
        
        /// <summary>
        /// Each mixed pair is accepted in either argument order, so the result does not depend on
        /// the order of pt1 and pt2; the pairs are tested in sequence and the first match returns.
        /// </summary>
        protected override double ddfInDomain(ParameterType pt1, ParameterType pt2, double x)
        {
            var form = Parameters[ParameterType.Form].Value;
            var form2 = Parameters[ParameterType.Form2].Value;
            var xShift = x - Parameters[ParameterType.Shift].Value;
            var scale = Parameters[ParameterType.Scale].Value;
            var z = xShift / scale;
            var H = z + Math.Sqrt(1 + z * z);
            var u = form + form2 * Math.Log(H);
            var Rz2 = xShift * xShift + scale * scale;
            // The power 1.5 comes from differentiating z/√(1+z²) inside dHdz a second time.
            var Rz2Pow1Span5 = Math.Pow(1 + z * z, 1.5);
            var dHdz = 1 + z / Math.Sqrt(1 + z * z);
            if ((pt1 == ParameterType.Shift) && (pt2 == ParameterType.Shift))
            {
                // The density depends only on x − shift, so two derivatives by shift equal two
                // derivatives by x, the two sign flips cancelling.
                return ddfInDomain(x);
            }
            if (((pt1 == ParameterType.Scale) && (pt2 == ParameterType.Shift)) ||
                ((pt1 == ParameterType.Shift) && (pt2 == ParameterType.Scale)))
            {
                return fInDomain(x) *
                       (-(z * form2 * form2*dHdz*dHdz)/(scale*scale*H*H) -
                        (form2*u*(1 - z*z*z/Rz2Pow1Span5 + 2*z/Math.Sqrt(1 + z*z)))/
                        (H*scale*scale) + form2*u*z*dHdz*dHdz/(scale*scale*H*H) +
                        form2*form2*u*u*z*dHdz*dHdz/(scale*scale*H*H) +
                        (form2*u*z*dHdz*xShift)/(scale*H*Rz2) -
                        form2*u*dHdz/(H*Rz2) - (3*scale*xShift)/(Rz2*Rz2));
            }
            if (((pt1 == ParameterType.Shift) && (pt2 == ParameterType.Form)) ||
                ((pt1 == ParameterType.Form) && (pt2 == ParameterType.Shift)))
            {
                return fInDomain(x) * (form2 * dHdz * (1 - u*u)/(H * scale) - u * xShift / Rz2);
            }
            if (((pt1 == ParameterType.Shift) && (pt2 == ParameterType.Form2)) ||
                ((pt1 == ParameterType.Form2) && (pt2 == ParameterType.Shift)))
            {
                return fInDomain(x) * ((2 * u * dHdz + form2 * dHdz * Math.Log(H) * (1 - u * u)) / (H * scale) + xShift * (1.0 / form2 - u * (Math.Log(H))) / Rz2);
            }
            //Scale-Scale
            if ((pt1 == ParameterType.Scale) && (pt2 == ParameterType.Scale))
            {
                // With the defaults and x = 0, only 3·scale²/Rz2² − 1/Rz2 survives, giving 2·f(0)
                // ≈ 0.798, the second derivative of a centre value proportional to 1/scale.
                return fInDomain(x) *
                    (-(form2 * form2 * z * z * dHdz * dHdz) / (H * H * scale * scale) +
                    (form2 * u * z * z * dHdz * dHdz) / (H * H * scale * scale) +
                    (form2 * form2 * u * u * z * z * dHdz * dHdz) / (H * H * scale * scale) -
                    (form2 * u * z * (2- z * z * z /Rz2Pow1Span5 + 3* z/Math.Sqrt(1 + z * z))) / (H * scale * scale) -
                    (2 * form2 * u * z * dHdz) / (H * Rz2) + (3 * scale * scale) / (Rz2 * Rz2) - 1 / Rz2);
            }
            //Scale - Form
            if ((
                (pt1 == ParameterType.Scale)  && 
                (pt2 == ParameterType.Form)) || 
                ((pt1 == ParameterType.Form) && 
                (pt2 == ParameterType.Scale)))
            {
                return fInDomain(x) * (form2 * z * dHdz * (1 - u * u) / (H * scale) + u * scale / Rz2);
            }
            //Scale - Form2
            if ((
                (pt1 == ParameterType.Scale) &&
                (pt2 == ParameterType.Form2)) ||
                ((pt1 == ParameterType.Form2) &&
                (pt2 == ParameterType.Scale)))
            {
                return fInDomain(x) *
                       ((2 * u * z * dHdz + form2 * z * dHdz * Math.Log(H) -
                         form2 * u * u * z * dHdz * Math.Log(H)) / (scale * H) +
                        scale * (-1 / form2 + u * (Math.Log(H))) / Rz2);
            }
            if ((pt1 == ParameterType.Form) && (pt2 == ParameterType.Form))
            {
                // The factor is −1 from the second derivative of ln f by form plus u² from the
                // square of the first derivative.
                return fInDomain(x) * (-1 + u*u);
            }
            // Mixed Form/Form2 case; the checks above catch every pair containing Shift or Scale
            // first.
            if (((pt1 == ParameterType.Form) || (pt2 == ParameterType.Form)) && (pt1 != pt2))
            {
                return fInDomain(x) * (-u/form2 + Math.Log(H)*(-1+u*u));
            }
            if ((pt1 == ParameterType.Form2) && (pt2 == ParameterType.Form2))
            {
                // With the defaults and x = 0, ln H is 0 and the result is 0, as the density there
                // is linear in form2.
                return fInDomain(x) * Math.Log(H) * (-2*u/form2 + Math.Log(H) * (-1 + u * u));
            }
            // Unknown parameter pairs give zero.
            return 0;
        }
    }
}
