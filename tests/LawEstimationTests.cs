using System;
using System.Collections.Generic;
using System.Linq;
using Brarevan.Core;
using Brarevan.RandomGeneratorWrapper;
using Brarevan.Core.ContinuousVariates;
using Brarevan.Core.Properties;
using Brarevan.Core.TestStatistics;
using Brarevan.LinearAlgebra;
using Brarevan.Optimization;
using Brarevan.Optimization.Methods;
using Xunit;
using CoreConvert = Brarevan.Core.Convert;

namespace Brarevan.Tests
{
	/// <summary>
	/// Estimation, identification, confidence intervals, parameter tests, prognosis and the
	/// simulation of estimates for a law, through Tasks as the Shell calls them.
	/// </summary>
	public class LawEstimationTests : RestartedGenerator
	{
		public static IEnumerable<object[]> LawsCensored()
		{
			return StatsFactory.GetDistributions().SelectMany(a => new[] { new object[] { a.Name, false }, new object[] { a.Name, true } });
		}

		/// <summary>Records what a task reports through its informer.</summary>
		private static ProgressInformer Informer(List<string> results, List<string[]> rows = null)
		{
			var informer = new ProgressInformer();
			informer.ResultAdded += (s, e) => results.Add(e.Argument);
			if (rows != null) informer.TableRowAdded += (s, e) => rows.Add(e.Argument);
			return informer;
		}

		private static Sample<Observation> Simulate(RVContinuous rv, int n, bool censored)
		{
			var sample = Tasks.CreateSample(rv, n, new ProgressInformer());
			if (censored) sample.CensoringFirstType(rv.FInv(0.8));
			return sample;
		}

		private static double LnL(Sample<Observation> s, RVariate rv, Vector x)
		{
			return new TSMaximumLikelihood(s, rv).Function(x);
		}

