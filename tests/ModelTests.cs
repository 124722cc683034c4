/*
 * Tests the covariate regression models (parametric Cox and AFT, semiparametric Cox and AFT) end
 * to end through Tasks and the models themselves. Most tests build a plan with Seed, set the
 * coefficients of a "truth" model by hand, simulate a sample from it with Simulate, then refit a
 * new model on that sample and check estimates, intervals, hypothesis tests, prognoses, residuals,
 * saved files or derivatives. Report subscribes to a ProgressInformer before a task runs, so its
 * list fills as the task reports. Every test inherits from RestartedGenerator, and the tolerances
 * assume the random draws that the generator gives each test.
 */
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
using Brarevan.RandomGeneratorWrapper;
using Xunit;

namespace Brarevan.Tests
{
	public class ModelTests : RestartedGenerator
	{
		/// <summary>A plan of one group per covariate value, and a sample of one observation a group.</summary>
		private static Sample<ObservationWithCovariate> Seed(params double[] xs)
		{
			// Wraps each scalar in a one-component covariate vector. For example, Seed(0.5, 1, 2)
			// gives three groups with x = 0.5, 1 and 2.
			return Seed(xs.Select(x => new[] { x }).ToArray());
		}

		/// <summary>
		/// Group i gets covariate xs[i] from time 0 and one observation at time 1 that belongs to
		/// group i. Several tests use only Seed(...)[0].Plan and discard the observations.
		/// </summary>
		private static Sample<ObservationWithCovariate> Seed(double[][] xs)
		{
			var plan = new PlanExperiment();
			foreach (var x in xs)
			{
				var g = new GroupPlan();
				// A stress starting at time 0 holds for the whole life; a later Covariate(1, ...)
				// adds a step at time 1.
				g.AddStress(new Covariate(0, new Vector(x)));
				plan.Groups.Add(g);
			}
			var s = new Sample<ObservationWithCovariate> { Name = "seed" };
			for (var i = 0; i < xs.Length; i++)
				s.AddObservation(new ObservationWithCovariate(1, plan, i));
			return s;
		}

		/// <summary>
		/// Table rows are joined with "|" so that tests can count rows by that character, as the
		/// identification test does.
		/// </summary>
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
			// n observations per group of the truth's plan, so Seed(0.5, 1, 2) with n = 100 gives
			// 300 observations.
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
			// Identification among two laws reports two table rows, and best.Item1 is the model
			// refitted with the chosen law.
			var best = Tasks.FailureDistributionIdentification(Resources.NameCox, sample, cf, 1,
				new List<string> { Resources.NameExponential, Resources.NameGamma }, informer);
			Assert.Equal(2, report.Count(l => l.Contains("|")));
			var model = best.Item1;
			Assert.InRange(model.RegressParameters[0].Value, 0.7, 1.3);
			Assert.InRange(model.RVParameters[ParameterType.Scale].Value, 1.4, 2.8);

			Tasks.CalculateConfidenceIntervals(model, 0.05, informer);
			var ci = model.RegressParameters[0].ConfidenceInterval;
			Assert.True(ci.IsContain(model.RegressParameters[0].Value) && ci.B - ci.A > 0.05, ci + string.Join("\n", report));
			Tasks.ParametersHypothesisTest(model, new List<string> { Constants.NameLikelihoodRatio, Constants.NameWald, Constants.NameWaldEveryParameter }, 0.05, informer);
			// The three tests (likelihood ratio, Wald, Wald for each parameter) are each expected
			// to report a rejection against a true β of 1.
			Assert.Equal(3, report.Count(l => l.EndsWith(" отвергается.") && !l.Contains("не отвергается")));
			Tasks.HypotesisTest(sample, model, new List<string> { Resources.NameKolmogorovStatistic }, 0.05, HypotesisTestParameters.Approximation, informer);
			Assert.True(report.Any(l => l.Contains(Resources.HypothesisNotRejected)), string.Join("\n", report.Skip(10)));
			Tasks.Prognosis(model, 1, sample[0].Stress, informer);
			// Cox survival is S(t|x) = exp(-e^(β·x)·H0(t)). The expected value uses x = 0.5 and t
			// = 1 and is compared as formatted text, because the report ends with the printed
			// number.
			Assert.Equal(Brarevan.Core.Convert.ToString(Math.Exp(-Math.Exp(model.RegressParameters[0].Value * 0.5) * model.Rvariate.H(1))), report.Last().Split(' ').Last());
		}
	
