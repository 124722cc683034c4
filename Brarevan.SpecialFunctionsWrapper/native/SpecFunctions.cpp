// SpecFunctions: the special functions that Brarevan.SpecialFunctionsWrapper (src/SpecialFunctions.cs)
// P/Invokes. Under MSVC the exports carry the decorated names the wrapper declares (long double is
// 64-bit there); elsewhere they are C-linkage functions taking double, and the wrapper's
// Brarevan.SpecialFunctionsWrapper.dll.config maps each decorated name onto them (Mono's dllentry).
#include <cmath>
#include <limits>
#include <utility>

#ifdef _MSC_VER
#define SF_API __declspec(dllexport)
typedef long double real;
#else
#define SF_API extern "C" __attribute__((visibility("default")))
typedef double real;
#endif

namespace SpecFunctions
{
    /// Derivative selector; the values match the C# DiffVariable.
    enum dX { A = 1, B = 2, Z = 3 };

    namespace
    {
        const double NaN = std::numeric_limits<double>::quiet_NaN();
        const double Inf = std::numeric_limits<double>::infinity();
        const double Pi = 3.14159265358979323846;
        const double Tiny = 1e-300;
        const int MaxTerms = 100000000;

        // Lanczos approximation, g = 7, nine terms (relative error about 1e-15).
        const double LanczosG = 7;
        const double Lanczos[9] = { 0.99999999999980993, 676.5203681218851, -1259.1392167224028,
            771.32342877765313, -176.61502916214059, 12.507343278686905, -0.13857109526572012,
            9.9843695780195716e-6, 1.5056327351493116e-7 };

        bool IsPole(double a) { return a <= 0 && a == std::floor(a); }

        double LanczosSum(double x)
        {
            double s = Lanczos[0];
            for (int i = 1; i < 9; i++) s += Lanczos[i] / (x + i);
            return s;
        }

        double GammaD(double a)
        {
            if (std::isnan(a)) return NaN;
            if (a == 0) return Inf;
            if (IsPole(a)) return NaN;
            if (a < 0.5) return Pi / (std::sin(Pi * a) * GammaD(1 - a));
            if (a > 171.7) return Inf;
            double x = a - 1, t = x + LanczosG + 0.5;
            double p = std::pow(t, 0.5 * (x + 0.5));    // t^(x+1/2) split in two so it overflows only with Γ
            return std::sqrt(2 * Pi) * p * (p * std::exp(-t)) * LanczosSum(x);
        }

        /// ln Γ(a) for a > 0.
        double LogGamma(double a)
        {
            if (a < 0.5) return std::log(Pi / std::sin(Pi * a)) - LogGamma(1 - a);
            double x = a - 1, t = x + LanczosG + 0.5;
            return 0.5 * std::log(2 * Pi) + (x + 0.5) * std::log(t) - t + std::log(LanczosSum(x));
        }

        /// ln B(a, b) for a, b > 0. For a ≥ 1/2 the Lanczos forms of Γ(a) and Γ(a+b) are divided
        /// term by term, so that no large logarithms cancel when a is large.
        double LogBeta(double a, double b)
        {
            if (a < b) std::swap(a, b);
            if (a < 0.5) return LogGamma(a) + LogGamma(b) - LogGamma(a + b);
            double t = a - 0.5 + LanczosG;
            return LogGamma(b) - (a - 0.5) * std::log1p(b / t) - b * std::log(t + b) + b
                + std::log(LanczosSum(a - 1) / LanczosSum(a + b - 1));
        }

        /// ψ(x), the digamma function: recurrence up to x ≥ 10, then the asymptotic series.
        double Digamma(double x)
        {
            if (std::isnan(x) || IsPole(x)) return NaN;
            if (x < 0) return Digamma(1 - x) - Pi / std::tan(Pi * x);
            double r = 0;
            for (; x < 10; x++) r -= 1 / x;
            double x2 = 1 / (x * x);
            return r + std::log(x) - 0.5 / x
                - x2 * (1.0 / 12 - x2 * (1.0 / 120 - x2 * (1.0 / 252 - x2 * (1.0 / 240 - x2 * (1.0 / 132 - x2 * 691.0 / 32760)))));
        }

