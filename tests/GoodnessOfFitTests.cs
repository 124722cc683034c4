using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Brarevan.Core;
using Brarevan.Core.ContinuousVariates;
using Brarevan.Core.SpecialVariates;
using Brarevan.Core.TestStatistics;
using Brarevan.Core.Properties;
using Brarevan.LinearAlgebra;
using Xunit;

namespace Brarevan.Tests
{
	public class GoodnessOfFitTests : RestartedGenerator
	{
		private static readonly List<string> Names = new List<string>
			{ Resources.NameKolmogorovStatistic, Resources.NameOmegaSmall, Resources.NameOmegaBig, Resources.NameChiSquareStatistic };

		/// <summary>A sample of the law's quantiles at (i - 0.5)/n: as close to the law as n values can be.</summary>
		private static Sample<Observation> Quantiles(RVContinuous rv, int n)
		{
			var s = new Sample<Observation> { Name = "q" };
			for (int i = 1; i <= n; i++)
				s.AddObservation(new Observation(rv.FInv((i - 0.5) / n)));
			return s;
		}

		private static RVContinuous Estimated(RVContinuous rv, Sample<Observation> sample, params ParameterType[] estimated)
		{
			foreach (var p in estimated)
				rv.Parameters[p].IsEstimated = true;
			Tasks.Estimation(sample, rv, null, new ProgressInformer());
			return rv;
		}

		/// <summary>Runs the test as the wizard does and returns the report: header, then the results.</summary>
		private static string Test(Sample<Observation> sample, RVContinuous rv, HypotesisTestParameters mode, List<string> names = null)
		{
			var report = "";
			var informer = new ProgressInformer();
			informer.ResultHeaderAdded += (s, e) => report += e.Argument + "\n";
			informer.ResultAdded += (s, e) => report += e.Argument;
			Tasks.HypotesisTest(sample, rv, names ?? Names, 0.05, mode, informer);
			return report;
		}

