/*
 * Models a four-parameter lifetime law for x above shift. Its survival is S = exp(1 − (1 +
 * t)^(1/form2)), with t = ((x − shift)/scale)^form1. The constructor adds the two form parameters
 * to the shift and scale held by the base class, and ties the support to shift. Every method reads
 * the parameter values again on each call, and they all share t. Many derivatives are written as a
 * multiple of fInDomain or hInDomain, so those two must stay consistent with FInDomain and
 * HInDomain. With the defaults (0, 1, 1, 1) the law is the unit-rate exponential, F(x) = 1 −
 * e^(−x).
 */
using System;
using Brarevan.Core.Attributes;
using Brarevan.Core.Properties;
using Brarevan.Optimization;

namespace Brarevan.Core.ContinuousVariates
{
    /// <summary>
    /// form2 enters only as the outer power 1/form2. With form2 = 1, F = 1 − exp(−t), the shifted
    /// Weibull.
    /// </summary>
    [FailureDistribution("Images/ContinuousVariates/RVOWeibullForModels.gif")]
    [StatsObject("NameOWeibull", "Images/ContinuousVariates/RVOWeibull.gif")]
    public class RVOWeibull : RVContinuous
    {
        /// <summary>
        /// shift and scale go to the base class. form1 and form2 are registered under Form and
        /// Form2 with open domains: from SmallParameterValue up to BigParameterValue for form1, and
        /// up to 100 for form2.
        /// </summary>
        public RVOWeibull(double shift, double scale, double form1, double form2) : base(shift, scale)
        {
            Name = Resources.NameOWeibull;
            var formDomain = new ContinuousDomain(new Expression(Constants.SmallParameterValue), BoundType.OpenMinus, new Expression(Constants.BigParameterValue), BoundType.OpenPlus);
            Parameters.Add(ParameterType.Form, new RVParameter(ParameterType.Form, formDomain, form1, ""));

            // The cap of 100 also bounds the power (1 − ln(1 − alpha))^form2 that FInv computes.
            var form2Domain = new ContinuousDomain(new Expression(Constants.SmallParameterValue), BoundType.OpenMinus, new Expression(1e+2), BoundType.OpenPlus);
            Parameters.Add(ParameterType.Form2, new RVParameter(ParameterType.Form2, form2Domain, form2, ""));

            // The support is (shift, ∞), open at shift. Its bound is built from the Shift
            // parameter object rather than from a copied number.
            Domain = new ContinuousDomain(new Expression(Parameters[ParameterType.Shift]), BoundType.OpenMinus);
            Parameters[ParameterType.Shift].IsRegular = false;
        }

        /// <summary>
        /// Shift 0, scale 1 and both forms 1 give the unit-rate exponential.
        /// </summary>
        public RVOWeibull() : this(0, 1, 1, 1) { }

        protected override double FInDomain(double x)
        {
            var shift = Parameters[ParameterType.Shift].Value;
            var scale = Parameters[ParameterType.Scale].Value;
            var form1 = Parameters[ParameterType.Form].Value;
            var form2 = Parameters[ParameterType.Form2].Value;

            // Inside the domain x > shift, so t > 0 and (1 + t)^(1/form2) > 1, which keeps F
            // strictly between 0 and 1.
            var k = Math.Pow((x - shift) / scale, form1);

            // Example: with form2 = 2 and t = 3, (1 + 3)^(1/2) = 2, so F = 1 − e^(−1) ≈ 0.632.
            return 1 - Math.Exp(1 - Math.Pow(1 + k, 1 / form2));
        }

        /// <summary>
        /// The density is the hazard times the survival, the same product hInDomain and S give
        /// separately. Here k holds 1 + t, not t as in FInDomain.
        /// </summary>
        protected override double fInDomain(double x)
        {
            var shift = Parameters[ParameterType.Shift].Value;
            var scale = Parameters[ParameterType.Scale].Value;
            var form1 = Parameters[ParameterType.Form].Value;
            var form2 = Parameters[ParameterType.Form2].Value;

            var k = 1 + Math.Pow((x - shift) / scale, form1);

            return form1 * Math.Pow((x - shift) / scale, form1) * Math.Pow(k, 1 / form2 - 1) * Math.Exp(1 - Math.Pow(k, 1 / form2)) / (form2 * (x - shift));
        }