		[Theory]
		[MemberData(nameof(LawsCensored))]
		public void EstimationFitsEveryLaw(string name, bool censored)
		{
			var rv = StatsFactory.CreateDistribution(name);
			var truth = rv.ParametersToVector();
			var sample = Simulate(rv, 150, censored);
			foreach (var p in rv.ParametersList) p.IsEstimated = true;
			// The start is moved off the truth: the shift downwards, so that it stays admissible.
			var x0 = new Vector(truth.Size);
			for (var j = 0; j < truth.Size; j++)
				x0[j] = truth[j] + (j == 0 ? -0.1 : 0.15) * Math.Max(1, Math.Abs(truth[j]));
			var results = new List<string>();

			Tasks.Estimation(sample, rv, x0, Informer(results));

			Assert.Equal(2, results.Count);
			var estimate = rv.ParametersToVector();
			// The regular parameters maximise the likelihood given those set by the law's own rule.
			var reference = new Vector(truth);
			var i = 0;
			foreach (var p in rv.ParametersList) { if (!p.IsRegular) reference[i] = estimate[i]; i++; }
			var text = rv.ToString();
			// The descent stops once no coordinate step gains a relative 1e-5 of lnL; along a ridge
			// (Pareto's scale and form) such short steps end a few times that short of the maximum.
			var lnL = LnL(sample, rv, reference);
			Assert.True(LnL(sample, rv, estimate) >= lnL - 1e-4 * Math.Abs(lnL), text + " is less likely than " + reference);
			if (!censored && truth.Size == 2)
				for (i = 0; i < truth.Size; i++)
					Assert.InRange(estimate[i], truth[i] - 0.3 * Math.Max(1, Math.Abs(truth[i])), truth[i] + 0.3 * Math.Max(1, Math.Abs(truth[i])));
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void IdentificationPicksTheSourceLaw(bool censored)
		{
			var sample = Simulate(new RVExponential(0, 2), 200, censored);
			var names = new List<string> { Resources.NameNormal, Resources.NameLogist, Resources.NameExponential, Resources.NameCauchy };
			var results = new List<string>();
			var rows = new List<string[]>();

			var best = Tasks.DistributionIdentification(sample, names, Informer(results, rows));

			Assert.IsType<RVExponential>(best);
			Assert.Equal(names, rows.Select(r => r[0]));
			Assert.InRange(best[ParameterType.Scale], 1.5, 2.6);
		}

		[Theory]
		[InlineData(ConfidenceIntervalMethod.Wald, false)]
		[InlineData(ConfidenceIntervalMethod.LikelihoodRatio, false)]
		[InlineData(ConfidenceIntervalMethod.Wald, true)]
		[InlineData(ConfidenceIntervalMethod.LikelihoodRatio, true)]
		public void ConfidenceIntervalsHoldTheTruth(ConfidenceIntervalMethod method, bool censored)
		{
			var rv = new RVNormal(5, 2);
			var sample = Simulate(rv, 200, censored);
			foreach (var p in rv.ParametersList) p.IsEstimated = true;
			Tasks.Estimation(sample, rv, null, new ProgressInformer());
			var estimate = rv.ParametersToVector();
			var rows = new List<string[]>();
			var setting = Settings.Default.ConfidenceIntervalMethod;
			Settings.Default["ConfidenceIntervalMethod"] = method;
			try
			{
				// A significance level, as the Shell passes it; a small one keeps the test steady.
				Tasks.CalculateConfidenceIntervals(sample, rv, 0.001, Informer(new List<string>(), rows));
			}
			finally
			{
				Settings.Default["ConfidenceIntervalMethod"] = setting;
			}

			Assert.Equal(2, rows.Count);
			Assert.Equal(estimate, rv.ParametersToVector());
			var mean = rv.Parameters[ParameterType.Shift].ConfidenceInterval;
			var sd = rv.Parameters[ParameterType.Scale].ConfidenceInterval;
			Assert.True(mean.IsContain(5) && sd.IsContain(2), mean + " " + sd);
			if (!censored)
			{
				// Both methods give the normal mean μ ± sqrt(χ²(2; 0.999) / I) with I = n/σ².
				var half = Math.Sqrt(13.815511 * estimate[1] * estimate[1] / 200);
				Assert.Equal(estimate[0] - half, mean.A, 0.03);
				Assert.Equal(estimate[0] + half, mean.B, 0.03);
			}
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void ParametersTestsKeepTheTrueHypothesisAndRejectAFalseOne(bool censored)
		{
			var names = new List<string> { Constants.NameLikelihoodRatio, Constants.NameWald, Constants.NameWaldEveryParameter };
			foreach (var hypothesis in new[] { 5.0, 6.0 })
			{
				// The law holds the hypothesised values; estimation moves its values only.
				var rv = new RVNormal(hypothesis, 2);
				var sample = Simulate(new RVNormal(5, 2), 200, censored);
				foreach (var p in rv.ParametersList) p.IsEstimated = true;
				Tasks.Estimation(sample, rv, null, new ProgressInformer());
				var results = new List<string>();

				Tasks.ParametersHypothesisTest(sample, rv, names, 0.001, Informer(results));

				Assert.Equal(5, results.Count);
				var rejected = results.Skip(1).Select(r => !r.Contains("не отвергается")).ToArray();
				Assert.Equal(new[] { hypothesis != 5, hypothesis != 5, hypothesis != 5, false }, rejected);
			}
		}

		[Fact]
		public void PrognosisGivesSurvivalProbabilityAndTime()
		{
			var results = new List<string>();

			Tasks.Prognosis(new RVExponential(0, 2), 2, 0.5, Informer(results));

			Assert.EndsWith(CoreConvert.ToString(Math.Exp(-1)), results[0]);
			Assert.EndsWith(CoreConvert.ToString(2 * Math.Log(2)), results[1]);
		}

		[Theory]
		[InlineData(ModellingCensoringType.Complete)]
		[InlineData(ModellingCensoringType.RightFirst)]
		[InlineData(ModellingCensoringType.RightSecond)]
		[InlineData(ModellingCensoringType.RightMulti)]
		public void SimulatedEstimatesCentreOnTheTruth(ModellingCensoringType type)
		{
			var rv = new RVNormal(5, 2);
			foreach (var p in rv.ParametersList) p.IsEstimated = true;

			var samples = Tasks.SimulateEstimateDistribution(rv, 60, 20, type, rv.FInv(0.8), 45, new RVNormal(7, 2), new ProgressInformer());

			Assert.Equal(2, samples.Length);
			Assert.All(samples, s => Assert.Equal(20, s.Size));
			Assert.InRange(samples[0].Mean(), 4.6, 5.4);
			Assert.InRange(samples[1].Mean(), 1.6, 2.4);
		}

		[Fact]
		public void CensoredLikelihoodCountsEachObservationType()
		{
			var sample = new Sample<Observation>();
			sample.AddObservation(new Observation(1));
			sample.AddObservation(new Observation(2) { Type = ObservationType.RightCensored });
			sample.AddObservation(new Observation(3) { Type = ObservationType.LeftCensored });
			var rv = new RVExponential(0, 2);

			// ln f(1) + ln S(2) + ln F(3) for the exponential law with scale 2.
			var expected = (-Math.Log(2) - 0.5) - 1 + Math.Log(1 - Math.Exp(-1.5));
			Assert.Equal(expected, LnL(sample, rv, new Vector(0, 2)), 10);
		}

		[Fact]
		public void FisherMatrixOfTheNormalLaw()
		{
			var sample = Simulate(new RVNormal(0, 1), 10, false);
			var m = new RVNormal(1, 2).EstimateFisherMatrix(sample);

			// n/σ² for the mean, 2n/σ² for the deviation, none between them (to the accuracy of
			// the numeric integral).
			Assert.InRange(m[0, 0] / 2.5, 0.98, 1.02);
			Assert.InRange(m[1, 1] / 5, 0.97, 1.03);
			Assert.Equal(0, m[0, 1], 2);
		}
	
		private sealed class Slope : OptimizableFunction
		{
			public Slope() { Variables.Add(new Variable(VariableType.Domain, new ContinuousDomain(0, BoundType.Close, 1e5, BoundType.Infinite))); }
			public override double Function(Vector x) { return -x[0]; }
		}

		[Fact]
		public void LineSearchStopsShortOfAnOpenBound()
		{
			// The laws' form parameters end at such a bound: the search heads for it without ending on it.
			var x = new GoldenSectionSearch(new Slope()) { X0 = new Vector(1.0) }.Optimize();

			Assert.InRange(x[0], 5e4, 1e5 - 1e-9);
		}
	}
}
