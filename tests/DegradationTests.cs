using Brarevan.Core;
using Brarevan.Core.ContinuousVariates;
using Brarevan.Optimization;
using Xunit;

namespace Brarevan.Tests
{
	public class DegradationTests : RestartedGenerator
	{
		/// <summary>
		/// The model draws 40 paths of increments ΔZ = (α0 + α1·Δt)·Z, Z ~ Gamma(scale 1, form 3),
		/// on its unequal random time grid (equal steps would not tell α0 from α1); a new model
		/// on that sample, started from its own defaults with the law held fixed, must find the
		/// trend (0.5, 1) again by maximum likelihood, above the likelihood at the start.
		/// </summary>
		[Fact]
		public void EstimatesLinearTrendOfSimulatedPaths()
		{
			var sample = new Sample<ObservationWithDegradation>();
			for (var i = 0; i < 40; i++)
				sample.AddObservation(new ObservationWithDegradation { DegProcessT = new double[11], DegProcessDifZ = new double[10] });
			var truth = new DegradationModel(sample, new TFLinear(), new RVGamma(0, 1, 3), 2);
			truth.TrendParameters[0].Value = 0.5;
			truth.TrendParameters[1].Value = 1;
			truth.GetTimeSample(0, 2, 0);
			truth.GetSample();

			var model = new DegradationModel(sample, new TFLinear(), new RVGamma(0, 1, 3), 2);
			foreach (var p in model.TrendParameters)
				p.IsEstimated = true;
			var lnL0 = model.LikelihoodFunction.Function(model.ParametersToVector());
			new Estimation(model.LikelihoodFunction) { MaxIterationNumber = 200, OptimumType = OptimumType.Maximum }.Estimate(model, sample);

			Assert.True(model.LikelihoodFunction.Function(model.ParametersToVector()) > lnL0);
			Assert.InRange(model.TrendParameters[0].Value, 0.3, 0.7);
			Assert.InRange(model.TrendParameters[1].Value, 0.8, 1.2);
			Assert.Equal(1, model.Rvariate[ParameterType.Scale], 12);
		}
	}
}