        /// <summary>
        /// Inverts F in closed form. Setting 1 − alpha = exp(1 − (1 + t)^(1/form2)) gives t = (1 −
        /// ln(1 − alpha))^form2 − 1, then x = shift + scale·t^(1/form1). With the defaults, alpha =
        /// 0.5 gives ln 2 ≈ 0.693. alpha = 0 gives shift, and alpha = 1 gives infinity.
        /// </summary>
        public override double FInv(double alpha)
        {
            var shift = Parameters[ParameterType.Shift].Value;
            var scale = Parameters[ParameterType.Scale].Value;
            var form1 = Parameters[ParameterType.Form].Value;
            var form2 = Parameters[ParameterType.Form2].Value;

            return scale * Math.Pow(Math.Pow(-Math.Log(1 - alpha) + 1, form2) - 1, 1 / form1) + shift;
        }

        /// <summary>
        /// Same inversion, with alpha read as a survival probability. So SInv(alpha) matches FInv(1
        /// − alpha) up to rounding.
        /// </summary>
        public override double SInv(double alpha)
        {
            var shift = Parameters[ParameterType.Shift].Value;
            var scale = Parameters[ParameterType.Scale].Value;
            var form1 = Parameters[ParameterType.Form].Value;
            var form2 = Parameters[ParameterType.Form2].Value;

            return scale * Math.Pow(Math.Pow(-Math.Log(alpha) + 1, form2) - 1, 1 / form1) + shift;
        }

        /// <summary>
        /// F depends on x and shift only through x − shift, and on scale through (x − shift)/scale.
        /// So the Shift and Scale derivatives are the density times −1 and times −(x −
        /// shift)/scale. For form1, dt/dform1 = t·ln((x − shift)/scale), which becomes the density
        /// times (x − shift)·ln((x − shift)/scale)/form1.
        /// </summary>
        protected override double dFInDomain(ParameterType pt, double x)
        {
            var shift = Parameters[ParameterType.Shift].Value;
            var scale = Parameters[ParameterType.Scale].Value;
            var form1 = Parameters[ParameterType.Form].Value;
            var form2 = Parameters[ParameterType.Form2].Value;

            switch (pt)
            {
                case ParameterType.Shift:
                    return -fInDomain(x);

                case ParameterType.Scale:
                    return fInDomain(x) * (shift - x) / scale;

                case ParameterType.Form:
                    return fInDomain(x) * (x - shift) * Math.Log((x - shift) / scale) / form1;

                // In the density, t/(x − shift) cancels against scale^form1/(x − shift)^(form1 −
                // 1). That leaves −S·(1 + t)^(1/form2)·ln(1 + t)/form2², with k = 1 + t.
                case ParameterType.Form2:
                    var k = 1 + Math.Pow((x - shift) / scale, form1);
                    return -fInDomain(x) * k * Math.Pow(scale, form1) * Math.Log(k) / (form1 * form2 * Math.Pow(x - shift, form1 - 1));
            }

            // Parameter types not handled above contribute 0.
            return 0;
        }

        /// <summary>
        /// Computes the slope of the density in x as f·(h′/h − h). The bracket expands h′/h − h
        /// over (1 + t)², with t1 = t. Because F depends on x − shift, this is also the second
        /// Shift derivative of F, which is why the pair overload delegates here.
        /// </summary>
        protected override double ddFInDomain(double x)
        {
            var scale = Parameters[ParameterType.Scale].Value;
            var xShift = x - Parameters[ParameterType.Shift].Value;
            var form1 = Parameters[ParameterType.Form].Value;
            var form2 = Parameters[ParameterType.Form2].Value;
            var t1 = Math.Pow(xShift / scale, form1);
            var t2 = t1 * t1;
            return fInDomain(x) / xShift * (form1 * ((t1 + t2) * (1 - Math.Pow(1 + t1, 1 / form2)) + form2 + t1 * form2) / (form2 * (1 + 2 * t1 + t2)) - 1);
        }

