using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Brarevan.Core;
using Brarevan.Core.ContinuousVariates;
using Brarevan.Core.CovariateFunctions;
using Brarevan.Core.Models;
using Brarevan.Core.Properties;
using Brarevan.LinearAlgebra;
using Xunit;

namespace Brarevan.Tests
{
	public class ModelTests
	{
		/// <summary>A plan of one group per covariate value, and a sample of one observation a group.</summary>
		public Sample<ObservationWithCovariate> S(params double[] xs) { return Seed(xs); }
		internal static Sample<ObservationWithCovariate> Seed(params double[] xs)
		{
			var plan = new PlanExperiment();
			foreach (var x in xs)
			{
				var g = new GroupPlan();
				g.AddStress(new Covariate(0, new Vector(new[] { x })));
				plan.Groups.Add(g);
			}
			var s = new Sample<ObservationWithCovariate> { Name = "seed" };
			for (var i = 0; i < xs.Length; i++)
				s.AddObservation(new ObservationWithCovariate(1, plan, i));
			return s;
		}

		private static List<string> Report(ProgressInformer informer)
		{
			var lines = new List<string>();
			informer.ResultHeaderAdded += (o, e) => lines.Add(e.Argument);
			informer.ResultAdded += (o, e) => lines.Add(e.Argument);
			informer.TableRowAdded += (o, e) => lines.Add(string.Join("|", e.Argument));
			return lines;
		}

		private static Sample<ObservationWithCovariate> Simulate(ParametricModel truth, int n)
		{
			var sample = SampleOperations.CreateSample(truth, Enumerable.Repeat(n, truth.Plan.GroupsNumber).ToArray());
			sample.Name = "sim";
			return sample;
		}

		[Fact]
		public void CoxModelIsIdentifiedEstimatedTestedAndPrognosed()
		{
			var cf = StatsFactory.CreateCovariateFunction(Resources.NameLogLinWithoutFreeTerm);
			var truth = StatsFactory.CreateModel(Resources.NameCox, Seed(0.5, 1, 2), cf, new RVExponential(0, 2), 1);
			truth.RegressParameters[0].Value = 1;
			var sample = Simulate(truth, 100);
			Assert.Equal(300, sample.Size);

			var informer = new ProgressInformer();
			var report = Report(informer);
			var best = Tasks.FailureDistributionIdentification(Resources.NameCox, sample, cf, 1,
				new List<string> { Resources.NameExponential, Resources.NameGamma }, informer);
			Assert.Equal(2, report.Count(l => l.Contains("|")));
			var model = best.Item1;
			Assert.InRange(model.RegressParameters[0].Value, 0.7, 1.3);
			Assert.InRange(model.RVParameters[ParameterType.Scale].Value, 1.4, 2.8);

			Tasks.CalculateConfidenceIntervals(model, 0.95, informer);
			var ci = model.RegressParameters[0].ConfidenceInterval;
			Assert.True(ci.IsContain(model.RegressParameters[0].Value) && ci.B - ci.A > 0.05, ci + string.Join("\n", report));
			Tasks.ParametersHypothesisTest(model, new List<string> { Constants.NameLikelihoodRatio, Constants.NameWald, Constants.NameWaldEveryParameter }, 0.05, informer);
			Assert.Equal(3, report.Count(l => l.EndsWith(" отвергается.") && !l.Contains("не отвергается")));
			Tasks.HypotesisTest(sample, model, new List<string> { Resources.NameKolmogorovStatistic }, 0.05, HypotesisTestParameters.Approximation, informer);
			Assert.True(report.Any(l => l.Contains(Resources.HypothesisNotRejected)), string.Join("\n", report.Skip(10)));
			Tasks.Prognosis(model, 1, sample[0].Stress, informer);
			Assert.Contains(report, l => l.Contains(Brarevan.Core.Convert.ToString(Math.Exp(-Math.Exp(model.RegressParameters[0].Value * 0.5) / model.RVParameters[ParameterType.Scale].Value))));
		}
	}
}