		[Fact]
		public void ModelIntervalOfAnEstimatedShiftComesFromTheSampleMinimum()
		{
			var cf = StatsFactory.CreateCovariateFunction(Resources.NameLogLinWithoutFreeTerm);
			var model = StatsFactory.CreateModel(Resources.NameCox, Seed(0.5, 1, 2), cf, new RVExponential(0, 2), 1);
			// Marking the shift as estimated makes CIWald take its interval from the distribution
			// of the sample minimum, not from the Fisher matrix.
			model.RVParameters[ParameterType.Shift].IsEstimated = true;
			var ci = new Brarevan.Core.ConfidenceIntervals.CIWald(model, 0.95).Interval(ParameterType.Shift);
			// P(min > x) = (1 − F(x))³ for the three observations.
			Assert.Equal(model.Rvariate.FInv(1 - Math.Pow(0.975, 1.0 / 3)), ci.A, 10);
			// The 0.95 interval uses the 0.975 and 0.025 tails of the minimum. For example, 1 -
			// 0.975^(1/3) ≈ 0.0084 and 1 - 0.025^(1/3) ≈ 0.708, each mapped through the law's
			// quantile function.
			Assert.Equal(model.Rvariate.FInv(1 - Math.Pow(0.025, 1.0 / 3)), ci.B, 10);
		}

		[Theory]
		[InlineData("NameCox", "ModelingLimitingDistribution")]
		[InlineData("NameSemiparamtricCox", "FailureDistributionIdentification")]
		[InlineData("NameSemiparamtricCox", "ModelingLimitingDistribution")]
		public void CoxTestsCancelledWhileIdentifyingOrSimulatingStop(string modelKey, string statusKey)
		{
			var cf = StatsFactory.CreateCovariateFunction(Resources.NameLogLinWithoutFreeTerm);
			var truth = StatsFactory.CreateModel(Resources.NameCox, Seed(0.5, 1, 2), cf, new RVExponential(0, 2), 1);
			truth.RegressParameters[0].Value = 1;
			var sample = Simulate(truth, 10);
			// The parametric case reuses the truth copied onto the sample; the semiparametric case
			// builds a model without a law.
			var model = modelKey == "NameCox" ? truth.Copy(sample) : StatsFactory.CreateModel(Resources.NameSemiparamtricCox, sample, cf, 1);
			// The user cancels at the first progress after the status of that step.
			var informer = new ProgressInformer();
			// Keeps only the text before the first "{" placeholder, so the formatted status still
			// matches with StartsWith.
			var step = Utilites.GetResource(statusKey).Split('{')[0];
			var started = false;
			// The |= keeps started true once the step's status has been seen, even after later
			// statuses arrive.
			informer.StatusChanged += (o, e) => started |= e.Argument.StartsWith(step);
			// Cancels at the first progress after that status. The test passes only if the task
			// leaves CancelOperation set rather than running on.
			informer.ProgressChanged += (o, e) => { if (started) informer.StopOperation(); };
			Tasks.HypotesisTest(sample, model, new List<string> { Resources.NameKolmogorovStatistic }, 0.05, HypotesisTestParameters.Modelling, informer,
				new List<string> { Resources.NameExponential, Resources.NameWeibull, Resources.NameGamma });
			Assert.True(informer.CancelOperation);
		}

		[Fact]
		public void AftModelIsEstimated()
		{
			var cf = StatsFactory.CreateCovariateFunction(Resources.NameLogLinWithFreeTerm);
			Assert.Equal(2, StatsFactory.GetСovariateFunctions(Resources.NameAft).Count);
			// The free term gives two coefficients for one covariate; the truth's law is the gamma
			// with the values 0, 1, 2.
			var truth = StatsFactory.CreateModel(Resources.NameAft, Seed(0.5, 1, 2), cf, new RVGamma(0, 1, 2), 2);
			truth.RegressParameters[0].Value = 0.5;
			truth.RegressParameters[1].Value = 1;
			var sample = Simulate(truth, 100);

			var model = StatsFactory.CreateModel(Resources.NameAft, sample, cf, new RVGamma(0, 1, 2), 2);
			var informer = new ProgressInformer();
			Tasks.Estimation(sample, model, null, informer);
			Assert.InRange(model.RegressParameters[0].Value, 0.2, 0.8);
			Assert.InRange(model.RegressParameters[1].Value, 0.75, 1.25);

			// The randomisation for the approximate test completes each censored time past itself.
			sample.CensoringFirstType(1.0);
			var completed = model.CensoredToCompleteRandom();
			// completed is indexed in step with the sample, and no completed value may be less
			// than the recorded one.
			Assert.All(sample.Select((o, i) => completed[i].Value - o.Value), d => Assert.True(d >= 0));
		}