        /// <summary>
        /// Each mixed pair is matched in either order, so the result is symmetric in pt1 and pt2.
        /// Every case is written as fInDomain times a correction built from t1 = t.
        /// </summary>
        protected override double ddFInDomain(ParameterType pt1, ParameterType pt2, double x)
        {
            var scale = Parameters[ParameterType.Scale].Value;
            var xShift = x - Parameters[ParameterType.Shift].Value;
            var form1 = Parameters[ParameterType.Form].Value;
            var form2 = Parameters[ParameterType.Form2].Value;
            var t1 = Math.Pow(xShift / scale, form1);
            // lnK = ln((x − shift)/scale) = ln t / form1. It comes from differentiating t with
            // respect to form1.
            var lnK = Math.Log(xShift / scale);

            if (pt1 == ParameterType.Shift && pt2 == ParameterType.Shift)
            {
                return ddFInDomain(x);
            }
            if (pt1 == ParameterType.Shift && pt2 == ParameterType.Scale || pt1 == ParameterType.Scale && pt2 == ParameterType.Shift)
            {
                return fInDomain(x) * form1 * (t1 / (form2 * (1 + t1)) + 1 - t1 / (t1 + 1) - t1 * Math.Pow(1 + t1, 1 / form2 - 1) / form2) / scale;
            }
            if (pt1 == ParameterType.Shift && pt2 == ParameterType.Form || pt1 == ParameterType.Form && pt2 == ParameterType.Shift)
            {
                return fInDomain(x) * (-1 / form1 + lnK * (-t1 / (form2 * (1 + t1)) - 1 + t1 / (t1 + 1) + t1 * Math.Pow(1 + t1, 1 / form2 - 1) / form2));
            }
            if (pt1 == ParameterType.Shift && pt2 == ParameterType.Form2 || pt1 == ParameterType.Form2 && pt2 == ParameterType.Shift)
            {
                return fInDomain(x) * (1 + Math.Log(1 + t1) * (1 - Math.Pow(1 + t1, 1 / form2)) / form2) / form2;
            }
            if (pt1 == ParameterType.Scale && pt2 == ParameterType.Scale)
            {
                return fInDomain(x) * xShift * (1 + form1 + form1 * t1 * (1 / form2 - 1 - Math.Pow(1 + t1, 1 / form2) / form2) / (1 + t1)) / (scale * scale);
            }
            if (pt1 == ParameterType.Scale && pt2 == ParameterType.Form || pt1 == ParameterType.Form && pt2 == ParameterType.Scale)
            {
                return fInDomain(x) * xShift * (-1 / form1 + lnK * (-t1 / (form2 * (1 + t1)) - 1 + t1 / (t1 + 1) + t1 * Math.Pow(1 + t1, 1 / form2) / (form2 * (1 + t1)))) / scale;
            }
            if (pt1 == ParameterType.Scale && pt2 == ParameterType.Form2 || pt1 == ParameterType.Form2 && pt2 == ParameterType.Scale)
            {
                return fInDomain(x) * xShift * (1 + Math.Log(1 + t1) * (1 - Math.Pow(1 + t1, 1 / form2)) / form2) / (form2 * scale);
            }
            if (pt1 == ParameterType.Form && pt2 == ParameterType.Form)
            {
                var factor = fInDomain(x) * xShift * Math.Log(xShift / scale) * Math.Log(xShift / scale);
                return factor * (1 + t1 * (1 / (form2 * (1 + t1)) - 1 / (t1 + 1) - Math.Pow(1 + t1, 1 / form2 - 1) / form2)) / form1;
            }
            if (pt1 == ParameterType.Form && pt2 == ParameterType.Form2 || pt1 == ParameterType.Form2 && pt2 == ParameterType.Form)
            {
                return fInDomain(x) * xShift * Math.Log(xShift / scale) * (-1 + Math.Log(1 + t1) * (-1 + Math.Pow(1 + t1, 1 / form2)) / form2) / (form1 * form2);
            }
            // The division by t1 below is defined inside the domain, where t1 = t > 0.
            if (pt1 == ParameterType.Form2 && pt2 == ParameterType.Form2)
            {
                var ln = Math.Log(1 + t1);
                return fInDomain(x) * xShift * ln * (ln * (1 + t1) / form2 + 2 * (1 + t1) - ln * Math.Pow(1 + t1, 1 / form2) * (1 + t1) / form2) / (t1 * form1 * form2 * form2);
            }

            // Pairs not listed, including types this class does not register, give 0.
            return 0;
        }

