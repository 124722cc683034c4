using System;
using System.Linq;
using Brarevan.Optimization;
using Brarevan.LinearAlgebra;
using Brarevan.Core.CovariateFunctions;
using Brarevan.Core.ContinuousVariates;
using Brarevan.Core.Attributes;
using Brarevan.RandomGeneratorWrapper;

namespace Brarevan.Core.Models
{
    /// <summary>
    /// Класс моделей Кокса-Олл по эмпирической функции выживаемости
    /// </summary>
    [StatsObject("NameGPH2", "Images/Models/MSemiparametricGPH2.gif")]
    [CovariateFunctions("NameLogWithoutFreeTermExtended")]
    public sealed class MSemiparametricGPH2 : SemiparametricModel
    {
        /// <summary>
        /// Objective and its derivatives for the model; parameters beyond beta.Size are the gamma
        /// components.
        /// </summary>
        private class MSemiparametricGPH2LikelihoodFuncction : OptimizableFunction
        {
            public MSemiparametricGPH2 Model;

            public override double Function(Vector beta)
            {
                beta = Model.Split(beta);
                double result = 0;
                // Sorts the shared sample in place; RiskEstimateAtMometmT needs ascending values
                // for its early exit.
                Model.Sample.Sort();
                foreach (ObservationWithCovariate obs in Model.Sample)
                {
                    double riskSum = 0;
                    if (obs.Type != ObservationType.Complete)
                        continue;
                    // Every object at risk is weighed by F at the cumulative risk at obs's time.
                    Model.covFunc.A = Model.RiskEstimateAtMometmT(beta, Model.covFunc.Gamma, obs.Value);
                    foreach (ObservationWithCovariate obs_j in Model.Sample)
                    {
                        if (obs_j.Value >= obs.Value)
                        {
                            riskSum += Model.covFunc.F(obs_j.Stresses[0].X, beta);
                        }
                    }
                    result += Math.Log(Model.covFunc.F(obs.Stresses[0].X, beta)) - Math.Log(riskSum);
                }
                return result;
            }

            public override double dFunction(Vector beta, int number)
            {
                double result = 0;
                Model.Sample.Sort();
                foreach (ObservationWithCovariate obs_i in Model.Sample)
                {
                    if (obs_i.Type == ObservationType.Complete)
                    {
                        double omegaSum = 0;
                        double riskSum = 0;
                        double omega;
                        foreach (ObservationWithCovariate obs_j in Model.Sample)
                        {
                            // The objects at risk at obs_i's time, each weighed at the cumulative
                            // risk at that time, as in Function.
                            if (obs_j.Value >= obs_i.Value)
                            {
                                double A = Model.RiskEstimateAtMometmT(beta, Model.covFunc.Gamma, obs_i.Value);
                                double expOfXBeta = Math.Exp(beta * obs_j.Stresses[0].X);
                                double gammaX = Model.covFunc.Gamma * obs_j.Stresses[0].X;
                                // Indices below beta.Size differentiate by beta; higher ones by
                                // gamma[number - beta.Size].
                                if (number < beta.Size)
                                {
                                    omega = Model.OmegaBeta(beta, number, obs_j.Stresses[0].X, obs_i.Value);
                                }
                                else
                                {
                                    omega = Model.OmegaGamma(beta, number - beta.Size, obs_j.Stresses[0].X, obs_i.Value);
                                }
                                omegaSum += omega * expOfXBeta * Math.Pow(1.0 - gammaX * expOfXBeta * A, -1.0 - 1.0 / gammaX);
                                riskSum += expOfXBeta * Math.Pow(1.0 - gammaX * expOfXBeta * A, -1.0 - 1.0 / gammaX);
                            }
                        }
                        if (number < beta.Size)
                        {
                            omega = Model.OmegaBeta(beta, number, obs_i.Stresses[0].X, obs_i.Value);
                        }
                        else
                        {
                            omega = Model.OmegaGamma(beta, number - beta.Size, obs_i.Stresses[0].X, obs_i.Value);
                        }
                        result += omega - omegaSum / riskSum;
                    }
                }
                return result;
            }
        }

        private CFLogWithoutFreeTermExtended covFunc;

        public MSemiparametricGPH2(Sample<ObservationWithCovariate> sample, CFLogWithoutFreeTermExtended covariateFunction,int parametersCount)
            : base(sample, covariateFunction, parametersCount)
        {
            covFunc = new CFLogWithoutFreeTermExtended();
            covFunc.Gamma = covariateFunction.Gamma;
            covFunc.A = covariateFunction.A;
            LikelihoodFunction = new MSemiparametricGPH2LikelihoodFuncction() { Model = this };
            Name = Properties.Resources.NameGPH2;
            // Parameters beyond the covariates' size are the gamma components (as in dFunction);
            // they start from the covariate function's Gamma, else from -1, since gamma·x = 0 is
            // singular.
            int size = sample.Size > 0 ? sample[0].Stresses[0].X.Size : parametersCount;
            for (int i = size; i < parametersCount; i++)
                RegressParameters[i].Value = covariateFunction.Gamma != null ? covariateFunction.Gamma[i - size] : -1;
        }

