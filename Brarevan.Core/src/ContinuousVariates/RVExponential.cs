/*
 * Models the shifted exponential distribution with location Shift and scale σ. The constructor
 * puts the support on the open half-line that starts at Shift and flags Shift as non-regular. The
 * overrides give closed forms for the CDF, density, quantiles, hazard and cumulative hazard, plus
 * their first and second derivatives in Shift and Scale. Every formula reads the current parameter
 * values when it is called. Most derivatives are written as fInDomain(x) times a factor in z = (x
 * - shift)/scale.
 */
using System;
using Brarevan.Optimization;

using Brarevan.Core.Attributes;
using Brarevan.Core.Properties;

namespace Brarevan.Core.ContinuousVariates
{
	/// <summary>
	/// Непрерывная случайная величина с экспонеинциальным распределением
	/// </summary>
	[StatsObject("NameExponential", "Images/ContinuousVariates/RVExponential.gif")]
	[FailureDistribution("Images/ContinuousVariates/RVExponentialForModels.gif")] 
	public class RVExponential : RVContinuous
	{
		public RVExponential(double shift, double scale)
			: base(shift, scale)
		{
			Name = Resources.NameExponential;
			// самым сложным при работе с непрерывными с.в. является правильное определение
			// области определения случайной величины
			var shiftParam = Parameters[ParameterType.Shift];
			Domain = new ContinuousDomain(new Expression(shiftParam), BoundType.Open);
			// Shift, which also serves as the support's lower bound just set above, is flagged as
			// non-regular.
			Parameters[ParameterType.Shift].IsRegular = false;
		} 
		
		/// <summary>
		/// Shift 0 and scale 1 give the standard exponential, F(x) = 1 - e^{-x}.
		/// </summary>
		public RVExponential() : this(0, 1) { }

		protected override double FInDomain(double x)
		{
			double shift = Parameters[ParameterType.Shift].Value;
			double scale = Parameters[ParameterType.Scale].Value;

			// Example: shift 1, scale 2, x 3 give z = 1, so F = 1 - e^{-1} ≈ 0.632.
			return 1 - Math.Exp(-(x - shift)/scale);
		}

		protected override double fInDomain(double x)
		{
			double shift = Parameters[ParameterType.Shift].Value;
			double scale = Parameters[ParameterType.Scale].Value;

			return Math.Exp(-(x - shift) / scale) / scale;
		}

		public override double FInv(double alpha)
		{
			double shift = Parameters[ParameterType.Shift].Value;
			double scale = Parameters[ParameterType.Scale].Value;

			// Solves 1 - e^{-(x-shift)/scale} = alpha for x. With shift 0 and scale 1, alpha 0.5
			// gives ln 2 ≈ 0.693. Alpha 1 makes Math.Log return negative infinity, so the result
			// is positive infinity.
			return shift - scale*Math.Log(1 - alpha);
		}

		public override double SInv(double alpha)
		{
			double shift = Parameters[ParameterType.Shift].Value;
			double scale = Parameters[ParameterType.Scale].Value;

			// Quantile of the survival function 1 - F, so SInv(alpha) equals FInv(1 - alpha).
			// Alpha 0 yields positive infinity.
			return shift - scale * Math.Log(alpha);
		}

		protected override double GeneralizedExpectationInDomain(double x)
		{
			double scale = Parameters[ParameterType.Scale].Value;

			// (1 - F) * (x + scale) equals e^{-(x-shift)/scale} * (x + scale), the integral of
			// t·f(t) from x to infinity. With shift 0, scale 1 and x 0 it gives 1, the mean.
			return (1 - FInDomain(x)) * (x + scale);
		}

		protected override double dFInDomain(ParameterType pt, double x)
		{
			switch (pt)
			{
				case ParameterType.Shift:
					// F depends on x and shift only through x - shift, so dF/dShift = -dF/dx = -f.
					return -fInDomain(x);
				case ParameterType.Scale:
					double shift = Parameters[ParameterType.Shift].Value;
					double scale = Parameters[ParameterType.Scale].Value;
					// Because dz/dScale = -z/scale, the chain rule gives dF/dScale = -f·z.
					return -fInDomain(x)*(x - shift)/scale;
				default:
					return 0;
			}
		}

		protected override double ddFInDomain(double x)
		{
			double scale = Parameters[ParameterType.Scale].Value;
			// Derivative of the density in x. Each unit step in x multiplies f by e^{-1/scale}.
			return -fInDomain(x) / scale;
		}

