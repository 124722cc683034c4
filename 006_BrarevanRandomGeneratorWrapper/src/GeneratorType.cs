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
		/// Clone of all following generators but Framework thus
		///   generators share one and only MT19937 environment
		///   ant it changes only by one step per one Rnd call
		///   so may be dangerous to use with MT externals.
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
