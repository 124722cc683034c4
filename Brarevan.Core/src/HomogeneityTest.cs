using System;

namespace Brarevan.Core
{
	/// <summary>
	/// Provides methods to test the homogeneity of two samples.
	/// </summary>
	public abstract class HomogeneityTest
	{
		/// <summary>
		/// The first sample.
		/// </summary>
		protected Sample<Observation> Sample1;

		/// <summary>
		/// The second sample.
		/// </summary>
		protected Sample<Observation> Sample2;

		/// <summary>
		/// Returns the statistic of the test.
		/// </summary>
		public abstract double Statistic();

		/// <summary>
		/// Returns the predefined distribution of the test statistic.
		/// </summary>
		public abstract RVariateBase Distribution();

		/// <summary>
		/// Both samples are required and must be different objects. The test compares two distinct
		/// samples, so passing the same sample twice is rejected.
		/// </summary>
		protected HomogeneityTest(Sample<Observation> sample1, Sample<Observation> sample2)
		{
			if (sample1 == null)
				throw new ArgumentNullException("sample1");

			if (sample2 == null)
				throw new ArgumentNullException("sample2");

			// This compares references, so two separate samples with equal contents are still
			// accepted.
			if (sample1 == sample2)
				throw new ArgumentNullException("Sample1 is equal to sample2.");

			this.Sample1 = sample1;
			this.Sample2 = sample2;
		}

	}
}
