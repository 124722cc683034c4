/*
 * Implements the Cauchy distribution with shift a and scale b. It gives the distribution function,
 * density and quantile in closed form. It also gives first and second derivatives of F and f with
 * respect to the parameters, plus the hazard and cumulative hazard. Every method reads the current
 * parameter values from Parameters at each call. The single-argument ddFInDomain and ddfInDomain
 * return second derivatives by x, which equal the shift-shift ones, and ddFInDomain's
 * two-parameter overload reuses its single-argument form.
 */
using System;
using Brarevan.Core.Attributes;
using Brarevan.Core.Properties;
using Brarevan.Optimization;

namespace Brarevan.Core.ContinuousVariates
{
    /// <summary>
    /// Предоставляет функциональные возможности для случайной переменной, имеющей распределение Коші.
    /// </summary>
    [StatsObject("NameCauchy", @"Images/ContinuousVariates/RVCauchy.gif")]
    public class RVCauchy : RVContinuous
    {
        /// <summary>
        /// Создает случайную величину, имеющую распределение Коші с заданными параметрами. 
        /// </summary>
        /// <param name="shift">Параметр сдвига.</param>
        /// <param name="scale">Параметр масштаба.</param>
        public RVCauchy(double shift, double scale) : base(shift, scale)
        {
            Name = Resources.NameCauchy;
        }

        /// <summary>
        /// Создает случайную величину Коші с параметрами сдвига, равным нулю и масштаба, равным единице. 
        /// </summary>
        public RVCauchy() : this(0, 1) { }

        #region внутренние методы вычисления параметров распределения в области определения

        protected override double FInDomain(double x)
        {
            double a = Parameters[ParameterType.Shift].Value;
            double b = Parameters[ParameterType.Scale].Value;

            // F equals 0.5 at x = a and tends to 0 and 1 at the ends; with a = 0 and b = 1, F(1) =
            // 0.75.
            return 0.5 + Math.Atan((x - a) / b) / Math.PI;
        }

        protected override double fInDomain(double x)
        {
            double s = x - Parameters[ParameterType.Shift].Value;
            double b = Parameters[ParameterType.Scale].Value;
            return b / (Math.PI * (b * b + s * s));
        }

        public override double FInv(double alpha)
        {
            double a = Parameters[ParameterType.Shift].Value;
            double b = Parameters[ParameterType.Scale].Value;
            // Inverse of F: alpha 0.5 returns a and 0.75 returns a + b; at alpha 0 or 1 the double
            // Math.Tan of ±π/2 yields a huge finite value, not infinity.
            return a + b * Math.Tan((alpha - 0.5) * Math.PI);
        }

        #endregion

        #region внутренние методы вычисления параметров Фишера в области определения

        protected override double dFInDomain(ParameterType pt, double x)
        {
            double a = Parameters[ParameterType.Shift].Value;
            double b = Parameters[ParameterType.Scale].Value;
            double u = (x - a) / b;
            switch (pt)
            {
                case ParameterType.Shift:
                    // dF/da is -f(x) and dF/db is -u·f(x), so raising b lowers F right of the
                    // shift and raises it left of it.
                    return -1 / (Math.PI * b * (1 + u * u));
                case ParameterType.Scale:
                    return -u / (Math.PI * b * (1 + u * u));
                default:
                    return 0;
            }
        }

        protected override double ddFInDomain(double x)
        {
            double a = Parameters[ParameterType.Shift].Value;
            double b = Parameters[ParameterType.Scale].Value;
            double u = (x - a) / b;

            // This is d²F/da², which also equals df/dx; it is zero at x = a and negative above the
            // shift.
            return -2 * u / (Math.PI * b * b * Math.Pow(1 + u * u, 2));
        }