        /// ψ′(x), the trigamma function.
        double Trigamma(double x)
        {
            if (std::isnan(x) || IsPole(x)) return NaN;
            if (x < 0)
            {
                double s = std::sin(Pi * x);
                return Pi * Pi / (s * s) - Trigamma(1 - x);
            }
            double r = 0;
            for (; x < 10; x++) r += 1 / (x * x);
            double x2 = 1 / (x * x);
            return r + 1 / x + 0.5 * x2
                + x2 / x * (1.0 / 6 - x2 * (1.0 / 30 - x2 * (1.0 / 42 - x2 * (1.0 / 30 - x2 * (5.0 / 66 - x2 * 691.0 / 2730)))));
        }

        /// Γ(a, z) for z > a + 1 > 1, by the continued fraction (modified Lentz).
        double UpperGammaFraction(double z, double a)
        {
            double b = z + 1 - a, c = 1 / Tiny, d = 1 / b, h = d;
            for (int i = 1; i < MaxTerms; i++)
            {
                double an = -i * (i - a);
                b += 2;
                d = an * d + b; if (std::fabs(d) < Tiny) d = Tiny;
                c = b + an / c; if (std::fabs(c) < Tiny) c = Tiny;
                d = 1 / d;
                double del = d * c;
                h *= del;
                if (std::fabs(del - 1) < 1e-16) break;
            }
            return std::exp(a * std::log(z) - z) * h;
        }

        /// Lower γ(a, z) = ∫₀^z t^(a−1) e^(−t) dt.
        double LowerGamma(double z, double a)
        {
            if (std::isnan(z) || std::isnan(a)) return NaN;
            if (z == 0) return 0;
            if (a > 0 && z > a + 1) return GammaD(a) - UpperGammaFraction(z, a);
            // γ = z^a e^(−z) Σ z^n / (a(a+1)…(a+n)); valid for any z where z^a is real.
            double term = 1 / a, sum = term;
            for (int n = 1; n < MaxTerms && std::fabs(term) > 1e-17 * std::fabs(sum); n++)
                sum += term *= z / (a + n);
            return (z > 0 ? std::exp(a * std::log(z) - z) : std::pow(z, a) * std::exp(-z)) * sum;
        }

        double BetaD(double a, double b)
        {
            if (a > 0 && b > 0 && a + b > 171)
                return std::exp(LogBeta(a, b));
            return GammaD(a) * GammaD(b) / GammaD(a + b);
        }

        /// The continued fraction of the incomplete beta (modified Lentz); converges fast for
        /// x < (a+1)/(a+b+2). B(x; a, b) = x^a (1−x)^b / a · BetaFraction(x, a, b).
        double BetaFraction(double x, double a, double b)
        {
            double c = 1, d = 1 - (a + b) * x / (a + 1);
            if (std::fabs(d) < Tiny) d = Tiny;
            d = 1 / d;
            double h = d;
            for (int m = 1; m < MaxTerms; m++)
            {
                double aa = m * (b - m) * x / ((a + 2 * m - 1) * (a + 2 * m));
                d = 1 + aa * d; if (std::fabs(d) < Tiny) d = Tiny;
                c = 1 + aa / c; if (std::fabs(c) < Tiny) c = Tiny;
                d = 1 / d; h *= d * c;
                aa = -(a + m) * (a + b + m) * x / ((a + 2 * m) * (a + 2 * m + 1));
                d = 1 + aa * d; if (std::fabs(d) < Tiny) d = Tiny;
                c = 1 + aa / c; if (std::fabs(c) < Tiny) c = Tiny;
                d = 1 / d;
                double del = d * c;
                h *= del;
                if (std::fabs(del - 1) < 1e-16) break;
            }
            return h;
        }

        /// Unregularised B(z; a, b) = ∫₀^z t^(a−1) (1−t)^(b−1) dt, for 0 ≤ z ≤ 1; b ≤ 0 is allowed.
        double IncBetaD(double z, double a, double b)
        {
            if (std::isnan(z) || std::isnan(a) || std::isnan(b) || z < 0 || z > 1) return NaN;
            if (z == 0) return 0;
            if (a > 0 && b > 0)
            {
                if (z == 1) return BetaD(a, b);
                if (z <= (a + 1) / (a + b + 2))
                    return std::exp(a * std::log(z) + b * std::log1p(-z)) / a * BetaFraction(z, a, b);
                return BetaD(a, b) - std::exp(b * std::log1p(-z) + a * std::log(z)) / b * BetaFraction(1 - z, b, a);
            }
            // z^a Σ (1−b)_n zⁿ / (n! (a+n)), which also holds for b ≤ 0 (e.g. the logarithmic law's b = 0).
            if (z == 1) return Inf;
            double c = 1, sum = 1 / a, term = sum;
            for (int n = 1; n < MaxTerms && (std::fabs(term) > 1e-17 * std::fabs(sum) || n < -b); n++)
            {
                c *= (n - b) / n * z;
                sum += term = c / (a + n);
            }
            return std::exp(a * std::log(z)) * sum;
        }

