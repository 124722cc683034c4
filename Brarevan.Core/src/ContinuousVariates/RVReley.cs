/*
 * Implements the Rayleigh law with shift T and scale gamma, writing every quantity through t = (x
 * − T)/gamma: F = 1 − exp(−t²/2), f = (t/gamma)·exp(−t²/2), hazard (x − T)/gamma² and cumulative
 * hazard t²/2. Closed-form inverses of F and of the survival function are given. The first and
 * second derivatives of F, f, h and H are written as factors of fInDomain or hInDomain, so most of
 * them call those methods instead of repeating the exponential. In the parameter-derivative
 * methods, any type other than Shift and Scale falls through to 0.
 */
using System;
using Brarevan.Core.Attributes;
using Brarevan.Core.Properties;
using Brarevan.Optimization;

namespace Brarevan.Core.ContinuousVariates
{
    // ************************************************** RAYLEIGH DISTRIBUTION *****************************************************
    [StatsObject("NameReley", "Images/ContinuousVariates/RVReley.gif")]
    public class RVReley : RVContinuous
    {
        public RVReley(double shift, double scale)
            : base(shift, scale)
        {
            Name = Resources.NameReley;

            // Add domain
            RVParameter pShift = Parameters[ParameterType.Shift];
            
            // Unlike RVOGamma, the lower bound here is given BoundType.NONE, though it is still
            // built from the shift parameter object.
            Domain = new ContinuousDomain(new Expression(pShift), BoundType.NONE);
            Parameters[ParameterType.Shift].IsRegular = false;

        }

        public RVReley() :
            this(0, 1)
        { }

        protected override double FInDomain(double x)
        {
            double T = Parameters[ParameterType.Shift].Value;
            double gamma = Parameters[ParameterType.Scale].Value;
            double t = (x - T) / gamma;
            return (1 - Math.Exp(-0.5 * t * t));
        }

        protected override double fInDomain(double x)
        {
            double T = Parameters[ParameterType.Shift].Value;
            double gamma = Parameters[ParameterType.Scale].Value;
            double t = (x - T) / gamma;
            return (t / gamma) * Math.Exp(-0.5 * t * t);
        }

        /// <summary>
        /// Solves alpha = 1 − exp(−t²/2) for x. For example, T = 0, gamma = 1 and alpha = 0.5 give
        /// sqrt(2·ln 2) ≈ 1.177. alpha = 0 gives T, and alpha = 1 gives +∞ because Math.Log(0) is
        /// −∞.
        /// </summary>
        public override double FInv(double alpha)
        {
            double T = Parameters[ParameterType.Shift].Value;
            double gamma = Parameters[ParameterType.Scale].Value;
            return (T + gamma * Math.Sqrt(-2 * Math.Log(1 - alpha)));
        }

        /// <summary>
        /// Inverts the survival function exp(−t²/2), so alpha enters directly instead of 1 − alpha,
        /// and SInv(alpha) equals FInv(1 − alpha) up to rounding.
        /// </summary>
        public override double SInv(double alpha)
        {
            double T = Parameters[ParameterType.Shift].Value;
            double gamma = Parameters[ParameterType.Scale].Value;
            return (T + gamma * Math.Sqrt(-2 * Math.Log(alpha)));
        }

        /// <summary>
        /// F depends on x and T only through t, with f(x) = F′(t)/gamma. Hence dF/dT = −f(x) and
        /// dF/dgamma = F′(t)·(−(x − T)/gamma²) = −f(x)·(x − T)/gamma.
        /// </summary>
        protected override double dFInDomain(ParameterType pt, double x)
        {
            switch (pt)
            {
                case ParameterType.Shift:
                    return (-fInDomain(x));
                case ParameterType.Scale:
                    double T = Parameters[ParameterType.Shift].Value;
                    double gamma = Parameters[ParameterType.Scale].Value;
                    return (-fInDomain(x) * (x - T) / gamma);
            }
            return 0;
        }