		[Fact]
		public void ShortLifetimesAreFittedWhereTheLogLikelihoodIsPositive()
		{
			// Lifetimes of hundredths have densities far above one, so the log-likelihood at the fit is above zero.
			var cf = StatsFactory.CreateCovariateFunction(Resources.NameLogLinWithoutFreeTerm);
			// An exponential scale of 0.01 gives lifetimes of about a hundredth. Estimation starts
			// from scale 1 and must travel about two orders of magnitude.
			var cox = StatsFactory.CreateModel(Resources.NameCox, Seed(0.5, 1, 2), cf, new RVExponential(0, 0.01), 1);
			cox.RegressParameters[0].Value = 1;
			var model = StatsFactory.CreateModel(Resources.NameCox, Simulate(cox, 30), cf, new RVExponential(0, 1), 1);
			// Marks which of the model's parameters are estimated, as the model window does before
			// estimation.
			Tasks.MarkEstimatedParameters(model);
			Tasks.Estimation(model.Sample, model, null, new ProgressInformer());
			Assert.InRange(model.RVParameters[ParameterType.Scale].Value, 0.006, 0.016);
			Assert.InRange(model.RegressParameters[0].Value, 0.5, 1.5);

			var aftCf = StatsFactory.CreateCovariateFunction(Resources.NameLogLinWithFreeTerm);
			var aft = StatsFactory.CreateModel(Resources.NameAft, Seed(0.5, 1, 2), aftCf, new RVGamma(0, 1, 2), 2);
			// An intercept of -4 scales AFT times by roughly e^-4 ≈ 0.018, which also gives short
			// lifetimes.
			aft.RegressParameters[0].Value = -4;
			aft.RegressParameters[1].Value = 1;
			model = StatsFactory.CreateModel(Resources.NameAft, Simulate(aft, 30), aftCf, new RVGamma(0, 1, 2), 2);
			Tasks.Estimation(model.Sample, model, null, new ProgressInformer());
			Assert.InRange(model.RegressParameters[0].Value, -4.5, -3.5);
			Assert.InRange(model.RegressParameters[1].Value, 0.6, 1.4);
		}

		[Theory]
		[InlineData(1.5)]
		[InlineData(0.8)]
		public void AftRandomisationCompletesAStepStressTimeAtTheDrawnSurvival(double censoring)
		{
			// One group under x = 0.5 up to time 1 and x = 1 after it; times censored at 0.8 are mostly completed past the step.
			var plan = Seed(0.5)[0].Plan;
			// Group 0 now has x = 0.5 from time 0 and x = 1 from time 1, a step stress.
			plan.Groups[0].AddStress(new Covariate(1, new Vector(new[] { 1.0 })));
			var sample = new Sample<ObservationWithCovariate>();
			foreach (var t in new[] { 0.5, 1.2, 2, 3 })
				sample.AddObservation(new ObservationWithCovariate(t, plan, 0));
			// At 1.5 the times 2 and 3 are censored; at 0.8 the times 1.2, 2 and 3 are censored,
			// and these are completed across the step at 1.
			sample.CensoringFirstType(censoring);
			var model = StatsFactory.CreateModel(Resources.NameAft, sample, StatsFactory.CreateCovariateFunction(Resources.NameLogLinWithoutFreeTerm), new RVExponential(0, 1), 1);
			model.RegressParameters[0].Value = 1;
			var completed = model.CensoredToCompleteRandom();
			// Each censored time is completed where the survival falls to its draw times the survival at the censoring time.
			Generator.Type = GeneratorType.Framework;
			Generator.Type = GeneratorType.Well512;
			// Only censored observations are checked; Range(0, 4) covers all four times.
			foreach (var i in Enumerable.Range(0, 4).Where(i => model.Sample[i].Type == ObservationType.RightCensored))
				Assert.Equal(Generator.Rnd() * model.S(model.Sample[i]), model.S(completed[i]), 10);
		}

