/*
 * Runs the program's statistical jobs on samples and on distribution or covariate models. These
 * jobs draw samples, pick a distribution by maximum likelihood, fit parameters, simulate the
 * spread of estimates and test statistics, and test goodness-of-fit, homogeneity and parameter
 * hypotheses. They also compute confidence intervals, Wald statistics, prognoses and descriptive
 * tables. Most methods check their arguments, set the thread culture, and send progress and
 * results through a ProgressInformer, stopping early when its CancelOperation flag is set. Fits go
 * through Estimation maximizing a likelihood; covariate fits norm the plan before and re-norm the
 * estimates after. Hypothesis tests take p-values from an approximating law or, failing that, from
 * a 100-run simulated distribution.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Globalization;
using System.Text;
using Brarevan.Core.TestStatistics;
using Brarevan.Core.Properties;
using Brarevan.Core.Models;
using Brarevan.Core.ContinuousVariates;
using Brarevan.Core.SpecialVariates;
using Brarevan.Core.CovariateFunctions;
using Brarevan.Core.ParametersTests;
using Wintellect.PowerCollections;
using Brarevan.LinearAlgebra;
using Brarevan.Optimization;
using RandomGenerator = Brarevan.RandomGeneratorWrapper.Generator;

namespace Brarevan.Core
{
	/// <summary>
	/// Обеспечивает решение различных задач. В частности моделирование и оценивание закона распределения,
	/// различные статистические тесты для проверки гипотез о законе распределения и параметрах, а также моделирование распределений
	/// статистик критериев
	/// </summary>
	public static partial class Tasks
	{
		/// <summary>
		/// Создает выборку полностью наблюдаемых значений (объем равен _size)
		/// </summary>
        /// <param name="rv">случайная величина, по которой будет создана выборка</param>
		/// <param name="size">размер выборки создаваемой выборки</param>
		/// <exception cref="ArgumentNullException"><paramref name="rv" /> - null.</exception>
        /// <exception cref="ArgumentException"><paramref name="size" /> меньше 1.</exception>
        public static Sample<Observation> CreateSample(RVariate rv, int size, ProgressInformer informer)
		{
			// Each of the size runs maps one value of RandomGenerator.Rnd() through rv.FInv, so
			// the values follow rv. rv is the only argument checked for null; informer is passed
			// on unchecked.
			if (rv == null)
				throw new ArgumentNullException("rv");

			if (size <= 0)
				throw new ArgumentException("Объем выборки должен быть больше 0", "size");

			// The generator lambda returns a one-element array and the simulation is built with 1,
			// so one output series exists. Samples[0] is the only one read back below. Runs may go
			// in parallel, and the informer is handed over for progress.
			var simulation = new Simulation(() => new double[] { rv.FInv(RandomGenerator.Rnd()) }, 1) { UseParallel = true, Informer = informer };
			simulation.Simulate(size);
			// The sample takes rv's string form as its name, which later headers and reports
			// print.
			simulation.Samples[0].Name = rv.ToString();
			return simulation.Samples[0];
		}

        #region Идентификация закона распределения

        /// <summary> 
        /// Идентифицирует закон распределения
        /// </summary>
        /// <param name="sample">выборка для идентификации</param>
        [CanBeNull]
        public static RVContinuous DistributionIdentification(Sample<Observation> sample, List<string> rvNames, ProgressInformer informer)
        {
            // Fits every named distribution to the sample by maximum likelihood and keeps the one
            // with the highest finite log-likelihood. The return value is null on cancellation,
            // and also when every candidate was skipped or gave NaN or infinity, as the CanBeNull
            // mark warns. informer is not checked for null here.
            if (sample == null)
                throw new ArgumentNullException("sample");

            if (rvNames == null)
                throw new ArgumentNullException("rvNames");

            // The culture is set before any number is turned into text for the result table.
            Utilites.ChangeCulture();

            // The table has three columns per candidate: name, parameter estimates, and
            // log-likelihood.
            informer.AddResultHeader(String.Format(Resources.DistributionIdentification, sample.Name));
            informer.AddTableHeader(Resources.Distribution, Resources.ParametersEstimates, Resources.LogLikelihoodFunction);

            RVContinuous bestRv = null;
            // Starting at double.MinValue lets any finite log-likelihood, however negative,
            // replace it on the first comparison. NaN and infinite values are filtered out
            // explicitly below.
            double bestLnL = double.MinValue;
            int rvCount = rvNames.Count;

            // Progress has one step per candidate name, including names that fail to build.
            informer.MaxIteration = rvCount;

            for (int i = 0; i < rvCount; i++)
            {
                // Cancellation drops the search and returns null, not the best candidate found so
                // far.
                if (informer.CancelOperation)
                    return null;

                informer.ChangeIteration(i);
                string stringRv = rvNames[i];

                // Создается распределение с именем stringRv. Все его неописываемые параметры считаются подлежащими идентификации.
                var rv = StatsFactory.CreateDistribution(stringRv);

                // Если  модели с именем stringRv не создастся по переданным параметрам, то премещаемся к созданию следующей модели.
                if (rv == null)
                    continue;

                // Every entry of rv.Parameters is flagged for estimation, whatever its type, so no
                // parameter keeps a fixed value during this fit.
                foreach (var param in rv.Parameters)
                    param.Value.IsEstimated = true;

                // tsML is kept in a variable so the same likelihood can be evaluated again after
                // the fit.
                var tsML = new TSMaximumLikelihood(sample, rv);
                // The child informer nests the optimizer's progress under this step. The fit
                // maximizes with an iteration cap of 5000 and no starting vector.
                var estIdentif = new Estimation(tsML) { MaxIterationNumber = 5000, Informer = new ProgressInformer(informer), OptimumType = OptimumType.Maximum };
                estIdentif.Estimate(rv, sample);
                // lnL is the log-likelihood at rv's parameter vector as it stands after Estimate.
                double lnL = tsML.Function(rv.ParametersToVector());

                // Example: candidates giving -120.4, NaN and -98.7 end with the third as best.
                // Because the comparison is strict, a tie keeps the earlier candidate.
                if (!Double.IsNaN(lnL) && !Double.IsInfinity(lnL) && lnL > bestLnL)
                {
                    bestLnL = lnL;
                    bestRv = rv;
                }

                // Every built candidate gets a row, including losers and those with NaN. The
                // parameters are listed by ParametersToString with ParameterType.Shift and line
                // breaks between them.
                informer.AddTableRow(rv.Name, rv.ParametersToString(ParameterType.Shift, Environment.NewLine), Convert.ToString(lnL));
            }

            // The final message names the best distribution, or reports that none was found when
            // bestRv stayed null.
            if (bestRv != null)
            {
                informer.AddResult(String.Format(Resources.BestDistribution, bestRv));
            }
            else
            {
                informer.AddResult(Resources.BestDistributionNotFound);
            }

            return bestRv;
        }

        /// <summary>
        /// Осуществляет моделирование и оценивание параметров закона распределения
        /// </summary>
        /// <param name="rv">Модель закона, параметры закона которого будут оцениваться</param>
        /// <param name="n">Объем выборки</param>
        /// <param name="size">Объем моделирования</param>
        /// <param name="censoringType">Тип цензурирования</param>
        /// <param name="censoringPoint">Точка цензурирования</param>
        /// <param name="completeCount">Число отказов</param>
        /// <param name="failureDistribution">Модель закона цензурирующей величины</param>
        /// <param name="informer">Класс информирующий о ходе выполнения задачи</param>
        public static Sample<Observation>[] SimulateEstimateDistribution(RVContinuous rv, int n, int size, ModellingCensoringType censoringType,
            double censoringPoint, int completeCount, RVContinuous failureDistribution, ProgressInformer informer)
        {
            // Studies how the estimator behaves. In each of size runs, n values are drawn from rv
            // at its starting parameters and optionally censored. The model is then refitted, and
            // each estimated parameter's value is appended to that parameter's output sample.
            // informer must be non-null here, unlike in the identification method.
            if (rv == null)
                throw new ArgumentNullException("rv");

            if (informer == null)
                throw new ArgumentNullException("informer");

            if (n <= 0)
                throw new ArgumentException("Объем выборки должен быть больше 0", "n");

            if (size <= 0)
                throw new ArgumentException("Объем выборки должен быть больше 0", "size");

            Utilites.ChangeCulture();

            // One output sample is made per parameter flagged IsEstimated, in the order
            // rv.Parameters enumerates them. The same order is used when filling them below, so
            // sample k always belongs to the k-th estimated parameter.
            Sample<Observation>[] samples = new Sample<Observation>[rv.Parameters.Count(p=>p.Value.IsEstimated)];
            int k = 0;
            foreach (var param in rv.Parameters)
            {
                if (param.Value.IsEstimated)
                {
                    samples[k++] = new Sample<Observation>
                    {
                        Name = string.Format(Resources.ParameterEstimation, rv.GetParameterName(param.Key), rv)
                    };
                }
            }

            // The starting vector is saved because every fit overwrites rv's parameters. After the
            // loop, rv keeps the last run's estimates, not these values.
            Vector parameters = rv.ParametersToVector();

            informer.MaxIteration = size;

            for (k = 0; k < size; k++)
            {
                // On cancellation the partly filled samples are returned; each holds one value per
                // finished run.
                if (informer.CancelOperation)
                    return samples;

                informer.ChangeIteration(k);

                // Reapplying the saved vector makes every run draw from the same law, not from the
                // previous run's estimates.
                rv.ApplyParameters(parameters);
                Sample<Observation> sample = SampleOperations.CreateSample(rv, n);

                // RightFirst passes censoringPoint, RightSecond passes completeCount, and
                // RightMulti passes failureDistribution. Any other type leaves the sample
                // complete. The arguments of the types not chosen are ignored.
                switch (censoringType)
                {
                    case ModellingCensoringType.RightFirst:
                        SampleOperations.CensoringFirstType(sample, censoringPoint);
                        break;
                    case ModellingCensoringType.RightSecond:
                        SampleOperations.CensoringSecondType(sample, completeCount);
                        break;
                    case ModellingCensoringType.RightMulti:
                        SampleOperations.CensoringThirdType(sample, failureDistribution);
                        break;
                }

                // The fit starts from rv's current vector, which is the true one just reapplied,
                // and maximizes with a 5000-iteration cap.
                var estimation = new Estimation(new TSMaximumLikelihood(sample, rv)) { MaxIterationNumber = 5000, X0 = rv.ParametersToVector(), OptimumType = OptimumType.Maximum };
                estimation.Estimate(rv, sample);

                int paramCount = 0;

                // Values are read back from rv's parameters after Estimate, walking in the same
                // order used to create the samples.
                foreach (var param in rv.Parameters)
                {
                    if (param.Value.IsEstimated)
                    {
                        samples[paramCount++].AddObservation(new Observation(param.Value.Value));
                    }
                }
            }

            // Each returned sample holds size values when no run was cancelled.
            return samples;
        }

        #endregion

        #region Моделирование распределения статистик

        /// <summary>
        /// Осуществляет моделирование распределения статистики
        /// </summary>
        /// <param name="sample">Выборка по которой осуществляется идентификация</param>
        /// <param name="rv">Модель закона распределения</param>
        /// <param name="statisticNames">Названия статистик критериев проверки статистических гипотез</param>
        /// <param name="size">Объем моделирования</param>
        /// <param name="parentInformer">Класс информирующий о ходе выполнения задачи</param>
        private static Sample<Observation>[] SimulateStatisticDistribution(Sample<Observation> sample, RVContinuous rv, List<string> statisticNames, int size, ProgressInformer parentInformer)
        {
            // Builds an empirical null distribution for each named statistic. In each run, a
            // sample of the source size is drawn from rv, censored after the source, and refitted,
            // and every statistic is computed on the refit. HypotesisTest compares its observed
            // statistic against these distributions.
            if (sample == null)
                throw new ArgumentNullException("sample");

            if (rv == null)
                throw new ArgumentNullException("rv");

            if (statisticNames == null)
                throw new ArgumentNullException("statisticNames");

            if (parentInformer == null)
                throw new ArgumentNullException("parentInformer");

            if (size <= 0)
                throw new ArgumentException("Объем выборки должен быть больше 0", "size");

            Utilites.ChangeCulture();

            var informer = new ProgressInformer(parentInformer);
            // censoredPercent is allocated only for the three multiply censored types. For those,
            // the average censoring degree of the simulated samples is reported at the end.
            int[] censoredPercent = null;

            if (sample.CensoringType == CensoringType.RightFirstMulti || sample.CensoringType == CensoringType.RightSecondMulti
                || sample.CensoringType == CensoringType.RightMulti)
            {
                censoredPercent = new int[size];
            }

            // The result array runs parallel to statisticNames; HypotesisTest reads entry i for
            // statisticNames[i].
            var distributions = new Sample<Observation>[statisticNames.Count];

            for (int i = 0; i < statisticNames.Count; i++)
            {
                distributions[i] = new Sample<Observation>
                {
                    Name = String.Format(Resources.SimulateStatisticDistributionSample, statisticNames[i], rv)
                };
            }

            // The vector rv holds on entry is saved; each run starts from it, and it is reapplied
            // after the loop.
            Vector parameters = rv.ParametersToVector();
            informer.MaxIteration = size;

            // Проводим новое моделирование согласно оцененным параметрам. Для каждой смоделированной выборки создается новый 
            // статистический критерий и возможно цензурирование по типу исходной выборки (однако это не обязательно).
            for (int k = 0; k < size; k++)
            {
                if (informer.CancelOperation)
                    return distributions;

                informer.ChangeIteration(k);

                rv.ApplyParameters(parameters);
                // Each simulated sample has the same size as the source sample.
                Sample<Observation> sampleMod = SampleOperations.CreateSample(rv, sample.Size);
                // CensoringAuto takes the source sample as its guide, so the simulated sample is
                // censored on the source's model where that applies.
                SampleOperations.CensoringAuto(sampleMod, sample);

                if (censoredPercent != null)
                {
                    // Integer arithmetic truncates: 7 censored out of 30 gives 700 / 30 = 23.
                    censoredPercent[k] = sampleMod.CensoredObservationsCount*100/sample.Size;
                }

                // The refit starts from the generating values just reapplied and maximizes with a
                // 5000-iteration cap.
                var estimation = new Estimation(new TSMaximumLikelihood(sampleMod, rv)) { MaxIterationNumber = 5000, X0 = rv.ParametersToVector(), OptimumType = OptimumType.Maximum };
                estimation.Estimate(rv, sampleMod);
            
                for (int i = 0; i < statisticNames.Count; i++)
                {
                    // A new statistic is built each run because it is bound to sampleMod and to rv
                    // as refitted. A name the factory cannot build gives null and adds no value,
                    // so that distribution may stay empty.
                    TestStatistic ts = StatsFactory.CreateTestStatistic(statisticNames[i], sampleMod, rv);

                    if (ts != null)
                    {
                        // The statistic is evaluated at the refitted parameter vector.
                        distributions[i].AddObservation(new Observation(ts.Function(rv.ParametersToVector())));
                    }
                }
            }
            // The caller evaluates its own statistic with rv afterwards, so the source fit is put back.
            rv.ApplyParameters(parameters);

            if (censoredPercent != null)
            {
                // The mean of the truncated per-run percentages, cast to int, is shown next to the
                // source sample's own percentage so the two can be compared.
                parentInformer.ChangeStatus(string.Format(Resources.AverageCensoringDegree, (int)censoredPercent.Average()));
                parentInformer.ChangeStatus(string.Format(Resources.OriginalCensoringDegree, sample.CensoredObservationsCount * 100 / sample.Size));                
            }

            return distributions;
        }

        /// <summary>
        /// Осуществляет моделирование распределения статистики
        /// </summary>
        /// <param name="rv">Модель закона распределения</param>
        /// <param name="statisticNames">Названия статистик критериев проверки статистических гипотез</param>
        /// <param name="n">Объем выборки</param>
        /// <param name="size">Объем моделирования</param>
        /// <param name="censoringType">Тип цензурирования</param>
        /// <param name="censoringPoint">Точка цензурирования</param>
        /// <param name="completeCount">Число успехов</param>
        /// <param name="failureDistribution">Модель закона цензурирующей величины</param>
        /// <param name="informer">Класс информирующий о ходе выполнения задачи</param>
        public static Sample<Observation>[] SimulateStatisticDistribution(RVContinuous rv, List<string> statisticNames, int n, int size,
            ModellingCensoringType censoringType, double censoringPoint, int completeCount, RVContinuous failureDistribution, ProgressInformer informer)
        {
            // Uses the same per-run loop as the sample-based overload: draw n values, censor,
            // refit, then compute every statistic. The sample size and censoring settings come
            // from the arguments instead of a source sample. rv is not restored after the loop, so
            // it keeps the last run's estimates.
            if (rv == null)
                throw new ArgumentNullException("rv");

            if (statisticNames == null)
                throw new ArgumentNullException("statisticNames");

            if (informer == null)
                throw new ArgumentNullException("informer");

            if (n <= 0)
                throw new ArgumentException("Объем выборки должен быть больше 0", "n");

            if (size <= 0)
                throw new ArgumentException("Объем выборки должен быть больше 0", "size");

            Utilites.ChangeCulture();

            // The result array runs parallel to statisticNames; entry i collects
            // statisticNames[i].
            var distributions = new Sample<Observation>[statisticNames.Count];

            for (int i = 0; i < statisticNames.Count; i++)
            {
                distributions[i] = new Sample<Observation>
                {
                    Name = string.Format(Resources.StatisticDistributionSample, statisticNames[i], rv)
                };
            }

            // The generating vector is saved here because each refit overwrites rv.
            Vector parameters = rv.ParametersToVector();
            informer.MaxIteration = size;

            // Проводим моделирование согласно переданным параметрам, типу цензурирования и другими сопутствующими моделированию параметрам. 
            // В результате получаем выборку, для которой строим оценки параметров. Для каждой смоделированной выборки создается новый 
            // статистический критерий. 
            for (int k = 0; k < size; k++)
            {
                // On cancellation the partly filled distributions are returned.
                if (informer.CancelOperation)
                    return distributions;

                informer.ChangeIteration(k);

                // Every run draws from the saved generating values, not from the previous run's
                // estimates.
                rv.ApplyParameters(parameters);
                Sample<Observation> sampleMod = SampleOperations.CreateSample(rv, n);

                // RightFirst uses censoringPoint, RightSecond uses completeCount, and RightMulti
                // uses failureDistribution. Other types leave the sample uncensored.
                switch (censoringType)
                {
                    case ModellingCensoringType.RightFirst:
                        SampleOperations.CensoringFirstType(sampleMod, censoringPoint);
                        break;
                    case ModellingCensoringType.RightSecond:
                        SampleOperations.CensoringSecondType(sampleMod, completeCount);
                        break;
                    case ModellingCensoringType.RightMulti:
                        SampleOperations.CensoringThirdType(sampleMod, failureDistribution);
                        break;
                }

                // The refit starts from the true values, with a 5000-iteration cap.
                var estimation = new Estimation(new TSMaximumLikelihood(sampleMod, rv)) { MaxIterationNumber = 5000, X0 = rv.ParametersToVector(), OptimumType = OptimumType.Maximum };
                estimation.Estimate(rv, sampleMod);
              
                for (int i = 0; i < statisticNames.Count; i++)
                {
                    // Names the factory cannot build are skipped, leaving their distribution
                    // without a value for this run.
                    TestStatistic ts = StatsFactory.CreateTestStatistic(statisticNames[i], sampleMod, rv);

                    if (ts != null)
                    {
                        distributions[i].AddObservation(new Observation(ts.Function(rv.ParametersToVector())));
                    }
                }
            }

            // When no run was cancelled, each distribution has one value per run in which its
            // statistic could be built.
            return distributions;
        }

        #endregion

        #region Проверка статистических гипотез о законе распределения

        /// <summary>
        /// Осуществляет проверку статистических гипотез о законе распределения
        /// </summary>
        /// <param name="sample">Выборка по которой осуществляется проверка статистических гипотез</param>
        /// <param name="rvariate">Модель закона распределения</param>
        /// <param name="statisticNames">Названия статистик критериев проверки статистических гипотез</param>
        /// <param name="alpha">Уровень значимости</param>
        /// <param name="parameters">Тип проверки: Аппроксимация/Моделирование</param>
        /// <param name="informer">Класс информирующий о ходе выполнения задачи</param>
        public static void HypotesisTest(Sample<Observation> sample, RVContinuous rvariate, List<string> statisticNames, double alpha, HypotesisTestParameters parameters, ProgressInformer informer)
        {
            // Runs a goodness-of-fit test of rvariate on the sample for each named statistic. The
            // p-value comes from an approximating law when parameters is Approximation and one
            // exists; otherwise it comes from a 100-run simulation. All statistics' text is
            // gathered in one StringBuilder and sent once at the end, so a cancellation midway
            // sends none of it.
            if (sample == null)
                throw new ArgumentNullException("sample");

            if (rvariate == null)
                throw new ArgumentNullException("rvariate");

            if (statisticNames == null)
                throw new ArgumentNullException("statisticNames");

            if (informer == null)
                throw new ArgumentNullException("informer");

            // alpha may be 0 or 1; only values outside that closed range throw.
            if (alpha < 0 || alpha > 1)
                throw new ArgumentException("Уровень значимости должен быть от 0 до 1", "alpha");

            Utilites.ChangeCulture();
            // The hypothesis is composite (Complex) when any parameter is estimated and simple
            // otherwise. The flag also chooses between Approximation and LimitingDistribution
            // wording below.
            bool isComplex = rvariate.Parameters.Any(p => p.Value.IsEstimated);
            informer.AddResultHeader(string.Format(Resources.HypotesisTest, isComplex ? Resources.Complex : Resources.Simple, rvariate));

            // modelingMode starts true only for Modelling. In Approximation mode, the first
            // statistic with no approximation switches it on, and it stays on for every statistic
            // after that.
            bool modelingMode = parameters == HypotesisTestParameters.Modelling;

            int statsCount = statisticNames.Count;
            StringBuilder results = new StringBuilder();

            informer.MaxIteration = statsCount;

            // Working on a clone keeps the caller's rvariate unchanged when the censored branch
            // refits it and when the simulation moves the parameters.
            RVContinuous newRv = (RVContinuous)rvariate.Clone();
            Sample<Observation> newSample = sample;

            // Если требуется аппроксимация и выборка цензурирована, то предварительно рандомизируем выборку и оценим параметры. 
            // Полученная выборка будем использовать в качестве base в SimulateStatisticDistribution
            if (parameters == HypotesisTestParameters.Approximation && sample.CensoringType != CensoringType.Complete)
            {
                informer.ChangeStatus(Resources.Randomization);
                // newSample is a complete sample made from the censored one and rvariate, and the
                // clone is refitted on it without a starting vector. In Modelling mode, or for
                // complete data, the original sample and the unrefitted clone are used.
                newSample = SampleOperations.CensoredToCompleteRandom(sample, rvariate);
                informer.ChangeStatus(Resources.ParametersEstimation);
                Estimation estimation = new Estimation(new TSMaximumLikelihood(newSample, newRv)) { MaxIterationNumber = 5000, OptimumType = OptimumType.Maximum };
                estimation.Estimate(newRv, newSample);
            }

            // The simulation runs at most once per call and is reused, because one simulation
            // yields distributions for all statistic names together.
            Sample<Observation>[] simulatedStatistic = null;

            // alphaReach holds the achieved significance level (p-value) of the statistic being
            // reported.
            double alphaReach = 0;
            for (int i = 0; i < statsCount; i++)
            {
                if (informer.CancelOperation)
                    return;

                informer.ChangeIteration(i);
                // The statistic is bound to the sample in use and the clone, refitted or not.
                TestStatistic ts = StatsFactory.CreateTestStatistic(statisticNames[i], newSample, newRv);

                if (ts == null)
                {
                    informer.AddResult(string.Format(Resources.CreateCriterionError, statisticNames[i]));
                }
                else
                {
                    informer.ChangeStatus(string.Format("{0} {1}", Resources.Criterion, statisticNames[i]));

                    results.AppendFormat("{0} {1}.{2}", Resources.Criterion, statisticNames[i], Environment.NewLine);

                    // Если нужна аппроксимация, то проверяем условия аппроксимации для статистики статистических критериев
                    if (parameters == HypotesisTestParameters.Approximation)
                    {
                        // ts.Distribution returns the statistic's law under the hypothesis for
                        // newRv, or null when its conditions are not met.
                        RVariateBase approxRv = ts.Distribution(newRv);

                        if (approxRv != null) // Условия соблюдены, аппроксимация найдена
                        {
                            results.AppendFormat(isComplex ? Resources.Approximation : Resources.LimitingDistribution, approxRv, Environment.NewLine);
                            // Example: a statistic of 0.9 with G(0.9) = 0.95 gives an achieved
                            // level of 0.05.
                            alphaReach = 1 - approxRv.F(ts.Function(newRv.ParametersToVector()));
                        }
                        else // Условия не соблюдены => аппроксимации не существует
                        {
                            informer.ChangeStatus(isComplex ? Resources.ApproximationNotFound : Resources.LimitingDistributionNotFound);
                            results.AppendFormat("{0}.{1}", isComplex ? Resources.ApproximationNotFound : Resources.LimitingDistributionNotFound, Environment.NewLine);
                            modelingMode = true;
                        }
                    }

                    // Если нужно моделирование, либо не существует аппроксимации и мы перешли к моделированию
                    if (modelingMode)
                    {
                        informer.ChangeStatus(Resources.ModelingLimitingDistribution);
                        results.AppendFormat("{0}.{1}", Resources.ModelingLimitingDistribution, Environment.NewLine);

                        // The first statistic that needs simulation triggers it, and later
                        // statistics reuse the same result.
                        if (simulatedStatistic == null)
                        {
                            // The simulation uses 100 runs, so when all runs add a value, the
                            // empirical p-value moves in steps of 0.01.
                            simulatedStatistic = SimulateStatisticDistribution(newSample, newRv, statisticNames, 100, informer);
                        }

                        // Example: if 93 of the 100 simulated values are at or below the observed
                        // statistic, the EDF is 0.93 and alphaReach is 0.07.
                        alphaReach = 1 - simulatedStatistic[i].EmpiricalDistributionFunction(ts.Function(newRv.ParametersToVector()));
                    }
                }

                results.AppendFormat(Resources.AlphaLevel, alpha, Environment.NewLine);
                results.AppendFormat(Resources.AchievedLevel, Convert.ToString(alphaReach), Environment.NewLine);
                // The hypothesis is kept only when the achieved level is strictly above alpha;
                // equality rejects.
                results.Append(alphaReach > alpha ? Resources.HypothesisNotRejected : Resources.HypothesisRejected);
                results.AppendLine();
                results.AppendLine();
            }

            // A single result block holds every statistic's text, separated by blank lines.
            informer.AddResult(results.ToString());
        }

        #endregion

        #region Прогнозирование

        /// <summary>
        /// Осуществляет прогнозирование
        /// </summary>
        /// <param name="rvariate">Модель закона распределения</param>
        /// <param name="time">Наработка</param>
        /// <param name="probability">Вероятность</param>
        /// <param name="informer">Класс предоставляющий информацию о ходе выполнения задачи</param>
        public static void Prognosis(RVContinuous rvariate, double time, double probability, ProgressInformer informer)
        {
            // Reports the survival probability at time as 1 - F(time), and the value of
            // rvariate.SInv(probability) as the survival time for that probability. Example:
            // F(100) = 0.3 gives a survival probability of 0.7.
            if (rvariate == null)
                throw new ArgumentNullException("rvariate");

            if (probability < 0 || probability > 1)
                throw new ArgumentException("Вероятность должна быть от 0 до 1", "probability");

            Utilites.ChangeCulture();

            informer.AddResultHeader(string.Format(Resources.ModelPrognosis, rvariate));
            // The probability is formatted through Convert.ToString; time is formatted by the
            // resource string itself.
            informer.AddResult(string.Format(Resources.SurviveProbability, time, Convert.ToString(1 - rvariate.F(time))));
            // probability has already been checked to lie in [0, 1] before SInv is called.
            informer.AddResult(string.Format(Resources.SurviveTime, probability, Convert.ToString(rvariate.SInv(probability))));
        }
        #endregion

        #region Идентификация закона распределения с ковариатой

        /// <summary>
        /// Marks the model's parameters for estimation, as identification fits them
        /// </summary>
        public static void MarkEstimatedParameters(ParametricModel model)
        {
            // Frees every parameter in ParametersList, then fixes the distribution's shift, and
            // for MAft also fixes the scale at 1. The identification, estimator-study and
            // statistic-simulation code paths call it right before a covariate fit, so those fits
            // estimate the same set.
            foreach (var param in model.ParametersList)
                param.IsEstimated = true;

            // This runs after the loop, so it overrides the blanket flag set there.
            model.RVParameters[ParameterType.Shift].IsEstimated = false;

            // For MAft models the scale is also taken out of the fit, and its value is set to 1
            // rather than left at whatever it held.
            if (model is MAft)
            {
                model.RVParameters[ParameterType.Scale].IsEstimated = false;
                model.RVParameters[ParameterType.Scale].Value = 1;
            }
        }

        /// <summary>
        /// Идентифицирует закон распределения
        /// </summary>
        /// <param name="sample">выборка по которой идентифицируется закон распределения</param>
        [CanBeNull]
        public static Tuple<ParametricModel, RVContinuous> FailureDistributionIdentification(string modelName,
            Sample<ObservationWithCovariate> sample, ICovariateFunction covariateFunction, int parametersCount, List<string> rvNames, ProgressInformer informer)
        {
            // Does for covariate models what DistributionIdentification does for plain
            // distributions. For each name, it builds a model of kind modelName around that
            // distribution, fits it, and keeps the model with the highest finite log-likelihood.
            // The arguments are not checked for null. The return value is null on cancellation;
            // otherwise it is a tuple whose items are both null when nothing fitted.
            Utilites.ChangeCulture();

            informer.AddResultHeader(String.Format(Resources.FailureDistributionIdentification, sample.Name));
            informer.AddResult(String.Format(Resources.ModelAndCovariateFunction, modelName, Environment.NewLine, covariateFunction.Name));
            informer.AddTableHeader(Resources.Distribution, Resources.ParametersEstimates, Resources.LogLikelihoodFunction);

            ParametricModel bestModel = null;
            RVContinuous bestRV = null;
            // Any finite log-likelihood beats this start value on the first comparison.
            double bestLnL = double.MinValue;
            int rvCount = rvNames.Count;

            informer.MaxIteration = rvCount;

            for (int i = 0; i < rvCount; i++)
            {
                if (informer.CancelOperation)
                    return null;

                informer.ChangeIteration(i);
                string stringRv = rvNames[i];

                // Создается распределение с именем stringRv. Все его неописываемые параметры считаются подлежащими идентификации.
                var rv = StatsFactory.CreateDistribution(stringRv);

                // Если  модели с именем stringRv не создастся по переданным параметрам, то премещаемся к созданию следующей модели.
                if (rv == null)
                    continue;

                // A candidate for which the factory cannot build a model of this kind is skipped,
                // and no table row is written for it.
                var model = StatsFactory.CreateModel(modelName, sample, covariateFunction, rv, parametersCount);

                if (model == null)
                    continue;

                // Это делается, чтобы при оценивании линейная регрессионная модель в AFT была откалиброваной
                var plan = model.Plan.NormPlan();
                // The values NormPlan returned above are kept for ReNormPlan, which adjusts the
                // estimate vector after the fit.
                var func = model.LikelihoodFunction;
                // Identification allows 7000 iterations, more than the 5000 used elsewhere, and
                // shows optimizer progress through a child informer.
                var identEst = new Estimation(func)
                {
                    MaxIterationNumber = 7000,
                    OptimumType = OptimumType.Maximum,
                    Informer = new ProgressInformer(informer)
                };

                // Marking runs right before Estimate, so the shift is fixed and, for AFT, the
                // scale is held at 1 during this fit.
                MarkEstimatedParameters(model);
                identEst.Estimate(model, sample);

                // The estimates go through ReNormPlan and are written back, so the model holds the
                // adjusted values from here on.
                Vector estimates = model.ParametersToVector();
                model.Plan.ReNormPlan(plan, estimates);
                model.ApplyParameters(estimates);
                // The log-likelihood is computed by the same function object used in the fit, at
                // the re-normed parameters.
                double lnL = func.Function(model.ParametersToVector());

                // Only a finite and strictly larger value replaces the best, so a tie keeps the
                // earlier model.
                if (!Double.IsNaN(lnL) && !Double.IsInfinity(lnL) && lnL > bestLnL)
                {
                    bestLnL = lnL;
                    bestModel = model;
                    bestRV = rv;
                }

                informer.AddTableRow(rv.Name, model.ParametersToString(Environment.NewLine), Convert.ToString(lnL));
            }

            if (bestRV != null)
            {
                informer.AddResult(String.Format(Resources.BestDistribution, bestRV));
            }
            else
            {
                informer.AddResult(Resources.BestDistributionNotFound);
            }

            // Unlike DistributionIdentification, a tuple is returned even when nothing fitted;
            // both items are then null, a case SemiparametricCoxHypotesisTest checks.
            return new Tuple<ParametricModel, RVContinuous>(bestModel, bestRV);
        }
        #endregion

        #region Моделирование распределения оценок с ковариатой

        /// <summary>
        /// Осуществляет моделирование и оценивание параметров полупараметрической модели
        /// </summary>
        /// <param name="model">Полупараметрическая модель, по которой проводится моделирование</param>
        /// <param name="size">Объем моделирования</param>
        /// <param name="censoringType">Тип цензурирования</param>
        /// <param name="censoringPoint">Точка цензурирования</param>
        /// <param name="completeCount">Число отказов</param>
        /// <param name="modelCens">Модель закона цензурирующей величины</param>
        /// <param name="informer">Класс информирующий о ходе выполнения задачи</param>
        public static Sample<Observation>[] SimulateEstimateDistributionWithCovariate(ParametricModel model, int size, ModellingCensoringType censoringType,
            double censoringPoint, double[] censoringPoints, int completeCount, int[] completeCounts, ParametricModel modelCens, ProgressInformer informer)
        {
            // Does for covariate models what SimulateEstimateDistribution does for plain
            // distributions. Each run reapplies model's parameters, draws a covariate sample from
            // it, censors it, fits a copy of the model on it, and records each estimated
            // parameter. The return value is null on cancellation, whereas the plain version
            // returns its partial samples.
            if (model == null)
                throw new ArgumentNullException("model");

            if (informer == null)
                throw new ArgumentNullException("informer");
 
            if (size <= 0)
                throw new ArgumentException("Объем выборки должен быть больше 0", "size");

            Utilites.ChangeCulture();

            // One sample is made per parameter flagged in model. model's flags, not the copy's,
            // decide which values are recorded.
            var samples = new Sample<Observation>[model.Parameters.Count(p => p.IsEstimated)];
            int k = 0;

            foreach (var param in model.Parameters)
            {
                if (param.IsEstimated)
                {
                    samples[k++] = new Sample<Observation>
                    {
                        Name = string.Format(Resources.ParameterEstimation, param, model.Name)
                    };
                }
            }

            // The generating vector is saved and reapplied at the start of every run.
            Vector parameters = model.ParametersToVector();
            informer.MaxIteration = size;

            // Проводим моделирование согласно переданным параметрам, типу цензурирования и другими сопутствующими моделированию параметрам. 
            // В результате получаем выборку, для которой строим оценки параметров.
            for (k = 0; k < size; k++)
            {
                // Cancellation returns null, so the caller gets no partial samples.
                if (informer.CancelOperation)
                    return null;

                informer.ChangeIteration(k);

                // Each run draws from the original values; model's parameters are set back here
                // before each draw.
                model.ApplyParameters(parameters);
                Sample<ObservationWithCovariate> sample = SampleOperations.CreateSample(model);

                // A Random plan takes the single censoringPoint or completeCount. Other plan types
                // use the array arguments censoringPoints and completeCounts. RightMulti censors
                // with modelCens in both cases.
                switch (censoringType)
                {
                    case ModellingCensoringType.RightFirst:
                        if (model.Plan.Type == PlanType.Random)
                            SampleOperations.CensoringFirstType(sample, censoringPoint);
                        else
                            SampleOperations.CensoringFirstType(sample, censoringPoints);
                        break;
                    case ModellingCensoringType.RightSecond:
                        if (model.Plan.Type == PlanType.Random)
                            SampleOperations.CensoringSecondType(sample, completeCount);
                        else
                            SampleOperations.CensoringSecondType(sample, completeCounts);
                        break;
                    case ModellingCensoringType.RightMulti:
                        SampleOperations.CensoringThirdType(sample, modelCens);
                        break;
                }

                // The fit runs on newModel, a copy bound to the new sample, and starts from its
                // vector as copied.
                ParametricModel newModel = (ParametricModel)model.Copy(sample);
                var plan = newModel.Plan.NormPlan();
                // The Estimation object takes its starting point here, before
                // MarkEstimatedParameters changes flags and, for AFT, the scale value.
                var estimation = new Estimation(newModel.LikelihoodFunction)
                {
                    MaxIterationNumber = 5000,
                    X0 = newModel.ParametersToVector(),
                    OptimumType = OptimumType.Maximum
                };

                // The same parameter marking as in identification.
                MarkEstimatedParameters(newModel);

                // The fitted estimates are re-normed with the plan values saved before the fit and
                // then applied to newModel.
                estimation.Estimate(newModel, sample);
                Vector estimates = newModel.ParametersToVector();
                newModel.Plan.ReNormPlan(plan, estimates);
                newModel.ApplyParameters(estimates);

                int paramCount = 0;

                // Index i walks model's parameter list, and the value at the same index in
                // newModel is taken as the estimate.
                for (int i = 0; i < model.Parameters.Length; i++)
                {
                    if (model.Parameters[i].IsEstimated)
                    {
                        // The estimate is newModel's value of each parameter that the generating
                        // model marks as estimated.
                        samples[paramCount++].AddObservation(new Observation(newModel.Parameters[i].Value));
                    }                   
                }
            }

            // Each sample holds size values when the loop finished.
            return samples;
        }
        #endregion

        #region Проверка статистических гипотез о законе распределения с ковариатой

        /// <summary> 
        /// Осуществляет проверку статистических гипотез о законе распределения с ковариатой
        /// </summary>
        /// <param name="sample">Выборка по которой осуществляется проверка статистических гипотез</param>
        /// <param name="model">Полупараметрическая модель закона распределения</param>
        /// <param name="statisticNames">Названия статистик критериев проверки статистических гипотез</param>
        /// <param name="alpha">Уровень значимости</param>
        /// <param name="parameters">Тип проверки: Аппроксимация/Моделирование</param>
        /// <param name="informer">Класс информирующий о ходе выполнения задачи</param>
        public static void HypotesisTest(Sample<ObservationWithCovariate> sample, SemiparametricModel model, List<string> statisticNames, double alpha, HypotesisTestParameters parameters, ProgressInformer informer, List<string> rvNames = null)
        {
            // Dispatches by runtime type, checking MCox, MAft, MSemiparametricCox and
            // MSemiparametricAft in that order. A type derived from an earlier one therefore takes
            // the earlier branch, and a model of none of these types gets only the header. rvNames
            // is used only by the semiparametric Cox branch.
            if (sample == null)
                throw new ArgumentNullException("sample");

            if (model == null)
                throw new ArgumentNullException("model");

            if (statisticNames == null)
                throw new ArgumentNullException("statisticNames");

            if (informer == null)
                throw new ArgumentNullException("informer");

            if (alpha < 0 || alpha > 1)
                throw new ArgumentException("Уровень значимости должен быть от 0 до 1", "alpha");

            Utilites.ChangeCulture();
            // A model with any estimated parameter gets the composite-hypothesis header; otherwise
            // it gets the simple one.
            informer.AddResultHeader(string.Format(Resources.HypotesisTest, (model.ParametersList.Any(p => p.IsEstimated) ? Resources.Complex : Resources.Simple), model));

            // The as-casts return null on mismatch, which moves control to the next check.
            MCox coxCast = model as MCox;
            if (coxCast != null)
            {
                CoxHypotesisTest(sample, coxCast, statisticNames, alpha, parameters, informer);
            }
            else
            {
                MAft aftCast = model as MAft;
                if (aftCast != null)
                {
                    AftHypotesisTest(sample, aftCast, statisticNames, alpha, parameters, informer);                    
                }
                else
                {
                    MSemiparametricCox semiCoxCast = model as MSemiparametricCox;
                    if (semiCoxCast != null)
                    {
                        SemiparametricCoxHypotesisTest(sample, semiCoxCast, statisticNames, alpha, informer, rvNames);
                    }
                    else
                    {
                        MSemiparametricAft semiAft = model as MSemiparametricAft;
                        if (semiAft != null)
                        {
                            SemiparametricAftHypotesisTest(sample, semiAft, statisticNames, alpha, parameters, informer);         
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tests a parametric Cox model through its residual sample, which is scored against the
        /// law built as RVExponential(0, 1). In Approximation mode, a limiting law is looked up
        /// only when the covariate function is СFLogLinWithoutFreeTerm; any other function forces
        /// simulation. Result text for all statistics is sent in one block at the end.
        /// </summary>
        private static void CoxHypotesisTest(Sample<ObservationWithCovariate> sample, MCox model, List<string> statisticNames, double alpha, HypotesisTestParameters parameters,
            ProgressInformer informer)
        {
            bool modelingMode = parameters == HypotesisTestParameters.Modelling;
            int statsCount = statisticNames.Count;
            StringBuilder results = new StringBuilder();
            // One exponential object serves every statistic, both for building it and as its
            // evaluation point.
            RVContinuous exponential = new RVExponential(0, 1);

            // Without the censored-approximation branch, the caller's sample and model are used
            // directly.
            Sample<ObservationWithCovariate> newSample = sample;
            MCox newModel = model;
            var isComplex = model.Parameters.Any(p => p.IsEstimated);

            // Если требуется аппроксимация и выборка цензурирована, то предварительно рандомизируем выборку и оценим параметры. 
            // Полученная выборка будем использовать в качестве base в SimulateStatisticDistribution
            if (parameters == HypotesisTestParameters.Approximation && sample.CensoringType != CensoringType.Complete)
            {
                informer.ChangeStatus(Resources.Randomization);
                // The censored sample is turned into a complete one using model.
                newSample = SampleOperations.CensoredToCompleteRandom(sample, model);
                // The new MCox is built on the completed sample with a cloned distribution. The
                // same number of regression parameters is used, and their values and flags are
                // copied next, so the refit starts from the caller's state.
                newModel = new MCox(newSample, model.CovariateFunction, (RVContinuous)model.Rvariate.Clone(), model.RegressParameters.Length);

                for (int i = 0; i < model.RegressParameters.Length; i++)
                {
                    newModel.RegressParameters[i].Value = model.RegressParameters[i].Value;
                    newModel.RegressParameters[i].IsEstimated = model.RegressParameters[i].IsEstimated;
                }

                informer.ChangeStatus(Resources.ParametersEstimation);
                var plan = model.Plan.NormPlan();
                Estimation estimation = new Estimation(newModel.LikelihoodFunction) { MaxIterationNumber = 5000, X0 = newModel.ParametersToVector(), OptimumType = OptimumType.Maximum };
                estimation.Estimate(newModel, newSample);
                Vector estimates = newModel.ParametersToVector();
                newModel.Plan.ReNormPlan(plan, estimates);
                newModel.ApplyParameters(estimates);
            }

            // Residuals are taken once and shared by every statistic. They come from the caller's
            // model unless the censored-approximation branch ran.
            Sample<Observation> residuals = newModel.ResidualSample();
            Sample<Observation>[] simulatedStatistic = null;
            double alphaReach = 0;
            informer.MaxIteration = statsCount;

            for (int i = 0; i < statsCount; i++)
            {
                if (informer.CancelOperation)
                    return;

                informer.ChangeIteration(i);
                // The statistic scores the residuals against the exponential law, not against the
                // model's own distribution.
                TestStatistic ts = StatsFactory.CreateTestStatistic(statisticNames[i], residuals, exponential);

                if (ts == null)
                {
                    informer.AddResult(String.Format(Resources.CreateCriterionError, statisticNames[i]));
                }
                else
                {
                    informer.ChangeStatus(string.Format("{0} {1}", Resources.Criterion, statisticNames[i]));

                    results.AppendFormat("{0} {1}.{2}", Resources.Criterion, statisticNames[i], Environment.NewLine);

                    // Если нужна аппроксимация, то проверяем условия аппроксимации для статистики статистических критериев
                    if (parameters == HypotesisTestParameters.Approximation)
                    {
                        // Если это ПН Кокса, то предельное распределение для статистики не зависит от оценок параметров
                        if (model.CovariateFunction is СFLogLinWithoutFreeTerm)
                        {
                            // A second statistic, built against the model's distribution, is used
                            // only to look up the limiting law. The tested value still comes from
                            // ts on the exponential law.
                            TestStatistic tsLim = StatsFactory.CreateTestStatistic(statisticNames[i], residuals, newModel.Rvariate);
                            RVariateBase approxRv = tsLim.Distribution(newModel.Rvariate);

                            if (approxRv != null)
                            {
                                results.AppendFormat(isComplex ? Resources.Approximation : Resources.LimitingDistribution, approxRv, Environment.NewLine);
                                // The p-value is the upper tail of the limiting law at the
                                // residual statistic's value.
                                alphaReach = 1 - approxRv.F(ts.Function(exponential.ParametersToVector()));
                            }
                            else
                            {
                                informer.ChangeStatus(isComplex ? Resources.ApproximationNotFound : Resources.LimitingDistributionNotFound);
                                results.AppendFormat("{0}.{1}", isComplex ? Resources.ApproximationNotFound : Resources.LimitingDistributionNotFound, Environment.NewLine);
                                modelingMode = true;
                            }
                        }
                        else // В случае АЛ модели необходимо моделировать распределение статисты.
                        {
                            // Covariate functions other than the log-linear one without a free
                            // term always switch to simulation here.
                            informer.ChangeStatus(isComplex ? Resources.ApproximationNotFound : Resources.LimitingDistributionNotFound);
                            results.AppendFormat("{0}.{1}", isComplex ? Resources.ApproximationNotFound : Resources.LimitingDistributionNotFound, Environment.NewLine);
                            modelingMode = true;
                        }
                    }

                    // Если нужно моделирование, либо не существует аппроксимации и мы перешли к моделированию
                    if (modelingMode)
                    {
                        informer.ChangeStatus(Resources.ModelingLimitingDistribution);
                        results.AppendFormat("{0}.{1}", Resources.ModelingLimitingDistribution, Environment.NewLine);

                        if (simulatedStatistic == null)
                        {
                            // Passing true selects the parametric branch of the simulation, which
                            // refits copies of newModel on each simulated sample.
                            simulatedStatistic = SimulateStatisticDistributionWithCovariate(newSample, newModel, statisticNames, 100, informer, true);

                            // The simulation returns null on cancellation, and the test then stops
                            // without adding any results.
                            if (simulatedStatistic == null)
                                return;
                        }

                        // The p-value is one minus the empirical distribution function of the
                        // simulated values at the observed statistic.
                        alphaReach = 1 - simulatedStatistic[i].EmpiricalDistributionFunction(ts.Function(exponential.ParametersToVector()));
                    }
                }

                // The alpha, achieved-level and decision lines are written for every name,
                // including names the factory could not build.
                results.AppendFormat(Resources.AlphaLevel, alpha, Environment.NewLine);
                results.AppendFormat(Resources.AchievedLevel, Convert.ToString(alphaReach), Environment.NewLine);
                results.Append(alphaReach > alpha ? Resources.HypothesisNotRejected : Resources.HypothesisRejected);
                results.AppendLine();
                results.AppendLine();
            }

            // A cancellation before this point sends no result text.
            informer.AddResult(results.ToString());
        }

        /// <summary>
        /// Tests a parametric AFT model through its residual sample against the model's own error
        /// distribution. For each statistic, a fresh clone of that distribution is made with its
        /// scale marked estimated, and both ts and the limiting-law lookup see that flag.
        /// Approximation and simulation then proceed as in the Cox test.
        /// </summary>
        private static void AftHypotesisTest(Sample<ObservationWithCovariate> sample, MAft model, List<string> statisticNames, double alpha, HypotesisTestParameters parameters,
           ProgressInformer informer)
        {
            bool modelingMode = parameters == HypotesisTestParameters.Modelling;
            int statsCount = statisticNames.Count;
            StringBuilder results = new StringBuilder();

            Sample<ObservationWithCovariate> newSample = sample;
            MAft newModel = model;
            var isComplex = model.Parameters.Any(p => p.IsEstimated);

            // Если требуется аппроксимация и выборка цензурирована, то предварительно рандомизируем выборку и оценим параметры. 
            // Полученная выборка будем использовать в качестве base в SimulateStatisticDistribution
            if (parameters == HypotesisTestParameters.Approximation && sample.CensoringType != CensoringType.Complete)
            {
                informer.ChangeStatus(Resources.Randomization);
                newSample = SampleOperations.CensoredToCompleteRandom(sample, model);
                // As in the Cox test, a new MAft is built on the completed sample, and the
                // regression values and flags are copied before the refit.
                newModel = new MAft(newSample, model.CovariateFunction, (RVContinuous)model.Rvariate.Clone(), model.RegressParameters.Length);

                for (int i = 0; i < model.RegressParameters.Length; i++)
                {
                    newModel.RegressParameters[i].Value = model.RegressParameters[i].Value;
                    newModel.RegressParameters[i].IsEstimated = model.RegressParameters[i].IsEstimated;
                }

                informer.ChangeStatus(Resources.ParametersEstimation);
                var plan = model.Plan.NormPlan();
                Estimation estimation = new Estimation(newModel.LikelihoodFunction) { MaxIterationNumber = 5000, X0 = newModel.ParametersToVector(), OptimumType = OptimumType.Maximum };
                estimation.Estimate(newModel, newSample);
                Vector estimates = newModel.ParametersToVector();
                newModel.Plan.ReNormPlan(plan, estimates);
                newModel.ApplyParameters(estimates);
            }

            // One residual sample from newModel is shared by all statistics.
            Sample<Observation> residuals = newModel.ResidualSample();
            Sample<Observation>[] simulatedStatistic = null;
            double alphaReach = 0;

            informer.MaxIteration = statsCount;

            for (int i = 0; i < statsCount; i++)
            {
                if (informer.CancelOperation)
                    return;

                informer.ChangeIteration(i);
                // Cloning for each statistic keeps the IsEstimated change off newModel.Rvariate.
                RVContinuous errorLaw = (RVContinuous)newModel.Rvariate.Clone();
                errorLaw.Parameters[ParameterType.Scale].IsEstimated = true;
                // The statistic is built against the clone with the scale flagged as estimated.
                TestStatistic ts = StatsFactory.CreateTestStatistic(statisticNames[i], residuals, errorLaw);

                if (ts == null)
                {
                    informer.AddResult(String.Format(Resources.CreateCriterionError, statisticNames[i]));
                }
                else
                {
                    informer.ChangeStatus(string.Format("{0} {1}", Resources.Criterion, statisticNames[i]));

                    results.AppendFormat("{0} {1}.{2}", Resources.Criterion, statisticNames[i], Environment.NewLine);

                    // Если нужна аппроксимация, то проверяем есть ли у распределения ошибок пределльное распредление для выбранной статистики.
                    if (parameters == HypotesisTestParameters.Approximation)
                    {
                        RVariateBase approxRv = ts.Distribution(errorLaw);

                        if (approxRv != null)
                        {
                            results.AppendFormat(isComplex ? Resources.Approximation : Resources.LimitingDistribution, approxRv, Environment.NewLine);
                            // The statistic is evaluated at newModel.Rvariate's parameter vector.
                            alphaReach = 1 - approxRv.F(ts.Function(newModel.Rvariate.ParametersToVector()));
                        }
                        else
                        {
                            informer.ChangeStatus(isComplex ? Resources.ApproximationNotFound : Resources.LimitingDistributionNotFound);
                            results.AppendFormat("{0}.{1}", isComplex ? Resources.ApproximationNotFound : Resources.LimitingDistributionNotFound, Environment.NewLine);
                            modelingMode = true;
                        }
                    }

                    // Если нужно моделирование, либо не существует аппроксимации и мы перешли к моделированию
                    if (modelingMode)
                    {
                        informer.ChangeStatus(Resources.ModelingLimitingDistribution);
                        results.AppendFormat("{0}.{1}", Resources.ModelingLimitingDistribution, Environment.NewLine);

                        if (simulatedStatistic == null)
                        {
                            // Passing true selects the parametric refit branch of the simulation.
                            simulatedStatistic = SimulateStatisticDistributionWithCovariate(newSample, newModel, statisticNames, 100, informer, true);

                            // A null result ends the test with no results sent. It comes from
                            // cancellation, or from multiply censored data, which the simulation
                            // refuses for MAft.
                            if (simulatedStatistic == null)
                                return;
                        }

                        // The empirical upper-tail p-value is read from entry i, which belongs to
                        // statisticNames[i].
                        alphaReach = 1 - simulatedStatistic[i].EmpiricalDistributionFunction(ts.Function(newModel.Rvariate.ParametersToVector()));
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
        /// Tests a semiparametric Cox model. The Shoenfeld name is handled by a Harrell statistic
        /// for each covariate component, tested against a Student law. Every other name tests the
        /// model's residuals against an exponential law, with the null distribution simulated from
        /// the identified parametric Cox fit. Unlike the other tests, each result is sent as soon
        /// as it is ready.
        /// </summary>
        private static void SemiparametricCoxHypotesisTest(Sample<ObservationWithCovariate> sample, 
            MSemiparametricCox model, List<string> statisticNames, double alpha, ProgressInformer informer, List<string> rvNames)
        {
            int statsCount = statisticNames.Count;
            // Progress has one extra step for the identification, so statistic i reports step i +
            // 1.
            informer.MaxIteration = statsCount + 1;
            informer.ChangeStatus(string.Format(Resources.FailureDistributionIdentification, sample.Name));
            // The baseline failure distribution is identified first, and the best parametric Cox
            // fit is used to simulate the statistics. tuple itself is null if identification was
            // cancelled, and its model is null if no distribution fitted; the test then stops.
            var tuple = FailureDistributionIdentification(Resources.NameCox, sample, model.CovariateFunction, model.RegressParameters.Length, rvNames, new ProgressInformer(informer));
            if (tuple == null || tuple.Item1 == null)
                return;
            informer.ChangeStatus(string.Format(Resources.BestDistribution, tuple.Item2));

            for (int i = 0; i < statsCount; i++)
            {
                if (informer.CancelOperation)
                    return;

                informer.ChangeIteration(i + 1);
                string statName = statisticNames[i];
                informer.ChangeStatus(string.Format("{0} {1}", Resources.Criterion, statName));
                
                // Особенность критерия Харрела - работа с необработанной выборкой
                if (statName == Resources.NameShoenfeld)
                {
                    // The Student law is built with sample.Size - 2; for 50 observations that is
                    // 48.
                    RVStudent student = new RVStudent(sample.Size - 2);

                    // There is one test per covariate component, counted by the size of X in the
                    // first stress of the first plan group.
                    for (int k = 0; k < model.Plan.Groups[0].Stresses[0].X.Size; k++)
                    {
                        informer.ChangeStatus(string.Format(Resources.CalculatingForVariable, k + 1));
                        // The statistic for component k is computed against the best parametric
                        // model found by identification.
                        double stat = model.HarrellStatistic(k, tuple.Item1);
                        StringBuilder hypTest = new StringBuilder();
                        hypTest.AppendFormat(Resources.ShoenfeldForVariable, k + 1, Environment.NewLine);
                        // The p-value is the upper tail only, 1 - F(stat); a large negative
                        // statistic gives a p-value near 1.
                        double alphaReach = 1 - student.F(stat);
                        hypTest.AppendFormat(Resources.AlphaLevel, alpha, Environment.NewLine);
                        hypTest.AppendFormat(Resources.AchievedLevel, Convert.ToString(alphaReach), Environment.NewLine);
                        hypTest.Append(alphaReach > alpha ? Resources.HypothesisNotRejected : Resources.HypothesisRejected);
                        informer.AddResult(hypTest.ToString());
                    }
                }
                else
                {
                    // При остальных критериев работают остатки cox-snell
                    Sample<Observation> residual = model.ResidualSample();
                    // Residuals come from the semiparametric model passed in and are scored
                    // against the exponential law. The simulated reference comes from the
                    // identified parametric model.
                    RVContinuous errorLaw = new RVExponential(0, 1);
                    TestStatistic ts = StatsFactory.CreateTestStatistic(statName, residual, errorLaw);

                    if (ts == null)
                    {
                        informer.AddResult(String.Format(Resources.CreateCriterionError, statName));
                        // A name the factory cannot build adds an error line and moves on to the
                        // next statistic.
                        continue;
                    }

                    StringBuilder hypTest = new StringBuilder();
                    hypTest.AppendFormat("{0} {1}.{2}", Resources.Criterion, statName, Environment.NewLine);
                    informer.ChangeStatus(Resources.StatisticCalculating);
                    double stat = ts.Function(errorLaw.ParametersToVector());
                    hypTest.AppendLine(Resources.ModelingLimitingDistribution);
                    informer.ChangeStatus(Resources.ModelingLimitingDistribution);
                    // The simulation is run again for each name other than Shoenfeld. Passing
                    // false selects its semiparametric refit branch, and the original sample, not
                    // a completed one, is the source.
                    Sample<Observation>[] simulatedStatistic = SimulateStatisticDistributionWithCovariate(sample, tuple.Item1,
                        statisticNames, 100, informer, false);

                    // The simulation returns null on cancellation.
                    if (simulatedStatistic == null)
                        return;

                    // Only entry i of the simulated distributions is read for this statistic.
                    double alphaReach = 1 - simulatedStatistic[i].EmpiricalDistributionFunction(stat);
                    hypTest.AppendFormat(Resources.AlphaLevel, alpha, Environment.NewLine);
                    hypTest.AppendFormat(Resources.AchievedLevel, Convert.ToString(alphaReach), Environment.NewLine);
                    hypTest.Append(alphaReach > alpha ? Resources.HypothesisNotRejected : Resources.HypothesisRejected);
                    informer.AddResult(hypTest.ToString());
                }
            }
        }

        #endregion

        #region Моделирование распределения статистик с ковариатой

        /// <summary>
        /// Осуществляет моделирование распределения статистики
        /// </summary>
        /// <param name="sample">Выборка по которой осуществляется идентификация</param>
        /// <param name="model">Модель закона распределения</param>
        /// <param name="statisticNames">Названия статистик критериев проверки статистических гипотез</param>
        /// <param name="size">Объем моделирования</param>
        /// <param name="parentInformer">Класс информирующий о ходе выполнения задачи</param>
        public static Sample<Observation>[] SimulateStatisticDistributionWithCovariate(Sample<ObservationWithCovariate> sample, ParametricModel model,
            List<string> statisticNames, int size, ProgressInformer parentInformer, bool isParametricModel)
        {
            // Builds a null distribution of statistics for covariate models. Each run reapplies
            // model's parameters, draws a covariate sample, censors it after the source, refits
            // either a parametric copy or a semiparametric model, and computes each statistic on
            // the refit's residuals. The return value is null on cancellation and for MAft under
            // multiple censoring. statisticNames and parentInformer are not checked for null.
            if (sample == null)
                throw new ArgumentNullException("sample");

            if (model == null)
                throw new ArgumentNullException("model");

            if (size <= 0)
                throw new ArgumentException("Объем выборки должен быть больше 0", "size");

            // The result array runs parallel to statisticNames; callers read entry i for name i.
            var distributions = new Sample<Observation>[statisticNames.Count];

            for (int i = 0; i < statisticNames.Count; i++)
            {
                distributions[i] = new Sample<Observation>
                {
                    Name = String.Format(Resources.SimulateStatisticDistributionSample, statisticNames[i], model.Name)
                };
            }

            // The generating vector is saved and reapplied at the start of every run.
            Vector parameters = model.ParametersToVector();
            int[] censoredPercent = null;
            var informer = new ProgressInformer(parentInformer);

            // inversed and semiModel are built on every call, but they are fitted and used only in
            // the multiply censored branch.
            Sample<ObservationWithCovariate> inversed = SampleOperations.Inverse(sample);
            SemiparametricModel semiModel = model.ParametricToSemiparametric(inversed);
            // Цензурирование проводится не по цензурирующей выборке новой модели, а по стартовой -> трейтим ее как цензурилку
            double[] plan;

            // Only a multiply censored source gets a fitted censoring model. semiModel is fitted
            // on the inverted sample with all parameters freed, and is later passed to
            // CensoringThirdType for each simulated sample.
            if (sample.CensoringType == CensoringType.RightFirstMulti || sample.CensoringType == CensoringType.RightSecondMulti
                || sample.CensoringType == CensoringType.RightMulti)
            {
                // The MAft check comes before any plan norming or fitting, so nothing is changed
                // when it returns.
                if (model is MAft)
                {
                    Log.Instance.Add(LogLevel.Stats, Resources.Log_AftImpossibleModelling, LogNotification.Critical);
                    // AFT cannot be simulated under multiple censoring. The caller gets null and
                    // the event is logged as critical; the plan is normed only after this.
                    return null;
                }

                // plan is declared outside the branch, and the loop reuses the variable for each
                // refit.
                plan = semiModel.Plan.NormPlan();

                Estimation semiEstimation = new Estimation(semiModel.LikelihoodFunction)
                {
                    MaxIterationNumber = 5000,
                    X0 = semiModel.ParametersToVector(),
                    OptimumType = OptimumType.Maximum
                };

                // Every parameter of the censoring model is freed; MarkEstimatedParameters is not
                // used here.
                foreach (var param in semiModel.ParametersList)
                {
                    param.IsEstimated = true;
                }

                // The censoring model is fitted on the inverted sample.
                semiEstimation.Estimate(semiModel, inversed);
                Vector estimates = semiModel.ParametersToVector();
                semiModel.Plan.ReNormPlan(plan, estimates);
                semiModel.ApplyParameters(estimates);
                // censoredPercent is allocated only in this branch, so a non-null value also shows
                // that semiModel was fitted.
                censoredPercent = new int[size];
            }

            informer.MaxIteration = size;

            // Проводим новое моделирование согласно оцененным параметрам. Для каждой смоделированной выборки создается новый 
            // статистический критерий и возможно цензурирование по типу исходной выборки (однако это не обязательно).
            for (int k = 0; k < size; k++)
            {
                if (informer.CancelOperation)
                    return null;

                informer.ChangeIteration(k);
                // Each run draws from the values model held on entry.
                model.ApplyParameters(parameters);
                Sample<ObservationWithCovariate> sampleMod = SampleOperations.CreateSample(model);

                // Only a multiply censored source has a fitted censoring model; for the other
                // types CensoringAuto alone reproduces the censoring.
                if (censoredPercent != null && !(model is MAft))
                    SampleOperations.CensoringThirdType(sampleMod, semiModel);
                // CensoringAuto runs in every case, after the multiple-censoring step when there
                // is one.
                SampleOperations.CensoringAuto(sampleMod, sample);

                if (censoredPercent != null)
                {
                    // Here the percentage is of the simulated sample's own size: 12 censored out
                    // of 40 gives 1200 / 40 = 30.
                    censoredPercent[k] = sampleMod.CensoredObservationsCount*100/sampleMod.Size;
                }

                // isParametricModel decides whether each run refits a parametric copy of model or
                // a semiparametric counterpart.
                if (isParametricModel)
                {
                    // The copy is bound to sampleMod and starts from model's current values, which
                    // are the generating ones.
                    ParametricModel newModel = (ParametricModel)model.Copy(sampleMod);
                    // При моделировании нужно проводить такую же нормировку плана, как и при оценивании.
                    plan = newModel.Plan.NormPlan();
                    var estimation = new Estimation(newModel.LikelihoodFunction)
                    {
                        MaxIterationNumber = 5000,
                        X0 = newModel.ParametersToVector(),
                        OptimumType = OptimumType.Maximum
                    };

                    // The parameters are marked the same way as in the real fit, so the simulated
                    // statistic matches the way the observed one was produced.
                    MarkEstimatedParameters(newModel);

                    estimation.Estimate(newModel, sampleMod);
                    Vector estimates = newModel.ParametersToVector();
                    newModel.Plan.ReNormPlan(plan, estimates);
                    newModel.ApplyParameters(estimates);
                    // The residuals of the refitted copy are what every statistic scores in this
                    // run.
                    var residual = newModel.ResidualSample();

                    // Cox copies are scored against the exponential law. Other parametric copies
                    // are scored against model.Rvariate at its current parameter vector.
                    if (newModel is MCox)
                    {
                        var exponential = new RVExponential(0, 1);

                        for (int i = 0; i < statisticNames.Count; i++)
                        {
                            TestStatistic ts = StatsFactory.CreateTestStatistic(statisticNames[i], residual, exponential);

                            if (ts != null)
                            {
                                distributions[i].AddObservation(new Observation(ts.Function(exponential.ParametersToVector())));
                            }
                        }
                    }
                    else
                    {
                        // For non-Cox parametric models, model.Rvariate serves as both the
                        // hypothesized law and the evaluation point.
                        for (int i = 0; i < statisticNames.Count; i++)
                        {
                            TestStatistic ts = StatsFactory.CreateTestStatistic(statisticNames[i], residual, model.Rvariate);

                            if (ts != null)
                            {
                                distributions[i].AddObservation(new Observation(ts.Function(model.Rvariate.ParametersToVector())));
                            }
                        }
                    }
                }
                else
                {
                    // ParametricToSemiparametric builds a semiparametric counterpart of model on
                    // sampleMod, and this is what gets refitted.
                    var semiNewModel = model.ParametricToSemiparametric(sampleMod);
                    plan = semiNewModel.Plan.NormPlan();
                    var estimation = new Estimation(semiNewModel.LikelihoodFunction)
                    {
                        MaxIterationNumber = 5000,
                        X0 = semiNewModel.ParametersToVector(),
                        OptimumType = OptimumType.Maximum
                    };

                    // All parameters are freed here, unlike the parametric branch, which uses
                    // MarkEstimatedParameters.
                    foreach (var param in semiNewModel.ParametersList)
                    {
                        param.IsEstimated = true;
                    }

                    estimation.Estimate(semiNewModel, sampleMod);
                    Vector estimates = semiNewModel.ParametersToVector();
                    semiNewModel.Plan.ReNormPlan(plan, estimates);
                    semiNewModel.ApplyParameters(estimates);
                    var residual = semiNewModel.ResidualSample();

                    // The semiparametric Cox refit is scored against the exponential law, and
                    // other kinds against model.Rvariate.
                    if (semiNewModel is MSemiparametricCox)
                    {
                        var exponential = new RVExponential(0, 1);

                        for (int i = 0; i < statisticNames.Count; i++)
                        {
                            TestStatistic ts = StatsFactory.CreateTestStatistic(statisticNames[i], residual, exponential);

                            if (ts != null)
                            {
                                distributions[i].AddObservation(new Observation(ts.Function(exponential.ParametersToVector())));
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < statisticNames.Count; i++)
                        {
                            TestStatistic ts = StatsFactory.CreateTestStatistic(statisticNames[i], residual, model.Rvariate);

                            if (ts != null)
                            {
                                distributions[i].AddObservation(new Observation(ts.Function(model.Rvariate.ParametersToVector())));
                            }
                        }
                    }
                }
            }

            // The average degree of the simulated samples is reported beside the source's degree,
            // both as truncated integer percentages.
            if (censoredPercent != null)
            {
                parentInformer.ChangeStatus(string.Format(Resources.AverageCensoringDegree, (int)censoredPercent.Average()));
                parentInformer.ChangeStatus(string.Format(Resources.OriginalCensoringDegree, sample.CensoredObservationsCount * 100 / sample.Size));
            }

            // When no run was cancelled, each distribution holds one value per run in which its
            // statistic could be built.
            return distributions;
        }
        #endregion

        #region Вычисление доверительных интервалов

        /// <summary>
        /// Вычисляет доверительные интервалы для параметров случайной величины
        /// </summary>
        /// <param name="sample">Выборка по которой вычисляются доверительные интервалы</param>
        /// <param name="rv">Распределение в котором нужно вычислить доверительные интервалы</param>
        /// <param name="alpha">Уровень значимости</param>
        /// <param name="informer">Класс информирующий о ходе выполнения задачи</param>
        /// <exception cref="ArgumentException">Неизвестный метод вычисления доверительных интервалов.</exception>
        public static void CalculateConfidenceIntervals(Sample<Observation> sample, RVContinuous rv, double alpha, ProgressInformer informer)
        {
            // rv's vector is saved first and reapplied at the end, so rv ends with the values it
            // had on entry.
            Vector savedParameters = rv.ParametersToVector();
            ConfidenceInterval ci;

            // The intervals take the confidence level, 1 - alpha.
            switch (Settings.Default.ConfidenceIntervalMethod)
            {
                case ConfidenceIntervalMethod.LikelihoodRatio:
                    // Both interval methods take the confidence level. With alpha = 0.05 they get
                    // 0.95.
                    ci = new ConfidenceIntervals.CILikelihoodRatio(sample, rv, 1 - alpha);
                    break;
                case ConfidenceIntervalMethod.Wald:
                    ci = new ConfidenceIntervals.CIWald(sample, rv, 1 - alpha);
                    break;
                default:
                    // Any other setting value throws before anything is reported.
                    throw new ArgumentException("Неизвестный метод вычисления доверительных интервалов.");
            }

            Utilites.ChangeCulture();

            informer.AddTableHeader(Resources.Parameter, Resources.Value, Resources.ConfidenceInterval);
            // The loop visits every index from 0 to rv.Dimension - 1 and casts it to
            // ParameterType, so parameter i is the one whose ParameterType value is i.
            informer.MaxIteration = rv.Parameters.Count(p => p.Value.IsEstimated);

            // Cancellation stops the loop, and the remaining parameters get no interval.
            for (int i = 0; i < rv.Dimension && !informer.CancelOperation; i++)
            {
                informer.ChangeIteration(i);
                RVParameter parameter = rv.Parameters[(ParameterType)i];
                // The interval is stored on the parameter itself, and the table row prints it.
                parameter.ConfidenceInterval = ci.Interval(i);
                informer.AddTableRow(rv.ParameterName(i), Convert.ToString(parameter.Value), Convert.ToString(parameter.ConfidenceInterval));
            }

            // Restoring the saved vector here undoes any change to rv's values during the interval
            // computations.
            rv.ApplyParameters(savedParameters);
        }

        /// <summary>
        /// Вычисляет доверительные интервалы для параметров случайной величины
        /// </summary>
        /// <param name="model">Модель для которой вычисляются доверительные интервалы</param>
        /// <param name="alpha">Уровень значимости</param>
        /// <param name="informer">Класс информирующий о ходе выполнения задачи</param>
        /// <exception cref="ArgumentException">Неизвестный метод вычисления доверительных интервалов.</exception>
        public static void CalculateConfidenceIntervals(SemiparametricModel model, double alpha, ProgressInformer informer)
        {
            // The model's vector is saved and reapplied at the end.
            Vector savedParameters = model.ParametersToVector();
            ConfidenceInterval ci;

            // The intervals take the confidence level, 1 - alpha.
            switch (Settings.Default.ConfidenceIntervalMethod)
            {
                case ConfidenceIntervalMethod.LikelihoodRatio:
                    ci = new ConfidenceIntervals.CILikelihoodRatio(model, 1 - alpha);
                    break;
                case ConfidenceIntervalMethod.Wald:
                    ci = new ConfidenceIntervals.CIWald(model, 1 - alpha);
                    break;
                default:
                    throw new ArgumentException("Неизвестный метод вычисления доверительных интервалов.");
            }

            Utilites.ChangeCulture();

            informer.AddTableHeader(Resources.Parameter, Resources.Value, Resources.ConfidenceInterval);
            informer.MaxIteration = model.Parameters.Count(p => p.IsEstimated);

            int startIndex;

            // startIndex skips leading parameters in the table: two for MAft, one for MCox, and
            // none otherwise. These counts equal the numbers of parameters MarkEstimatedParameters
            // fixes for each kind. MAft is tested first.
            if (model is MAft)
            {
                startIndex = 2;
            }
            else if (model is MCox)
            {
                startIndex = 1;
            }
            else
            {
                startIndex = 0;
            }

            // The index passed to ci.Interval and to ChangeIteration is the model's parameter
            // index, starting at startIndex.
            for (int i = startIndex; i < model.Parameters.Length && !informer.CancelOperation; i++)
            {
                informer.ChangeIteration(i);
                Parameter parameter = model.Parameters[i];
                parameter.ConfidenceInterval = ci.Interval(i);
                informer.AddTableRow(model.ParameterName(i), Convert.ToString(parameter.Value), Convert.ToString(parameter.ConfidenceInterval));
            }

            // The model leaves with the values it had on entry.
            model.ApplyParameters(savedParameters);
        }
        #endregion

        #region Статистика Вальда

        /// <summary>
        /// Вычисляет статистику Вальда для проверки статистической гипотезы о том, параметры модели равны 0.
        /// </summary>
        /// <param name="model">Модель для которой вычисляются статистики Вальда на равенство параметров 0.</param>
        /// <param name="informer">Класс информирующий о ходе выполнения задачи</param>
        public static void CalculateWaldStatistic(SemiparametricModel model, ProgressInformer informer)
        {
            // beta holds the hypothesized values, 0 for every parameter. For a parametric model,
            // the first Rvariate.Dimension entries are set to 1 instead.
            var beta = new Vector(model.Parameters.Length);

            ParametricModel parametricModel = model as ParametricModel;

            if (parametricModel != null)
            {
                for (int i = 0; i < parametricModel.Rvariate.Dimension; i++)
                {
                    beta[i] = 1;
                }
            }

            // ParameterStatistic gives one statistic per parameter, compared below with a
            // chi-square law of one degree of freedom.
            double[] statistics = new PTWald(model).ParameterStatistic(beta);
            // Example: a statistic of 3.84 gives a p-value close to 0.05.
            RVChiSquare approximation = new RVChiSquare(1);

            for (int i = 0; i < statistics.Length && !informer.CancelOperation; i++)
            {
                double alphaReach = 1 - approximation.F(statistics[i]);
                // The result is stored as text on the parameter, and the informer gets no result.
                // Cancellation leaves the remaining parameters unchanged.
                model.Parameters[i].WaldStatistic = string.Format("{0} (p={1})", Convert.ToString(statistics[i]), Convert.ToString(alphaReach));
            }
        }
        #endregion

        #region Прогнозирование с ковариатой

        /// <summary>
        /// Осуществляет прогнозирование по модели
        /// </summary>
        /// <param name="model">Модель</param>
        /// <param name="time">Наработка, моменты отказа/цензурировани</param>
        /// <param name="covariate">Ковариата</param>
        /// <param name="informer">Класс предоставляющий информацию о ходе выполнения задачи</param>
        public static void Prognosis(SemiparametricModel model, double time, Covariate covariate, ProgressInformer informer)
        {
            // Reports model.S(time, covariate) as the survival probability at time for that
            // covariate.
            if (model == null)
                throw new ArgumentNullException("model");

            if (covariate == null)
                throw new ArgumentNullException("covariate");

            // The culture is set straight to invariant on the current thread rather than through
            // Utilites.ChangeCulture.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

            informer.AddResultHeader(string.Format(Resources.ModelPrognosis, model));
            // time is formatted by the resource string; the probability is formatted through
            // Convert.ToString.
            informer.AddResult(string.Format(Resources.SurviveProbability, time, Convert.ToString(model.S(time, covariate))));
        }
        #endregion

        #region Простое оценивание (без моделирования)

        /// <summary>
        /// Runs a single maximum likelihood fit with no simulation. The caller's x0 is the start,
        /// the informer receives optimizer progress, and no iteration cap is set here. Parameter
        /// flags are used as the caller left them.
        /// </summary>
        public static void Estimation(Sample<Observation> sample, RVContinuous rvariate, Vector x0, ProgressInformer informer)
        {
            Utilites.ChangeCulture();

            informer.AddResultHeader(string.Format(Resources.DistributionEstimation, rvariate.Name, sample.Name));

            // The informer is passed directly to the optimizer, with no child informer.
            var estimation = new Estimation(new TSMaximumLikelihood(sample, rvariate)) { Informer = informer, OptimumType = OptimumType.Maximum, X0 = x0 };
            estimation.Estimate(rvariate, sample);

            informer.AddResult(string.Format(Resources.IterationNumber, estimation.IterationNumber));
            // estimation.F, the optimum the optimizer reached, is reported as the log-likelihood.
            informer.AddResult(string.Format(Resources.LogLikelihoodFunctionValue, Convert.ToString(estimation.F)));
        }

        /// <summary>
        /// Fits a covariate model from x0, with the plan normed around the fit. It reports the
        /// covariate function and, for parametric models, the distribution. Flags are used as the
        /// caller left them, and MarkEstimatedParameters is not called.
        /// </summary>
        public static void Estimation(Sample<ObservationWithCovariate> sample, SemiparametricModel model, Vector x0, ProgressInformer informer)
        {
            Utilites.ChangeCulture();

            informer.AddResultHeader(string.Format(Resources.ModelEstimation, model.Name, sample.Name));

            ParametricModel parametric = model as ParametricModel;
            informer.AddResult(parametric == null ? string.Format(Resources.CovariateFunction, model.CovariateFunction.Name)
                : string.Format(Resources.CovariateFunctionAndDistribution, model.CovariateFunction.Name, Environment.NewLine, parametric.Rvariate.Name));

            // The values NormPlan returned are passed to ReNormPlan after the fit to adjust the
            // estimate vector.
            double[] plan = model.Plan.NormPlan();
            var lnl = model.LikelihoodFunction;
            Estimation estimation = new Estimation(lnl) { OptimumType = OptimumType.Maximum, Informer = informer, X0 = x0 };
            estimation.Estimate(model, sample);
            Vector estimates = model.ParametersToVector();
            model.Plan.ReNormPlan(plan, estimates);
            model.ApplyParameters(estimates);

            informer.AddResult(string.Format(Resources.IterationNumber, estimation.IterationNumber));
            // The log-likelihood reported is recomputed at the re-normed estimates, not taken from
            // estimation.F.
            informer.AddResult(string.Format(Resources.LogLikelihoodFunctionValue, Convert.ToString(lnl.Function(model.ParametersToVector()))));
        }

        #endregion

        #region Проверка статистических гипотез об однородности

        /// <summary>
        /// Осуществляет проверку статистических гипотез об однородности
        /// </summary>
        /// <param name="sample1">Первая выборка по которой осуществляется проверка однородности</param>
        /// <param name="sample2">Вторая выборка по которой осуществляется проверка однородности</param>
        /// <param name="statisticNames">Названия статистик критериев проверки статистических гипотез</param>
        /// <param name="alpha">Уровень значимости</param>
        /// <param name="informer">Класс информирующий о ходе выполнения задачи</param>
        public static void HomogeneityHypothesisTest(Sample<Observation> sample1, Sample<Observation> sample2, List<string> statisticNames, double alpha, ProgressInformer informer)
        {
            // Runs a two-sample homogeneity test for each statistic name. Every p-value comes from
            // the statistic's own distribution; there is no simulation path. All text is sent in
            // one block at the end.
            if (sample1 == null)
                throw new ArgumentNullException("sample1");

            if (sample2 == null)
                throw new ArgumentNullException("sample2");

            if (statisticNames == null)
                throw new ArgumentNullException("statisticNames");

            if (informer == null)
                throw new ArgumentNullException("informer");

            if (alpha < 0 || alpha > 1)
                throw new ArgumentException("Уровень значимости должен быть от 0 до 1", "alpha");

            Utilites.ChangeCulture();

            int statsCount = statisticNames.Count;
            StringBuilder results = new StringBuilder();
            informer.MaxIteration = statsCount;
            informer.AddResultHeader(string.Format(Resources.HomogeneityHypothesisTest, sample1.Name, sample2.Name));

            double alphaReach = 0;

            for (int i = 0; i < statsCount; i++)
            {
                if (informer.CancelOperation)
                    return;

                informer.ChangeIteration(i);
                // The statistic is built from both samples; a null result adds an error line.
                HomogeneityTest ts = StatsFactory.CreateHomogeneityTestStatistic(statisticNames[i], sample1, sample2);

                if (ts == null)
                {
                    informer.AddResult(string.Format(Resources.CreateCriterionError, statisticNames[i]));
                }
                else
                {
                    informer.ChangeStatus(string.Format("{0} {1}", Resources.Criterion, statisticNames[i]));

                    results.AppendFormat("{0} {1}.{2}", Resources.Criterion, statisticNames[i], Environment.NewLine);

                    // Находим распределение статистики и достигнутый уровень значимости
                    RVariateBase approxRv = ts.Distribution();

                    results.AppendFormat(Resources.LimitingDistribution, approxRv, Environment.NewLine);
                    // The p-value is the upper tail of the statistic's law: with F(stat) = 0.98,
                    // alphaReach is 0.02.
                    alphaReach = 1 - approxRv.F(ts.Statistic());
                }

                results.AppendFormat(Resources.AlphaLevel, alpha, Environment.NewLine);
                results.AppendFormat(Resources.AchievedLevel, Convert.ToString(alphaReach), Environment.NewLine);
                // The decision uses homogeneity wording, and equality with alpha rejects.
                results.Append(alphaReach > alpha ? Resources.HomogeneityHypothesisNotRejected : Resources.HomogeneityHypothesisRejected);
                results.AppendLine();
                results.AppendLine();
            }

            // A cancellation before this point sends nothing.
            informer.AddResult(results.ToString());
        }
        #endregion

        #region Описательная статистика

        /// <summary>
        /// Выводит описательные статистики выборки
        /// </summary>
        /// <param name="sample">Выборка</param>
        /// <param name="informer">Класс информирующий о ходе выполнения задачи</param>
        public static void DescriptiveStatistics(Sample<Observation> sample, ProgressInformer informer)
        {
            // Size and count rows are always written; the value summaries are written only for a
            // complete sample. informer is not checked for null.
            informer.AddResultHeader(String.Format(Resources.DescriptiveStatisticsForSample, sample.Name));

            // Размеры выборок
            informer.AddTableRow(Resources.SampleSize, sample.Size.ToString());
            informer.AddTableRow(Resources.CompletedCount, sample.CompletedObservationsCount.ToString());
            informer.AddTableRow(Resources.CensoredCount, sample.CensoredObservationsCount.ToString());

            // For any censored sample, the value summaries are left out of the table.
            if (sample.CensoringType == CensoringType.Complete)
            {
                // Empty rows separate groups in the table.
                informer.AddTableRow(string.Empty);
                informer.AddTableRow(Resources.MinimumValue, Convert.ToString(sample.Min));
                informer.AddTableRow(Resources.MaximumValue, Convert.ToString(sample.Max));
                informer.AddTableRow(string.Empty);
                informer.AddTableRow(Resources.Mean, Convert.ToString(sample.Mean()));
                informer.AddTableRow(Resources.StandardMeanError, Convert.ToString(sample.StandardMeanError));
                informer.AddTableRow(Resources.Median, Convert.ToString(sample.Median));
                informer.AddTableRow(Resources.StandardDeviation, Convert.ToString(sample.StandardDeviation));
                informer.AddTableRow(Resources.InterquartileRange, Convert.ToString(sample.InterquartileRange));
                informer.AddTableRow(Resources.Range, Convert.ToString(sample.Range));
            }
        }

        /// <summary>
        /// Writes the same table as the plain overload, then a summary block for each covariate
        /// component. The component count is taken from the first observation's X, so the sample
        /// must not be empty. Every observation needs at least that many components.
        /// </summary>
        public static void DescriptiveStatistics(Sample<ObservationWithCovariate> sample, ProgressInformer informer)
        {
            informer.AddResultHeader(String.Format(Resources.DescriptiveStatisticsForSample, sample.Name));

            // Размеры выборок
            informer.AddTableRow(Resources.SampleSize, sample.Size.ToString());
            informer.AddTableRow(Resources.CompletedCount, sample.CompletedObservationsCount.ToString());
            informer.AddTableRow(Resources.CensoredCount, sample.CensoredObservationsCount.ToString());

            if (sample.CensoringType == CensoringType.Complete)
            {
                informer.AddTableRow(string.Empty);
                informer.AddTableRow(Resources.MinimumValue, Convert.ToString(sample.Min));
                informer.AddTableRow(Resources.MaximumValue, Convert.ToString(sample.Max));
                informer.AddTableRow(string.Empty);
                informer.AddTableRow(Resources.Mean, Convert.ToString(sample.Mean()));
                informer.AddTableRow(Resources.StandardMeanError, Convert.ToString(sample.StandardMeanError));
                informer.AddTableRow(Resources.Median, Convert.ToString(sample.Median));
                informer.AddTableRow(Resources.StandardDeviation, Convert.ToString(sample.StandardDeviation));
                informer.AddTableRow(Resources.InterquartileRange, Convert.ToString(sample.InterquartileRange));
                informer.AddTableRow(Resources.Range, Convert.ToString(sample.Range));
            }

            // Covariate summaries are written even for a censored sample, because they describe X,
            // not the times.
            for (int i = 0; i < sample[0].Stress.X.Size; i++)
            {
                // The lambda captures index, a copy of i made for this pass, so it reads this
                // pass's component even if evaluated later.
                int index = i;
                // Так оказалось чуть проще
                var statisticSample = new Sample<Observation>(new BigList<Observation>(sample.Select(obs => new Observation(obs.Stress.X[index]))));
                // Component headers are numbered from 1.
                informer.AddResultHeader(string.Format(Resources.ForCovariate, i + 1));
                informer.AddTableRow(Resources.MinimumValue, Convert.ToString(statisticSample.Min));
                informer.AddTableRow(Resources.MaximumValue, Convert.ToString(statisticSample.Max));
                informer.AddTableRow(string.Empty);
                informer.AddTableRow(Resources.Mean, Convert.ToString(statisticSample.Mean()));
                informer.AddTableRow(Resources.StandardMeanError, Convert.ToString(statisticSample.StandardMeanError));
                informer.AddTableRow(Resources.Median, Convert.ToString(statisticSample.Median));
                informer.AddTableRow(Resources.StandardDeviation, Convert.ToString(statisticSample.StandardDeviation));
                informer.AddTableRow(Resources.InterquartileRange, Convert.ToString(statisticSample.InterquartileRange));
                informer.AddTableRow(Resources.Range, Convert.ToString(statisticSample.Range));
            }
        }
        #endregion

        #region Проверка статистических гипотез о параметрах

        /// <summary>
        /// Осуществляет проверку статистических гипотез о параметрах
        /// </summary>
        /// <param name="sample">Выборка по которой осуществляется проверка статистических гипотез</param>
        /// <param name="rvariate">Модель закона распределения</param>
        /// <param name="statisticNames">Названия статистик критериев проверки статистических гипотез</param>
        /// <param name="alpha">Уровень значимости</param>
        /// <param name="informer">Класс информирующий о ходе выполнения задачи</param>
        public static void ParametersHypothesisTest(Sample<Observation> sample, RVContinuous rvariate, List<string> statisticNames, double alpha, ProgressInformer informer)
        {
            // Tests hypotheses that parameters equal given values. beta takes each parameter's
            // EqualValue in rv.Parameters order, and every parameter counts toward the degrees of
            // freedom. A two-parameter law therefore gets chi-square with 2 degrees in the joint
            // tests.
            if (sample == null)
                throw new ArgumentNullException("sample");

            if (rvariate == null)
                throw new ArgumentNullException("rvariate");

            if (statisticNames == null)
                throw new ArgumentNullException("statisticNames");

            if (informer == null)
                throw new ArgumentNullException("informer");

            if (alpha < 0 || alpha > 1)
                throw new ArgumentException("Уровень значимости должен быть от 0 до 1", "alpha");

            int statsCount = statisticNames.Count;
            informer.MaxIteration = statsCount;

            // Для вычисления статистик необходимо получить нужные параметры в виде слитного вектора 
            Vector beta = new Vector(rvariate.Parameters.Select(p => p.Value.EqualValue).ToArray());
            // parametersCount is the number of entries in beta.
            int parametersCount = beta.Size;

            // The header shows the whole hypothesized vector, starting at index 0.
            informer.AddResultHeader(string.Format(Resources.ParametersHypothesisTest, Convert.VectorToString(beta, 0)));
            informer.AddResult(string.Format(Resources.SampleAndModel, sample.Name, Environment.NewLine, rvariate));

            for (int i = 0; i < statsCount; i++)
            {
                if (informer.CancelOperation)
                    return;

                informer.ChangeIteration(i);
                string statName = statisticNames[i];

                // These are matched against the Russian test names in Constants. Any other name
                // is silently skipped.
                switch (statName)
                {
                    // A fresh test object is built for each matching name, and each helper sends
                    // its own result block.
                    case Constants.NameLikelihoodRatio:
                        var lnlr = new PTLikelihoodRatio(sample, rvariate);
                        LikelihoodRatioTest(lnlr, beta, parametersCount, alpha, informer);
                        break;
                    case Constants.NameWald:
                        var waldAll = new PTWald(sample, rvariate);
                        WaldTest(waldAll, beta, parametersCount, alpha, informer);
                        break;
                    case Constants.NameWaldEveryParameter:
                        var waldEvery = new PTWald(sample, rvariate);
                        WaldEveryParameterTest(waldEvery, beta, alpha, informer, rvariate);
                        break;
                }
            }
        }

        /// <summary>
        /// Осуществляет проверку статистических гипотез о параметрах
        /// </summary>
        /// <param name="model">Полупараметрическа/параметрическая модель по которой осуществляется проверка статистических гипотез</param>
        /// <param name="statisticNames">Названия статистик критериев проверки статистических гипотез</param>
        /// <param name="alpha">Уровень значимости</param>
        /// <param name="informer">Класс информирующий о ходе выполнения задачи</param>
        public static void ParametersHypothesisTest(SemiparametricModel model, List<string> statisticNames, double alpha, ProgressInformer informer)
        {
            // Works as the sample overload does, but for models. Only the regression parameters
            // count toward the degrees of freedom, and only they are shown and tested one by one.
            if (model == null)
                throw new ArgumentNullException("model");

            if (statisticNames == null)
                throw new ArgumentNullException("statisticNames");

            if (informer == null)
                throw new ArgumentNullException("informer");

            if (alpha < 0 || alpha > 1)
                throw new ArgumentException("Уровень значимости должен быть от 0 до 1", "alpha");

            int statsCount = statisticNames.Count;
            informer.MaxIteration = statsCount;

            // Модели могут быть двух типов:
            // 1) ПН (оценивается только регрессия)
            // 2) МР, MEL, PM, AFT (оцениваются все параметры)
            // Для этого следует узнать индекс, начиная с которого нужно рассматривать параметры. 
            // Для вычисления статистик необходимо получить нужные параметры в виде слитного вектора 
            Vector beta = new Vector(model.Parameters.Select(p => p.EqualValue).ToArray());

            // Число проверяемых параметров равно числу параметров регрессии
            int parametersCount = model.RegressParameters.Length;
            // Этим индексом пропускаются параметры, не относящиеся к регрессии
            int startIndex = model.Parameters.Length - parametersCount;
            // Example: 2 distribution parameters plus 3 regression parameters give parametersCount
            // 3 and startIndex 2, so the header prints beta from index 2.
            informer.AddResultHeader(string.Format(Resources.ParametersHypothesisTest, Convert.VectorToString(beta, startIndex)));
            informer.AddResult(string.Format(Resources.SampleAndModel, model.Sample.Name, Environment.NewLine, model));

            for (int i = 0; i < statsCount; i++)
            {
                if (informer.CancelOperation)
                    return;

                informer.ChangeIteration(i);
                string statName = statisticNames[i];

                // Unknown names fall through the switch and add nothing.
                switch (statName)
                {
                    case Constants.NameLikelihoodRatio:
                        var lnlr = new PTLikelihoodRatio(model);
                        LikelihoodRatioTest(lnlr, beta, parametersCount, alpha, informer);
                        break;
                    case Constants.NameWald:
                        var waldAll = new PTWald(model);
                        WaldTest(waldAll, beta, parametersCount, alpha, informer);
                        break;
                    case Constants.NameWaldEveryParameter:
                        var waldEvery = new PTWald(model);
                        // The per-parameter test gets startIndex. The joint tests get the whole
                        // beta, with parametersCount degrees of freedom.
                        WaldEveryParameterTest(waldEvery, beta, alpha, informer, model, startIndex);
                        break;
                }
            }
        }

        #endregion

        #region Helper классы

        /// <summary>
        /// Выполняет тест отношения правдоподобия для модели или выборки
        /// </summary>
        private static void LikelihoodRatioTest(PTLikelihoodRatio ratio, Vector beta, int parametersCount, double alpha, ProgressInformer informer)
        {
            // The p-value comes from a chi-square law with parametersCount degrees: with 2
            // degrees, a statistic of 5.99 gives about 0.05.
            RVariateBase approx = new RVChiSquare(parametersCount);

            // Статистика сама все считает, чего не скажешь о pValue
            double alphaReach = 1 - approx.F(ratio.Statistic(beta));
            StringBuilder results = new StringBuilder();
            results.AppendLine(Resources.LikelihoodRatioTest);
            results.AppendFormat(Resources.LimitingDistribution, approx, Environment.NewLine);
            results.AppendFormat(Resources.AlphaLevel, alpha, Environment.NewLine);
            results.AppendFormat(Resources.AchievedLevel, Convert.ToString(alphaReach), Environment.NewLine);
            results.Append(alphaReach > alpha ? Resources.ParametersHypothesisNotRejected : Resources.ParametersHypothesisRejected);

            informer.AddResult(results.ToString());
        }

        /// <summary>
        /// Выполняет тест Вальда для модели или выборки
        /// </summary>
        private static void WaldTest(PTWald wald, Vector beta, int parametersCount, double alpha, ProgressInformer informer)
        {
            // The Wald joint test uses the same chi-square reference and report layout as the
            // likelihood-ratio helper.
            RVariateBase approx = new RVChiSquare(parametersCount);

            // The statistic is computed against the full beta vector.
            double alphaReach = 1 - approx.F(wald.Statistic(beta));
            StringBuilder results = new StringBuilder();
            results.AppendLine(Resources.WaldTest);
            results.AppendFormat(Resources.LimitingDistribution, approx, Environment.NewLine);
            results.AppendFormat(Resources.AlphaLevel, alpha, Environment.NewLine);
            results.AppendFormat(Resources.AchievedLevel, Convert.ToString(alphaReach), Environment.NewLine);
            results.Append(alphaReach > alpha ? Resources.ParametersHypothesisNotRejected : Resources.ParametersHypothesisRejected);

            informer.AddResult(results.ToString());
        }

        /// <summary>
        /// Выполняет индивидуальный тест Вальда для каждого параметра
        /// </summary>
        private static void WaldEveryParameterTest(PTWald wald, Vector beta, double alpha, ProgressInformer informer, IParameters parameters, int startIndex = 0)
        {
            // One statistic is computed per entry of beta, and each is compared with chi-square
            // with one degree of freedom.
            double[] statTest = wald.ParameterStatistic(beta);
            RVariateBase approx = new RVChiSquare(1);

            // Entries below startIndex are computed but not reported.
            for (int i = startIndex; i < beta.Size; i++)
            {
                double alphaReach = 1 - approx.F(statTest[i]);
                StringBuilder results = new StringBuilder();
                results.AppendFormat(Resources.WaldTestEveryParameter, parameters.ParameterName(i), Environment.NewLine);
                results.AppendFormat(Resources.LimitingDistribution, approx, Environment.NewLine);
                results.AppendFormat(Resources.AlphaLevel, alpha, Environment.NewLine);
                results.AppendFormat(Resources.AchievedLevel, Convert.ToString(alphaReach), Environment.NewLine);

                // Only a strictly larger p-value keeps the hypothesis for that parameter, and the
                // message names the tested value beta[i].
                if (alphaReach > alpha)
                {
                    results.AppendFormat(Resources.ParameterHypothesisNotRejected, parameters.ParameterName(i), Convert.ToString(beta[i]));
                }
                else
                {
                    results.AppendFormat(Resources.ParameterHypothesisRejected, parameters.ParameterName(i), Convert.ToString(beta[i]));
                }

                // Each parameter's block is sent as a separate result.
                informer.AddResult(results.ToString());
            }
        }
        #endregion
    }
}