        /// <summary>
        /// The hazard is f/S, the x-derivative of HInDomain. Example: with form1 = form2 = 1, h =
        /// t/(x − shift) = 1/scale, a constant rate.
        /// </summary>
        protected override double hInDomain(double x)
        {
            var scale = Parameters[ParameterType.Scale].Value;
            var xShift = x - Parameters[ParameterType.Shift].Value;
            var form1 = Parameters[ParameterType.Form].Value;
            var form2 = Parameters[ParameterType.Form2].Value;
            var t1 = Math.Pow(xShift / scale, form1);
            return form1 * t1 * Math.Pow(1 + t1, 1 / form2 - 1) / (form2 * xShift);
        }

        /// <summary>
        /// The cumulative hazard is −ln S, so F = 1 − exp(−H). It tends to 0 as x approaches shift.
        /// </summary>
        protected override double HInDomain(double x)
        {
            var scale = Parameters[ParameterType.Scale].Value;
            var xShift = x - Parameters[ParameterType.Shift].Value;
            var form1 = Parameters[ParameterType.Form].Value;
            var form2 = Parameters[ParameterType.Form2].Value;
            var k = Math.Pow(xShift / scale, form1);
            return -1 + Math.Pow(1 + k, 1 / form2);
        }

        /// <summary>
        /// Each case is hInDomain times the derivative of ln h. Here t1 is 1 + t, and t2 = (1/form2
        /// − 1)·t/(1 + t) is how fast ln((1 + t)^(1/form2 − 1)) changes with ln t. With form2 = 1,
        /// t2 is 0 and the terms reduce to those of the plain Weibull hazard.
        /// </summary>
        protected override double dhInDomain(ParameterType pt, double x)
        {
            var scale = Parameters[ParameterType.Scale].Value;
            var xShift = x - Parameters[ParameterType.Shift].Value;
            var form1 = Parameters[ParameterType.Form].Value;
            var form2 = Parameters[ParameterType.Form2].Value;
            var t1 = 1 + Math.Pow(xShift / scale, form1);
            var t2 = (1 / form2 - 1) * (t1 - 1) / t1;

            switch (pt)
            {
                case ParameterType.Shift:
                    // Shifting moves x − shift the other way, so this is −(x − shift)·h′/h, with
                    // h′/h = (form1 − 1 + form1·t2)/(x − shift).
                    return hInDomain(x) * (1 - form1 - form1 * t2) / xShift;

                case ParameterType.Scale:
                    return -hInDomain(x) * form1 * (1 + t2) / scale;

                case ParameterType.Form:
                    // Math.Log(t1 − 1) is ln t = form1·ln((x − shift)/scale). So dividing the
                    // bracket by form1 leaves 1/form1 + (1 + t2)·ln((x − shift)/scale).
                    return hInDomain(x) * (1 + Math.Log(t1 - 1) + t2 * Math.Log(t1 - 1)) / form1;

                case ParameterType.Form2:
                    return -hInDomain(x) * (1 + Math.Log(t1) / form2) / form2;
            }

            return 0;
        }