		[Fact]
		public void AftNikulinStatisticIsZeroWhenEachIntervalHoldsItsExpectedFailures()
		{
			// With F = 1 and the unit exponential the total risk is the sum of the times, 8, and the
			// interval ends 0.317, 0.731 and 1.45 leave two failures in each of the four intervals.
			var plan = Seed(1, 2)[0].Plan;
			var sample = new Sample<ObservationWithCovariate>();
			var times = new[] { 0.025, 0.075, 0.375, 0.6, 0.825, 1.2, 2.025, 2.875 };
			for (var i = 0; i < times.Length; i++)
				sample.AddObservation(new ObservationWithCovariate(times[i], plan, i % 2));
			// The cast to MAft exposes TSNikulinAft; its second argument is the number of
			// intervals, here 4.
			var model = (MAft)StatsFactory.CreateModel(Resources.NameAft, sample, StatsFactory.CreateCovariateFunction(Resources.NameLogLinWithFreeTerm), new RVExponential(0, 1), 2);
			Tasks.MarkEstimatedParameters(model);
			Assert.Equal(0, model.TSNikulinAft(model.ParametersToVector(), 4), 9);
		}

		/// <summary>An AFT model with Gamma(form 2) and β = (0.3, 0.8, 0) on two covariates, n a group of four,
		/// fitted as the model window does: the law by name, its parameters marked as identification marks them.</summary>
		private static ParametricModel FittedAft(int n)
		{
			var cf = StatsFactory.CreateCovariateFunction(Resources.NameLogLinWithFreeTerm);
			// Three coefficients: a free term and one for each of the two covariates. Only the
			// first two are set below, and the third keeps its initial value.
			var truth = StatsFactory.CreateModel(Resources.NameAft, Seed(new[] { new[] { 0.5, 1 }, new[] { 1.5, 0.5 }, new[] { 1, 2.0 }, new[] { 2, 1.5 } }), cf, new RVGamma(0, 1, 2), 3);
			truth.RegressParameters[0].Value = 0.3;
			truth.RegressParameters[1].Value = 0.8;
			var sample = Simulate(truth, n);
			// The fitted law is created by name with default parameters, not copied from the
			// truth, so its form must be estimated.
			var model = StatsFactory.CreateModel(Resources.NameAft, sample, cf, StatsFactory.CreateDistribution(Resources.NameGamma), 3);
			Tasks.MarkEstimatedParameters(model);
			Tasks.Estimation(sample, model, null, new ProgressInformer());
			return model;
		}

		[Fact]
		public void AftWaldTestRejectsOnlyTheNonZeroCoefficient()
		{
			var model = FittedAft(75);
			Assert.InRange(model.RVParameters[ParameterType.Form].Value, 1.5, 2.7);
			var informer = new ProgressInformer();
			var report = Report(informer);
			Tasks.ParametersHypothesisTest(model, new List<string> { Constants.NameWaldEveryParameter }, 0.05, informer);
			// The β1 line must report a rejection and the β2 line must report that the hypothesis
			// is kept. Single fails if either line appears other than once.
			Assert.DoesNotContain("не отвергается", report.Single(l => l.Contains("β1 значению")));
			Assert.Contains("не отвергается", report.Single(l => l.Contains("β2 значению")));
		}

		/// <summary>
		/// A covariate that is 0 throughout leaves the Fisher matrix singular: the Wald test of each
		/// parameter fails openly instead of dividing by the Fisher diagonal.
		/// </summary>
		[Fact]
		public void WaldTestOfEachParameterFailsOnASingularFisherMatrix()
		{
			// The third covariate is 0 in every group, so its column in the information matrix is
			// zero.
			var sample = Seed(new[] { new[] { 0.5, 1, 0 }, new[] { 1.5, 0.5, 0 }, new[] { 1, 2.0, 0 } });
			for (var i = 0; i < sample.Size; i++)
				sample[i].Value = i + 1;
			var model = StatsFactory.CreateModel(Resources.NameSemiparamtricCox, sample, StatsFactory.CreateCovariateFunction(Resources.NameLogLinWithoutFreeTerm), 3);

			Assert.ThrowsAny<Exception>(() => Tasks.ParametersHypothesisTest(model, new List<string> { Constants.NameWaldEveryParameter }, 0.05, new ProgressInformer()));
		}

