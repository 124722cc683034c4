using Brarevan.Core;
using Brarevan.Core.ContinuousVariates;
using Brarevan.Core.Models;
using Brarevan.Core.Properties;
using Brarevan.LinearAlgebra;
using Brarevan.RandomGeneratorWrapper;
using Xunit;

namespace Brarevan.Tests
{
	public class SemiparametricAftWaldTests : RestartedGenerator
	{
		/// <summary>
		/// A sample of the parametric AFT model with β = 1 on covariates 0.5, 1, 2, n a group; with
		/// a step time, each group's covariate rises by 0.5 at that time.
		/// </summary>
		private static Sample<ObservationWithCovariate> Simulate(int n, double step = 0)
		{
			var plan = new PlanExperiment();
			foreach (var x in new[] { 0.5, 1, 2 })
			{
				var g = new GroupPlan();
				g.AddStress(new Covariate(0, new Vector(new[] { x })));
				if (step > 0)
					g.AddStress(new Covariate(step, new Vector(new[] { x + 0.5 })));
				plan.Groups.Add(g);
			}
			var seed = new Sample<ObservationWithCovariate>();
			for (var i = 0; i < 3; i++)
				seed.AddObservation(new ObservationWithCovariate(1, plan, i));
			var cf = StatsFactory.CreateCovariateFunction(Resources.NameLogLinWithoutFreeTerm);
			var truth = StatsFactory.CreateModel(Resources.NameAft, seed, cf, new RVGamma(0, 1, 2), 1);
			truth.RegressParameters[0].Value = 1;
			var sample = SampleOperations.CreateSample(truth, new[] { n, n, n });
			sample.Name = "sim";
			return sample;
		}

		[Fact]
		public void SemiparametricAftIsEstimatedUnderStepLoads()
		{
			// Each group's load steps up at time 2; the modified times grow inside each step, so the
			// estimate finds β = 1 of the parametric model the sample comes from.
			var cf = StatsFactory.CreateCovariateFunction(Resources.NameLogLinWithoutFreeTerm);
			var sample = Simulate(30, 2);
			var model = StatsFactory.CreateModel(Resources.NameSemiparamtricAft, sample, cf, 1);
			Tasks.Estimation(sample, model, null, new ProgressInformer());
			Assert.InRange(model.RegressParameters[0].Value, 0.6, 1.4);
		}

		[Fact]
		public void WaldIntervalOfSemiparametricAftCoversTheTruth()
		{
			var cf = StatsFactory.CreateCovariateFunction(Resources.NameLogLinWithoutFreeTerm);
			var sample = Simulate(30);
			var model = StatsFactory.CreateModel(Resources.NameSemiparamtricAft, sample, cf, 1);
			Tasks.Estimation(sample, model, null, new ProgressInformer());

			var method = Settings.Default.ConfidenceIntervalMethod;
			Settings.Default.ConfidenceIntervalMethod = ConfidenceIntervalMethod.Wald;
			try
			{
				Tasks.CalculateConfidenceIntervals(model, 0.05, new ProgressInformer());
			}
			finally
			{
				Settings.Default.ConfidenceIntervalMethod = method;
			}
			var ci = model.RegressParameters[0].ConfidenceInterval;
			Assert.InRange(1.0, ci.A, ci.B);

			// Over 100 such samples the estimate spreads with sd 0.11 and 96 of these intervals
			// cover 1, so the half-width is near 1.96·0.11.
			Assert.InRange((ci.B - ci.A) / 2, 0.12, 0.32);
		}
	}
}
