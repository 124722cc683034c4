/*
 * Evaluates a three-parameter continuous variate with shift a, scale s and form f. With E =
 * exp(-(x-a)/s), its c.d.f. is (1-E)·exp(-f·E) and its density is E·exp(-f·E)·(1+f(1-E))/s. It
 * also gives first and second derivatives of both, in x and in each parameter, in closed form from
 * E, v = (x-a)/s and G = exp(-f·E). Several derivatives call the density or c.d.f. methods instead
 * of repeating their formulas, so all of them read the current parameter values.
 */
using System;

namespace Brarevan.Core.ContinuousVariates
{
	/// <summary>
	/// Continuous random variate with the c.d.f. H(x) = (1-exp(-e*(x-a)/s))*exp(-f*exp(-(x-a)/s)).
	/// </summary>
	public class RVGompertzW : RVContinuous
	{
		/// <summary>
		/// Creates a <see cref="RVGompertzW"/> random variate by parameters.
		/// </summary>
		/// <param name="shift">The shift parameter of the random variate.</param>
		/// <param name="scale">The scale parameter of the random variate.</param>
		/// <param name="form">The form parameter of the random variate.</param>
		/// <exception cref="System.ArgumentOutOfRangeException"></exception>
		public RVGompertzW(double shift, double scale, double form)
			: base(shift, scale)
		{
			Name = Properties.Resources.NameGompertzW;

			// The form parameter must lie above Constants.SmallParameterValue (open bound) and at
			// or below Constants.BigParameterValue (closed bound).
			Brarevan.Optimization.ContinuousDomain parametersDomain = new Brarevan.Optimization.ContinuousDomain(new Brarevan.Optimization.Expression(Constants.SmallParameterValue),
				Brarevan.Optimization.BoundType.Open, new Brarevan.Optimization.Expression(Constants.BigParameterValue), Brarevan.Optimization.BoundType.Closed);
			Parameters.Add(ParameterType.Form, new RVParameter(ParameterType.Form, parametersDomain, form, ""));

			RVParameter shiftParameter = Parameters[ParameterType.Shift];

			// The support starts at the shift parameter. At x = a, E = 1 and the c.d.f. is 0; for
			// x < a, E > 1 would make it negative.
			Domain = new Brarevan.Optimization.ContinuousDomain(new Brarevan.Optimization.Expression(shiftParameter), Brarevan.Optimization.BoundType.None);

			Parameters[ParameterType.Shift].IsRegular = false;
		}

		/// <summary>
		/// Creates a <see cref="RVGompertzW"/> random variate with shift=0, scale=1 and form=1.
		/// </summary>
		public RVGompertzW() : this(0.0, 1.0, 1.0) { }

		protected override double FInDomain(double x)
		{
			double a = Parameters[ParameterType.Shift].Value;
			double s = Parameters[ParameterType.Scale].Value;
			double f = Parameters[ParameterType.Form].Value;

			// Example: with a = 0, s = 1, f = 1 and x = 0, E = 1 and the result is 0; as x grows,
			// E tends to 0 and the result tends to 1.
			double E = Math.Exp(-(x - a) / s);

			return (1.0 - E) * Math.Exp(-f * E);
		}

		protected override double fInDomain(double x)
		{
			double a = Parameters[ParameterType.Shift].Value;
			double s = Parameters[ParameterType.Scale].Value;
			double f = Parameters[ParameterType.Form].Value;

			double E = Math.Exp(-(x - a) / s);

			// Derivative of the c.d.f. in x, using dE/dx = -E/s; at a = 0, s = 1, f = 1, x = 0 it
			// gives exp(-1) ≈ 0.368.
			return E * Math.Exp(-f * E) * (1.0 + f * (1.0 - E)) / s;
		}

		/// <summary>
		/// Parameter types other than shift, scale and form give 0.
		/// </summary>
		protected override double dFInDomain(ParameterType pt, double x)
		{
			double a = Parameters[ParameterType.Shift].Value;
			double s = Parameters[ParameterType.Scale].Value;

			switch (pt)
			{
				case ParameterType.Shift:
					// The c.d.f. depends on x and a only through x - a, so its shift derivative is
					// minus the density.
					return -fInDomain(x);
				case ParameterType.Scale:
					// Scale enters only through v, and dv/ds = -v/s turns the x-derivative into
					// -density·v.
					return -fInDomain(x) * (x - a) / s;
				case ParameterType.Form:
					// The form enters only through exp(-f·E), so dF/df = -E·F.
					return -FInDomain(x) * Math.Exp(-(x - a) / s);
				default:
					return 0.0;
			}
		}

		/// <summary>
		/// Second x-derivative of the c.d.f., which is the first x-derivative of the density; it is
		/// reused below for the shift-shift case.
		/// </summary>
		protected override double ddFInDomain(double x)
		{
			double a = Parameters[ParameterType.Shift].Value;
			double s = Parameters[ParameterType.Scale].Value;
			double f = Parameters[ParameterType.Form].Value;

			double v = (x - a) / s;
			double E = Math.Exp(-v);
			double G = Math.Exp(-f * E);
			return E * G * (-1.0 + f * (2.0 * E + (1.0 - E) * (f * E - 1.0))) / (s * s);
		}