		[Fact]
		public void SimulatedAftStatisticsLeaveTheCompleteGroupedSampleAsItWas()
		{
			var model = FittedAft(10);
			// Models sort their samples, so the observations are compared in order of time.
			var state = new Func<List<Tuple<double, ObservationType, double, double>>>(() => model.Sample.OrderBy(o => o.Value).Select(o => Tuple.Create(o.Value, o.Type, o.Stress.X[0], o.Stress.X[1])).ToList());
			var before = state();
			var names = new List<string> { Resources.NameKolmogorovStatistic };
			// Two simulated statistics for one statistic name; the last argument is true here as
			// in the other refitting test.
			var statistics = Tasks.SimulateStatisticDistributionWithCovariate(model.Sample, model, names, 2, new ProgressInformer(), true);
			Assert.Equal(2, Assert.Single(statistics).Size);
			Assert.Equal(before, state());
		}

		[Fact]
		public void GroupedTypeTwoCensoringCensorsEachGroupAtItsOwnLastFailure()
		{
			var plan = Seed(1, 2)[0].Plan;
			var sample = new Sample<ObservationWithCovariate>();
			foreach (var t in new[] { 1, 2, 3, 4, 5 })
			{
				sample.AddObservation(new ObservationWithCovariate(t, plan, 0));
				sample.AddObservation(new ObservationWithCovariate(10 * t, plan, 1));
			}
			// Each group is censored after its own third failure. In group 0 the times 4 and 5
			// become censored at 3; in group 1 the times 40 and 50 become censored at 30, which
			// gives {3, 3, 30, 30}.
			sample.CensoringSecondType(new[] { 3, 3 });
			var censored = sample.Where(o => o.Type == ObservationType.RightCensored);
			Assert.Equal(new[] { 3.0, 3, 30, 30 }, censored.Select(o => o.Value).OrderBy(v => v));
		}

		[Fact]
		public void SemiparametricCoxIsEstimatedWithoutALaw()
		{
			var cf = StatsFactory.CreateCovariateFunction(Resources.NameLogLinWithoutFreeTerm);
			var truth = StatsFactory.CreateModel(Resources.NameCox, Seed(0.5, 1, 2), cf, new RVExponential(0, 2), 1);
			truth.RegressParameters[0].Value = 1;
			var sample = Simulate(truth, 50);

			var model = StatsFactory.CreateModel(Resources.NameSemiparamtricCox, sample, cf, 1);
			Tasks.Estimation(sample, model, null, new ProgressInformer());
			Assert.InRange(model.RegressParameters[0].Value, 0.6, 1.4);
			// Under the model the Cox-Snell residuals average about one.
			Assert.InRange(model.ResidualSample().Mean(), 0.8, 1.2);
		}

		[Fact]
		public void SemiparametricCoxInformationIsMinusTheCurvatureOfThePartialLikelihood()
		{
			// F = β·x is linear, so each failure adds (x/F)², not x²/F, to the information.
			var plan = Seed(new[] { new[] { 1, 1.0 }, new[] { 1, 3.0 } })[0].Plan;
			var sample = new Sample<ObservationWithCovariate>();
			foreach (var t in new[] { 1, 2, 3, 4, 5, 6 })
				sample.AddObservation(new ObservationWithCovariate(t, plan, t % 2));
			var model = StatsFactory.CreateModel(Resources.NameSemiparamtricCox, sample, StatsFactory.CreateCovariateFunction(Resources.NameLinWithoutFreeTerm), 2);
			model.RegressParameters[0].Value = 1;
			model.RegressParameters[1].Value = 0.5;
			// The partial likelihood is evaluated with β0 fixed at 1 and only β1 varied.
			var lnl = new Func<double, double>(b => model.LikelihoodFunction.Function(new Vector(new[] { 1, b })));
			// A central second difference with step 0.001, divided by 0.001² = 1e-6, approximates
			// the curvature. Its negative must match the Fisher entry to 4 decimals.
			Assert.Equal(-(lnl(0.501) - 2 * lnl(0.5) + lnl(0.499)) / 1e-6, model.FisherMatrix()[1, 1], 4);
		}