        protected override double ddFInDomain(ParameterType pt1, ParameterType pt2, double x)
        {
            if (pt1 == ParameterType.Shift && pt2 == ParameterType.Shift)
            {
                return ddFInDomain(x);
            }
            else if (pt1 == ParameterType.Shift && pt2 == ParameterType.Scale
                || pt1 == ParameterType.Scale && pt2 == ParameterType.Shift)
            {
                double a = Parameters[ParameterType.Shift].Value;
                double b = Parameters[ParameterType.Scale].Value;
                double u = (x - a) / b;
                // d²F/da db = (1 - u²)/(πb²(1+u²)²), which is 1/(πb²) at x equal to the shift.
                return (1 - u * u) / (Math.PI * b * b * Math.Pow(1 + u * u, 2));
            }
            else if (pt1 == ParameterType.Scale && pt2 == ParameterType.Scale)
            {
                // d²F/db² works out to +2u/(πb²(1+u²)²), the negative of d²F/da², so the
                // single-argument form is reused with its sign flipped.
                return -ddFInDomain(x);
            }
            else return 0;
        }

        protected override double dfInDomain(ParameterType pt, double x)
        {
            double a = Parameters[ParameterType.Shift].Value;
            double b = Parameters[ParameterType.Scale].Value;

            double u;
            switch (pt)
            {
                case ParameterType.Shift:
                    u = x - a;
                    // df/da is zero at x = a and positive right of the shift, since moving a right
                    // raises the density there.
                    return 2 * fInDomain(x) * (u) / (b * b + u * u);
                case ParameterType.Scale:
                    u = (b * b + (x - a) * (x - a));
                    // With u = b² + s², df/db changes sign where s² = b², one scale from the
                    // shift, and equals -f/b at x = a.
                    return fInDomain(x) * (1 - 2 * b * b / u) / b;
                default:
                    return 0;
            }
        }

        protected override double ddfInDomain(double x)
        {
            double a = Parameters[ParameterType.Shift].Value;
            double b = Parameters[ParameterType.Scale].Value;
            double u = b * b + (x - a) * (x - a);

            // Equals d²f/da²; at x = a it gives -2f/b², the curvature at the peak.
            return 2 * fInDomain(x) * (4 * (x - a) * (x - a) / u - 1) / u;
        }

        protected override double ddfInDomain(ParameterType pt1, ParameterType pt2, double x)
        {
            double a = Parameters[ParameterType.Shift].Value;
            double b = Parameters[ParameterType.Scale].Value;
            double s = x - a;
            double u = b * b + s * s;

            if (pt1 == ParameterType.Shift && pt2 == ParameterType.Shift)
            {
                return 2 * fInDomain(x) * (4 * s * s / u - 1) / u;
            }
            else if (pt1 == ParameterType.Shift && pt2 == ParameterType.Scale
                || pt1 == ParameterType.Scale && pt2 == ParameterType.Shift)
            {
                // Vanishes at x = a and where s² = 3b², because 1 - 4b²/u is zero when u = 4b².
                return 2 * fInDomain(x) * (1 - 4 * b * b / u) * (s) / (b) / u;
            }
            else if (pt1 == ParameterType.Scale && pt2 == ParameterType.Scale)
            {
                // At x = a this gives 2f/b².
                return fInDomain(x) * (-6 + 8 * b * b / u) / u;
            }
            else return 0;
        }

        protected override double hInDomain(double x)
        {
            double b = Parameters[ParameterType.Scale].Value;
            double t = (x - Parameters[ParameterType.Shift].Value) / b;

            // Hazard f/(1-F) with 1-F written as (π/2 - atan t)/π, so π cancels; at x = a it
            // equals 2/(πb).
            return 1 / (b * (1 + t * t) * (Math.PI / 2 - Math.Atan(t)));
        }

        protected override double HInDomain(double x)
        {
            double a = Parameters[ParameterType.Shift].Value;
            double b = Parameters[ParameterType.Scale].Value;

            // Cumulative hazard -ln(1-F): ln 2 at x = a, growing without bound as x increases.
            return -Math.Log(0.5 - Math.Atan((x - a) / b) / Math.PI);
        }

        #endregion
    }
}
