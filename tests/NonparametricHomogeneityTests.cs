using System;
using System.Collections.Generic;
using System.Linq;
using Brarevan.Core;
using Brarevan.RandomGeneratorWrapper;
using Brarevan.Core.ContinuousVariates;
using Brarevan.Core.HomogeneityTests;
using Brarevan.Core.NonparametricMethods;
using Brarevan.Core.Properties;
using Brarevan.LinearAlgebra;
using Xunit;

namespace Brarevan.Tests
{
	public class NonparametricHomogeneityTests : RestartedGenerator
	{
		/// <summary>The law's quantiles at (i - shift)/n: a sample of that law with no randomness.</summary>
		private static Sample<Observation> Quantiles(RVContinuous rv, int n, double shift = 0.5)
		{
			var s = new Sample<Observation> { Name = rv.ToString() };
			for (int i = 1; i <= n; i++)
				s.AddObservation(new Observation(rv.FInv((i - shift) / n)));
			return s;
		}

		/// <summary>Negative values stand for right-censored observations.</summary>
		private static Sample<Observation> Censored(params double[] values)
		{
			var s = new Sample<Observation> { Name = "s" };
			foreach (var v in values)
				s.AddObservation(new Observation(Math.Abs(v), v < 0 ? ObservationType.RightCensored : ObservationType.Complete));
			return s;
		}

		private static readonly string[] Names = { Resources.NameGehan, Resources.NameLogRank, Resources.NameCoxMantel, Resources.NameLehmannRosenblatt };

		[Fact]
		public void KaplanMeierAndNelsonAalenGiveProductLimitAndCumulativeHazard()
		{
			// Failures at 1, 3, 3, 5; censored before the first failure, between failures and at a
			// failure time (still at risk there): risk sets 6, 4, 1.
			var sample = Censored(3, -2, 1, -0.5, 5, 3, -3);
			var km = new KaplanMeier(sample);
			var na = new NelsonAalen(Censored(3, -2, 1, -0.5, 5, 3, -3));
			var t = new[] { 0.9, 1, 2.5, 3, 4.9, 5 };
			Assert.Equal(new[] { 1, 5 / 6.0, 5 / 6.0, 5 / 12.0, 5 / 12.0, 0 }, t.Select(km.NonParametricEstimation), new Tolerance());
			Assert.Equal(new[] { 0, 1 / 6.0, 1 / 6.0, 2 / 3.0, 2 / 3.0, 5 / 3.0 }, t.Select(na.NonParametricEstimation), new Tolerance());
		}

		public static IEnumerable<object[]> Methods()
		{
			return EnumExtensions.GetDescriptions(typeof(SmoothingParameterMethod)).Select(d => new object[] { d });
		}

		/// <summary>As the kernel dialog gives them: a kernel by its shown name, a method by its description.</summary>
		[Theory]
		[MemberData(nameof(Methods))]
		public void KernelEstimatesFollowTheLaw(string description)
		{
			var method = (SmoothingParameterMethod)EnumExtensions.ParseDescription(typeof(SmoothingParameterMethod), description);
			var normal = Quantiles(new RVNormal(0, 1), 30);
			var exponential = Quantiles(new RVExponential(0, 1), 30);
			Assert.Equal(4, StatsFactory.KernelFunctionsInfo.Count);
			foreach (var kernel in StatsFactory.KernelFunctionsInfo)
			{
				var density = new DensityEstimation(normal, StatsFactory.CreateKernelFunction(kernel), method, 5);
				var intensity = new IntensityEstimation(exponential, StatsFactory.CreateKernelFunction(kernel), method, 5);
				Assert.InRange(density.NonParametricEstimation(0), 0.15, 0.5);
				Assert.InRange(density.NonParametricEstimation(1.2), 0.12, 0.3);
				Assert.Equal(0, density.NonParametricEstimation(normal.Max + 0.1));
				Assert.InRange(intensity.NonParametricEstimation(1), 0.25, 1.3);
			}
		}

