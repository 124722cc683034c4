using System;
using System.Linq;
using Brarevan.Core;
using Brarevan.Core.ContinuousVariates;
using Brarevan.Core.Properties;
using Brarevan.LinearAlgebra;
using Brarevan.Optimization;
using Xunit;
namespace Brarevan.Tests
{
	public class ModelScratch
	{
		[Fact]
		public void Spread()
		{
			var cf = StatsFactory.CreateCovariateFunction(Resources.NameLogLinWithoutFreeTerm);
			var truth = StatsFactory.CreateModel(Resources.NameCox, ModelTests.Seed(0.5, 1, 2), cf, new RVExponential(0, 2), 1);
			truth.RegressParameters[0].Value = 1;
			var log = "";
			for (int r = 0; r < 4; r++) {
			var sample = SampleOperations.CreateSample(truth, new[]{100,100,100});
			var m = (ParametricModel)truth.Copy(sample);
			var plan = m.Plan.NormPlan();
			foreach (var b in new[]{0.5,1,1.5,2,2.5}) log += b + ":" + m.LikelihoodFunction.Function(new Vector(new[]{0,2,b})).ToString("0.00") + " ";
			var est = new Estimation(m.LikelihoodFunction) { MaxIterationNumber = 5000, X0 = m.ParametersToVector(), OptimumType = OptimumType.Maximum };
			foreach (var p in m.ParametersList) p.IsEstimated = true;
			m.RVParameters[ParameterType.Shift].IsEstimated = false;
			est.Estimate(m, sample);
			log += " est " + m.ParametersToVector() + " it " + est.IterationNumber + "\n";
			m.Plan.ReNormPlan(plan, new Vector(3));
			}
			Assert.True(false, log);
		}
	}
}
