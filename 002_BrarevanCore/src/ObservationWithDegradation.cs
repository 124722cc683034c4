namespace Brarevan.Core
{
	/// <summary>
	/// Наблюдение деградационного процесса: моменты измерений и приращения показателя между ними.
	/// </summary>
	public class ObservationWithDegradation : Observation
	{
		/// <summary>
		/// Моменты измерений; их на одно больше, чем приращений.
		/// </summary>
		public double[] DegProcessT { get; set; }

		/// <summary>
		/// Приращения показателя деградации между соседними моментами измерений.
		/// </summary>
		public double[] DegProcessDifZ { get; set; }

		public ObservationWithDegradation()
		{
			DegProcessT = new double[0];
			DegProcessDifZ = new double[0];
		}

		public override object Clone()
		{
			var copy = (ObservationWithDegradation)base.Clone();
			copy.DegProcessT = (double[])DegProcessT.Clone();
			copy.DegProcessDifZ = (double[])DegProcessDifZ.Clone();
			return copy;
		}
	}
}