        /// <summary>
        /// Derivative of the density in x: df/dx = f·(1 − t²)/(x − T). At x = T both f and x − T
        /// are zero, so the division yields NaN.
        /// </summary>
        protected override double ddFInDomain(double x)
        {
            double T = Parameters[ParameterType.Shift].Value;
            double gamma = Parameters[ParameterType.Scale].Value;
            double t = (x - T) / gamma;
            return (fInDomain(x) * (1 - t * t) / (x - T));
        }

        /// <summary>
        /// Second derivatives of F in the parameters, each a multiple of fInDomain(x). The
        /// Shift–Shift value f·(1/(x − T) − (x − T)/gamma²) simplifies to the same f·(1 − t²)/(x −
        /// T) that ddFInDomain(x) returns.
        /// </summary>
        protected override double ddFInDomain(ParameterType pt1, ParameterType pt2, double x)
        {
            double T = Parameters[ParameterType.Shift].Value;
            double gamma = Parameters[ParameterType.Scale].Value;
            if ((pt1 == ParameterType.Shift) && (pt2 == ParameterType.Shift))
                return (fInDomain(x) * (1 / (x - T) - (x - T) / (gamma * gamma)));
            double t;
            if ((pt1 == ParameterType.Shift) && (pt2 == ParameterType.Scale) ||
                (pt1 == ParameterType.Scale) && (pt2 == ParameterType.Shift))
            {
                t = (x - T) / gamma;
                return (fInDomain(x) * (2 - t * t) / gamma);
            }
            if ((pt1 == ParameterType.Scale) && (pt2 == ParameterType.Scale))
            {
                // Here t is reused as (x − T)/gamma², so (x − T)·t is the squared standardized
                // value and the result is f·(x − T)/gamma²·(3 − ((x − T)/gamma)²).
                t = (x - T) / (gamma * gamma);
                return (fInDomain(x) * t * (3 - (x - T) * t));
            }
            return 0;
        }

        /// <summary>
        /// The Shift case is the negative of ddFInDomain(x). The Scale case simplifies to f·(t² −
        /// 2)/gamma because t/(x − T) = 1/gamma. Both divide by x − T, so x = T gives NaN.
        /// </summary>
        protected override double dfInDomain(ParameterType pt, double x)
        {
            double T = Parameters[ParameterType.Shift].Value;
            double gamma = Parameters[ParameterType.Scale].Value;
            double t = (x - T) / gamma;
            switch (pt)
            {
                case ParameterType.Shift:
                    return (fInDomain(x) * (t * t - 1) / (x - T));
                case ParameterType.Scale:
                    return (fInDomain(x) * t * (t * t - 2) / (x - T));
            }
            return 0;
        }

        /// <summary>
        /// Second x-derivative of the density, f·(t² − 3)/gamma², which changes sign at t = √3.
        /// </summary>
        protected override double ddfInDomain(double x)
        {
            double T = Parameters[ParameterType.Shift].Value;
            double gamma = Parameters[ParameterType.Scale].Value;
            double t = (x - T) / gamma;
            return (fInDomain(x) * (-3 + t * t) / (gamma * gamma));
        }

        protected override double ddfInDomain(ParameterType pt1, ParameterType pt2, double x)
        {
            double T = Parameters[ParameterType.Shift].Value;
            double gamma = Parameters[ParameterType.Scale].Value;
            double t = (x - T) / gamma;

            if ((pt1 == ParameterType.Shift) && (pt2 == ParameterType.Shift))
                return (fInDomain(x) * (t * t - 3) / (gamma * gamma));

            if (((pt1 == ParameterType.Shift) && (pt2 == ParameterType.Scale)) ||
                ((pt1 == ParameterType.Scale) && (pt2 == ParameterType.Shift)))
                return (fInDomain(x) * (Math.Pow(t, 4) - 5 * t * t + 2) / (gamma * (x - T)));

            if ((pt1 == ParameterType.Scale) && (pt2 == ParameterType.Scale))
                return (fInDomain(x) * (Math.Pow(t, 4) - 7 * t * t + 6) / (gamma * gamma));

            return 0;
        }

