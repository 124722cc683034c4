using System;
using System.Linq;
using Brarevan.Core;
using Brarevan.Core.ContinuousVariates;
using Brarevan.Core.NonparametricMethods;
using Wintellect.PowerCollections;
using Xunit;

namespace Brarevan.Tests
{
	[Collection("Generator")]
	public class CoreEstimationTests : RestartedGenerator
	{
		static Sample<Observation> Censored(params double[] values)
		{
			// A negative value marks a right-censored observation.
			return new Sample<Observation>(new BigList<Observation>(values.Select(v =>
				new Observation(Math.Abs(v), v < 0 ? ObservationType.RightCensored : ObservationType.Complete))));
		}

		[Fact]
		public void EstimationMaximisesTheCensoredLikelihood()
		{
			var sample = Tasks.CreateSample(new RVExponential(0, 2), 300, new ProgressInformer());
			SampleOperations.CensoringFirstType(sample, 3);
			var fit = new RVExponential(0, 1);
			fit.Parameters[ParameterType.Scale].IsEstimated = true;

			Tasks.Estimation(sample, fit, null, new ProgressInformer());

			// The censored exponential's estimate is the total time over the number of failures.
			double expected = sample.Sum(o => o.Value) / sample.CompletedObservationsCount;
			Assert.Equal(expected, fit.Parameters[ParameterType.Scale].Value, 3);
			Assert.InRange(expected, 1.6, 2.4);
		}

		[Fact]
		public void KaplanMeierAndNelsonAalenKeepCensoredTiesAtRisk()
		{
			var km = new KaplanMeier(Censored(5, -2, 3, 1, -3, 3));
			var na = new NelsonAalen(Censored(5, -2, 3, 1, -3, 3));

			Assert.Equal(new[] { 1.0, 5 / 6.0, 5 / 12.0, 5 / 12.0, 0 }, new[] { 0.5, 2, 3, 4.9, 5 }.Select(km.NonParametricEstimation), new Tolerance());
			Assert.Equal(new[] { 0, 1 / 6.0, 2 / 3.0, 5 / 3.0 }, new[] { 0.5, 2.9, 3, 5 }.Select(na.NonParametricEstimation), new Tolerance());
		}

		[Fact]
		public void PowerIsTheShareOfH1BeyondTheH0CriticalValue()
		{
			var h0 = Censored(Enumerable.Range(1, 100).Select(i => (double)i).ToArray());
			var h1 = Censored(50, 96, 97, 100, 200);

			Assert.Equal(0.8, Tasks.CalculatePower(h0, h1, 0.05), 10);
		}

		class Tolerance : System.Collections.Generic.IEqualityComparer<double>
		{
			public bool Equals(double x, double y) { return Math.Abs(x - y) < 1e-12; }
			public int GetHashCode(double x) { return 0; }
		}
	}
}
