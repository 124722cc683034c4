using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Brarevan.Core;
using Brarevan.Core.ContinuousVariates;
using Brarevan.Core.DiscreteVariates;
using Brarevan.Core.SpecialVariates;
using Brarevan.Core.Properties;
using Xunit;
using CoreConvert = Brarevan.Core.Convert;

namespace Brarevan.Tests
{
	public class CoreSampleTests : RestartedGenerator
	{
		/// <summary>
		/// There is one case per registered law, so a newly registered law is covered without
		/// editing the test.
		/// </summary>
		public static IEnumerable<object[]> Laws()
		{
			return StatsFactory.GetDistributions().Select(a => new object[] { a.Name });
		}

		private static Sample<Observation> Sample(params double[] values)
		{
			var s = new Sample<Observation> { Name = "s" };
			foreach (var v in values)
				s.AddObservation(new Observation(v));
			return s;
		}

		[Theory]
		[MemberData(nameof(Laws))]
		public void LawCreatesSampleAndItsFunctionsAgree(string name)
		{
			var rv = StatsFactory.CreateDistribution(name);
			Assert.NotNull(rv);

			var sample = Tasks.CreateSample(rv, 40, new ProgressInformer());
			Assert.Equal(40, sample.Size);
			Assert.Equal(rv.ToString(), sample.Name);
			Assert.All(sample, o => Assert.InRange(rv.F(o.Value), 0.0, 1.0));

			foreach (var p in new[] { 0.2, 0.5, 0.8 })
			{
				// FInv must invert F to 4 decimals. The slope of F must match f, h must equal f/(1
				// − F), and H must equal −ln(1 − F), each as a ratio of 1 to 3 decimals.
				var x = rv.FInv(p);
				Assert.Equal(p, rv.F(x), 4);
				// The step grows with |x|, so the central difference stays relative. For example,
				// x = 200 gives d = 0.002.
				var d = 1e-5 * Math.Max(1, Math.Abs(x));
				var f = rv.f(x);
				Assert.Equal(1, (rv.F(x + d) - rv.F(x - d)) / (2 * d) / f, 3);
				Assert.Equal(1, rv.h(x) * (1 - p) / f, 3);
				Assert.Equal(1, rv.H(x) / -Math.Log(1 - p), 3);
			}
		}

		[Fact]
		public void LawsKeepTheirValuesAtLargeShapeOrDegreesOfFreedom()
		{
			// Shape-to-mean ratio 20: the tail term exp(40)·Φ(x2) must not swamp F.
			Assert.Equal(0.5440652680922194, new RVInvGauss(0, 1, 20, 1).F(1), 10);
			// At 400 degrees of freedom the density at 0 is just under the normal's 0.39894.
			Assert.Equal(0.3986930196379281, new RVStudent(400).f(0), 10);
		}

		[Fact]
		public void ParetoFormIntervalStaysAboveOne()
		{
			// Pareto is a law only for form above 1; the likelihood ratio bound stays there.
			var rv = new RVPareto(0, 1, 1.5);
			var sample = Tasks.CreateSample(rv, 8, new ProgressInformer());
			foreach (var p in rv.ParametersList) p.IsEstimated = true;
			Tasks.Estimation(sample, rv, null, new ProgressInformer());
			// The setting is restored in finally so that later tests get it back even if the
			// interval calculation throws.
			var setting = Settings.Default.ConfidenceIntervalMethod;
			Settings.Default["ConfidenceIntervalMethod"] = ConfidenceIntervalMethod.LikelihoodRatio;
			try
			{
				Tasks.CalculateConfidenceIntervals(sample, rv, 0.05, new ProgressInformer());
			}
			finally
			{
				Settings.Default["ConfidenceIntervalMethod"] = setting;
			}
			Assert.True(rv.Parameters[ParameterType.Form].ConfidenceInterval.A > 1, rv.Parameters[ParameterType.Form].ConfidenceInterval.ToString());
		}