        /// <summary>
        /// The beta part of the parameters; components beyond the covariates' size are the gamma
        /// components and become covFunc.Gamma. Without them covFunc keeps the given Gamma.
        /// </summary>
        private Vector Split(Vector parameters)
        {
            int size = Sample[0].Stresses[0].X.Size;
            if (parameters.Size == size)
                return parameters;
            Vector beta = new Vector(size);
            covFunc.Gamma = new Vector(parameters.Size - size);
            for (int i = 0; i < parameters.Size; i++)
                if (i < size) beta[i] = parameters[i];
                else covFunc.Gamma[i - size] = parameters[i];
            return beta;
        }

        /// <summary>
        /// H(t|x) = (1 - g·e^(x·beta)·A(t))^(-1/g) - 1 with g = gamma·x and A the baseline estimate
        /// (RiskEstimateAtMometmT), the cumulative hazard whose intensity is covFunc.F times the
        /// baseline's. Sample must be sorted.
        /// </summary>
        private double CumulativeHazard(Vector x, double t, Vector beta)
        {
            double g = covFunc.Gamma * x;
            double b = 1 - g * Math.Exp(beta * x) * RiskEstimateAtMometmT(beta, covFunc.Gamma, t);
            // For g > 0 the hazard is infinite once b reaches 0.
            return b > 0 ? Math.Pow(b, -1 / g) - 1 : double.PositiveInfinity;
        }

        /// <summary>
        /// The time at which S(t|x) = alpha: H(t|x) = -ln(alpha) solved for the baseline A, then A
        /// inverted by linear interpolation between (0, 0) and the baseline at the complete times,
        /// and on the line through (0, 0) and its last point beyond them.
        /// </summary>
        private double Time(double alpha, Vector x, Vector beta, double[] times, double[] a)
        {
            double g = covFunc.Gamma * x;
            double target = (1 - Math.Pow(1 - Math.Log(alpha), -g)) / (g * Math.Exp(beta * x));
            int i = 0;
            while (i < times.Length - 1 && a[i] < target)
                i++;
            double t0 = i > 0 ? times[i - 1] : 0, a0 = i > 0 ? a[i - 1] : 0;
            if (target > a[i])
                return times[i] * target / a[i];
            return t0 + (times[i] - t0) * (target - a0) / (a[i] - a0);
        }

        /// <summary>
        /// Complete times of the sample, ascending, and the baseline estimate at each at the
        /// model's parameters; returns beta.
        /// </summary>
        private Vector Baseline(out double[] times, out double[] a)
        {
            Vector beta = Split(ParametersToVector());
            Sample.Sort();
            times = Sample.Where(o => o.Type == ObservationType.Complete).Select(o => o.Value).Distinct().ToArray();
            a = times.Select(t => RiskEstimateAtMometmT(beta, covFunc.Gamma, t)).ToArray();
            return beta;
        }



        public double OmegaBeta(Vector beta, int number, Vector x, double t)
        {
            double expOfXBeta = Math.Exp(beta * x);
            double A = RiskEstimateAtMometmT(beta, covFunc.Gamma, t);
            return x[number] * (1.0 + expOfXBeta * A) / (1.0 - covFunc.Gamma * x * expOfXBeta * A);
        }
        public double OmegaGamma(Vector beta, int number, Vector x, double t)
        {
            double expOfXBeta = Math.Exp(beta * x);
            double A = RiskEstimateAtMometmT(beta, covFunc.Gamma, t);
            double gammaX = covFunc.Gamma * x;
            return x[number] * Math.Log(1.0 - gammaX * expOfXBeta * A) / (gammaX * gammaX) + (1.0 + 1.0 / gammaX) * (x[number] * expOfXBeta * A) / (1.0 - expOfXBeta * A * gammaX);
        }

        /// <summary>
        /// Sum of absolute partial derivatives over 2·beta.Size parameters, so gamma must have the
        /// same length as beta.
        /// </summary>
        public double SumModDiffLikelihood(Vector beta)
        {
            double result = 0;
            for (int i = 0; i < 2 * beta.Size; i++)
            {
                result += Math.Abs(LikelihoodFunction.dFunction(beta, i));
            }
            return result;
        }