        /// <summary>
        /// Second parameter derivatives of the hazard, each written as hInDomain times a bracket in
        /// t1 = 1 + t and t2 as in dhInDomain. Mixed pairs match in either order.
        /// </summary>
        protected override double ddhInDomain(ParameterType pt1, ParameterType pt2, double x)
        {
            var scale = Parameters[ParameterType.Scale].Value;
            var xShift = x - Parameters[ParameterType.Shift].Value;
            var form1 = Parameters[ParameterType.Form].Value;
            var form2 = Parameters[ParameterType.Form2].Value;
            var t1 = 1 + Math.Pow(xShift / scale, form1);
            var t2 = (1 / form2 - 1) * (t1 - 1) / t1;

            if (pt1 == ParameterType.Shift && pt2 == ParameterType.Shift)
            {
                return hInDomain(x) * (form1 * form1 - 3 * form1 + t2 * (3 * form1 * form1 + form1 * form1 * t2 - 3 * form1 - form1 * form1 * (t1 - 1) / t1) + 2) / (xShift * xShift);
            }
            if (pt1 == ParameterType.Scale && pt2 == ParameterType.Shift || pt1 == ParameterType.Shift && pt2 == ParameterType.Scale)
            {
                return  hInDomain(x) * form1 * (-1 + form1 + t2 * (3 * form1 + form1 * t2 - form1 * (t1 - 1) / t1 - 1)) / (scale * xShift);
            }
            if (pt1 == ParameterType.Form && pt2 == ParameterType.Shift || pt1 == ParameterType.Shift && pt2 == ParameterType.Form)
            {
                return hInDomain(x) * (-2 - 2 * t2 + 1 / form1 + Math.Log(t1 - 1) * (-1 - 3 * t2 - t2 * t2 + t2 * (t1 - 1) / t1) + Math.Log(xShift / scale) * (1 + t2)) / (xShift);
            }
            if (pt1 == ParameterType.Form2 && pt2 == ParameterType.Shift || pt1 == ParameterType.Shift && pt2 == ParameterType.Form2)
            {
                return hInDomain(x) * (-1 + form1 + form1 * t2 + form1 * (t1 - 1) / t1 / form2 + Math.Log(t1) * (form1 + form1 * t2 - 1) / form2) / (form2 * xShift);
            }
            if (pt1 == ParameterType.Scale && pt2 == ParameterType.Scale)
            {
                return hInDomain(x) * form1 * (1 + form1 + t2 * (3 * form1 + form1 * t2 + 1) - form1 * t2 * (t1 - 1) / t1) / (scale * scale);
            }
            if (pt1 == ParameterType.Form && pt2 == ParameterType.Scale || pt1 == ParameterType.Scale && pt2 == ParameterType.Form)
            {
                return hInDomain(x) * (-2 - 2 * t2 + Math.Log(t1 - 1) * (-1 - 3 * t2 - t2 * t2 + t2 * (t1 - 1) / t1)) / scale;
            }
            if (pt1 == ParameterType.Form2 && pt2 == ParameterType.Scale || pt1 == ParameterType.Scale && pt2 == ParameterType.Form2)
            {
                return hInDomain(x) * form1 * (1 + t2 + (t1 - 1) / t1 / form2 + Math.Log(t1) * (1 + t2) / form2) / (form2 * scale);
            }
            if (pt1 == ParameterType.Form && pt2 == ParameterType.Form)
            {
                var factor = Math.Log(xShift / scale) * (1 + 3 * t2 + t2 * t2 - t2 * (t1 - 1) / t1) + 2 / form1 + 2 * t2 / form1;
                return hInDomain(x) * Math.Log(xShift / scale) * factor;
            }
            if (pt1 == ParameterType.Form && pt2 == ParameterType.Form2 || pt1 == ParameterType.Form2 && pt2 == ParameterType.Form)
            {
                var ln1 = Math.Log(xShift / scale);
                var ln2 = Math.Log(t1);
                return hInDomain(x) * (-ln2 / form2 / form1 - ln1 * ln2 / form2 - t2 * ln1 * ln2 / form2 - ln1 * (t1 - 1) / t1 / form2 - 1 / form1 - ln1 - t2 * ln1) / form2;
            }
            if (pt1 == ParameterType.Form2 && pt2 == ParameterType.Form2)
            {
                return hInDomain(x) * (2 + Math.Log(t1) * (4 + Math.Log(t1) / form2) / form2) / (form2 * form2);
            }

            // Pairs not listed give 0.
            return 0;
        }

        /// <summary>
        /// Shift and Scale follow from H depending on (x − shift)/scale, as for F. For form1,
        /// dH/dform1 = h·(x − shift)·ln((x − shift)/scale)/form1. Writing that logarithm as ln(k −
        /// 1)/form1 gives form1² below. Form2 is computed directly from H, not through h.
        /// </summary>
        protected override double dHInDomain(ParameterType pt, double x)
        {
            var scale = Parameters[ParameterType.Scale].Value;
            var xShift = x - Parameters[ParameterType.Shift].Value;
            var form1 = Parameters[ParameterType.Form].Value;
            var form2 = Parameters[ParameterType.Form2].Value;
            var k = 1 + Math.Pow(xShift / scale, form1);

            switch (pt)
            {
                case ParameterType.Shift:
                    return -hInDomain(x);

                case ParameterType.Scale:
                    return -hInDomain(x) * xShift / scale;

                case ParameterType.Form:
                    return hInDomain(x) * xShift * Math.Log(k - 1) / (form1 * form1);

                case ParameterType.Form2:
                    return -Math.Pow(k, 1 / form2) * Math.Log(k) / (form2 * form2);
            }

            return 0;
        }

