using System;
using Brarevan.Optimization;

namespace Brarevan.Core
{
	/// <summary>
	/// Непрерывная случайная величина с параметрами сдвига и масштаба.
	/// </summary>
	/// <remarks>Each public function is 0 (or its limit) outside the domain and hands on to a
	/// protected *InDomain hook. The hooks have numeric defaults, so a law needs to give only
	/// FInDomain and fInDomain; derivatives in a parameter are central differences in that
	/// parameter, derivatives in x central differences in x.</remarks>
	public abstract class RVContinuous : RVariate
	{
		/// <summary>
		/// Creates the Shift parameter (any real) and the Scale parameter (positive).
		/// </summary>
		protected RVContinuous(double shift, double scale)
		{
			Parameters.Add(ParameterType.Shift, new RVParameter(ParameterType.Shift,
				new ContinuousDomain(new Expression(-Constants.BigParameterValue), BoundType.LeftIn, new Expression(Constants.BigParameterValue), BoundType.RightIn), shift));
			Parameters.Add(ParameterType.Scale, new RVParameter(ParameterType.Scale,
				new ContinuousDomain(new Expression(Constants.SmallParameterValue), BoundType.LeftIn, new Expression(Constants.BigParameterValue), BoundType.RightIn), scale));
		}

		#region Функции

		/// <summary>
		/// Функция надежности.
		/// </summary>
		public double S(double x)
		{
			return 1 - F(x);
		}

		/// <summary>
		/// Функция интенсивности отказов; 0 вне области определения.
		/// </summary>
		public double h(double x)
		{
			return InDomain(x) ? hInDomain(x) : 0;
		}

		/// <summary>
		/// Cumulative hazard: 0 left of the domain, infinite right of it.
		/// </summary>
		public double H(double x)
		{
			if (InDomain(x))
				return HInDomain(x);
			return BelowDomain(x) ? 0 : double.PositiveInfinity;
		}

		public double dF(ParameterType parameterType, double x)
		{
			return InDomain(x) ? dFInDomain(parameterType, x) : 0;
		}

		public double df(ParameterType parameterType, double x)
		{
			return InDomain(x) ? dfInDomain(parameterType, x) : 0;
		}

		public double dh(ParameterType parameterType, double x)
		{
			return InDomain(x) ? dhInDomain(parameterType, x) : 0;
		}

		public double dH(ParameterType parameterType, double x)
		{
			return InDomain(x) ? dHInDomain(parameterType, x) : 0;
		}

		public double ddh(ParameterType parameterType1, ParameterType parameterType2, double x)
		{
			return InDomain(x) ? ddhInDomain(parameterType1, parameterType2, x) : 0;
		}

		public double ddH(ParameterType parameterType1, ParameterType parameterType2, double x)
		{
			return InDomain(x) ? ddHInDomain(parameterType1, parameterType2, x) : 0;
		}

		internal override double ScoreDensity(ParameterType parameterType, double x)
		{
			return df(parameterType, x);
		}

		#endregion

		#region Численные значения по умолчанию

		/// <summary>
		/// Step of the differences in x, relative to the scale.
		/// </summary>
		private double StepX
		{
			get { return 1e-5 * Parameters[ParameterType.Scale].Value; }
		}

		protected virtual double hInDomain(double x)
		{
			return fInDomain(x) / (1 - FInDomain(x));
		}

		protected virtual double HInDomain(double x)
		{
			return -Math.Log(1 - FInDomain(x));
		}

		protected virtual double dFInDomain(ParameterType parameterType, double x)
		{
			return NumericDerivative(parameterType, () => FInDomain(x));
		}

		protected virtual double dfInDomain(ParameterType parameterType, double x)
		{
			return NumericDerivative(parameterType, () => fInDomain(x));
		}

		protected virtual double dhInDomain(ParameterType parameterType, double x)
		{
			return NumericDerivative(parameterType, () => hInDomain(x));
		}

		protected virtual double dHInDomain(ParameterType parameterType, double x)
		{
			return NumericDerivative(parameterType, () => HInDomain(x));
		}

		/// <summary>
		/// Вторая производная функции распределения по x (производная плотности).
		/// </summary>
		protected virtual double ddFInDomain(double x)
		{
			return MathFunctions.NumericDerivative(fInDomain, x, StepX);
		}

		/// <summary>
		/// Вторая производная плотности по x.
		/// </summary>
		protected virtual double ddfInDomain(double x)
		{
			return MathFunctions.NumericDerivative(ddFInDomain, x, StepX);
		}

		protected virtual double ddFInDomain(ParameterType parameterType1, ParameterType parameterType2, double x)
		{
			return NumericDerivative(parameterType2, () => dFInDomain(parameterType1, x));
		}

		protected virtual double ddfInDomain(ParameterType parameterType1, ParameterType parameterType2, double x)
		{
			return NumericDerivative(parameterType2, () => dfInDomain(parameterType1, x));
		}

		protected virtual double ddhInDomain(ParameterType parameterType1, ParameterType parameterType2, double x)
		{
			return NumericDerivative(parameterType2, () => dhInDomain(parameterType1, x));
		}

		protected virtual double ddHInDomain(ParameterType parameterType1, ParameterType parameterType2, double x)
		{
			return NumericDerivative(parameterType2, () => dHInDomain(parameterType1, x));
		}

		#endregion
	}
}
