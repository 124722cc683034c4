/*
 * Models the geometric distribution on k = 0, 1, 2, … with probability p. p is stored under the
 * ParameterType.Shift key with range (0, 1]. The pmf, the CDF and the ratio r all read p from that
 * key.
 */
using System;
using Brarevan.Core.Attributes;
using Brarevan.Core.Properties;
using Brarevan.Optimization;
using Brarevan.LinearAlgebra;

namespace Brarevan.Core.DiscreteVariates
{
    /// <summary>
    /// Дискретная случайная величина с геометрическим распределением
    /// </summary>
    public sealed class RVGeometric : RVDiscrete
    {
		public RVGeometric(double p)
			: base()
		{
			Name = Resources.NameGeometric;

			// определение параметров распределения
			var parameterDomain = new ContinuousDomain(new Expression(0d), BoundType.Open,
				new Expression(1d), BoundType.RightClosed);
			Parameters.Add(ParameterType.Shift, new RVParameter(ParameterType.Shift, parameterDomain, p));

			// определение области определения случайной величины
			Domain = new ContinuousDomain(new Expression(0d), BoundType.Closed);
		}

		protected override double fInDomain(double x)
		{
			// The cast truncates toward zero. Example: x = 2.7 gives k = 2, and with p = 0.25, f =
			// 0.140625.
			int k = (int) x;
			double p = Parameters[ParameterType.Shift].Value;
			return p * Math.Pow(1 - p, k);
		}

		protected override double FInDomain(double x)
		{
			int k = (int) x;
			double p = Parameters[ParameterType.Shift].Value;
			// 1 - (1-p)^{k+1}
			return 1 - Math.Pow(1 - p, k + 1);
		}

		internal override double r(int k)
		{
			double p = Parameters[ParameterType.Shift].Value;
			// f(k+1)/f(k) equals 1 - p for every k, so k is not used.
			return 1 - p;
		}
    }
}