		private static double[] Levels(string report)
		{
			var pattern = Regex.Escape(Resources.AchievedLevel).Replace(@"\{0}", @"([-\d.E+]+|NaN)").Replace(@"\{1}", "");
			return Regex.Matches(report, pattern).Cast<Match>().Select(m => double.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
		}

		private static int Rejected(string report)
		{
			return Regex.Matches(report, Regex.Escape(Resources.HypothesisRejected)).Count;
		}

		[Fact]
		public void SimpleHypothesisUsesLimitingLaws()
		{
			var sample = Quantiles(new RVNormal(0, 1), 50);

			var fits = Test(sample, new RVNormal(0, 1), HypotesisTestParameters.Approximation);
			Assert.StartsWith(string.Format(Resources.HypotesisTest, Resources.Simple, new RVNormal(0, 1)), fits);
			Assert.DoesNotContain(string.Format(Resources.CreateCriterionError, Resources.NameChiSquareStatistic), fits);
			foreach (var law in new RVariateBase[] { new RVKolmogorov(), new RVa1(), new RVa2() })
				Assert.Contains(string.Format(Resources.LimitingDistribution, law, ""), fits);
			// χ² has no tabled law, so its level is simulated.
			Assert.Contains(Resources.ModelingLimitingDistribution, fits);
			Assert.Equal(4, Levels(fits).Length);
			Assert.All(Levels(fits), a => Assert.InRange(a, 0.05, 1));
			Assert.Equal(0, Rejected(fits));

			var shifted = Test(sample, new RVNormal(2, 1), HypotesisTestParameters.Approximation);
			Assert.All(Levels(shifted), a => Assert.InRange(a, 0, 0.05));
			Assert.Equal(4, Rejected(shifted));
			// A law far off makes F equal 1 at most sample values: Ω² takes its penalty as a bad fit.
			Assert.Equal(1, Rejected(Test(sample, new RVNormal(-10, 1), HypotesisTestParameters.Approximation, new List<string> { Resources.NameOmegaBig })));
		}

		/// <summary>
		/// Failures at 1 and 2, the two largest values censored: Kaplan–Meier leaves F̂(2) = 0.5,
		/// and the Kolmogorov and Smirnov statistics take that step, not 1, against Exp(4).
		/// </summary>
		[Fact]
		public void CensoredTailKeepsTheKaplanMeierStep()
		{
			var sample = new Sample<Observation>();
			sample.AddObservation(new Observation(1));
			sample.AddObservation(new Observation(2));
			sample.AddObservation(new Observation(3, ObservationType.RightCensored));
			sample.AddObservation(new Observation(4, ObservationType.RightCensored));
			var rv = new RVExponential(0, 4);
			// The largest deviation at and just before each failure time.
			var d = new[] { 0.25 - rv.F(1), 0.5 - rv.F(2), rv.F(1), rv.F(2) - 0.25 }.Max();
			Assert.Equal((12 * d + 1) / (6 * Math.Sqrt(2)), new TSKolmogorov(sample, rv).Function(rv.ParametersToVector()), 9);
			Assert.Equal((12 * d + 1) * (12 * d + 1) / 18, new TSSmirnov(sample, rv).Function(rv.ParametersToVector()), 9);
		}

		[Fact]
		public void CompositeHypothesisByApproximationAndModelling()
		{
			var sample = Quantiles(new RVExponential(0, 2), 50);
			var rv = Estimated(new RVExponential(), sample, ParameterType.Scale);
			var names = Names.Take(3).ToList();

			var fits = Test(sample, rv, HypotesisTestParameters.Approximation, names);
			Assert.StartsWith(string.Format(Resources.HypotesisTest, Resources.Complex, rv), fits);
			Assert.Contains(string.Format(Resources.Approximation, new RVSbJohnson(0.011, 1.0792, 3.3738, 1.2145), ""), fits);
			Assert.Equal(0, Rejected(fits));
			Assert.Equal(0, Rejected(Test(sample, rv, HypotesisTestParameters.Modelling)));

			var other = Quantiles(new RVNormal(5, 1), 50);
			var wrong = Estimated(new RVExponential(), other, ParameterType.Scale);
			Assert.Equal(3, Rejected(Test(other, wrong, HypotesisTestParameters.Approximation, names)));
			Assert.All(Levels(Test(other, wrong, HypotesisTestParameters.Modelling, names)), a => Assert.InRange(a, 0, 0.05));
		}

		[Fact]
		public void CensoredSampleIsTested()
		{
			var names = Names.Take(3).ToList();
			var sample = Quantiles(new RVExponential(0, 2), 50);
			sample.CensoringSecondType(35);
			var rv = Estimated(new RVExponential(), sample, ParameterType.Scale);
			Assert.Equal(0, Rejected(Test(sample, rv, HypotesisTestParameters.Modelling, names)));
			Assert.Equal(0, Rejected(Test(sample, rv, HypotesisTestParameters.Approximation, names)));

			var other = Quantiles(new RVNormal(5, 1), 50);
			other.CensoringSecondType(35);
			var wrong = Estimated(new RVExponential(), other, ParameterType.Scale);
			Assert.Equal(3, Rejected(Test(other, wrong, HypotesisTestParameters.Modelling, names)));
		}

		/// <summary>
		/// Simulated statistics follow the laws that the tests take from TS*.Distribution: F of
		/// the law at the simulated values is about uniform, for simple and composite hypotheses.
		/// </summary>
		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void SimulatedStatisticsFollowTheirLaws(bool composite)
		{
			var rv = new RVExponential(0, 1);
			rv.Parameters[ParameterType.Scale].IsEstimated = composite;
			var names = Names.Take(3).ToList();
			var sims = Tasks.SimulateStatisticDistribution(rv, names, 50, 300, ModellingCensoringType.Complete, 0, 0, null, new ProgressInformer());
			var probe = Quantiles(rv, 10);
			var statistics = new TestStatistic[] { new TSKolmogorov(probe, rv), new TSOmegaSmall(probe, rv), new TSOmegaBig(probe, rv) };
			for (int i = 0; i < 3; i++)
			{
				Assert.Equal(300, sims[i].Size);
				var law = statistics[i].Distribution(rv);
				var u = sims[i].Select(o => law.F(o.Value)).ToArray();
				Assert.InRange(u.Average(), 0.44, 0.56);
				Assert.InRange(u.Count(p => p > 0.95) / 300.0, 0.01, 0.10);
			}

			var censored = Tasks.SimulateStatisticDistribution(rv, names, 30, 5, ModellingCensoringType.RightMulti, 0, 0, new RVExponential(0, 2), new ProgressInformer());
			Assert.All(censored, s => Assert.Equal(5, s.Size));
		}

		[Theory]
		[InlineData("K", 1.358, 0.95)]
		[InlineData("K", 1.224, 0.90)]
		[InlineData("a1", 0.347, 0.90)]
		[InlineData("a1", 0.461, 0.95)]
		[InlineData("a1", 0.743, 0.99)]
		[InlineData("a2", 1.933, 0.90)]
		[InlineData("a2", 2.492, 0.95)]
		[InlineData("t10", 2.228, 0.975)]
		[InlineData("chi1", 3.841, 0.95)]
		[InlineData("chi5", 11.070, 0.95)]
		[InlineData("Sb", 0.876533, 0.975)]
		[InlineData("Beta3", 1.142857, 0.7863)]
		public void LimitingLawsAtCriticalPoints(string law, double x, double p)
		{
			var laws = new Dictionary<string, RVariateBase>
			{
				{ "K", new RVKolmogorov() }, { "a1", new RVa1() }, { "a2", new RVa2() }, { "t10", new RVStudent(10) },
				{ "chi1", new RVChiSquare(1) }, { "chi5", new RVChiSquare(5) },
				// Φ(0 + 1·ln(z/(1−z))) with z = 1/(1 + e^−1.96).
				{ "Sb", new RVSbJohnson(0, 1, 0, 1) },
				// g(t) = 4t/(1 + 3t) = 4/7 at t = 1/4, and I_{4/7}(2, 3) = 0.7863.
				{ "Beta3", new RVBeta3(0.5, 2.571428, 2, 3, 4) },
			};
			Assert.Equal(p, laws[law].F(x), 3);
		}

		/// <summary>
		/// The tabled laws of a composite hypothesis give the known upper 5% points (Stephens),
		/// and a combination without a table gives none.
		/// </summary>
		[Theory]
		[InlineData("N", "K", 0.895)]
		[InlineData("N", "w", 0.126)]
		[InlineData("N", "W", 0.752)]
		[InlineData("E", "K", 1.094)]
		[InlineData("E", "w", 0.222)]
		[InlineData("E", "W", 1.321)]
		public void TabledLawsGiveKnownCriticalValues(string family, string statistic, double q95)
		{
			var rv = family == "N" ? (RVContinuous)new RVNormal(0, 1) : new RVExponential(0, 1);
			var sample = Quantiles(rv, 10);
			Func<TestStatistic> create = () => statistic == "K" ? new TSKolmogorov(sample, rv)
				: statistic == "w" ? (TestStatistic)new TSOmegaSmall(sample, rv) : new TSOmegaBig(sample, rv);
			rv.Parameters[ParameterType.Scale].IsEstimated = true;
			rv.Parameters[ParameterType.Shift].IsEstimated = family == "N";
			Assert.Equal(q95, create().Distribution(rv).FInv(0.95), q95 * 0.02);
			rv.Parameters[ParameterType.Shift].IsEstimated = family == "E";
			rv.Parameters[ParameterType.Scale].IsEstimated = false;
			Assert.Equal(family == "N", create().Distribution(rv) != null);
		}

		[Fact]
		public void ChiSquareGroupsAndTakesSimpleHypothesis()
		{
			var rv = new RVExponential(0, 1);
			var sample = Quantiles(rv, 40);
			var z = new Vector(5);
			sample.GroupingEquiprobable(4, rv, z);
			Assert.Equal(0, z[0]);
			Assert.Equal(Math.Log(2), z[2], 9);
			Assert.Equal(rv.FInv(0.75), z[3], 9);
			sample.GroupingEquifrequent(4, z);
			Assert.True(double.IsNegativeInfinity(z[0]) && double.IsPositiveInfinity(z[4]));
			Assert.Equal(sample.Quantile(0.5), z[2]);

			// Simple hypothesis (no estimated parameter): finite and small for the law's own quantiles.
			var chi = new TSChiSquare(sample, rv).Function(rv.ParametersToVector());
			Assert.InRange(chi, 0, 1);
		}

		/// <summary>
		/// Pearson's cells (−∞, 1), [1, 2), [2, 3), [3, ∞): an empty cell between two values keeps
		/// its place, and the cells above the largest value are still there.
		/// </summary>
		[Theory]
		[InlineData(new[] { 0.5, 2.5, 3.5, 3.6 }, new[] { 1.0, 0, 1, 2 })]
		[InlineData(new[] { 0.5, 1.5 }, new[] { 1.0, 1, 0, 0 })]
		public void PearsonCountsEveryCell(double[] values, double[] cells)
		{
			var sample = new Sample<Observation>();
			foreach (var v in values)
				sample.AddObservation(new Observation(v));
			Assert.Equal(cells, TSPearson.CreateIntervals(sample, new List<double> { 1, 2, 3 }).Select(o => o.Value));
		}
	}
}
