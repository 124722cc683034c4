using System;
using Brarevan.Optimization;
using Brarevan.LinearAlgebra;
using Brarevan.Core.CovariateFunctions;

namespace Brarevan.Core.Models
{
    /// <summary>
    /// Класс моделей Кокса-Олл по эмпирической функции выживаемости
    /// </summary>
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
                double result = 0;
                // Sorts the shared sample in place; RiskEstimateAtMometmT needs ascending values
                // for its early exit.
                Model.Sample.Sort();
                foreach (ObservationWithCovariate obs in Model.Sample)
                {
                    double sum_2 = 0;
                    foreach (ObservationWithCovariate obs_j in Model.Sample)
                    {
                        if (obs_j.Value >= obs.Value)
                        {
                            double sum_1 = Model.RiskEstimateAtMometmT(beta, Model.covFunc.Gamma, obs_j.Value);
                            // Sets the shared covFunc's A before every F call, so F reads the
                            // cumulative risk at obs_j's time.
                            Model.covFunc.A = sum_1;
                            sum_2 += Model.covFunc.F(obs_j.Stresses[0].X, beta);
                        }
                    }
                    if (obs.Type == ObservationType.Complete)
                    {
                        double sum_1 = Model.RiskEstimateAtMometmT(beta, Model.covFunc.Gamma, obs.Value);
                        result += beta * obs.Stresses[0].X + (1.0 + 1.0 / (Model.covFunc.Gamma * obs.Stresses[0].X)) * Math.Log(1.0 - Model.covFunc.Gamma * obs.Stresses[0].X * sum_1) - Math.Log(sum_2);
                    }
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
                        double sum_1 = 0;
                        double sum_2 = 0;
                        double omega;
                        foreach (ObservationWithCovariate obs_j in Model.Sample)
                        {
                            if (obs_j.Type == ObservationType.Complete)
                            {
                                double A = Model.RiskEstimateAtMometmT(beta, Model.covFunc.Gamma, obs_j.Value);
                                double expOfXBeta = Math.Exp(beta * obs_j.Stresses[0].X);
                                double gammaX = Model.covFunc.Gamma * obs_j.Stresses[0].X;
                                // Indices below beta.Size differentiate by beta; higher ones by
                                // gamma[number - beta.Size].
                                if (number < beta.Size)
                                {
                                    omega = Model.OmegaBeta(beta, number, obs_j.Stresses[0].X, obs_j.Value);
                                }
                                else
                                {
                                    omega = Model.OmegaGamma(beta, number - beta.Size, obs_j.Stresses[0].X, obs_j.Value);
                                }
                                sum_1 += omega * expOfXBeta * Math.Pow(1.0 - gammaX * expOfXBeta * A, -1.0 - 1.0 / gammaX);
                                sum_2 += expOfXBeta * Math.Pow(1.0 - gammaX * expOfXBeta * A, -1.0 - 1.0 / gammaX);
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
                        result += omega - sum_1 / sum_2;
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
        }



        public double OmegaBeta(Vector beta, int number, Vector x, double t)
        {
            double expOfXBeta = Math.Exp(beta * x);
            double A = RiskEstimateAtMometmT(beta, covFunc.Gamma, t);
            double result = x[number] * (1.0 + expOfXBeta * A) / (1.0 - covFunc.Gamma * x * expOfXBeta * A);
            return result;
        }
        public double OmegaGamma(Vector beta, int number, Vector x, double t)
        {
            double expOfXBeta = Math.Exp(beta * x);
            double A = RiskEstimateAtMometmT(beta, covFunc.Gamma, t);
            double gammaX = covFunc.Gamma * x;
            double result = x[number] * Math.Log(1.0 - gammaX * expOfXBeta * A) / (gammaX * gammaX) + (1.0 + 1.0 / gammaX) * (x[number] * expOfXBeta * A) / (1.0 - expOfXBeta * A * gammaX);
            return result;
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
                sum = 0;
                // Each increment uses the running estimate as A, so the terms must be built in
                // time order.
                cff.A = result;
                double tmpF;
                foreach (ObservationWithCovariate obs in Sample)
                {
                    if (obs.Value >= Sample[i].Value)
                    {
                        tmpF = cff.F(obs.Stresses[0].X, beta);
                        sum += cff.F(obs.Stresses[0].X, beta);
                    }
                }
                // Assumes some object is at risk; sum is never zero because Sample[i] is always
                // included.
                result += 1.0 / sum;
            }
            return result;
        }

        public override Sample<ObservationWithCovariate> CreateSample()
        {
            throw new NotImplementedException();
        }
        public override Sample<Observation> ResidualSample()
        {
            throw new NotImplementedException();
        }
        public override Sample<ObservationWithCovariate> CreateSample(int[] countObs)
        {
            throw new NotImplementedException();
        }

        public override Matrix FisherMatrix()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Эмпирическая функция интенсивности
        /// </summary>
        /// <param type="ObservationWithCovariate" name="obs">Объект выборки</param>
        /// <returns>Эмпирическая функция интенсивности</returns>
        public override double H(ObservationWithCovariate obs)
        {
            throw new NotImplementedException();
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
            throw new NotImplementedException();
        }

        public override RVContinuous ResidualsLimitingDistribution()
        {
            throw new NotImplementedException();
        }
    }
}