		[Theory]
		[InlineData(100)]
		[InlineData(300)]
		public void SemiparametricCoxSimulatesEachGroupWithItsOwnCovariate(int n)
		{
			var cf = StatsFactory.CreateCovariateFunction(Resources.NameLogLinWithoutFreeTerm);
			var truth = StatsFactory.CreateModel(Resources.NameCox, Seed(0.5, 2), cf, new RVExponential(0, 2), 1);
			truth.RegressParameters[0].Value = 1;
			// The semiparametric model is fitted on 100 observations per group and then simulates
			// n per group, with β reset to 1.
			var model = StatsFactory.CreateModel(Resources.NameSemiparamtricCox, Simulate(truth, 100), cf, 1);
			model.RegressParameters[0].Value = 1;
			var simulated = model.CreateSample(new[] { n, n });
			// The hazards differ by e^1.5, so do the medians.
			var median = new Func<int, double>(g => simulated.Where(o => o.GroupNumber == g).OrderBy(o => o.Value).ElementAt(n / 2).Value);
			// With β = 1 and x = 0.5 and 2, the ratio is e^(2 - 0.5) = e^1.5 ≈ 4.48, well inside
			// 2.5 to 8.
			Assert.InRange(median(0) / median(1), 2.5, 8);
		}

		[Fact]
		public void SchoenfeldResidualsOfTheFailuresAddUpToTheScore()
		{
			var plan = Seed(1, 2)[0].Plan;
			var sample = new Sample<ObservationWithCovariate>();
			foreach (var t in new[] { 1, 2, 3, 4, 5, 6 })
				sample.AddObservation(new ObservationWithCovariate(t, plan, t % 2));
			sample[1].Type = ObservationType.RightCensored;
			sample[4].Type = ObservationType.RightCensored;
			var model = (MSemiparametricCox)StatsFactory.CreateModel(Resources.NameSemiparamtricCox, sample, StatsFactory.CreateCovariateFunction(Resources.NameLogLinWithoutFreeTerm), 1);
			model.RegressParameters[0].Value = 0.5;
			// The censored times stay in the risk sets, as they do in the partial likelihood.
			var residuals = model.ResidualSchoenfeld(0).Where(o => o.Type == ObservationType.Complete).Sum(o => o.Value);
			Assert.Equal(model.LikelihoodFunction.dFunction(new Vector(new[] { 0.5 }), 0), residuals, 10);
		}

		[Fact]
		public void SimulatedEstimatesAndStatisticsComeFromTheRefittedModels()
		{
			var cf = StatsFactory.CreateCovariateFunction(Resources.NameLogLinWithoutFreeTerm);
			var seed = StatsFactory.CreateModel(Resources.NameCox, Seed(0.5, 1, 2), cf, new RVExponential(0, 2), 1);
			seed.RegressParameters[0].Value = 1;
			// The truth is a copy on a simulated sample of 30 per group, so the refits have data
			// of the same shape.
			var truth = (ParametricModel)seed.Copy(Simulate(seed, 30));
			// Six replications under complete samples; the censoring arguments are zero or null
			// because there is no censoring.
			var estimates = Tasks.SimulateEstimateDistributionWithCovariate(truth, 6, ModellingCensoringType.Complete, 0, null, 0, null, null, new ProgressInformer());
			var beta = Assert.Single(estimates);
			Assert.Equal(6, beta.Size);
			// More than one distinct value shows that each estimate comes from its own refit.
			Assert.True(beta.Distinct().Count() > 1);
			Assert.InRange(beta.Mean(), 0.7, 1.3);
			// The truth's coefficient must be left at 1 after the simulation.
			Assert.Equal(1, truth.RegressParameters[0].Value);

			var statistics = Tasks.SimulateStatisticDistributionWithCovariate(truth.Sample, truth, new List<string> { Resources.NameKolmogorovStatistic }, 4, new ProgressInformer(), true);
			Assert.Equal(4, Assert.Single(statistics).Size);
		}