        /// <summary>
        /// Вычисление гамма^1 регрессионной поправки оценки интегрированной функции интенсивности для
        /// границы (t )включительно
        /// </summary>
        /// <param type="Vector" name="beta">вектор параметров</param>
        /// <param type="Vector" name="gamma">вектор гамма^1 регрессионных поправок</param>
        /// <param type="double" name="t">граница, исследуемая на включительность</param>
        /// <returns>гамма регрессионная поправка</returns>
        public double RiskEstimateAtMometmT(Vector beta, Vector gamma, double t)
        {
            double result = 0;
            double sum;
            // Works on a copy of gamma so the shared covFunc is left unchanged.
            CFLogWithoutFreeTermExtended cff = new CFLogWithoutFreeTermExtended();
            cff.Gamma = new Vector(gamma.Size);
            for (int i = 0; i < gamma.Size; i++)
                cff.Gamma[i] = gamma[i];

            // Depends on Sample being sorted ascending: the loop stops at the first value above t.
            for (int i = 0; i < Sample.Size && Sample[i].Value <= t; i++)
            {
                // The baseline steps at failures only.
                if (Sample[i].Type != ObservationType.Complete)
                    continue;
                sum = 0;
                // Each increment uses the running estimate as A, so the terms must be built in
                // time order.
                cff.A = result;
                foreach (ObservationWithCovariate obs in Sample)
                {
                    if (obs.Value >= Sample[i].Value)
                    {
                        sum += cff.F(obs.Stresses[0].X, beta);
                    }
                }
                // Assumes some object is at risk; sum is never zero because Sample[i] is always
                // included.
                result += 1.0 / sum;
            }
            return result;
        }

        /// <summary>
        /// One simulated value for each observation of the sample, in its group.
        /// </summary>
        public override Sample<ObservationWithCovariate> CreateSample()
        {
            double[] times, a;
            Vector beta = Baseline(out times, out a);
            var result = new Sample<ObservationWithCovariate>();
            foreach (ObservationWithCovariate obs in Sample)
                result.AddObservation(new ObservationWithCovariate(Time(Generator.Rnd(), obs.Stresses[0].X, beta, times, a), Plan, obs.GroupNumber));
            return result;
        }

        /// <summary>
        /// Cox-Snell residuals H(t_i|x_i), with the observation's type kept.
        /// </summary>
        public override Sample<Observation> ResidualSample()
        {
            Vector beta = Split(ParametersToVector());
            Sample.Sort();
            var residual = new Sample<Observation>();
            for (int i = 0; i < Sample.Size; i++)
                residual.AddObservation(new Observation(CumulativeHazard(Sample[i].Stresses[0].X, Sample[i].Value, beta), Sample[i].Type));
            return residual;
        }

        /// <summary>
        /// countObs[g] simulated values in group g of the plan, in group order.
        /// </summary>
        public override Sample<ObservationWithCovariate> CreateSample(int[] countObs)
        {
            double[] times, a;
            Vector beta = Baseline(out times, out a);
            var result = new Sample<ObservationWithCovariate>();
            for (int g = 0; g < Plan.GroupsNumber; g++)
                for (int i = 0; i < countObs[g]; i++)
                    result.AddObservation(new ObservationWithCovariate(Time(Generator.Rnd(), Plan.Groups[g].Stresses[0].X, beta, times, a), Plan, g));
            return result;
        }

        /// <summary>
        /// Observed information: minus the second derivatives of the log-likelihood, by central
        /// differences at the current parameters.
        /// </summary>
        public override Matrix FisherMatrix()
        {
            Vector p = ParametersToVector();
            const double h = 1e-3;
            Func<int, double, int, double, double> f = (i, di, j, dj) =>
            {
                Vector q = new Vector(p);
                q[i] += di;
                q[j] += dj;
                return LikelihoodFunction.Function(q);
            };
            Matrix fisher = new Matrix(p.Size, p.Size);
            for (int i = 0; i < p.Size; i++)
                for (int j = i; j < p.Size; j++)
                    fisher[i, j] = fisher[j, i] = -(f(i, h, j, h) - f(i, h, j, -h) - f(i, -h, j, h) + f(i, -h, j, -h)) / (4 * h * h);
            Split(p);
            return fisher;
        }

        /// <summary>
        /// Накопленная функция интенсивности
        /// </summary>
        /// <param type="ObservationWithCovariate" name="obs">Объект выборки</param>
        /// <returns>Накопленная функция интенсивности</returns>
        public override double H(ObservationWithCovariate obs)
        {
            Vector beta = Split(ParametersToVector());
            Sample.Sort();
            return CumulativeHazard(obs.Stresses[0].X, obs.Value, beta);
        }

        /// <summary>
        /// Функция выживаемости
        /// </summary>
        /// <param type="ObservationWithCovariate" name="obs">Объект выборки</param>
        /// <returns>Функция выживаемости</returns>
        public override double S(ObservationWithCovariate obs)
        {
            return Math.Exp(-H(obs));
        }

        /// <summary>
        /// Обратная эмпирическая функция выживаемости
        /// </summary>
        /// <param type="double" name="alpha">уровень значимости</param>
        /// <param type="Covariate" name="covariate">Стресс исследуемого объекта</param>
        /// <returns>наработка объекта в момент отказа</returns>
        public override double SInv(double alpha, Covariate covariate)
        {
            double[] times, a;
            Vector beta = Baseline(out times, out a);
            return Time(alpha, covariate.X, beta, times, a);
        }

        public override RVContinuous ResidualsLimitingDistribution()
        {
            return new RVExponential(0, 1);
        }
    }
}