        /// <summary>
        /// Second parameter derivatives of H. The Shift–Shift case is the x-slope of h, because H
        /// depends on x − shift. The other cases scale hInDomain by (x − shift) terms in the same
        /// pattern as dHInDomain.
        /// </summary>
        protected override double ddHInDomain(ParameterType pt1, ParameterType pt2, double x)
        {
            var scale = Parameters[ParameterType.Scale].Value;
            var xShift = x - Parameters[ParameterType.Shift].Value;
            var form1 = Parameters[ParameterType.Form].Value;
            var form2 = Parameters[ParameterType.Form2].Value;
            var k = 1 + Math.Pow(xShift / scale, form1);

            if (pt1 == ParameterType.Shift && pt2 == ParameterType.Shift)
            {
                return hInDomain(x) * (-1 + form1 + form1 * (k - 1) * (-1 + 1 / form2) / k) / xShift;
            }
            if (pt1 == ParameterType.Scale && pt2 == ParameterType.Shift || pt1 == ParameterType.Shift && pt2 == ParameterType.Scale)
            {
                return hInDomain(x) * form1 * (1 + (k - 1) * (-1 + 1 / form2) / k) / scale;
            }
            if (pt1 == ParameterType.Form && pt2 == ParameterType.Shift || pt1 == ParameterType.Shift && pt2 == ParameterType.Form)
            {
                return hInDomain(x) * (-1 / form1 + Math.Log(xShift / scale) * (-1 + (k - 1) * (1 - 1 / form2) / k));
            }
            if (pt1 == ParameterType.Form2 && pt2 == ParameterType.Shift || pt1 == ParameterType.Shift && pt2 == ParameterType.Form2)
            {
                return hInDomain(x) * (1 + Math.Log(k) / form2) / form2;
            }
            if (pt1 == ParameterType.Scale && pt2 == ParameterType.Scale)
            {
                return hInDomain(x) * xShift * (1 + form1 + (k - 1) * form1 * (-1 + 1 / form2) / k) / (scale * scale);
            }
            if (pt1 == ParameterType.Form && pt2 == ParameterType.Scale || pt1 == ParameterType.Scale && pt2 == ParameterType.Form)
            {
                return hInDomain(x) * xShift * (-1 / form1 + Math.Log(xShift / scale) * (-1 + (k - 1) * (1 - 1 / form2) / k)) / scale;
            }
            if (pt1 == ParameterType.Form2 && pt2 == ParameterType.Scale || pt1 == ParameterType.Scale && pt2 == ParameterType.Form2)
            {
                return hInDomain(x) * xShift * (1 + Math.Log(k) / form2) / (form2 * scale);
            }
            if (pt1 == ParameterType.Form && pt2 == ParameterType.Form)
            {
                var factor = Math.Log(xShift / scale) * Math.Log(xShift / scale) * xShift;
                return hInDomain(x) * factor * (1 + (k - 1) * (1 / form2 - 1) / k) / form1;
            }
            if (pt1 == ParameterType.Form && pt2 == ParameterType.Form2 || pt1 == ParameterType.Form2 && pt2 == ParameterType.Form)
            {
                return hInDomain(x) * xShift * Math.Log(xShift / scale) * (-1 - Math.Log(k) / form2) / (form2 * form1);
            }
            // The division by k − 1 is defined inside the domain, where k − 1 = t > 0.
            if (pt1 == ParameterType.Form2 && pt2 == ParameterType.Form2)
            {
                return hInDomain(x) * xShift * k * Math.Log(k) * (2 + Math.Log(k) / form2) / (form2 * form2 * form1 * (k - 1));
            }

            // Pairs not listed give 0.
            return 0;
        }
    }
}
