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
	}
}
