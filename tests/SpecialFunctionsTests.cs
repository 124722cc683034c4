/*
 * Checks the special-function wrapper against closed forms, power series, a Simpson quadrature and
 * central differences, with every comparison going through Near's tolerance. The derivative theory
 * picks a function family by number and maps the selectors A, B and Z onto positions of one
 * argument array. It then compares each first derivative with a numerical difference of the
 * function, and each second derivative with one of the first derivative.
 */
using System;
using Xunit;
using static Brarevan.SpecialFunctionsWrapper.SpecialFunctions;

namespace Brarevan.Tests
{
	public class SpecialFunctionsTests
	{
		/// <summary>
		/// The tolerance is relative when |expected| exceeds 1 and absolute below that; expected 24
		/// at 1e-10 allows an error up to 2.4e-9.
		/// </summary>
		static void Near(double expected, double actual, double tolerance = 1e-10) =>
			Assert.True(Math.Abs(actual - expected) <= tolerance * Math.Max(1, Math.Abs(expected)), $"expected {expected:R}, got {actual:R}");

		[Fact]
		public void GammaAndBetaFollowTheirDefinitions()
		{
			Near(24, Gamma(5));
			Near(Math.Sqrt(Math.PI), Gamma(0.5));
			Near(-2 * Math.Sqrt(Math.PI), Gamma(-0.5));
			Assert.True(double.IsPositiveInfinity(Gamma(200)));
			Near(1 / 12.0, Beta(2, 3));
		}

		[Fact]
		public void IncGammaIsTheLowerUnregularisedIntegralWithZFirst()
		{
			// With a = 1 the lower integral of e^-t from 0 to z is 1 − e^-z, which shows that z
			// comes first.
			foreach (var z in new[] { 0.3, 5.0 }) Near(1 - Math.Exp(-z), IncGamma(z, 1));
			Near(0.682689492137086, IncGamma(0.5, 0.5) / Math.Sqrt(Math.PI));  // erf(1/√2)
			Near(Gamma(2.5), IncGamma(double.PositiveInfinity, 2.5));
			Assert.Equal(0, IncGamma(0, 2.5));
			Assert.True(double.IsNaN(IncGamma(double.NaN, 2.5)));
		}

		[Fact]
		public void IncBetaIsTheUnregularisedIntegralAlsoForBZero()
		{
			// This is the integral of t(1−t)² from 0 to z.
			foreach (var z in new[] { 0.3, 0.8 }) Near(z * z / 2 - 2 * z * z * z / 3 + z * z * z * z / 4, IncBeta(z, 2, 3));
			// With b = 0 the integrand is t/(1−t), whose integral from 0 to z is −ln(1−z) − z; z =
			// 0.6 gives −ln 0.4 − 0.6.
			Near(-Math.Log(0.4) - 0.6, IncBeta(0.6, 2, 0));
		}

		[Fact]
		public void FStudentIsTheStudentDistributionFunction()
		{
			Near(0.5, FStudent(0, 7));
			// One degree of freedom gives 1/2 + atan(t)/π, so t = 1 gives 0.75.
			Near(0.75, FStudent(1, 1));
			// Two degrees of freedom give 1/2 + t/(2√(2+t²)); t = −1.5 puts 2.25 under the root.
			Near(0.5 - 1.5 / (2 * Math.Sqrt(2 + 2.25)), FStudent(-1.5, 2));
		}

		[Theory]
		[InlineData(0.05)]
		[InlineData(1.3)]
		public void I_BesselMatchesTheSeriesOfTheBesselFunctions(double z)
		{
			// e^{-z}[I_{-1/4}(z) - I_{1/4}(z)], I_ν(z) = Σ (z/2)^{2k+ν} / (k! Γ(k+ν+1)).
			Func<double, double> besselI = nu =>
			{
				double term = Math.Pow(z / 2, nu) / Gamma(1 + nu), sum = term;
				// Each term is the previous one times (z/2)²/(k(k+ν)), the ratio of consecutive
				// series terms.
				for (int k = 1; k < 60; k++) sum += term *= z * z / 4 / (k * (k + nu));
				return sum;
			};
			Near(Math.Exp(-z) * (besselI(-0.25) - besselI(0.25)), I_Bessel(z), 1e-9);
		}