        /// Regularised I_x(a, b) with y = 1 − x given separately, for a, b > 0.
        double RegIncBeta(double x, double y, double a, double b)
        {
            if (x == 0) return 0;
            if (y == 0) return 1;
            if (x > (a + 1) / (a + b + 2)) return 1 - RegIncBeta(y, x, b, a);
            double lx = x > 0.5 ? std::log1p(-y) : std::log(x), ly = y > 0.5 ? std::log1p(-x) : std::log(y);
            return std::exp(a * lx + b * ly - LogBeta(a, b)) / a * BetaFraction(x, a, b);
        }

        /// Sums f = P Σ T_n with P = exp(lnP) and the first and second partial derivatives of f in
        /// two parameters (p, q), given per term the derivatives g of ln T_n and h of g (the caller
        /// updates them in next(n), which also returns T_n / T_(n−1)). dP, ddP: derivatives of lnP.
        struct SeriesDerivatives
        {
            double S, Sp, Sq, Spp, Spq, Sqq;
            double value(int i, int j, double lnP, const double* dP, const double ddP[2][2]) const
            {
                // i, j: 0 = no derivative, 1 = p, 2 = q.
                double s[3] = { S, Sp, Sq }, ss[2][2] = { { Spp, Spq }, { Spq, Sqq } };
                double l1[3] = { 0, dP[0], dP[1] };
                double r;
                if (i == 0) r = l1[j] * S + s[j];
                else r = (ddP[i - 1][j - 1] + l1[i] * l1[j]) * S + l1[i] * s[j] + l1[j] * s[i] + ss[i - 1][j - 1];
                return std::exp(lnP) * r;
            }
        };

        /// Partial derivatives of the lower γ(a, z) in a (order 1 or 2), by the positive series
        /// e^(−z) z^a Σ zⁿ/(a)_(n+1); where the upper tail is negligible, by those of Γ(a).
        double LowerGammaInA(int order, double z, double a)
        {
            if (std::isnan(z) || std::isnan(a) || z < 0 || a <= 0) return NaN;
            if (z == 0) return 0;
            if (z > a + 40 * std::sqrt(a + 1) + 750)
            {
                double g = GammaD(a), psi = Digamma(a);
                return order == 1 ? g * psi : g * (psi * psi + Trigamma(a));
            }
            double lnP = a * std::log(z) - z - std::log(a);
            double t = 1, H = 1 / a, H2 = H * H;
            double S = t, S1 = t * H, S2 = t * (H * H + H2);
            for (int n = 1; n < MaxTerms; n++)
            {
                t *= z / (a + n);
                double k = 1 / (a + n);
                H += k; H2 += k * k;
                S += t; S1 += t * H; S2 += t * (H * H + H2);
                if (t > 1e200) { S /= 1e200; S1 /= 1e200; S2 /= 1e200; t /= 1e200; lnP += std::log(1e200); }
                if (a + n > z && t * (H * H + H2) < 1e-17 * S2 && t * H < 1e-17 * std::fabs(S1)) break;
            }
            double L = std::log(z);
            double r = order == 1 ? L * S - S1 : L * L * S - 2 * L * S1 + S2;
            return std::exp(lnP) * r;
        }

