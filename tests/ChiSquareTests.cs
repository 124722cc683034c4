using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Brarevan.Core;
using Brarevan.RandomGeneratorWrapper;
using Brarevan.Core.ContinuousVariates;
using Brarevan.Core.Properties;
using Brarevan.Core.TestStatistics;
using Xunit;

namespace Brarevan.Tests
{
	public class ChiSquareTests : RestartedGenerator
	{
		private static readonly List<string> Chi = new List<string> { Resources.NameChiSquareStatistic };

		/// <summary>
		/// Under H0 the χ² statistic for censored data is ≥ 0 and about χ² with as many degrees of
		/// freedom as groups holding observations: 7 groups for n = 100, 5 of them below the 64th
		/// order statistic; estimating the scale does not lower the number.
		/// </summary>
		[Theory]
		[InlineData(false, false, 7)]
		[InlineData(true, false, 7)]
		[InlineData(true, true, 5)]
		public void SimulatedStatisticIsNearItsDegreesOfFreedom(bool composite, bool censored, int df)
		{
			var rv = new RVExponential(0, 2);
			rv.Parameters[ParameterType.Scale].IsEstimated = composite;
			var sim = Tasks.SimulateStatisticDistribution(rv, Chi, 100, 150,
				censored ? ModellingCensoringType.RightSecond : ModellingCensoringType.Complete, 0, 64, null, new ProgressInformer())[0];
			Assert.All(sim, o => Assert.InRange(o.Value, 0, 1e3));
			Assert.InRange(sim.Average(o => o.Value), 0.6 * df, 2 * df);
		}

		/// <summary>
		/// The test as the wizard runs it on a type II censored sample, where the last groups hold
		/// no failure (0/0 once): the statistic is finite, the law itself is kept and a clearly
		/// wrong law is rejected.
		/// </summary>
		[Fact]
		public void CensoredSampleKeepsTheLawAndRejectsAWrongOne()
		{
			Func<RVContinuous, double> level = law =>
			{
				var sample = new Sample<Observation> { Name = "q" };
				for (int i = 1; i <= 50; i++)
					sample.AddObservation(new Observation(law.FInv((i - 0.5) / 50)));
				sample.CensoringSecondType(35);
				var rv = new RVExponential();
				rv.Parameters[ParameterType.Scale].IsEstimated = true;
				Tasks.Estimation(sample, rv, null, new ProgressInformer());
				Assert.InRange(new TSChiSquare(sample, rv).Function(rv.ParametersToVector()), 0, 1e3);
				var report = "";
				var informer = new ProgressInformer();
				informer.ResultAdded += (s, e) => report += e.Argument;
				Tasks.HypotesisTest(sample, rv, Chi, 0.05, HypotesisTestParameters.Modelling, informer);
				var prefix = Resources.AchievedLevel.Substring(0, Resources.AchievedLevel.IndexOf('{'));
				var value = report.Substring(report.IndexOf(prefix) + prefix.Length).Split('\r', '\n')[0];
				return double.Parse(value, CultureInfo.InvariantCulture);
			};
			Assert.InRange(level(new RVExponential(0, 2)), 0.2, 1);
			Assert.InRange(level(new RVNormal(5, 1)), 0, 0.05);
		}
	}
}