		/// <summary>Leave-one-out with equal kernel weights is Kaplan–Meier: psi is the mean log of the other three.</summary>
		[Fact]
		public void SquareErrorOfEqualCovariatesIsTheLeaveOneOutMeanError()
		{
			var plan = new PlanExperiment();
			plan.Groups.Add(new GroupPlan());
			plan.Groups[0].AddStress(new Covariate(0, new Vector(1.0)));
			var sample = new Sample<ObservationWithCovariate>();
			foreach (var l in new[] { 0, 1, 2, 3 })
				sample.AddObservation(new ObservationWithCovariate(Math.Exp(l), plan, 0));
			// psi - log t = (6 - 4 log t)/3 = 2, 2/3, -2/3, -2.
			Assert.Equal(20 / 9.0, new SquareError(sample, new GaussKernel()).Function(new Vector(1.0)), 9);
		}

		private static int Verdicts(Sample<Observation> s1, Sample<Observation> s2, string verdict)
		{
			var report = "";
			var informer = new ProgressInformer();
			informer.ResultAdded += (s, e) => report += e.Argument;
			Tasks.HomogeneityHypothesisTest(s1, s2, Names.ToList(), 0.05, informer);
			Assert.DoesNotContain(string.Format(Resources.CreateCriterionError, ""), report);
			return report.Split(new[] { verdict }, StringSplitOptions.None).Length - 1;
		}

		[Fact]
		public void HomogeneityTestsRejectOnlyDifferentLaws()
		{
			var same1 = Quantiles(new RVExponential(0, 1), 40);
			var same2 = Quantiles(new RVExponential(0, 1), 40, 0.3);
			Assert.Equal(Names.Length, Verdicts(same1, same2, Resources.HomogeneityHypothesisNotRejected));

			var shorter = Quantiles(new RVExponential(0, 1), 40);
			var longer = Quantiles(new RVExponential(0, 3), 40, 0.3);
			shorter.CensoringFirstType(2);
			longer.CensoringFirstType(2);
			// Either order: a shift either way is inhomogeneity.
			Assert.Equal(Names.Length, Verdicts(shorter, longer, Resources.HomogeneityHypothesisRejected));
			Assert.Equal(Names.Length, Verdicts(longer, shorter, Resources.HomogeneityHypothesisRejected));
		}

		/// <summary>Sample 1 = {1, 3+}, sample 2 = {2, 4}, worked by hand.</summary>
		[Theory]
		[InlineData("NameGehan", 0.408248)]      // W = -1, D = 2·2·18/(4·3)
		[InlineData("NameCoxMantel", 0.242536)]  // U = -1/6, I = 1/4 + 2/9
		[InlineData("NameLogRank", 0.242536)]    // 1/6 over sqrt(12/48 + 4/18)
		public void StatisticsOfCensoredSamples(string key, double expected)
		{
			var test = StatsFactory.CreateHomogeneityTestStatistic(Resources.ResourceManager.GetString(key), Censored(1, -3), Censored(2, 4));
			Assert.Equal(expected, test.Statistic(), 5);
		}

		[Fact]
		public void TiedFailuresAndLargeSamplesKeepTheStatistic()
		{
			// Sample 1 = {1, 1, 3}, sample 2 = {2, 4}: the tie at 1 is one event time with d = 2.
			var logRank = StatsFactory.CreateHomogeneityTestStatistic(Resources.NameLogRank, Censored(1, 1, 3), Censored(2, 4));
			Assert.Equal((0.8 - 1 / 3.0 + 0.5) / Math.Sqrt(0.36 + 2 / 9.0 + 0.25), logRank.Statistic(), 9);
			// Odd and even values interleaved: ranks 2i - 1 and 2j give 1/(4m).
			const int m = 1100;
			var odd = Censored(Enumerable.Range(0, m).Select(i => 2.0 * i + 1).ToArray());
			var even = Censored(Enumerable.Range(1, m).Select(i => 2.0 * i).ToArray());
			Assert.Equal(1 / (4.0 * m), StatsFactory.CreateHomogeneityTestStatistic(Resources.NameLehmannRosenblatt, odd, even).Statistic(), 9);
		}