        /// <summary>
        /// Hazard f/(1 − F): the exponentials cancel, leaving (x − T)/gamma², which is linear in x.
        /// For example, T = 0, gamma = 2 and x = 4 give 1.
        /// </summary>
        protected override double hInDomain(double x)
        {
            double gamma = Parameters[ParameterType.Scale].Value;
            double T = Parameters[ParameterType.Shift].Value;
            return ((x - T) / (gamma * gamma));
        }

        /// <summary>
        /// Cumulative hazard t²/2, equal to −ln(1 − F). With T = 0, gamma = 2 and x = 4 it is 2.
        /// </summary>
        protected override double HInDomain(double x)
        {
            double T = Parameters[ParameterType.Shift].Value;
            double gamma = Parameters[ParameterType.Scale].Value;
            return (0.5 * ((x - T) * (x - T)) / (gamma * gamma));
        }

        /// <summary>
        /// Since h = (x − T)/gamma², dh/dT = −1/gamma² for every x, and dh/dgamma = −2(x −
        /// T)/gamma³ = −2h/gamma.
        /// </summary>
        protected override double dhInDomain(ParameterType pt, double x)
        {
            double gamma = Parameters[ParameterType.Scale].Value;
            switch (pt)
            {
                case ParameterType.Shift:
                     return (-1 / (gamma * gamma));
                case ParameterType.Scale:
                    return (-2 * hInDomain(x) / gamma);
            }
            return 0;
        }

        /// <summary>
        /// From dh/dT = −1/gamma², the Shift–Shift term is 0 and the mixed term is 2/gamma³. The
        /// Scale–Scale term 6(x − T)/gamma⁴ is written as 6h/gamma².
        /// </summary>
        protected override double ddhInDomain(ParameterType pt1, ParameterType pt2, double x)
        {
            if ((pt1 == ParameterType.Shift) && (pt2 == ParameterType.Shift))
                return 0;
            double gamma = Parameters[ParameterType.Scale].Value;

            if (((pt1 == ParameterType.Scale) && (pt2 == ParameterType.Shift)) ||
                ((pt1 == ParameterType.Shift) && (pt2 == ParameterType.Scale)))
                return (2 / (gamma * gamma * gamma));

            if ((pt1 == ParameterType.Scale) && (pt2 == ParameterType.Scale))
                return (6 * hInDomain(x) / (gamma * gamma));

            return 0;
        }

        protected override double dHInDomain(ParameterType pt, double x)
        {
            switch (pt)
            {
                case ParameterType.Shift:
                    return (-hInDomain(x));
                case ParameterType.Scale:
                    double T = Parameters[ParameterType.Shift].Value;
                    double gamma = Parameters[ParameterType.Scale].Value;
                    return (-hInDomain(x) * (x - T) / gamma);
            }
            return 0;
        }

        /// <summary>
        /// Second derivatives of H = (x − T)²/(2·gamma²): 1/gamma² for Shift–Shift, 2(x − T)/gamma³
        /// for the mixed pair and 3(x − T)²/gamma⁴ for Scale–Scale, each expressed through
        /// hInDomain.
        /// </summary>
        protected override double ddHInDomain(ParameterType pt1, ParameterType pt2, double x)
        {
            double T = Parameters[ParameterType.Shift].Value;
            double gamma = Parameters[ParameterType.Scale].Value;
            if ((pt1 == ParameterType.Shift) && (pt2 == ParameterType.Shift))
                return (1 / (gamma * gamma));
            if (((pt1 == ParameterType.Scale) && (pt2 == ParameterType.Shift)) ||
                ((pt1 == ParameterType.Shift) && (pt2 == ParameterType.Scale)))
                return (2 * hInDomain(x) / gamma);
            if ((pt1 == ParameterType.Scale) && (pt2 == ParameterType.Scale))
                return (3 * hInDomain(x) * ((x - T) / gamma) / gamma);
            return 0;
        }
    }
}
