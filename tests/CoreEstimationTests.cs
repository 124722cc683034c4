using System;
using System.Linq;
using Brarevan.Core;
using Brarevan.Core.ContinuousVariates;
using Xunit;

namespace Brarevan.Tests
{
	/// <summary>
	/// Tests in one xUnit collection never run in parallel, so the shared generator is not drawn
	/// from concurrently.
	/// </summary>
	[Collection("Generator")]
	public class CoreEstimationTests : RestartedGenerator
	{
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
			// The true scale is 2. This range catches the formula check passing on a badly drawn
			// sample.
			Assert.InRange(expected, 1.6, 2.4);
		}
	}
}
