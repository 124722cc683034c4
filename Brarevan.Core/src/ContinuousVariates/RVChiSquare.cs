namespace Brarevan.Core.ContinuousVariates
{
	/// <summary>
	/// Закон хи-квадрат: гамма-закон с масштабом 2 и формой k/2, k — число степеней свободы.
	/// </summary>
	public class RVChiSquare : RVGamma
	{
		/// <param name="degreesOfFreedom">Число степеней свободы</param>
		public RVChiSquare(int degreesOfFreedom)
			: base(0, 2, degreesOfFreedom / 2.0)
		{
			Name = "Хи-квадрат";
		}

		/// <summary>
		/// Used by Clone and Open, which then set the parameters.
		/// </summary>
		private RVChiSquare()
			: this(1)
		{
		}

		public override string ToString()
		{
			return string.Format("{0}({1})", Name, 2 * Parameters[ParameterType.Form].Value);
		}
	}
}