		[Fact]
		public void SamplesAndModelsAreSavedAndOpened()
		{
			var cf = StatsFactory.CreateCovariateFunction(Resources.NameLogLinWithoutFreeTerm);
			var truth = StatsFactory.CreateModel(Resources.NameCox, Seed(0.5, 2), cf, new RVExponential(0, 2), 1);
			truth.RegressParameters[0].Value = 0.75;
			var model = (ParametricModel)truth.Copy(Simulate(truth, 5));
			var informer = new ProgressInformer();
			var report = Report(informer);
			Tasks.DescriptiveStatistics(model.Sample, informer);
			// The descriptive statistics report a header for covariate 1.
			Assert.Contains(string.Format(Resources.ForCovariate, 1), report);

			// A fresh directory under the temp path holds m.xml and the sample file saved beside
			// it, and is deleted at the end.
			var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(dir);
			var file = Path.Combine(dir, "m.xml");
			model.Save(file);
			// A parametric model's file does not open as a semiparametric model; Open returns
			// null.
			Assert.Null(SemiparametricModel.Open(file));
			var opened = ParametricModel.Open(file);
			Assert.IsType<MCox>(opened);
			Assert.Equal(0.75, opened.RegressParameters[0].Value);
			Assert.Equal(2, opened.Rvariate[ParameterType.Scale]);
			// Multiplying each value by its group number plus one makes the comparison also check
			// that every observation kept its group.
			Assert.Equal(model.Sample.Select(o => o.Value * (o.GroupNumber + 1)), opened.Sample.Select(o => o.Value * (o.GroupNumber + 1)));
			// Two groups of five give ten observations; the tenth is expected to carry x = 2.
			Assert.Equal(2.0, opened.Sample[9].Stress.X[0]);

			var semi = StatsFactory.CreateModel(Resources.NameSemiparamtricCox, model.Sample, cf, 1);
			semi.RegressParameters[0].Value = 0.5;
			semi.Save(file);
			// The sample is written next to the model file with a name beginning "m.Sample", and
			// its root element names the covariate observation type.
			var root = XElement.Load(Directory.GetFiles(dir, "m.Sample*").First()).Name.LocalName;
			Assert.Equal("SampleOfObservationWithCovariate", root);
			var reopened = SemiparametricModel.Open(file);
			Assert.IsType<MSemiparametricCox>(reopened);
			Assert.Equal(0.5, reopened.RegressParameters[0].Value);
			Directory.Delete(dir, true);
		}

		[Theory]
		[InlineData("NameLinWithoutFreeTerm", 1.5, 2.0, 0.0)]
		[InlineData("NameLogLinWithFreeTerm", 4.4816890703380645, 4.4816890703380645, 4.4816890703380645)]
		public void MissingCovariateFunctionsAreRegistered(string key, double f, double df0, double ddf00)
		{
			// x = (2, 3): without a free term β = (0.75, 0); with one β = (0.5, 0.5, 0), so F = e^1.5.
			var cf = StatsFactory.CreateCovariateFunction(Utilites.GetResource(key));
			var x = new Vector(new[] { 2.0, 3.0 });
			// The presence of a free term decides the length of β. Without one, F = β·x = 1.5, dF0
			// = x0 = 2 and ddF00 = 0. With one, F = e^(0.5 + 0.5·2) = e^1.5, and both derivatives
			// in the free term equal F.
			var beta = cf.IsHaveFreeTerm ? new Vector(new[] { 0.5, 0.5, 0 }) : new Vector(new[] { 0.75, 0 });
			Assert.Equal(f, cf.F(x, beta), 10);
			Assert.Equal(df0, cf.dF(0, x, beta), 10);
			Assert.Equal(ddf00, cf.ddF(0, 0, x, beta), 10);
			// The derivative in the last coefficient is x1·F = 3·e^1.5 with the free term and x1 =
			// 3 for the linear function.
			Assert.Equal(x[1] * cf.F(x, beta) * (cf.IsHaveFreeTerm ? 1 : 0) + (cf.IsHaveFreeTerm ? 0 : x[1]), cf.dF(cf.IsHaveFreeTerm ? 2 : 1, x, beta), 10);
			foreach (var model in new[] { Resources.NameCox, Resources.NameAft, Resources.NameSemiparamtricCox })
				Assert.NotEmpty(StatsFactory.GetСovariateFunctions(model));
		}