		/// <summary>Paired tests of two equal-size samples, called directly.</summary>
		[Fact]
		public void PairedTestsOfEqualSizeSamples()
		{
			var steps = Censored(Enumerable.Range(1, 20).Select(i => (double)i).ToArray());
			Assert.Equal(0, new HTNelson(steps, Censored(steps.Select(o => 10 * o.Value + 5).ToArray())).Statistic(0.05));
			// Ordered by sample 1, sample 2 runs 10, 20 | 30, 40; for n = 5 the pair (5, 50) is dropped.
			Assert.Equal(2, new HTSwedeEisenhart(Censored(3, 1, 2, 4), Censored(30, 10, 20, 40)).Statistic());
			Assert.Equal(2, new HTSwedeEisenhart(Censored(2, 3, 4, 5, 1), Censored(20, 30, 40, 50, 10)).Statistic());
			Assert.Throws<Exception>(() => new HTKen(Censored(1, 2, 3, 4, 5, 6, 7), Censored(7, 6, 5, 4, 3, 2, 1)).Statistic());
		}

		/// <summary>
		/// The power job as the Shell joins it: the statistic simulated for two samples of one law
		/// (H0) and of two laws (H1), then the share of H1 values beyond the H0 critical value.
		/// </summary>
		[Fact]
		public void PowerOfEachTestFromSimulatedStatistics()
		{
			Func<RVContinuous, double[]> replicate = rv2 =>
			{
				var s1 = SampleOperations.CreateSample(new RVExponential(0, 1), 30);
				var s2 = SampleOperations.CreateSample(rv2, 30);
				s1.CensoringFirstType(2);
				s2.CensoringFirstType(2);
				return Names.Select(n => StatsFactory.CreateHomogeneityTestStatistic(n, s1, s2).Statistic()).ToArray();
			};
			var h0 = new Simulation(() => replicate(new RVExponential(0, 1)), Names.Length);
			var h1 = new Simulation(() => replicate(new RVExponential(0, 3)), Names.Length);
			h0.Simulate(300);
			h1.Simulate(100);
			for (int i = 0; i < Names.Length; i++)
			{
				// The limiting law gives the H0 statistic its nominal size.
				var law = StatsFactory.CreateHomogeneityTestStatistic(Names[i], h0.Samples[i], h1.Samples[i]).Distribution();
				Assert.InRange(h0.Samples[i].Count(o => 1 - law.F(o.Value) <= 0.05) / 300.0, 0.01, 0.12);
				Assert.InRange(Tasks.CalculatePower(h0.Samples[i], h1.Samples[i], 0.05), 0.8, 1);
				Assert.InRange(Tasks.CalculatePower(h0.Samples[i], h0.Samples[i], 0.05), 0.04, 0.08);
			}
		}

		[Fact]
		public void PowerIsTheShareBeyondTheCriticalValue()
		{
			var h0 = Censored(Enumerable.Range(1, 100).Select(i => (double)i).ToArray());
			Func<double, Sample<Observation>> shifted = d => Censored(h0.Select(o => o.Value + d).ToArray());
			// Critical value 95: 5 or 6 of the shifted values lie beyond it, as 95.5 falls.
			Assert.InRange(Tasks.CalculatePower(h0, shifted(0.5), 0.05), 0.05, 0.06);
			Assert.Equal(1, Tasks.CalculatePower(h0, shifted(200), 0.05));
			Assert.Equal(0, Tasks.CalculatePower(h0, Censored(0.5, 94), 0.05));
		}

		private sealed class Tolerance : IEqualityComparer<double>
		{
			public bool Equals(double x, double y) { return Math.Abs(x - y) < 1e-12; }
			public int GetHashCode(double x) { return 0; }
		}
	}
}
