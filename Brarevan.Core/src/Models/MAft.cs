/*
 * Fits and simulates an accelerated failure time regression model over a piecewise-constant stress
 * history, where each stress step uses up the baseline variate's resource at rate 1/F(X, beta),
 * with F the covariate function and beta the regression parameters. S, f, the hazards and their
 * derivatives sum these per-step resources up to the observation and then evaluate Rvariate. f, df
 * and dS do this by setting Rvariate's Shift and Scale for one observation and then putting them
 * back to 0 and 1. The samplers invert the same piecewise-linear resource. The nested likelihood
 * class applies a parameter vector to the model and sums ln f or ln S over its Sample.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brarevan.LinearAlgebra;
using Brarevan.Optimization;
using Brarevan.RandomGeneratorWrapper;
using Brarevan.SpecialFunctionsWrapper;
using Brarevan.Core.Attributes;

namespace Brarevan.Core.Models
{
    /// <summary>
    /// Обобщенная модель ускоренного отказа регрессионного анализа
    /// </summary>
    [StatsObject(nameof(Properties.Resources.NameAft), "Images/Models/MAft.gif")]
    [CovariateFunctions(nameof(Properties.Resources.NameLogLinWithFreeTerm), nameof(Properties.Resources.NameLogLinWithoutFreeTerm))]
    public sealed class MAft : ParametricModel
    {
        #region Constructors

        /// <summary>
        /// Конструктор модели
        /// </summary>
        public MAft(Sample<ObservationWithCovariate> sample, ICovariateFunction covariateFunction,
                    RVContinuous rvariate, int parametersCount)
            : base(sample, covariateFunction, rvariate, parametersCount)
        {
            // The likelihood object keeps a reference back to this model, and its Function and
            // dFunction write their argument vector into it, so evaluating the likelihood changes
            // this model's parameters.
            LikelihoodFunction = new AftLikelihoodFunction { Model = this };
            Name = Properties.Resources.NameAft;
        }

        #endregion

        #region Properties

        public override List<Parameter> ParametersList
        {
            get
            {
                // Shift and Scale are left out because f, df and dS overwrite them for each
                // observation from the stress history; the remaining distribution parameters come
                // first, then the regression parameters.
                return Rvariate.Parameters.
                    Where(p => p.Key != ParameterType.Shift && p.Key != ParameterType.Scale).
                    Select(p => p.Value).
                    Concat(RegressParameters).
                    ToList();
            }
        }

        #endregion

        #region Methods

        #region ICreationSample Members

        /// <summary>
        /// Функция надежности для одного наблюдения
        /// </summary>
        public override double S(ObservationWithCovariate obs)
        {
            Vector beta = RegressParametersToVector();
            double cumInt = 0;
            double relativeX;
            double diff;
            // Each step already passed adds its duration divided by the covariate function at that
            // step's X; a non-positive covariate value is replaced by BigValue, signed like the
            // duration. Example: stresses starting at 0 and 10 with F(X0) = 2 add 10 / 2 = 5.
            for (int i = 0; i < obs.StressNumber; ++i)
            {
                diff = obs.Stresses[i + 1].Value - obs.Stresses[i].Value;
                relativeX = CovariateFunction.F(obs.Stresses[i].X, beta);
                if (relativeX > 0)
                    cumInt += (diff) / relativeX;
                else
                    cumInt += Math.Sign(diff) * Constants.BigValue;
            }
            //Если отказ произошел за пределами испытаний, прибавим последний диапазон
            relativeX = CovariateFunction.F(obs.Stress.X, beta);
            // The current stress runs from obs.Stress.Value to the observation time; with F = 5, a
            // start of 10 and obs.Value = 20 it adds (20 − 10) / 5 = 2, giving cumInt = 7.
            diff = obs.Value - obs.Stress.Value;
            if (relativeX > 0)
                cumInt += (diff) / relativeX;
            else
                cumInt += Math.Sign(diff) * Constants.BigValue;
            // Rvariate is read with whatever Shift and Scale it holds, and f, df and dS leave
            // these at 0 and 1; in the example the result is 1 − F0(7).
            return 1 - Rvariate.F(cumInt);
        }

        public override Sample<ObservationWithCovariate> CreateSample()
        {
            #region Описание
            //1. В каждой группе рассматриваем диапазоны испытаний 
            //2. Между испытаниями время наступления отказа определяем по вероятности
            //   выживания W_i(t) = 1 - F(sum((T_{i,j+1}-T_{i,j}/(A*B(X_{i,j})))) + B(X_{i,j})/A*F_0^{-1}(U))
            //   с условием T_{i,j-1} < t <= T_{i,j}, где sum от j=0 до j-2, а U - СВ Unif[0,1]
            //3. Аналогично в последнем диапазоне W_{i,n}(t) = 1 - F(sum((T_{i,j+1}-T_{i,j}/(A*B(X_{i,j})))) 
            //                                                       + (t-T_{i,n}))/(A*B(X_{i,n}))
            //   F_0^{-1}(U))
            //4. При цензурировании посчитаем T_{i,n+1} = B(X_{i,n+1})/A*F_0^{-1}(U) + T_{i,n}
            #endregion

            Vector beta = RegressParametersToVector();
            Sample<ObservationWithCovariate> completeSample = new Sample<ObservationWithCovariate>();
            // Group sizes are copied from the current Sample, but the new sample lists
            // observations group by group and not in Sample's order.
            int[] groupCounts = new int[Plan.GroupsNumber];
            foreach (var item in Sample)
                groupCounts[item.GroupNumber]++;

            #region Вычисление наблюдений

            // k only marks where each group's block starts; j runs over the block, but the draw
            // never reads it.
            int k = 0;
            int j;
            for (int i = 0; i < Plan.GroupsNumber; i++)
            {
                // Время перехода в текущее состояние
                double[] cumTimes = new double[Plan.Groups[i].StressNumber + 1];
                // cumTimes[j] holds the baseline CDF at the resource reached when stress j begins,
                // and the ends 0 and 1 bracket every draw. Example: stresses at 0 and 10 with
                // F(X0) = 2 give cumTimes = [0, F0(5), 1].
                cumTimes[0] = 0;
                cumTimes[cumTimes.Length - 1] = 1;
                #region Вычисление вероятностей
                //Заполнение вспомогательной выборки с известными моментами перехода
                for (j = 1; j < cumTimes.Length - 1; j++)
                {
                    double sum = 0;
                    double length;
                    for (int l = 0; l < j; l++)
                    {
                        length = Plan.Groups[i].Stresses[l + 1].Value - Plan.Groups[i].Stresses[l].Value;
                        sum += ((length) / (CovariateFunction.F(Plan.Groups[i].Stresses[l].X, beta)));
                    }
                    cumTimes[j] = Rvariate.F(sum);
                }
                #endregion

                for (j = k; j < k + groupCounts[i]; j++)
                {
                    // u is a failure probability; the scan below finds the stress step whose CDF
                    // range holds it.
                    double u = Generator.Rnd();
                    //Определяем, в каком промежутке находятся случайные числа
                    int baseInt = 0;
                    while (baseInt < cumTimes.Length && (u > cumTimes[baseInt])) baseInt++;
                    // After the decrement, baseInt is the last index whose cumTimes is below u,
                    // which is the step in which the failure falls.
                    baseInt--;
                    //Вычисление случайного числа
                    double time = 0;
                    // time first collects the resource that the steps before baseInt use up.
                    for (int l = 0; l < baseInt; l++)
                        time += ((Plan.Groups[i].Stresses[l + 1].Value - Plan.Groups[i].Stresses[l].Value) /
                                 (CovariateFunction.F(Plan.Groups[i].Stresses[l].X, beta)));
                    // The resource still left, F0⁻¹(u) minus what earlier steps used, is turned
                    // into time at the rate of step baseInt and added to that step's start.
                    // Example: F0⁻¹(u) = 7, with 5 used up by time 10 and F(X1) = 5, gives (7 −
                    // 5)·5 + 10 = 20, inverting the S example.
                    time = Rvariate.FInv(u) - time;
                    time *= CovariateFunction.F(Plan.Groups[i].Stresses[baseInt].X, beta);
                    time += Plan.Groups[i].Stresses[baseInt].Value;
                    completeSample.AddObservation(
                        new ObservationWithCovariate(time, Plan, i)
                        );
                }
                // Advances the block start by the group's size, so the next group's indices follow
                // on.
                k += groupCounts[i];
            }
            #endregion

            return completeSample;
        }

        /// <summary>
        /// Uses the same generator as CreateSample(), but the group sizes come from countObs, which
        /// needs an entry for every group of the plan; a zero entry gives that group no
        /// observations.
        /// </summary>
        public override Sample<ObservationWithCovariate> CreateSample(int[] countObs)
        {
            #region Описание
            //1. В каждой группе рассматриваем диапазоны испытаний 
            //2. Между испытаниями время наступления отказа определяем по вероятности
            //   выживания W_i(t) = 1 - F(sum((T_{i,j+1}-T_{i,j}/(A*B(X_{i,j})))) + B(X_{i,j})/A*F_0^{-1}(U))
            //   с условием T_{i,j-1} < t <= T_{i,j}, где sum от j=0 до j-2, а U - СВ Unif[0,1]
            //3. Аналогично в последнем диапазоне W_{i,n}(t) = 1 - F(sum((T_{i,j+1}-T_{i,j}/(A*B(X_{i,j})))) 
            //                                                       + (t-T_{i,n}))/(A*B(X_{i,n}))
            //   F_0^{-1}(U))
            //4. При цензурировании посчитаем T_{i,n+1} = B(X_{i,n+1})/A*F_0^{-1}(U) + T_{i,n}
            #endregion

            Vector beta = RegressParametersToVector();
            Sample<ObservationWithCovariate> completeSample = new Sample<ObservationWithCovariate>();

            #region Вычисление наблюдений

            int k = 0;
            int j;
            for (int i = 0; i < Plan.GroupsNumber; i++)
            {
                // Время перехода в текущее состояние
                double[] cumTimes = new double[Plan.Groups[i].StressNumber + 1];
                cumTimes[0] = 0;
                cumTimes[cumTimes.Length - 1] = 1;
                #region Вычисление вероятностей
                //Заполнение вспомогательной выборки с известными моментами перехода
                for (j = 1; j < cumTimes.Length - 1; j++)
                {
                    double sum = 0;
                    double length;
                    for (int l = 0; l < j; l++)
                    {
                        length = Plan.Groups[i].Stresses[l + 1].Value - Plan.Groups[i].Stresses[l].Value;
                        sum += ((length) / (CovariateFunction.F(Plan.Groups[i].Stresses[l].X, beta)));
                    }
                    cumTimes[j] = Rvariate.F(sum);
                }
                #endregion

                // Only the number of passes depends on countObs[i]; each pass draws an independent
                // u.
                for (j = k; j < k + countObs[i]; j++)
                {
                    double u = Generator.Rnd();
                    //Определяем, в каком промежутке находятся случайные числа
                    int baseInt = 0;
                    while (baseInt < cumTimes.Length && (u > cumTimes[baseInt])) baseInt++;
                    baseInt--;
                    //Вычисление случайного числа
                    double time = 0;
                    for (int l = 0; l < baseInt; l++)
                        time += ((Plan.Groups[i].Stresses[l + 1].Value - Plan.Groups[i].Stresses[l].Value) /
                                 (CovariateFunction.F(Plan.Groups[i].Stresses[l].X, beta)));
                    time = Rvariate.FInv(u) - time;
                    time *= CovariateFunction.F(Plan.Groups[i].Stresses[baseInt].X, beta);
                    time += Plan.Groups[i].Stresses[baseInt].Value;
                    completeSample.AddObservation(new ObservationWithCovariate(time, Plan, i));
                }
                k += countObs[i];
            }
            #endregion

            return completeSample;
        }

        public override Sample<Observation> ResidualSample()
        {
            Vector beta = RegressParametersToVector();
            Sample<Observation> residualSample = new Sample<Observation>();
            double sum;
            // Each residual is the total resource used up to the observation, the same argument S
            // passes to Rvariate.F but without S's BigValue replacement for non-positive covariate
            // values. The observation type is passed on with it.
            foreach (ObservationWithCovariate obs in Sample)
            {
                sum = 0;
                double length;
                for (int i = 0; i < obs.StressNumber; ++i)
                {
                    length = obs.Stresses[i + 1].Value - obs.Stresses[i].Value;
                    sum += (length) / (CovariateFunction.F(obs.Stresses[i].X, beta));
                }
                sum += ((obs.Value - obs.Stress.Value) / (CovariateFunction.F(obs.Stress.X, beta)));
                residualSample.AddObservation(new Observation(sum, obs.Type));
            }
            return residualSample;
        }

        /// <summary>
        /// Заменяет цензурированные справа наблюдения смоделированными полными
        /// </summary>
        public override Sample<ObservationWithCovariate> CensoredToCompleteRandom()
        {
            // Right-censored observations are replaced by draws; the others are copied unchanged.
            Sample<ObservationWithCovariate> completeSample = new Sample<ObservationWithCovariate>();
            Vector beta = RegressParametersToVector();
            double u, time;
            int k;
            foreach (ObservationWithCovariate obs in Sample)
            {
                if (obs.Type == ObservationType.RightCensored)
                {
                    // Scaling by S(obs) keeps u in [0, S(obs)), so the time where the survival
                    // falls to u lies past the censoring time.
                    u = Generator.Rnd() * S(obs);
                    time = 0;
                    // Steps below are taken from the group's plan and not from obs.Stresses, so
                    // the drawn failure can fall in stresses the observation never reached.
                    double resource = Rvariate.SInv(u);
                    // The steps before the censoring one are passed, and so is each later step
                    // that ends before the drawn resource is reached.
                    for (k = 0; k + 1 < Plan.Groups[obs.GroupNumber].StressNumber; ++k)
                    {
                        // If the loop ends without a break, k stops at the group's last stress
                        // index, StressNumber − 1, and the leftover resource is spent at that
                        // stress; with StressNumber ≤ 1, k stays 0.
                        double step = (Plan.Groups[obs.GroupNumber].Stresses[k + 1].Value - Plan.Groups[obs.GroupNumber].Stresses[k].Value) /
                                      CovariateFunction.F(Plan.Groups[obs.GroupNumber].Stresses[k].X, beta);
                        // The condition k >= obs.StressNumber keeps every step the observation had
                        // already passed, even when resource would fall inside it.
                        if (k >= obs.StressNumber && time + step >= resource)
                            break;
                        time += step;
                    }
                    //Учтем диапазон испытаний < t
                    time = resource - time;
                    // Example: plan stresses at 0 and 10 with F = 2 and 5, resource 7,
                    // obs.StressNumber = 1. Step 0 adds 5, the loop ends at k = 1, and time = (7 −
                    // 5)·5 + 10 = 20.
                    time *= CovariateFunction.F(Plan.Groups[obs.GroupNumber].Stresses[k].X, beta);
                    //Прибавим ошибку испытаний
                    time += Plan.Groups[obs.GroupNumber].Stresses[k].Value;
                    completeSample.AddObservation(new ObservationWithCovariate(time, Plan, obs.GroupNumber));
                }
                else
                    completeSample.AddObservation(new ObservationWithCovariate(obs.Value, Plan, obs.GroupNumber));
            }
            return completeSample;
        }

        public override SemiparametricModel ParametricToSemiparametric(Sample<ObservationWithCovariate> sample)
        {
            // The semiparametric model is given only the number of regression parameters, not
            // their values, and it uses the sample passed in rather than this model's Sample.
            return new MSemiparametricAft(sample, CovariateFunction, RegressParametersToVector().Size);
        }

        public override Matrix FisherMatrix()
        {
            // The first two diagonal entries stay 1 with zero off-diagonals. From index 2 on,
            // entries are the negative second derivatives of the log-likelihood: the whole
            // sample's information, as the other models give it.
            int parsCount = ParametersToVector().Size;
            Matrix fi = new Matrix(parsCount, parsCount);
            //В матрицу Фишера выбираются особые параметры. Тот, от которого зависит
            //распределение отказов и все с ним связанные
            for (int i = 0; i < parsCount; ++i)
                fi[i, i] = 1.0;
            // pars is the full vector in ParametersToVector order, the same indexing the
            // likelihood's ddFunction takes.
            Vector pars = ParametersToVector();
            for (int i = 2; i < parsCount; ++i)
            {
                for (int j = 2; j < parsCount; ++j)
                    fi[i, j] = -this.LikelihoodFunction.ddFunction(pars, i, j);
            }
            return fi;
        }

        #endregion

        #region ILikelihoodFunction Members

        public override double f(ObservationWithCovariate obs)
        {
            Vector beta = RegressParametersToVector();
            // aft is the covariate function at the current stress, capped at the top of the Scale
            // domain. If even the capped value fails the domain check, the density is taken as 0,
            // and this happens before any variate parameter has been changed.
            double aft = Math.Min(CovariateFunction.F(obs.Stress.X, beta), Rvariate.Parameters[ParameterType.Scale].Domain.Max);
            if (!Rvariate.Parameters[ParameterType.Scale].IsCorrect(aft))
                return 0;
            double t = 0;
            double diff;
            double relativeX;
            // t is the resource used before the current stress, summed as in S.
            for (int i = 0; i < obs.StressNumber; ++i)
            {
                diff = obs.Stresses[i + 1].Value - obs.Stresses[i].Value;
                relativeX = CovariateFunction.F(obs.Stresses[i].X, beta);
                if (relativeX > 0)
                    t += (diff) / relativeX;
                else
                    t += Math.Sign(diff) * Constants.BigValue;
            }
            // shift is chosen so that, for a variate read as a function of (x − shift) / aft, the
            // argument at obs.Value is t plus (obs.Value − obs.Stress.Value) / aft. Example: aft =
            // 5, t = 5, start 10 give shift = 10 − 25 = −15 and (20 + 15) / 5 = 7, the same
            // resource S uses; the 1/aft factor makes the density one in time.
            double shift = obs.Stress.Value - aft * t;
            Rvariate.Parameters[ParameterType.Shift].Value = shift;
            Rvariate.Parameters[ParameterType.Scale].Value = aft;

            double value = Rvariate.f(obs.Value);

            // Puts back Shift 0 and Scale 1, the baseline that S and both samplers evaluate
            // Rvariate in.
            Rvariate.Parameters[ParameterType.Shift].Value = 0;
            Rvariate.Parameters[ParameterType.Scale].Value = 1;

            return value;
        }

        public override double h(ObservationWithCovariate obs)
        {
            // Hazard is computed as f / S; zero survival gives 0 instead of a division by zero.
            double s = S(obs);
            if (s > 0)
                return f(obs) / s;
            return 0;
        }

        public override double H(ObservationWithCovariate obs)
        {
            // Cumulative hazard is −ln S; zero survival maps to BigValue rather than infinity.
            double s = S(obs);
            if (s > 0)
                return -Math.Log(s);
            return Constants.BigValue;
        }

        public override double SInv(double alpha, Covariate covariate)
        {
            var beta = RegressParametersToVector();
            // Inverts survival for a single stress that starts at covariate.Value with no later
            // switch: the baseline quantile is stretched by F(X) and moved to the start. Example:
            // baseline SInv(alpha) = 3, F = 5, start 10 give 25.
            return Rvariate.SInv(alpha) * CovariateFunction.F(covariate.X, beta) + covariate.Value;
        }

        public override double df(int number, ObservationWithCovariate obs)
        {
            Vector beta = RegressParametersToVector();
            //Вычислим параметр аддитивной модели и модели масштаба
            double aft = Math.Min(CovariateFunction.F(obs.Stress.X, beta),
                                  Rvariate.Parameters[ParameterType.Scale].Domain.Max);
            if (!Rvariate.Parameters[ParameterType.Scale].IsCorrect(aft))
                return 0;
            double t = 0;
            double diff;
            double relativeX;
            for (int i = 0; i < obs.StressNumber; ++i)
            {
                diff = obs.Stresses[i + 1].Value - obs.Stresses[i].Value;
                relativeX = CovariateFunction.F(obs.Stresses[i].X, beta);
                if (relativeX > 0)
                    t += (diff) / relativeX;
                else
                    t += Math.Sign(diff) * Constants.BigValue;
            }
            double shift = obs.Stress.Value - aft * t;
            Rvariate.Parameters[ParameterType.Shift].Value = shift;
            Rvariate.Parameters[ParameterType.Scale].Value = aft;

            // Indices below Rvariate.Dimension are cast straight to ParameterType, so they follow
            // that enumeration's order; higher indices mean regression parameter number −
            // Dimension.
            double value = 0;
            //Проверим, к какому виду относится производная
            if (number < Rvariate.Dimension)
            {
                value = Rvariate.df((ParameterType)number, obs.Value);
            }
            else
            {
                // Applies the chain rule through the per-observation shift and scale. sum first
                // becomes dt/dβ = −Σ diff·dF/F² over the passed steps, then aft·dt + t·d(aft),
                // using the uncapped F. Since shift = start − aft·t, its derivative is −sum, and
                // the derivative of scale is dF at the current stress.
                double sum = 0;
                for (int i = 0; i < obs.StressNumber; ++i)
                {
                    diff = obs.Stresses[i + 1].Value - obs.Stresses[i].Value;
                    diff /= ((CovariateFunction.F(obs.Stresses[i].X, beta)) *
                             (CovariateFunction.F(obs.Stresses[i].X, beta)));
                    sum -= diff * CovariateFunction.dF(number - Rvariate.Dimension, obs.Stresses[i].X, beta);
                }
                sum *= CovariateFunction.F(obs.Stress.X, beta);
                sum += t * CovariateFunction.dF(number - Rvariate.Dimension, obs.Stress.X, beta);
                value += Rvariate.df(ParameterType.Shift, obs.Value) * (-sum);
                value += Rvariate.df(ParameterType.Scale, obs.Value) *
                         (CovariateFunction.dF(number - Rvariate.Dimension, obs.Stress.X, beta));
            }
            // Both branches reach this reset; only the early return skips it, and that return
            // comes before Shift or Scale was set.
            Rvariate.Parameters[ParameterType.Shift].Value = 0;
            Rvariate.Parameters[ParameterType.Scale].Value = 1;
            return value;
        }

        public override double dS(int number, ObservationWithCovariate obs)
        {
            Vector beta = RegressParametersToVector();
            //Вычислим параметр аддитивной модели и модели масштаба
            double aft = Math.Min(CovariateFunction.F(obs.Stress.X, beta), Rvariate.Parameters[ParameterType.Scale].Domain.Max);
            if (!Rvariate.Parameters[ParameterType.Scale].IsCorrect(aft))
                return 0;
            double t = 0;
            double diff;
            double relativeX;
            for (int i = 0; i < obs.StressNumber; ++i)
            {
                diff = obs.Stresses[i + 1].Value - obs.Stresses[i].Value;
                relativeX = CovariateFunction.F(obs.Stresses[i].X, beta);
                if (relativeX > 0)
                    t += (diff) / relativeX;
                else
                    t += Math.Sign(diff) * Constants.BigValue;
            }
            // Вычислим surv-функции
            double shift = obs.Stress.Value - aft * t;
            Rvariate.Parameters[ParameterType.Shift].Value = shift;
            Rvariate.Parameters[ParameterType.Scale].Value = aft;

            double value = 0;
            // Проверим, к какому виду относится производная
            if (number < Rvariate.Dimension)
            {
                // Since S = 1 − F, each derivative is the negated CDF derivative, combined in the
                // regression case with the same shift and scale chain rule as df.
                value = -Rvariate.dF((ParameterType)number, obs.Value);
            }
            else
            {
                double sum = 0;
                for (int i = 0; i < obs.StressNumber; ++i)
                {
                    diff = obs.Stresses[i + 1].Value - obs.Stresses[i].Value;
                    diff /= ((CovariateFunction.F(obs.Stresses[i].X, beta)) *
                             (CovariateFunction.F(obs.Stresses[i].X, beta)));
                    sum -= diff * CovariateFunction.dF(number - Rvariate.Dimension, obs.Stresses[i].X, beta);
                }
                sum *= CovariateFunction.F(obs.Stress.X, beta);
                sum += t * CovariateFunction.dF(number - Rvariate.Dimension, obs.Stress.X, beta);
                value += (-Rvariate.dF(ParameterType.Shift, obs.Value)) * (-sum);
                value += (-Rvariate.dF(ParameterType.Scale, obs.Value)) *
                         (CovariateFunction.dF(number - Rvariate.Dimension, obs.Stress.X, beta));
            }
            Rvariate.Parameters[ParameterType.Shift].Value = 0;
            Rvariate.Parameters[ParameterType.Scale].Value = 1;
            return value;
        }

        public override double dh(int number, ObservationWithCovariate obs)
        {
            double s = S(obs);
            // Applies the quotient rule to h = f / S, giving (f′·S − f·S′) / S²; it returns 0 when
            // survival is zero.
            if (s > 0)
                return (df(number, obs) * s - f(obs) * dS(number, obs)) / (s * s);
            return 0;
        }

        public override double dH(int number, ObservationWithCovariate obs)
        {
            double s = S(obs);
            // Derivative of −ln S is −S′ / S.
            if (s > 0)
                return -dS(number, obs) / s;
            return 0;
        }

        #endregion

        #region ICriteria Members

        /// <summary>
        /// Computes a chi-square type statistic from k intervals chosen to hold equal shares of the
        /// total cumulative hazard, corrected by the hazard-derivative quadratic form. It throws
        /// ArgumentException unless k exceeds minSize, and its message reports minSize + 1 as the
        /// least allowed k. x stays applied to the model and Sample stays sorted after the call.
        /// </summary>
        public double TSNikulinAft(Vector x, int k)
        {
            //Контроль количества групп
            ApplyParameters(x);
            // covariateSize is read from the first stress of group 0, so every stress is taken to
            // have an X of that size.
            int covariateSize = Plan.Groups[0].Stresses[0].X.Size;
            int estimatedCount = 0;
            for (int i = 0; i < Rvariate.Dimension; i++)
            {
                if (Rvariate.Parameters[(ParameterType)i].IsEstimated)
                    estimatedCount++;
            }

            // minSize is the row count of A and C: covariate size, plus estimated distribution
            // parameters, plus one.
            int minSize = covariateSize + estimatedCount + 1;

            if (k <= minSize)
            {
                throw new ArgumentException(
                    string.Format("Недостаточное количество интервалов группирования. Минимальное количество: {0}",
                                  minSize + 1));
            }

            // z offsets the dh parameter index, so row i of A and C uses parameter z + i.
            int z = Rvariate.Dimension - estimatedCount;
            int n = Sample.Size;
            // Later steps take Sample[n − 1] as the largest value and scan intervals from left to
            // right, which relies on this ordering.
            Sample.Sort();
            Vector pars = RegressParametersToVector();

            //Вычисляем суммарный накопленный риск
            double Hr = 0;
            // Hr is the total cumulative hazard of all observations, each at its own value and
            // covariate.
            for (int i = 0; i < n; ++i)
            {
                ObservationWithCovariate obs = Sample[i];
                Covariate covariate = new Covariate(obs.Stress.Value, obs.Stress.X);
                Hr += H(obs.Value, covariate);
            }

            double[] risk = new double[k];
            // Risk levels split Hr into k equal cumulative shares; Hr = 12 and k = 4 give 3, 6, 9,
            // 12, and the last one always equals Hr.
            for (int i = 0; i < k; i++)
                risk[i] = (i + 1) * Hr / k;

            double[] trisk = new double[n];
            // trisk[i] is the total hazard if each observation before i stopped at its own value
            // and each from i on were stopped at Sample[i].Value.
            for (int i = 0; i < n; ++i)
            {
                double Hal = 0;
                ObservationWithCovariate current = Sample[i];
                for (int j = 0; j < i; ++j)
                {
                    ObservationWithCovariate obs = Sample[j];
                    Covariate covariate = new Covariate(obs.Stress.Value, obs.Stress.X);
                    Hal += H(obs.Value, covariate);
                }
                for (int c = i; c < n; ++c)
                {
                    ObservationWithCovariate obs = Sample[c];
                    Covariate covariate = new Covariate(obs.Stress.Value, obs.Stress.X);
                    Hal += H(current.Value, covariate);
                }
                trisk[i] = Hal;
            }

            double[] t = new double[k + 1];
            t[0] = 0;
            // The last pass of the loop below, i = k − 1, writes t[k] for the exponential and
            // Weibull cases, replacing this value.
            t[k] = Sample[n - 1].Value;
            double theta, denum;
            for (int i = 0; i < k; ++i)
            {
                int ind = 0;
                // ind is the first observation whose trisk reaches risk[i]. Observations before it
                // count with their full hazard (theta), and those from ind on count with the
                // hazard at the unknown bound (denum).
                while (ind < n && risk[i] > trisk[ind])
                    ind++;
                theta = 0;
                denum = 0;
                if (Rvariate.Name == Properties.Resources.NameExponential)
                {
                    for (int j = 0; j < ind; ++j)
                    {
                        ObservationWithCovariate obs = Sample[j];
                        theta += obs.Value / CovariateFunction.F(obs.Stress.X, pars);
                    }
                    for (int j = ind; j < n; ++j)
                    {
                        ObservationWithCovariate obs = Sample[j];
                        denum += 1.0 / CovariateFunction.F(obs.Stress.X, pars);
                    }
                    // Exponential case: cumulative hazard is x / F, so theta + t·denum = risk[i]
                    // is solved for the bound t.
                    t[i + 1] = (risk[i] - theta) / denum;
                }
                else if (Rvariate.Name == Properties.Resources.NameWeibull)
                {
                    double form = Rvariate.Parameters[ParameterType.Form].Value;
                    for (int j = 0; j < ind; ++j)
                    {
                        ObservationWithCovariate obs = Sample[j];
                        theta += Math.Pow(obs.Value / CovariateFunction.F(obs.Stress.X, pars), form);
                    }
                    for (int j = ind; j < Sample.Size; ++j)
                    {
                        ObservationWithCovariate obs = Sample[j];
                        denum += 1.0 / Math.Pow(CovariateFunction.F(obs.Stress.X, pars), form);
                    }
                    // Weibull case: cumulative hazard is (x / F)^form, so theta + t^form·denum =
                    // risk[i] is solved for t. Only these two distributions compute bounds here.
                    t[i + 1] = Math.Pow((risk[i] - theta) / denum, 1.0 / form);
                }
            }

            //Вычисляем Vn
            double[] expected = new double[k];
            // Each interval is expected to hold Hr / k of the hazard, the same share that was used
            // to place its bound.
            for (int i = 0; i < k; i++)
                expected[i] = Hr / k;
            double[] observed = new double[k];
            int counter = 0;
            // Only complete observations in (t[i], t[i + 1]] are counted; a censored observation
            // in the interval moves the scan on without adding to the count.
            for (int i = 0; i < k; ++i)
            {
                observed[i] = 0;
                while (counter < n && Sample[counter].Value > t[i] && Sample[counter].Value <= t[i + 1])
                {
                    if (Sample[counter].Type == ObservationType.Complete)
                    {
                        observed[i] = observed[i] + 1.0;
                    }
                    counter++;
                }
            }
            double pearsonSum = 0;
            // This Pearson-type sum divides by the observed counts, not the expected ones.
            for (int i = 0; i < k; ++i)
                pearsonSum += ((observed[i] - expected[i]) * (observed[i] - expected[i]) / observed[i]);

            //Вычисляем вектор y
            Matrix Y = new Matrix(k, 1);
            for (int i = 0; i < k; ++i)
                Y[i, 0] = (observed[i] - expected[i]) / Math.Sqrt(n);

            //Вычисляем матрицу lambda
            Matrix lambda = new Matrix(k, k);
            for (int i = 0; i < k; ++i)
                lambda[i, i] = observed[i] / n;
            // lambda is replaced by its inverse, so every later product with lambda, in both a and
            // B, uses the inverse diagonal.
            lambda = lambda.Inverted();

            //Вычисляем матрицу A
            Matrix A = new Matrix(minSize, k);
            // A[i, j] averages over n the ratio dh / h for complete observations in interval j,
            // with respect to parameter z + i.
            for (int i = 0; i < minSize; ++i)
            {
                for (int j = 0; j < k; ++j)
                {
                    double sum = 0;
                    for (int l = 0; l < n; ++l)
                    {
                        ObservationWithCovariate obs = Sample[l];
                        if (obs.Value > t[j] && obs.Value <= t[j + 1])
                        {
                            Covariate covariate = new Covariate(obs.Stress.Value, obs.Stress.X);
                            int state = 0;
                            if (obs.Type == ObservationType.Complete)
                                state = 1;
                            sum += ((state * dh(z + i, obs.Value, covariate)) /
                                     h(obs.Value, covariate));
                        }
                    }
                    A[i, j] = sum / n;
                }
            }
            //Вычисляем вектор a
            Matrix a = A * lambda * Y;

            // C averages dh_i·dh_j / h² over all complete observations, without splitting by
            // interval.
            Matrix C = new Matrix(minSize, minSize);
            for (int i = 0; i < minSize; ++i)
            {
                for (int j = 0; j < minSize; ++j)
                {
                    double sum = 0;
                    for (int l = 0; l < n; ++l)
                    {
                        ObservationWithCovariate var = Sample[l];
                        Covariate covariate = new Covariate(var.Stress.Value, var.Stress.X);
                        int state = 0;
                        if (var.Type == ObservationType.Complete)
                            state = 1;
                        sum += ((state * dh(z + i, var.Value, covariate) * dh(z + j, var.Value, covariate)) /
                                 (h(var.Value, covariate) * h(var.Value, covariate)));
                    }
                    C[i, j] = sum / n;
                }
            }

            //Вычисляем матрицу B
            // Row and column estimatedCount are removed from B before inversion, then the inverse
            // is placed back with that row and column left zero.
            Matrix B = C - A * lambda * A.Transposed();
            //Delete r-z line
            Matrix tilB = new Matrix(minSize - 1, minSize - 1);
            // Index estimatedCount is the one dropped: indices below it keep their place and those
            // above move down by one, and the padding below reverses this.
            for (int i = 0; i < estimatedCount; ++i)
            {
                for (int j = 0; j < estimatedCount; ++j)
                    tilB[i, j] = B[i, j];
                for (int j = estimatedCount + 1; j < minSize; ++j)
                    tilB[i, j - 1] = B[i, j];
            }
            for (int i = estimatedCount + 1; i < minSize; ++i)
            {
                for (int j = 0; j < estimatedCount; ++j)
                    tilB[i - 1, j] = B[i, j];
                for (int j = estimatedCount + 1; j < minSize; ++j)
                    tilB[i - 1, j - 1] = B[i, j];
            }
            //Invert
            tilB = tilB.Inverted();
            Matrix rightB = new Matrix(minSize, minSize);
            for (int i = 0; i < estimatedCount; ++i)
            {
                for (int j = 0; j < estimatedCount; ++j)
                    rightB[i, j] = tilB[i, j];
                for (int j = estimatedCount + 1; j < minSize; ++j)
                    rightB[i, j] = tilB[i, j - 1];
            }
            for (int i = estimatedCount + 1; i < minSize; ++i)
            {
                for (int j = 0; j < estimatedCount; ++j)
                    rightB[i, j] = tilB[i - 1, j];
                for (int j = estimatedCount + 1; j < minSize; ++j)
                    rightB[i, j] = tilB[i - 1, j - 1];
            }



            // The statistic is the Pearson-type sum plus the quadratic form aᵀ·B⁻·a, where B⁻ is
            // the padded inverse.
            Matrix AB = a.Transposed() * rightB * a;
            return pearsonSum + AB[0, 0];
        }

        /// <summary>
        /// Возвращает функцию распределения предельных статистик остатков
        /// </summary>
        public override RVContinuous ResidualsLimitingDistribution()
        {
            // Shift 0 and Scale 1 give the same baseline in which S evaluates the resource values
            // that ResidualSample produces.
            RVContinuous rv = (RVContinuous)Rvariate.Clone();
            rv[ParameterType.Shift] = 0;
            rv[ParameterType.Scale] = 1;
            return rv;
        }

        #endregion

        public override string ParametersToString(string separator = ", ")
        {
            // The variate part is requested for ParameterType.Form; when it comes back null or
            // empty, no leading separator is written.
            string pars = Rvariate.ParametersToString(ParameterType.Form, separator);
            if (string.IsNullOrEmpty(pars))
            {
                return RegressParametersToString(separator);
            }
            return string.Format("{0}{1}{2}", pars, separator, RegressParametersToString(separator));
        }

        #endregion

        #region Logic

        /// <summary>
        /// Log-likelihood over the model's Sample and its gradient, evaluated by writing the
        /// candidate vector into the model.
        /// </summary>
        private class AftLikelihoodFunction : OptimizableFunction
        {
            public override double Function(Vector beta)
            { 
                // ApplyParameters writes beta into the model itself, so the model keeps the last
                // evaluated vector after this returns.
                Model.ApplyParameters(beta);

                double logLikelihood = 0;
                for (int i = 0; i < Model.Sample.Size; ++i)
                {
                    ObservationWithCovariate o = Model.Sample[i];
                    // Complete observations add ln f and every other type adds ln S; a
                    // non-positive value subtracts BigValue instead, which keeps the sum finite.
                    if (o.Type == ObservationType.Complete)
                    {
                        double density = Model.f(o);
                        if (density > 0)
                            logLikelihood += Math.Log(density);
                        else logLikelihood -= Constants.BigValue;
                    }
                    else
                    {
                        double survival = Model.S(o);
                        if (survival > 0)
                            logLikelihood += Math.Log(survival);
                        else logLikelihood -= Constants.BigValue;
                    }
                }
                return logLikelihood;
            }

            /// <summary>
            /// Gradient entry uses d ln f = f′ / f and d ln S = S′ / S, with number indexed as in
            /// df and dS; a non-positive density or survival subtracts BigValue instead of a
            /// derivative.
            /// </summary>
            public override double dFunction(Vector beta, int number)
            {
                Model.ApplyParameters(beta);

                double derivative = 0;
                for (int i = 0; i < Model.Sample.Size; ++i)
                {
                    ObservationWithCovariate o = Model.Sample[i];
                    if (o.Type == ObservationType.Complete)
                    {
                        double density = Model.f(o);
                        if (density > 0)
                            derivative += Model.df(number, o) / density;
                        else derivative -= Constants.BigValue;
                    }
                    else
                    {
                        double survival = Model.S(o);
                        if (survival > 0)
                            derivative += Model.dS(number, o) / survival;
                        else derivative -= Constants.BigValue;
                    }
                }
                return derivative;
            }

            /// <summary>
            /// Set by the MAft constructor; Function and dFunction read it without a null check.
            /// </summary>
            public MAft Model;
        }

        #endregion
    }
}