		[Fact]
		public async Task DiscreteLawsKeepTheWholeSupport()
		{
			// Zero failures carry p and p^r; the hypergeometric outcome m = n carries C(D,n)/C(N,n).
			Assert.Equal(0.5, new RVGeometric(0.5).f(0), 12);
			Assert.Equal(0.25, new RVNegativeBinomial(2, 0.5).f(0), 12);
			var hypergeometric = new RVHypergeometric(10, 4, 2);
			// N = 10, D = 4, n = 2: C(4,2)/C(10,2) = 6/45.
			Assert.Equal(6.0 / 45, hypergeometric.f(2), 12);
			// At alpha = 1 the walk ends at the last value of positive probability; with n > N - D
			// it steps over the values of zero probability below the first positive one. An endless
			// geometric tail ends where its probabilities take nothing more off the remainder.
			var geometric = new RVGeometric(0.3);
			// The quantiles run on a task with a 10-second limit, so a walk that never ends fails
			// the test instead of hanging it.
			var quantiles = Task.Run(() => new[] { hypergeometric.FInv(1), new RVHypergeometric(10, 8, 5).FInv(0.5), geometric.FInv(1) });
			Assert.Same(quantiles, await Task.WhenAny(quantiles, Task.Delay(10000)));
			// With N = 10, D = 8 and n = 5, outcomes 0 to 2 have zero probability, and the median
			// is 4.
			Assert.Equal(new[] { 2.0, 4.0 }, (await quantiles).Take(2));
			Assert.Equal(1, geometric.F((await quantiles)[2]));
		}

		[Fact]
		public void CensoringGivesItsType()
		{
			var rv = new RVExponential(0, 1);
			var first = SampleOperations.CreateSample(rv, 100);
			// Censoring at the median leaves about half of the observations censored, each at t
			// itself.
			var t = first.Median;
			first.CensoringFirstType(t);
			Assert.Equal(CensoringType.RightFirst, first.CensoringType);
			Assert.All(first.Where(o => o.Type == ObservationType.RightCensored), o => Assert.Equal(t, o.Value));

			var second = SampleOperations.CreateSample(rv, 100);
			second.CensoringSecondType(60);
			Assert.Equal(CensoringType.RightSecond, second.CensoringType);
			// Here 60 leaves 39 of the 100 observations censored, so 61 failures stay complete.
			Assert.Equal(39, second.CensoredObservationsCount);
			// After an earlier censored time the count is of failures: the second, 3, ends the test.
			var mixed = Sample(1, 2, 3, 4, 5);
			mixed[1].Type = ObservationType.RightCensored;
			mixed.CensoringSecondType(1);
			Assert.Equal(new[] { 1.0, 3 }, mixed.Where(o => o.Type == ObservationType.Complete).Select(o => o.Value));
			Assert.Equal(new[] { 2.0, 3, 3 }, mixed.Where(o => o.Type == ObservationType.RightCensored).Select(o => o.Value));

			var multi = SampleOperations.CreateSample(rv, 100);
			multi.CensoringThirdType(rv);
			// Censoring is random, so only at least one censored observation and at least one
			// failure are required.
			Assert.InRange(multi.CensoredObservationsCount, 1, 99);
			Assert.Contains(multi.CensoringType, new[] { CensoringType.RightMulti, CensoringType.RightFirstMulti, CensoringType.RightSecondMulti });
		}

		private static List<string[]> Describe(Sample<Observation> sample)
		{
			var rows = new List<string[]>();
			var informer = new ProgressInformer();
			informer.TableRowAdded += (o, e) => rows.Add(e.Argument);
			Tasks.DescriptiveStatistics(sample, informer);
			return rows;
		}

