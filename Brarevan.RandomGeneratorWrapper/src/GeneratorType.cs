namespace Brarevan.RandomGeneratorWrapper
{
	/// <summary>
	/// Generator kinds.
	/// </summary>
	public enum GeneratorType
	{
		/// <summary>
		/// .Net-enviroment generator.
		/// </summary>
		Framework,
		/// <summary>
		/// Standard generator.
		/// </summary>
		Standart,
		/// <summary>
		/// Generator based on repeated fraction.
		/// </summary>
		Fraction,
		/// <summary>
		/// Generator based on Pi with some transformations.
		/// </summary>
		BasedOnPi,
		/// <summary>
		/// WELL512a WELL Equidistributed Long-period Linear
		///   random number generator with period 2^512 - 1;
		///   each kind keeps its own state, restarted from a
		///   fixed seed whenever the kind is chosen.
		/// </summary>
		Well512,
		/// <summary>
		/// WELL1024a WELL Equidistributed Long-period Linear 
		///   random number generator with strong tempering and
		///   faster initialization based on polynomial with
		///   period 1.0e307 and very good (not the best
		///   possible) equidistribution.
		/// </summary>
		Well1024,
		/// <summary>
		/// WELL19937a WELL Equidistributed Long-period Linear 
		///   random number generator with strong tempering and
		///   faster initialization based on polynomial with
		///   period 6.0e6001.
		/// </summary>
		Well19937,
		/// <summary>
		/// See Well19937.
		/// </summary>
		Well44497
	}
}