        /// Partial derivatives of B(z; a, b) in a, b (i, j: 0 = none, 1 = a, 2 = b) by the positive
        /// series z^a (1−z)^b / a · Σ (a+b)_n/(a+1)_n zⁿ; past the bulk (as in IncBetaD) through
        /// B(a, b) − B(1 − z; b, a).
        double IncBetaInAB(int i, int j, double z, double a, double b)
        {
            if (std::isnan(z) || std::isnan(a) || std::isnan(b) || z < 0 || z > 1 || a <= 0 || a + b <= 0) return NaN;
            if (z == 0) return 0;
            if (b > 0 && z > (a + 1) / (a + b + 2))
            {
                double ab = Digamma(a + b), da = Digamma(a) - ab, db = Digamma(b) - ab, bt = BetaD(a, b);
                double whole = i == 0 ? bt * (j == 1 ? da : db)
                    : i != j ? bt * (da * db - Trigamma(a + b))
                    : bt * ((i == 1 ? da * da + Trigamma(a) : db * db + Trigamma(b)) - Trigamma(a + b));
                return whole - IncBetaInAB(i == 0 ? 0 : 3 - i, 3 - j, 1 - z, b, a);
            }
            if (z == 1) return Inf;
            double lnP = a * std::log(z) + b * std::log1p(-z) - std::log(a);
            double dP[2] = { std::log(z) - 1 / a, std::log1p(-z) };
            double ddP[2][2] = { { 1 / (a * a), 0 }, { 0, 0 } };
            double t = 1, ga = 0, gb = 0, haa = 0, hbb = 0;
            SeriesDerivatives s = { 1, 0, 0, 0, 0, 0 };
            for (int n = 1; n < MaxTerms; n++)
            {
                double u = 1 / (a + b + n - 1), v = 1 / (a + n);
                t *= (a + b + n - 1) * v * z;
                ga += u - v; gb += u; haa -= u * u - v * v; hbb -= u * u;
                s.S += t; s.Sp += t * ga; s.Sq += t * gb;
                s.Spp += t * (ga * ga + haa); s.Spq += t * (ga * gb + hbb); s.Sqq += t * (gb * gb + hbb);
                if (t > 1e200)
                {
                    s.S /= 1e200; s.Sp /= 1e200; s.Sq /= 1e200; s.Spp /= 1e200; s.Spq /= 1e200; s.Sqq /= 1e200;
                    t /= 1e200; lnP += std::log(1e200);
                }
                double r = (a + b + n) * z / (a + n + 1), g = 1 + std::fabs(ga) + std::fabs(gb);
                if (r < 1 && t * g * g / (1 - r) < 1e-17 * s.S) break;
            }
            return s.value(i, j, lnP, dP, ddP);
        }
    }

    SF_API real Gamma(real a) { return GammaD(a); }

    /// Γ′(a) = Γ(a) ψ(a).
    SF_API real dGamma(real a) { return GammaD(a) * Digamma(a); }

    /// Γ″(a) = Γ(a) (ψ(a)² + ψ′(a)).
    SF_API real ddGamma(real a)
    {
        double psi = Digamma(a);
        return GammaD(a) * (psi * psi + Trigamma(a));
    }

    /// The unregularised lower incomplete gamma γ(a, z), upper limit z first.
    SF_API real IncGamma(real z, real a) { return LowerGamma(z, a); }

    SF_API real dIncGamma(dX v, real z, real a)
    {
        if (v == Z) return std::pow((double)z, (double)a - 1) * std::exp(-(double)z);
        if (v == A) return LowerGammaInA(1, z, a);
        return NaN;
    }

    SF_API real ddIncGamma(dX v1, dX v2, real z, real a)
    {
        if ((v1 != A && v1 != Z) || (v2 != A && v2 != Z)) return NaN;
        if (v1 == A && v2 == A) return LowerGammaInA(2, z, a);
        double dz = std::pow((double)z, (double)a - 1) * std::exp(-(double)z);
        return v1 == Z && v2 == Z ? dz * ((a - 1) / z - 1) : dz * std::log((double)z);
    }

    SF_API real Beta(real a, real b) { return BetaD(a, b); }

    SF_API real dBeta(dX v, real a, real b)
    {
        if (v != A && v != B) return NaN;
        return BetaD(a, b) * (Digamma(v == A ? a : b) - Digamma(a + b));
    }

    SF_API real ddBeta(dX v1, dX v2, real a, real b)
    {
        if ((v1 != A && v1 != B) || (v2 != A && v2 != B)) return NaN;
        double ab = Digamma(a + b), d1 = Digamma(v1 == A ? a : b) - ab, d2 = Digamma(v2 == A ? a : b) - ab;
        return BetaD(a, b) * (d1 * d2 + (v1 == v2 ? Trigamma(v1 == A ? a : b) : 0) - Trigamma(a + b));
    }

    /// The unregularised incomplete beta B(z; a, b), z first.
    SF_API real IncBeta(real z, real a, real b) { return IncBetaD(z, a, b); }

    SF_API real dIncBeta(dX v, real z, real a, real b)
    {
        if (v == Z) return std::pow((double)z, (double)a - 1) * std::pow(1 - (double)z, (double)b - 1);
        if (v == A || v == B) return IncBetaInAB(0, v, z, a, b);
        return NaN;
    }