		[Fact]
		public void DescriptiveStatisticsReportsCompleteAndCensoredSamples()
		{
			var rows = Describe(Sample(4, 1, 3, 2, 5));
			// Single throws if the label is missing or repeated, so each statistic must appear
			// exactly once.
			string Row(string label) => rows.Single(r => r[0] == label)[1];
			Assert.Equal("5", Row(Resources.SampleSize));
			Assert.Equal(CoreConvert.ToString(1.0), Row(Resources.MinimumValue));
			Assert.Equal(CoreConvert.ToString(3.0), Row(Resources.Mean));
			Assert.Equal(CoreConvert.ToString(3.0), Row(Resources.Median));
			// For 1 to 5 the squared deviations add to 10, and 10/4 = 2.5: the divisor is n − 1.
			// The quartiles 2 and 4 give the range 2.
			Assert.Equal(CoreConvert.ToString(Math.Sqrt(2.5)), Row(Resources.StandardDeviation));
			Assert.Equal(CoreConvert.ToString(2.0), Row(Resources.InterquartileRange));

			var censored = Sample(4, 1, 3, 2, 5);
			censored[4].Type = ObservationType.RightCensored;
			rows = Describe(censored);
			Assert.Equal("1", Row(Resources.CensoredCount));
			// With one censored value the mean is left out of the report.
			Assert.DoesNotContain(rows, r => r[0] == Resources.Mean);
		}

		[Fact]
		public void SampleAndLawAreSavedAndOpenedUnchanged()
		{
			var file = Path.GetTempFileName();
			try
			{
				// 1e-7 checks that small values survive the round trip, and the censored
				// observation checks that the type is written.
				var sample = Sample(0.1, 2.5, 1e-7);
				sample[1].Type = ObservationType.RightCensored;
				sample.Save(file);
				Assert.Equal("SampleOfObservation", XElement.Load(file).Name.LocalName);
				var opened = Sample<Observation>.Open(file);
				Assert.Equal("s", opened.Name);
				Assert.Equal(sample.Select(o => Tuple.Create(o.Value, o.Type)), opened.Select(o => Tuple.Create(o.Value, o.Type)));

				var rv = new RVGamma(1, 2, 3);
				rv.Parameters[ParameterType.Form].IsEstimated = true;
				rv.Save(file);
				Assert.Equal("RVariate", XElement.Load(file).Name.LocalName);
				var law = RVariate.Open(file);
				Assert.IsType<RVGamma>(law);
				Assert.Equal(rv.ToString(), law.ToString());
				Assert.Equal(rv.ParametersToVector(), law.ParametersToVector());
				Assert.True(law.Parameters[ParameterType.Form].IsEstimated);
				Assert.Equal(rv.F(4), law.F(4), 12);
			}
			finally
			{
				// The temporary file is removed even when an assertion fails.
				File.Delete(file);
			}
		}

		[Fact]
		public void GroupPlansAreReadBackOneAfterAnother()
		{
			var plans = new List<GroupPlan> { new GroupPlan(), new GroupPlan() };
			plans[0].AddStress(new Covariate(1, new Brarevan.LinearAlgebra.Vector(new[] { 1.0 })));
			plans[1].AddStress(new Covariate(2, new Brarevan.LinearAlgebra.Vector(new[] { 2.0 })));
			var serializer = new System.Xml.Serialization.XmlSerializer(typeof(List<GroupPlan>));
			var xml = new StringWriter();
			serializer.Serialize(xml, plans);
			var read = (List<GroupPlan>)serializer.Deserialize(new StringReader(xml.ToString()));
			// Each plan reads back its own stress, in list order.
			Assert.Equal(new[] { 1.0, 2.0 }, read.Select(g => g.Stresses[0].Value));
		}

		[Fact]
		public void EmptySampleIsRefused()
		{
			var e = Assert.Throws<ArgumentException>(() => Tasks.CreateSample(new RVExponential(), 0, new ProgressInformer()));
			Assert.Equal("size", e.ParamName);
		}
	}
}