		[Fact]
		public void ExtendedLogCovariateFunctionDerivativesAreThoseOfF()
		{
			// x·β = 0.1 and Γ·x = 0.8, so 1 - Γ·x·e^(x·β)·A is positive.
			var cf = new CFLogWithoutFreeTermExtended { Gamma = new Vector(new[] { 0.1, 0.2 }), A = 0.5 };
			var x = new Vector(new[] { 2.0, 3.0 });
			var beta = new Vector(new[] { 0.2, -0.1 });
			const double d = 1e-6;
			// A central difference with step 1e-6 in β0 is checked against dF(0) to 6 decimals.
			var dBeta = (cf.F(x, new Vector(new[] { 0.2 + d, -0.1 })) - cf.F(x, new Vector(new[] { 0.2 - d, -0.1 }))) / (2 * d);
			Assert.Equal(dBeta, cf.dF(0, x, beta), 6);
			// Moving Gamma[0] by ±d checks dF(2), the index after the two β entries.
			cf.Gamma = new Vector(new[] { 0.1 + d, 0.2 });
			var up = cf.F(x, beta);
			cf.Gamma = new Vector(new[] { 0.1 - d, 0.2 });
			var down = cf.F(x, beta);
			// Restores Gamma so that dF(2) is evaluated at the unshifted point.
			cf.Gamma = new Vector(new[] { 0.1, 0.2 });
			Assert.Equal((up - down) / (2 * d), cf.dF(2, x, beta), 6);
		}

		[Fact]
		public void CumulativeHazardDerivativeIsThatOfH()
		{
			var cf = StatsFactory.CreateCovariateFunction(Resources.NameLogLinWithoutFreeTerm);
			var seed = Seed(0.5, 1, 2);
			var model = StatsFactory.CreateModel(Resources.NameCox, seed, cf, new RVExponential(0, 2), 1);
			model.RegressParameters[0].Value = 1;
			// H = -ln S, so dH = -dS/S for the law's scale and for the coefficient (at t = 3, where
			// H and h differ).
			var obs = new ObservationWithCovariate(3, seed[0].Plan, 0);
			// Indices 1 and 2 are the two parameters the comment names, each checked against
			// -dS/S.
			foreach (var i in new[] { 1, 2 })
				Assert.Equal(-model.dS(i, obs) / model.S(obs), model.dH(i, obs), 6);
		}
	
		[Fact]
		public void SemiparametricAftIsEstimatedSimulatedAndTested()
		{
			var cf = StatsFactory.CreateCovariateFunction(Resources.NameLogLinWithoutFreeTerm);
			var truth = StatsFactory.CreateModel(Resources.NameAft, Seed(0.5, 1, 2), cf, new RVGamma(0, 1, 2), 1);
			truth.RegressParameters[0].Value = 1;
			var sample = Simulate(truth, 30);

			// A semiparametric AFT model fitted on the parametric AFT truth's sample, without a
			// law.
			var model = StatsFactory.CreateModel(Resources.NameSemiparamtricAft, sample, cf, 1);
			Assert.IsType<MSemiparametricAft>(model);
			Tasks.Estimation(sample, model, null, new ProgressInformer());
			Assert.InRange(model.RegressParameters[0].Value, 0.7, 1.3);
			// Every observation is in its own risk set, so the score is defined for every β.
			Assert.All(Enumerable.Range(-12, 33), k => Assert.False(double.IsNaN(model.LikelihoodFunction.Function(new Vector(new[] { k * 0.25 })))));

			var simulated = SampleOperations.CreateSample(model, new[] { 200, 200, 200 });
			Assert.Equal(600, simulated.Size);
			// Under the fitted model the median grows as e^(β·x).
			var median = new Func<int, double>(g => new Sample<Observation>(new Wintellect.PowerCollections.BigList<Observation>(simulated.Where(o => o.GroupNumber == g).Select(o => new Observation(o.Value)))).Median);
			// With β = 1, groups x = 2 and x = 0.5 differ by e^1.5 ≈ 4.48 in median.
			Assert.InRange(median(2) / median(0), 2.5, 8);

			var informer = new ProgressInformer();
			var report = Report(informer);
			// The Kolmogorov test by approximation is expected to keep the hypothesis for the
			// fitted model.
			Tasks.HypotesisTest(sample, model, new List<string> { Resources.NameKolmogorovStatistic }, 0.05, HypotesisTestParameters.Approximation, informer);
			Assert.True(report.Any(l => l.Contains(Resources.HypothesisNotRejected)), string.Join("\n", report));
		}
	}
}