		protected override double ddFInDomain(ParameterType pt1, ParameterType pt2, double x)
		{
			double shift = Parameters[ParameterType.Shift].Value;
			double scale = Parameters[ParameterType.Scale].Value;

			if (pt1 == ParameterType.Shift && pt2 == ParameterType.Shift)
			{
				return -fInDomain(x)/scale;
			}
			else if (pt1 == ParameterType.Shift && pt2 == ParameterType.Scale ||
					 pt1 == ParameterType.Scale && pt2 == ParameterType.Shift)
			{
				// Obtained by differentiating -f in Scale with df/dScale = f(z - 1)/scale, which
				// gives f(1 - z)/scale.
				return fInDomain(x) * (1 - (x - shift) / scale) / scale; 
			}
			else if (pt1 == ParameterType.Scale && pt2 == ParameterType.Scale)
			{
                double z = (x - shift) / scale;
                // Example: z = 1 gives f/scale, and z = 2 gives 0.
                return fInDomain(x) * (2 - z) * z / scale;
			}
			return 0;
		}


		protected override double dfInDomain(ParameterType pt, double x)
		{
			double shift = Parameters[ParameterType.Shift].Value;
			double scale = Parameters[ParameterType.Scale].Value;
			switch (pt)
			{
				case ParameterType.Shift:
					return fInDomain(x) / scale;
				case ParameterType.Scale:
					return fInDomain(x) * ((x - shift) / scale - 1) / scale;
				default:
					return 0;
			}

		}

		protected override double ddfInDomain(double x)
		{
			double scale = Parameters[ParameterType.Scale].Value;
			return fInDomain(x) / (scale * scale);
		}

		protected override double ddfInDomain(ParameterType pt1, ParameterType pt2, double x)
		{
			double shift = Parameters[ParameterType.Shift].Value;
			double scale = Parameters[ParameterType.Scale].Value;

			if (pt1 == ParameterType.Shift && pt2 == ParameterType.Shift)
			{
				return fInDomain(x)/(scale * scale);
			}
			else if (pt1 == ParameterType.Shift && pt2 == ParameterType.Scale ||
					 pt1 == ParameterType.Scale && pt2 == ParameterType.Shift)
			{
				return fInDomain(x) * ((x - shift)/scale - 2)/(scale*scale);
			}
			else if (pt1 == ParameterType.Scale && pt2 == ParameterType.Scale)
			{
				double z = (x - shift)/scale;
				// Product rule applied to f(z - 1)/scale. At z = 0 the factor z² - 4z + 2 equals
				// 2.
				return fInDomain(x) * (z*z - 4*z + 2) / (scale*scale);
			}
			return 0;
		}

		protected override double hInDomain(double x)
		{
			double scale = Parameters[ParameterType.Scale].Value;

			// The hazard f/(1 - F) cancels to 1/scale, so it is the same for every x.
			return 1 / scale;
		}

		protected override double HInDomain(double x)
		{
            double shift = Parameters[ParameterType.Shift].Value;
            double scale = Parameters[ParameterType.Scale].Value;

            // -ln(1 - F) reduces to z. Example: shift 1, scale 2, x 5 give 2.
            return (x - shift) / scale;
		}

		protected override double dhInDomain(ParameterType pt, double x)
		{
			if (pt == ParameterType.Scale)
			{
				double scale = Parameters[ParameterType.Scale].Value;
				return -1/(scale*scale);
			}
			return 0;
		}

		protected override double ddhInDomain(ParameterType pt1, ParameterType pt2, double x)
		{
			if (pt1 == ParameterType.Scale && pt2 == ParameterType.Scale)
			{
				double scale = Parameters[ParameterType.Scale].Value;
				return 2 / (scale*scale*scale);
			}
			return 0;
		}

		protected override double dHInDomain(ParameterType pt, double x)
		{
			double scale = Parameters[ParameterType.Scale].Value;
			switch (pt)
			{
				case ParameterType.Shift:
					return -1/scale;
				case ParameterType.Scale:
                    double shift = Parameters[ParameterType.Shift].Value;
					// Equals -z/scale, the Scale derivative of z.
					return -(x - shift) / (scale * scale);
				default:
					return 0;
			}
		}

		protected override double ddHInDomain(ParameterType pt1, ParameterType pt2, double x)
		{
			if (pt1 == ParameterType.Shift && pt2 == ParameterType.Shift)
			{
				return 0;
			}
			double scale = Parameters[ParameterType.Scale].Value;
			if (pt1 == ParameterType.Shift && pt2 == ParameterType.Scale ||
					 pt1 == ParameterType.Scale && pt2 == ParameterType.Shift)
			{
				return 1 / (scale*scale);
			}
			else if (pt1 == ParameterType.Scale && pt2 == ParameterType.Scale)
			{
                double shift = Parameters[ParameterType.Shift].Value;
				return 2 * (x - shift) / (scale * scale * scale);
			}
			return 0;
		}

		public override double FisherInformation(ParameterType pt1, ParameterType pt2)
		{
			if (pt1 == ParameterType.Scale || pt2 == ParameterType.Scale)
				return 1/Math.Pow(Parameters[ParameterType.Scale].Value, 2);
			return 0;
		}
	}
}
