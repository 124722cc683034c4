using System;
using Brarevan.Core.Attributes;
using Brarevan.Core.Properties;
using Brarevan.Optimization;
using Brarevan.SpecialFunctionsWrapper;

namespace Brarevan.Core.ContinuousVariates
{
	/// <summary>
	/// Нормальный закон распределения
	/// <para>params: shift (математическое ожидание), scale (среднеквадратичное отклонение)</para>
	/// </summary>
	[StatsObject("NameNormal", "Images/ContinuousVariates/RVNormal.gif")]
	public class RVNormal : RVContinuous
	{
		public RVNormal(double shift, double scale)
			: base(shift, scale)
		{
			Name = Resources.NameNormal;
			Domain = new ContinuousDomain();
		}

		public RVNormal()
			: this(0, 1)
		{
		}

		/// <summary>
		/// Standard normal distribution function, 1/2 + sign(u)·γ(1/2, u²/2) / (2√π), through the
		/// lower incomplete gamma.
		/// </summary>
		internal static double Phi(double u)
		{
			return 0.5 + 0.5 * Math.Sign(u) * SpecialFunctions.IncGamma(0.5 * u * u, 0.5) / Math.Sqrt(Math.PI);
		}

		protected override double FInDomain(double x)
		{
			return Phi((x - Parameters[ParameterType.Shift].Value) / Parameters[ParameterType.Scale].Value);
		}

		protected override double fInDomain(double x)
		{
			var scale = Parameters[ParameterType.Scale].Value;
			var z = (x - Parameters[ParameterType.Shift].Value) / scale;
			return Math.Exp(-0.5 * z * z) / (Math.Sqrt(2 * Math.PI) * scale);
		}
	}
}