		[Fact]
		public void I_A2MatchesItsDefiningIntegral()
		{
			// At z = 0 the integral is e^-d·√(π/d)/2, so d = 2 gives this value.
			Near(Math.Exp(-2) * Math.Sqrt(Math.PI / 2) / 2, I_A2(0, 2));
			// Simpson's rule for ∫₀^∞ exp(z/(1+y²) − d(1+y²)) dy, the tail beyond y = 12 being below 1e-30.
			double z = 1.2, d = 0.5, h = 12.0 / 4000, sum = 0;
			for (int i = 0; i <= 4000; i++)
				sum += (i == 0 || i == 4000 ? 1 : i % 2 == 1 ? 4 : 2) * Math.Exp(z / (1 + i * h * i * h) - d * (1 + i * h * i * h));
			Near(sum * h / 3, I_A2(z, d), 1e-9);
		}

		/// <summary>Each derivative against a central difference of the function (or of the first derivative) it differentiates.</summary>
		[Theory]
		[InlineData(0, 1.7, 2.5, 0)]
		[InlineData(1, 1.7, 2.5, 0)]
		[InlineData(1, 30, 2.5, 0)]
		[InlineData(1, 900, 2.5, 0)]
		[InlineData(2, 2.5, 1.7, 0)]
		[InlineData(3, 0.3, 2.5, 1.7)]
		[InlineData(3, 0.95, 2.5, 1.7)]
		[InlineData(3, 0.6, 2, 0)]
		public void DerivativesMatchFiniteDifferences(int family, double x0, double x1, double x2)
		{
			var p = new[] { x0, x1, x2 };
			// Per family: the function, its d and dd, and which of p the selectors A, B, Z move (-1: invalid).
			Func<double[], double> f; Func<DiffVariable, double[], double> d; Func<DiffVariable, DiffVariable, double[], double> dd; int[] index;
			switch (family)
			{
				case 0: f = q => Gamma(q[0]); d = (v, q) => dGamma(q[0]); dd = (v, w, q) => ddGamma(q[0]); index = new[] { 0, -1, -1 }; break;
				// For IncGamma, A moves the second argument and Z the first; B is not one of its
				// variables.
				case 1: f = q => IncGamma(q[0], q[1]); d = (v, q) => dIncGamma(v, q[0], q[1]); dd = (v, w, q) => ddIncGamma(v, w, q[0], q[1]); index = new[] { 1, -1, 0 }; break;
				case 2: f = q => Beta(q[0], q[1]); d = (v, q) => dBeta(v, q[0], q[1]); dd = (v, w, q) => ddBeta(v, w, q[0], q[1]); index = new[] { 0, 1, -1 }; break;
				default: f = q => IncBeta(q[0], q[1], q[2]); d = (v, q) => dIncBeta(v, q[0], q[1], q[2]); dd = (v, w, q) => ddIncBeta(v, w, q[0], q[1], q[2]); index = new[] { 1, 2, 0 }; break;
			}
			Func<Func<double[], double>, int, double> diff = (g, i) =>
			{
				// The step grows with |p[i]|, e.g. 9e-3 at 900, and p[i] is restored so the next
				// difference starts from the original point.
				double h = 1e-5 * Math.Max(1, Math.Abs(p[i])), keep = p[i];
				p[i] = keep + h; var up = g(p);
				p[i] = keep - h; var down = g(p);
				p[i] = keep;
				return (up - down) / (2 * h);
			};
			for (var v = DiffVariable.A; v <= DiffVariable.Z; v++)
			{
				if (index[v - DiffVariable.A] < 0)
				{
					// Gamma skips this check, but the other families must return NaN for a
					// selector they do not take.
					if (family > 0) Assert.True(double.IsNaN(d(v, p)), $"{v} is no variable of family {family}");
					continue;
				}
				Near(diff(f, index[v - DiffVariable.A]), d(v, p), 1e-6);
				for (var w = DiffVariable.A; w <= DiffVariable.Z; w++)
					if (index[w - DiffVariable.A] >= 0)
						Near(diff(q => d(v, q), index[w - DiffVariable.A]), dd(v, w, p), 1e-6);
			}
			if (family > 0) Assert.True(double.IsNaN(dd((DiffVariable)7, DiffVariable.A, p)));
		}
	}
}
