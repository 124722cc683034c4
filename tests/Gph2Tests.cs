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
	}
}
