using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using Brarevan.Core.Properties;
using Brarevan.Core.Models;

namespace Brarevan.Core
{
    public static partial class Tasks
    {
        /// <summary>
        /// Проверяет гипотезу о полупараметрической модели ускоренной наработки по ее остаткам
        /// </summary>
        private static void SemiparametricAftHypotesisTest(Sample<ObservationWithCovariate> sample, MSemiparametricAft model, List<string> statisticNames,
            double alpha, HypotesisTestParameters parameters, ProgressInformer informer)
        {
            bool modelingMode = parameters == HypotesisTestParameters.Modelling;
            int statsCount = statisticNames.Count;
            StringBuilder results = new StringBuilder();
            var isComplex = model.Parameters.Any(p => p.IsEstimated);

            // The residuals of a correct model follow its residuals' limiting law and keep the
            // censoring of the sample, so the statistics compare the two.
            Sample<Observation> residuals = model.ResidualSample();
            RVContinuous errorLaw = model.ResidualsLimitingDistribution();
            Sample<Observation>[] simulatedStatistic = null;
            double alphaReach = 0;
            informer.MaxIteration = statsCount;

            for (int i = 0; i < statsCount; i++)
            {
                if (informer.CancelOperation)
                    return;

                informer.ChangeIteration(i);
                TestStatistic ts = StatsFactory.CreateTestStatistic(statisticNames[i], residuals, errorLaw);

                if (ts == null)
                {
                    informer.AddResult(String.Format(Resources.CreateCriterionError, statisticNames[i]));
                }
                else
                {
                    informer.ChangeStatus(string.Format("{0} {1}", Resources.Criterion, statisticNames[i]));
                    results.AppendFormat("{0} {1}.{2}", Resources.Criterion, statisticNames[i], Environment.NewLine);

                    if (parameters == HypotesisTestParameters.Approximation)
                    {
                        RVariateBase approxRv = ts.Distribution(errorLaw);

                        if (approxRv != null)
                        {
                            results.AppendFormat(isComplex ? Resources.Approximation : Resources.LimitingDistribution, approxRv, Environment.NewLine);
                            alphaReach = 1 - approxRv.F(ts.Function(errorLaw.ParametersToVector()));
                        }
                        else
                        {
                            informer.ChangeStatus(isComplex ? Resources.ApproximationNotFound : Resources.LimitingDistributionNotFound);
                            results.AppendFormat("{0}.{1}", isComplex ? Resources.ApproximationNotFound : Resources.LimitingDistributionNotFound, Environment.NewLine);
                            modelingMode = true;
                        }
                    }

                    if (modelingMode)
                    {
                        informer.ChangeStatus(Resources.ModelingLimitingDistribution);
                        results.AppendFormat("{0}.{1}", Resources.ModelingLimitingDistribution, Environment.NewLine);

                        // The statistic is simulated on samples of the limiting law censored like
                        // the residuals.
                        if (simulatedStatistic == null)
                            simulatedStatistic = SimulateStatisticDistribution(residuals, errorLaw, statisticNames, 100, informer);

                        alphaReach = 1 - simulatedStatistic[i].EmpiricalDistributionFunction(ts.Function(errorLaw.ParametersToVector()));
                    }
                }

                results.AppendFormat(Resources.AlphaLevel, alpha, Environment.NewLine);
                results.AppendFormat(Resources.AchievedLevel, Convert.ToString(alphaReach), Environment.NewLine);
                results.Append(alphaReach > alpha ? Resources.HypothesisNotRejected : Resources.HypothesisRejected);
                results.AppendLine();
                results.AppendLine();
            }

            informer.AddResult(results.ToString());
        }

        /// <summary>
        /// Вычисляет мощность критерия на уровне значимости <paramref name="alpha"/> по
        /// смоделированным выборкам статистики при гипотезе H0 и при альтернативе H1
        /// </summary>
        /// <param name="h0">Выборка статистики при H0</param>
        /// <param name="h1">Выборка статистики при H1</param>
        /// <param name="alpha">Уровень значимости</param>
        /// <returns>Доля значений статистики при H1, при которых H0 отклоняется</returns>
        public static double CalculatePower(Sample<Observation> h0, Sample<Observation> h1, double alpha)
        {
            if (h0 == null)
                throw new ArgumentNullException("h0");

            if (h1 == null)
                throw new ArgumentNullException("h1");

            if (alpha < 0 || alpha > 1)
                throw new ArgumentException("Уровень значимости должен быть от 0 до 1", "alpha");

            // A value rejects H0 by the rule of the tests above: its achieved level, the share of
            // H0 values above it, is at most alpha, so it lies beyond the H0 critical value.
            return h1.Count(obs => 1 - h0.EmpiricalDistributionFunction(obs.Value) <= alpha) / (double)h1.Size;
        }
    }
}
