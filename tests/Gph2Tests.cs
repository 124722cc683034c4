using Brarevan.Core;
using Brarevan.Core.CovariateFunctions;
using Brarevan.Core.Properties;
using Brarevan.LinearAlgebra;
using Brarevan.RandomGeneratorWrapper;
using Xunit;

namespace Brarevan.Tests
{
	public class Gph2Tests : RestartedGenerator
	{
		[Fact]
		public void Gph2ModelIsSimulatedAndEstimated()
		{
			// Groups x = 0.25 and 1 (largest component 1, so estimation's norming changes nothing);
			// the truth's baseline is the estimate on an even seed of 40 times.
			var plan = new PlanExperiment();
			foreach (var x in new[] { 0.25, 1 })
			{
				var g = new GroupPlan();
				g.AddStress(new Covariate(0, new Vector(new[] { x })));
				plan.Groups.Add(g);
			}
			var seed = new Sample<ObservationWithCovariate>();
			for (var i = 1; i <= 40; i++)
				seed.AddObservation(new ObservationWithCovariate(i / 20.0, plan, i % 2));

			var name = Assert.Single(StatsFactory.GetСovariateFunctions(Resources.NameGPH2)).Name;
			var cf = (CFLogWithoutFreeTermExtended)StatsFactory.CreateCovariateFunction(name);
			// Gamma given by the covariate function: beta alone is estimated.
			cf.Gamma = new Vector(new[] { -2.0 });
			var truth = StatsFactory.CreateModel(Resources.NameGPH2, seed, cf, 1);
			truth.RegressParameters[0].Value = 1;
			var sample = SampleOperations.CreateSample(truth, new[] { 20, 20 });
			sample.Name = "sim";

			var model = StatsFactory.CreateModel(Resources.NameGPH2, sample, cf, 1);
			Tasks.Estimation(sample, model, null, new ProgressInformer());
			// 40 objects only (the likelihood is cubic in the sample size), hence the wide range.
			Assert.InRange(model.RegressParameters[0].Value, 0.3, 1.7);
			Assert.Equal(0.0, model.H(0, sample[0].Stress), 10);
		}

		[Fact]
		public void Gph2GradientIsTheSlopeOfTheObjective()
		{
			// With gamma·x = -1 for every x, F = e^(x·beta) whatever the baseline, so the objective is
			// Cox's partial likelihood, over the objects at risk, censored ones too.
			var plan = new PlanExperiment();
			foreach (var x in new[] { 0.25, 1 })
			{
				var g = new GroupPlan();
				g.AddStress(new Covariate(0, new Vector(new[] { x, 1 })));
				plan.Groups.Add(g);
			}
			var sample = new Sample<ObservationWithCovariate>();
			foreach (var t in new[] { 1, 2, 3, 4, 5, 6 })
				sample.AddObservation(new ObservationWithCovariate(t, plan, t % 2));
			sample[3].Type = ObservationType.RightCensored;
			var cf = (CFLogWithoutFreeTermExtended)StatsFactory.CreateCovariateFunction(Resources.NameLogWithoutFreeTermExtended);
			cf.Gamma = new Vector(new[] { 0, -1.0 });
			var lnl = StatsFactory.CreateModel(Resources.NameGPH2, sample, cf, 2).LikelihoodFunction;
			var slope = (lnl.Function(new Vector(new[] { 0.501, 0.2 })) - lnl.Function(new Vector(new[] { 0.499, 0.2 }))) / 0.002;
			Assert.Equal(slope, lnl.dFunction(new Vector(new[] { 0.5, 0.2 }), 0), 5);
		}
	}
}