		protected override double ddFInDomain(ParameterType pt1, ParameterType pt2, double x)
		{
			double a = Parameters[ParameterType.Shift].Value;
			double s = Parameters[ParameterType.Scale].Value;
			double f = Parameters[ParameterType.Form].Value;

			double v = (x - a) / s;
			double E = Math.Exp(-v);
			double G = Math.Exp(-f * E);

			// Because the dependence is on x - a, two shift derivatives equal two x-derivatives.
			if (pt1 == ParameterType.Shift && pt2 == ParameterType.Shift)
				return ddFInDomain(x);

			if ((pt1 == ParameterType.Shift && pt2 == ParameterType.Scale)
				|| (pt1 == ParameterType.Scale && pt2 == ParameterType.Shift))
				return (E * G * (1.0 - v + f * (2.0 * v * E + (1.0 - E) * (1.0 - v + f * v * E)))) / (s * s);

			if (pt1 == ParameterType.Scale && pt2 == ParameterType.Scale)
				return E * G * v * (2.0 - v + f * (2.0 * v * E + (1.0 - E) * (2.0 - v + f * v * E))) / (s * s);

			if ((pt1 == ParameterType.Shift && pt2 == ParameterType.Form)
				||(pt1 == ParameterType.Form && pt2 == ParameterType.Shift))
				return E * G * (2.0 * E - 1.0 + f * E * (1.0 - E)) / s;

			if ((pt1 == ParameterType.Scale && pt2 == ParameterType.Form)
				|| (pt1 == ParameterType.Form && pt2 == ParameterType.Scale))
				return E * G * v * (2.0 * E - 1.0 + f * E * (1.0 - E)) / s;

			// Differentiating dF/df = -E(1-E)G again in f brings one more factor of -E.
			if (pt1 == ParameterType.Form && pt2 == ParameterType.Form)
				return E * E * G * (1.0 - E);

			return 0.0;
		}

		/// <summary>
		/// Each case is the density times the derivative of its logarithm, -v - f·E + log(1+f(1-E))
		/// - log s, in the given parameter.
		/// </summary>
		protected override double dfInDomain(ParameterType pt, double x)
		{
			double f = Parameters[ParameterType.Form].Value;
			double a = Parameters[ParameterType.Shift].Value;
			double s = Parameters[ParameterType.Scale].Value;

			double v = (x - a) / s;
			double E = Math.Exp(-v);

			switch (pt)
			{
				case ParameterType.Shift:
					return fInDomain(x) * (1.0 - E * f - E * f / (1.0 + f * (1.0 - E))) / s;
				case ParameterType.Scale:
					return fInDomain(x) * (v * (1.0 - E * f - E * f / (1.0 + f * (1.0 - E))) - 1.0) / s;
				case ParameterType.Form:
					// At x = a, E = 1, so this gives minus the density.
					return fInDomain(x) * ((1.0 - E) / (1.0 + f * (1.0 - E)) - E);
				default:
					return 0.0;
			}
		}


		/// <summary>
		/// Second x-derivative of the density, written as the density times a factor; it is reused
		/// for the shift-shift case.
		/// </summary>
		protected override double ddfInDomain(double x)
		{
			double f = Parameters[ParameterType.Form].Value;
			double a = Parameters[ParameterType.Shift].Value;
			double s = Parameters[ParameterType.Scale].Value;

			double E = Math.Exp(-(x - a) / s);

			return fInDomain(x) * (1.0 + ((2.0 * E * f - 3.0) / (1.0 + f * (1.0 - E)) + (E * f - 3.0)) * E * f) / (s * s);
		}

		/// <summary>
		/// Each case is the density times a factor, and mixed pairs are accepted in either order.
		/// </summary>
		protected override double ddfInDomain(ParameterType pt1, ParameterType pt2, double x)
		{
			double a = Parameters[ParameterType.Shift].Value;
			double s = Parameters[ParameterType.Scale].Value;
			double f = Parameters[ParameterType.Form].Value;

			double v = (x - a) / s;
			double E = Math.Exp(-v);

			if (pt1 == ParameterType.Shift && pt2 == ParameterType.Shift)
				return ddfInDomain(x);

			if ((pt1 == ParameterType.Shift && pt2 == ParameterType.Scale)
				|| (pt1 == ParameterType.Scale && pt2 == ParameterType.Shift))
				{
					// Terms over 1 + f(1-E), which come from the log(1+f(1-E)) part of the log
					// density, are collected separately before the sum.
					double addition = E * f * (-3.0 * v + 2.0 * E * f * v + 2.0) / (1.0 + f * (1.0 - E));
					return fInDomain(x) * (-2.0 + v - 3.0 * v * E * f + 2.0 * E * f + f * f * E * E * v + addition) / (s * s);
				}


			if ((pt1 == ParameterType.Shift && pt2 == ParameterType.Form)
				|| (pt1 == ParameterType.Form && pt2 == ParameterType.Shift))
				return fInDomain(x) * (-2.0 * E + E * E * f + (1.0 - 2.0 * E + 2.0 * E * E * f - f * E) / (1.0 + f * (1.0 - E))) / s;

			if (pt1 == ParameterType.Scale && pt2 == ParameterType.Scale)
			{
				double addition = v * E * f * (-3.0 * v + 2.0 * E * f * v + 4.0) / (1.0 + f * (1.0 - E));
                return fInDomain(x) * (2.0 - 4.0 * v + v * v + f * v * E * (-3.0 * v + 4.0 + f * v * E) + addition) / (s * s);
			}

			if ((pt1 == ParameterType.Scale && pt2 == ParameterType.Form)
				|| (pt1 == ParameterType.Form && pt2 == ParameterType.Scale))
			{
				double addition = (2.0 * E * E * f * v + v - 2.0 * E * v - E * v * f - 1.0 + E) / (1.0 + f * (1.0 - E));
				return fInDomain(x) * (-2.0 * E * v + E * E * f * v + E + addition) / s;
			}

			if (pt1 == ParameterType.Form && pt2 == ParameterType.Form)
				return fInDomain(x) * (E * E - 2.0 * E * (1.0 - E) / (1.0 + f * (1.0 - E)));

			// Any pair that includes another parameter type gives 0.
			return 0.0;
		}
	}
}
