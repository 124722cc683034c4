/*
 * A shifted sinusoidal law on [shift - π·scale/2, shift + π·scale/2] with F = (1 + sin z)/2 and z
 * = (x - shift)/scale. It is given in closed form with its inverse, hazard and cumulative hazard,
 * and with first and second derivatives of F and of the density with respect to x, shift and
 * scale. The second-order formulas reuse ddFInDomain(x) and fInDomain(x), so they must stay
 * consistent with the first-order ones. Shift and scale both fix the ends of the support, so both
 * are non-regular and get their values from sample statistics.
 */
using System;
using Brarevan.Core.Attributes;
using Brarevan.Core.Properties;
using Brarevan.LinearAlgebra;
using Brarevan.Optimization;

namespace Brarevan.Core.ContinuousVariates
{
    /// <summary>
    /// Закон распределения "Sinus"
    /// <para>params: shift, scale</para>
    /// </summary>
    [StatsObject("NameSinus", "Images/ContinuousVariates/RVSinus.gif")]
    public class RVSinus : RVContinuous
    {
        #region Constructors

        /// <summary>
        /// Сдвинутый синусоидальный закон
        /// </summary>
        /// <param name="shift">Сдвиг аргумента</param>
        /// <param name="scale">Масштабный параметр</param>
        public RVSinus(double shift, double scale)
            : base(shift, scale)
        {
            Name = Resources.NameSinus;
            var s = Parameters[ParameterType.Shift];
            var sc = Parameters[ParameterType.Scale];
            var pi = new Expression(Math.PI);
            // The bounds are expressions over the Shift and Scale parameter objects and a π
            // constant, so z stays in [-π/2, π/2], where the cosine density is nonnegative.
            var left = new Expression("Shift-0.5*pi*Scale");
            var right = new Expression("Shift+0.5*pi*Scale");
            left.AddVariable(pi, "pi");
            left.AddVariable(s, "Shift");
            left.AddVariable(sc, "Scale");
            right.AddVariable(pi, "pi");
            right.AddVariable(s, "Shift");
            right.AddVariable(sc, "Scale");
            Domain = new ContinuousDomain(left, BoundType.Closed, right, BoundType.ClosedOpen);

            Parameters[ParameterType.Shift].IsRegular = false;
            Parameters[ParameterType.Scale].IsRegular = false;
        }

        /// <summary>
        /// Сдвинутый синусоидальный закон
        /// <para>Задает синусоидальный закон распределения с параметрами по умолчанию</para>
        /// <para>shift = 0</para>
        /// <para>scale = 1</para>
        /// </summary>
        public RVSinus()
            : this(0, 1)
        {
        }

        #endregion

        protected override double FInDomain(double x)
        {
            var s = Parameters[ParameterType.Shift].Value;
            var sc = Parameters[ParameterType.Scale].Value;
            return 0.5 * (1 + Math.Sin((x - s) / sc));
        }

        protected override double fInDomain(double x)
        {
            var s = Parameters[ParameterType.Shift].Value;
            var sc = Parameters[ParameterType.Scale].Value;
            return 0.5 * Math.Cos((x - s) / sc) / sc;
        }

        public override double FInv(double alpha)
        {
            var s = Parameters[ParameterType.Shift].Value;
            var sc = Parameters[ParameterType.Scale].Value;
            // Inverse of F: α = 0.5 gives shift, and α = 1 gives shift + π·scale/2.
            return sc * Math.Asin(2 * alpha - 1) + s;
        }

        protected override double dFInDomain(ParameterType pt, double x)
        {
            var s = Parameters[ParameterType.Shift].Value;
            var sc = Parameters[ParameterType.Scale].Value;
            var f = 0.5 * Math.Cos((x - s) / sc) / sc;
            switch (pt)
            {
                case ParameterType.Shift:
                    // dF/dshift = -f, because z falls by 1/scale as shift grows.
                    return -f;

                case ParameterType.Scale:
                    // dz/dscale = -z/scale, so dF/dscale = -z·f.
                    return -((x - s) / sc) * f;

                default:
                    return 0;
            }
        }

        /// <summary>
        /// Derivative of the density in x, -0.5·sin z/scale²; it also equals the second derivative
        /// of F in shift and is reused below.
        /// </summary>
        protected override double ddFInDomain(double x)
        {
            var sc = Parameters[ParameterType.Scale].Value;
            var s = Parameters[ParameterType.Shift].Value;
            return -0.5 * Math.Sin((x - s) / sc) / (sc * sc);
        }

