/*
 * Models the Johnson SB distribution on a bounded support. The constructor adds two form
 * parameters to the shift and scale from the base class, and builds the domain's bounds from the
 * Shift and Scale parameter objects. U maps x to a standard normal argument: FInDomain passes it
 * to RVNormal.Phi, and fInDomain turns it into a density by the chain rule.
 */
using System;
using Brarevan.Core.Attributes;
using Brarevan.Core.Properties;
using Brarevan.Optimization;

namespace Brarevan.Core.ContinuousVariates
{
	/// <summary>
	/// Закон распределения Sb-Джонсона
	/// <para>params: shift, scale, form1, form2; support (shift, shift + scale), where
	/// form1 + form2·ln(z / (1 − z)) with z = (x − shift) / scale is standard normal</para>
	/// </summary>
	[StatsObject("NameSbJohnson", "Images/ContinuousVariates/RVSbJohnson.gif")]
	public class RVSbJohnson : RVContinuous
	{
		public RVSbJohnson(double shift, double scale, double form1, double form2)
			: base(shift, scale)
		{
			Name = Resources.NameSbJohnson;
			var dForm = new ContinuousDomain(
				new Expression(-Constants.BigParameterValue), BoundType.LeftIn,
				new Expression(Constants.BigParameterValue), BoundType.RightIn);
			// form1 may take any value between −BigParameterValue and BigParameterValue. form2 is
			// kept at SmallParameterValue or more, so the transform increases with x and the
			// density stays positive.
			Parameters.Add(ParameterType.Form, new RVParameter(ParameterType.Form, dForm, form1));
			var dForm2 = new ContinuousDomain(
				new Expression(Constants.SmallParameterValue), BoundType.LeftIn,
				new Expression(Constants.BigParameterValue), BoundType.RightIn);
			Parameters.Add(ParameterType.Form2, new RVParameter(ParameterType.Form2, dForm2, form2));

			var s = Parameters[ParameterType.Shift];
			var sc = Parameters[ParameterType.Scale];
			// The right bound is built from the parameter objects rather than their current
			// values. Both bounds are open because the logarithm is infinite at z = 0 and z = 1.
			var right = new Expression("Shift+Scale");
			right.AddVariable(s, "Shift");
			right.AddVariable(sc, "Scale");
			Domain = new ContinuousDomain(new Expression(s), BoundType.LeftOut, right, BoundType.RightOut);
		}

		public RVSbJohnson()
			: this(0, 1, 0, 1)
		{
		}

		private double U(double x, out double z)
		{
			z = (x - Parameters[ParameterType.Shift].Value) / Parameters[ParameterType.Scale].Value;
			// With the defaults (0, 1, 0, 1) and x = 0.5: z = 0.5 and ln(1) = 0, so u = 0 and
			// FInDomain gives Phi(0) = 0.5.
			return Parameters[ParameterType.Form].Value + Parameters[ParameterType.Form2].Value * Math.Log(z / (1 - z));
		}

		protected override double FInDomain(double x)
		{
			double z;
			return RVNormal.Phi(U(x, out z));
		}

		protected override double fInDomain(double x)
		{
			double z;
			// The density needs u for the normal factor and z for the Jacobian. At x = 0.5 with
			// the defaults it is 1·exp(0)/(2.5066·1·0.25) ≈ 1.596.
			var u = U(x, out z);
			var scale = Parameters[ParameterType.Scale].Value;
			// du/dx = form2 / (scale·z·(1 − z)).
			return Parameters[ParameterType.Form2].Value * Math.Exp(-0.5 * u * u) / (Math.Sqrt(2 * Math.PI) * scale * z * (1 - z));
		}
	}
}