    SF_API real ddIncBeta(dX v1, dX v2, real z, real a, real b)
    {
        if (v1 < A || v1 > Z || v2 < A || v2 > Z) return NaN;
        if (v1 != Z && v2 != Z) return IncBetaInAB(v1, v2, z, a, b);
        double lz = std::log((double)z), l1z = std::log1p(-(double)z);
        double dz = std::pow((double)z, (double)a - 1) * std::pow(1 - (double)z, (double)b - 1);
        dX other = v1 == Z ? v2 : v1;
        if (other == Z) return dz * ((a - 1) / z - (b - 1) / (1 - z));
        return dz * (other == A ? lz : l1z);
    }

    /// e^(−z) [I_(−1/4)(z) − I_(1/4)(z)] = (√2/π) e^(−z) K_(1/4)(z), with
    /// K_ν(z) = ∫₀^∞ e^(−z cosh t) cosh(νt) dt by the trapezoidal rule (exponentially convergent).
    SF_API real I_Bessel(real zz)
    {
        double z = zz;
        if (std::isnan(z) || z < 0) return NaN;
        if (z == 0) return Inf;
        // The integrand with e^(−2z) taken out: exp(−2z sinh²(t/2)) cosh(t/4).
        struct F { double z; double operator()(double t) const { double s = std::sinh(t / 2); return std::exp(-2 * z * s * s) * std::cosh(t / 4); } } f = { z };
        double h = 0.5, sum = 0.5 * f(0);
        for (int k = 1; ; k++)
        {
            double v = f(k * h);
            sum += v;
            if (v < 1e-18 * sum && z * std::cosh(k * h) > 1) break;
        }
        double T = h * sum;
        for (int level = 0; level < 12; level++)
        {
            double odd = 0;
            for (int k = 0; ; k++)
            {
                double t = (k + 0.5) * h, v = f(t);
                odd += v;
                if (v < 1e-18 * sum && z * std::cosh(t) > 1) break;
            }
            sum += odd;
            h /= 2;
            double Tn = h * sum;
            bool done = std::fabs(Tn - T) <= 1e-14 * Tn;
            T = Tn;
            if (done) break;
        }
        return std::sqrt(2.0) / Pi * std::exp(-2 * z) * T;
    }

    /// ∫₀^∞ exp(z/(1+y²) − d(1+y²)) dy = e^(z−d) ∫₀^(π/2) exp(−z sin²θ − d tan²θ)/cos²θ dθ
    /// (y = tan θ), by the tanh-sinh rule on [0, π/2].
    SF_API real I_A2(real zz, real dd)
    {
        double z = zz, d = dd;
        if (std::isnan(z) || std::isnan(d)) return NaN;
        if (d <= 0) return Inf;
        if (z - d < -746) return 0;
        // θ = (π/2) u with u, 1 − u given separately so that cos θ stays accurate near π/2.
        struct F
        {
            double z, d;
            double operator()(double u, double w) const
            {
                double s = std::sin(Pi / 2 * u), c = std::sin(Pi / 2 * w), tn = s / c, e = -z * s * s - d * tn * tn;
                return c == 0 || e < -700 ? 0 : std::exp(e) / (c * c);
            }
        } f = { z, d };
        double h = 1, T = 0, sum = 0;
        for (int level = 0; level < 12; level++, h /= 2)
        {
            double add = 0;
            for (int k = level == 0 ? 0 : 1; k * h <= 5.5; k += level == 0 ? 1 : 2)
            {
                double t = k * h, s = Pi / 2 * std::sinh(t), ch = std::cosh(s);
                double w = Pi / 4 * std::cosh(t) / (ch * ch);
                double u = 1 / (1 + std::exp(2 * s)), v = 1 / (1 + std::exp(-2 * s));  // u + v = 1
                add += w * (k == 0 ? f(0.5, 0.5) : f(u, v) + f(v, u));
            }
            sum += add;
            double Tn = sum * h * Pi / 2;
            bool done = level > 2 && std::fabs(Tn - T) <= 1e-13 * Tn;
            T = Tn;
            if (done) break;
        }
        return std::exp(z - d) * T;
    }

    /// Student's t distribution function P(T_n ≤ x) = 1 − ½ I_(n/(n+x²))(n/2, 1/2) for x ≥ 0.
    SF_API real FStudent(real xx, int n)
    {
        double x = xx;
        if (std::isnan(x) || n <= 0) return NaN;
        if (x == 0) return 0.5;
        double r = n / (x * x), tail = 0.5 * RegIncBeta(r / (1 + r), 1 / (1 + r), 0.5 * n, 0.5);
        return x > 0 ? 1 - tail : tail;
    }
}