        protected override double ddFInDomain(ParameterType pt1, ParameterType pt2, double x)
        {
            var s = Parameters[ParameterType.Shift].Value;
            var sc = Parameters[ParameterType.Scale].Value;
            var z = (x - s) / sc;
            if (pt1 == ParameterType.Shift && pt2 == ParameterType.Shift)
            {
                return ddFInDomain(x);
            }

            if ((pt1 == ParameterType.Shift && pt2 == ParameterType.Scale)
                || (pt1 == ParameterType.Scale && pt2 == ParameterType.Shift))
            {
                // Mixed derivative, equal to minus the scale derivative of the density, written
                // through ddFInDomain(x) as ddF·z + cos z/(2·scale²).
                return ddFInDomain(x) * z + 0.5 * Math.Cos(z) / (sc * sc);
            }

            if (pt1 == ParameterType.Scale && pt2 == ParameterType.Scale)
            {
                // Derivative of -z·f in scale, which reduces to z·(ddF·z + cos z/scale²) because
                // 2f/scale = cos z/scale².
                return z * (ddFInDomain(x) * z + Math.Cos(z) / (sc * sc));
            }

            return 0;
        }

        protected override double dfInDomain(ParameterType pt, double x)
        {
            var s = Parameters[ParameterType.Shift].Value;
            var sc = Parameters[ParameterType.Scale].Value;
            var z = (x - s) / sc;
            switch (pt)
            {
                case ParameterType.Shift:
                    // The scale-1 density 0.5·cos z differentiates in shift to 0.5·sin z/scale,
                    // then takes the extra 1/scale factor.
                    return 0.5 * Math.Sin(z) / (sc * sc);

                case ParameterType.Scale:
                    return (0.5 * Math.Sin(z) * z / sc - fInDomain(x)) / sc;

                default:
                    return 0;
            }
        }

        protected override double ddfInDomain(double x)
        {
            var sc = Parameters[ParameterType.Scale].Value;
            // Second derivative of the density in x is -f/scale², because cos z returns after two
            // differentiations.
            return -fInDomain(x) / (sc * sc);
        }

        protected override double ddfInDomain(ParameterType pt1, ParameterType pt2, double x)
        {
            var s = Parameters[ParameterType.Shift].Value;
            var sc = Parameters[ParameterType.Scale].Value;
            var z = (x - s) / sc;
            if (pt1 == ParameterType.Shift && pt2 == ParameterType.Shift)
            {
                return -fInDomain(x) / (sc * sc);
            }

            if ((pt1 == ParameterType.Shift && pt2 == ParameterType.Scale)
                || (pt1 == ParameterType.Scale && pt2 == ParameterType.Shift))
            {
                return (-z * fInDomain(x) - Math.Sin(z) / sc) / (sc * sc);
            }

            if (pt1 == ParameterType.Scale && pt2 == ParameterType.Scale)
            {
                // Second derivative in scale, found by differentiating 0.5·z·sin z/scale² -
                // f/scale again in scale.
                return (fInDomain(x) * (2 - z * z) - 2 * Math.Sin(z) * z / sc) / (sc * sc);
            }

            return 0;
        }

        protected override double hInDomain(double x)
        {
            var s = Parameters[ParameterType.Shift].Value;
            var sc = Parameters[ParameterType.Scale].Value;
            var z = (x - s) / sc;
            // Hazard f/(1 - F): the factors of one half cancel, leaving cos z over scale·(1 - sin
            // z).
            return Math.Cos(z) / (sc * (1 - Math.Sin(z)));
        }

        protected override double HInDomain(double x)
        {
            var s = Parameters[ParameterType.Shift].Value;
            var sc = Parameters[ParameterType.Scale].Value;
            // Cumulative hazard -log(1 - F).
            return -Math.Log(0.5 * (1 - Math.Sin((x - s) / sc)));
        }

        protected override bool EstimateNonregularParameter<T>(ParameterType parameterType, Sample<T> sample)
        {
            //Для нерегулярных параметров
            if (parameterType == ParameterType.Shift)
            {
                // Shift is the centre of the symmetric support, taken as the sample mean; the
                // support width is π·scale, so a spread MeanRight() - MeanLeft() of 3.1416 gives
                // scale 1.
                Parameters[parameterType].Value = sample.Mean();
                return true;
            }
            if (parameterType == ParameterType.Scale)
            {
                Parameters[parameterType].Value = (sample.MeanRight() - sample.MeanLeft()) / Math.PI;
                return true;
            }
            return false;
        }
    }
}
