using System;
using System.Collections.Generic;
using System.Linq;
using Brarevan.Optimization;
using Brarevan.LinearAlgebra;
using Brarevan.SpecialFunctionsWrapper;
using Brarevan.Core.SpecialVariates;
using Brarevan.Core.CovariateFunctions;
using Brarevan.Core.ContinuousVariates;
using Brarevan.Core.NonparametricMethods;
using Brarevan.Core.Attributes;
using Brarevan.RandomGeneratorWrapper;

namespace Brarevan.Core.Models
{
    /// <summary>
    /// Класс полупараметрических моделей ускоренной наработки
    /// </summary>
    [StatsObject("NameSemiparamtricAft", "Images/Models/MSemiparametricAft.gif")]
    [CovariateFunctions("NameLogLinWithoutFreeTerm")]
    public sealed class MSemiparametricAft : SemiparametricModel
    {
        /// <summary>
        /// Objective for the accelerated-life model: the Euclidean norm of the score vector, so a
        /// fitted beta is one that drives it towards zero.
        /// </summary>
        private class SemiparametricAftLikelihoodFunction : OptimizableFunction
        {
            public MSemiparametricAft Model;

            public override double Function(Vector beta)
            {
                // Square() is treated as the sum of squares, so the result is minus the length of
                // the score vector: every estimation maximises it, which drives the score to zero.
                return -Math.Sqrt(Score(beta, null).Square());
            }

            /// <summary>
            /// The score vector at beta; each complete observation's term is also added to terms
            /// when it is given.
            /// </summary>
            public Vector Score(Vector beta, List<Vector> terms)
            {
                // Covariate length is taken from the first stress of the first group; every stress
                // in the plan is assumed to have the same vector size.
                int gamma_length = Model.Plan.Groups[0].Stresses[0].X.Size;
                Vector resOfDerivatives = new Vector(gamma_length);
                // The branch is chosen by group 0 only, so all groups must share the same kind of
                // load (step or constant).
                if (Model.Plan.Groups[0].StressNumber > 1)//ступенчатая нагрузка
                    foreach (ObservationWithCovariate obs in Model.Sample)
                    {
                        Vector meanCovariate = new Vector(gamma_length);
                        // tau is the observation's modified time in the step-load scale; each
                        // other object is compared at the raw time that maps back to tau in its
                        // own group.
                        double tau = Model.FSmallI(obs.GroupNumber, obs.Value, beta);
                        int d = 0;
                        foreach (ObservationWithCovariate obs_k in Model.Sample)
                        {
                            double x = Model.InverseStepFunction(obs_k.GroupNumber, tau, beta);
                            if (obs_k.Value > x)
                            {
                                d++;
                                int j = 0;
                                // Finds the load step active at time x; x lies past the last
                                // step's start when it is reached in that step.
                                while (j < Model.Plan.Groups[obs_k.GroupNumber].StressNumber && Model.Plan.Groups[obs_k.GroupNumber].Stresses[j].Value < x)
                                    j++;
                                // Step back one place so j indexes the last step that began before
                                // x, or stays 0 if x precedes every step.
                                if (j > 0) j--;
                                for (int k = 0; k < gamma_length; k++)
                                    meanCovariate[k] += Model.Plan.Groups[obs_k.GroupNumber].Stresses[j].X[k];
                            }
                        }
                        // When no object is at risk (d is 0), meanCovariate stays zero instead of
                        // dividing by zero.
                        for (int k = 0; k < gamma_length; k++)
                            if (d != 0)
                                meanCovariate[k] = meanCovariate[k] / d;
                        int i = 0;
                        // Same step search for the observation itself: i ends on the step in force
                        // at its failure time.
                        while (i < Model.Plan.Groups[obs.GroupNumber].StressNumber && Model.Plan.Groups[obs.GroupNumber].Stresses[i].Value < obs.Value)
                            i++;
                        if (i > 0)
                            i--;
                        // Only complete observations add to the score; censored ones count only in
                        // the at-risk sets.
                        for (int k = 0; k < gamma_length; k++)
                            if (obs.Type == ObservationType.Complete)
                            {
                                resOfDerivatives[k] += Model.Plan.Groups[obs.GroupNumber].Stresses[i].X[k] - meanCovariate[k];
                            }
                        if (terms != null && obs.Type == ObservationType.Complete)
                            terms.Add(Model.Plan.Groups[obs.GroupNumber].Stresses[i].X - meanCovariate);
                    }
                else//постоянная нагрузка
                    foreach (ObservationWithCovariate obs in Model.Sample)
                    {
                        Vector meanCovariate = new Vector(gamma_length);
                        // u is the time rescaled by the covariate function, e.g. value 10 with F
                        // equal to 2 gives u = 5.
                        double u = obs.Value / Model.CovariateFunction.F(Model.Plan.Groups[obs.GroupNumber].Stresses[0].X, beta);
                        int d = 0;
                        foreach (ObservationWithCovariate obs_k in Model.Sample)
                        {
                            double x = Math.Log(obs_k.Value / Model.CovariateFunction.F(Model.Plan.Groups[obs_k.GroupNumber].Stresses[0].X, beta));
                            // Comparing on the log scale is the same as comparing obs_k.Value / F
                            // against u when F is positive.
                            if (x >= Math.Log(u))
                            {
                                d++;
                                for (int k = 0; k < gamma_length; k++)
                                    meanCovariate[k] += Model.Plan.Groups[obs_k.GroupNumber].Stresses[0].X[k];
                            }
                        }
                        // d is at least 1: x is computed as log(u) is, so the observation is in its
                        // own risk set (log a - log b may differ from log(a/b) and leave d at 0).
                        for (int k = 0; k < gamma_length; k++) meanCovariate[k] = meanCovariate[k] / d;
                        for (int k = 0; k < gamma_length; k++)
                            if (obs.Type == ObservationType.Complete)
                            {
                                resOfDerivatives[k] += Model.Plan.Groups[obs.GroupNumber].Stresses[0].X[k] - meanCovariate[k];
                            }
                        if (terms != null && obs.Type == ObservationType.Complete)
                            terms.Add(Model.Plan.Groups[obs.GroupNumber].Stresses[0].X - meanCovariate);
                    }
                return resOfDerivatives;
            }
        }

        public MSemiparametricAft(Sample<ObservationWithCovariate> sample, ICovariateFunction covariateFunction,int parametersCount)
            : base(sample, covariateFunction, parametersCount)
        {
            LikelihoodFunction = new SemiparametricAftLikelihoodFunction() { Model = this };
            Name = Properties.Resources.NameSemiparamtricAft;
        }


        /// <summary>
        /// Product-limit survival estimate, multiplying 1 - 1/n over each complete failure whose
        /// modified time is not later than that of obs.
        /// </summary>
        public override double S(ObservationWithCovariate obs)
        {
            double S_result = 1;
            Vector beta = ParametersToVector();
            if (Plan.Groups[0].StressNumber > 1)//ступенчатая нагрузка
            {
                // Modified time from stepped loads, used as the scale for every comparison below.
                double t1 = FSmall(obs,beta);//модифицированная наработка объекта
                foreach (ObservationWithCovariate secondStatistic in Sample)//находим вторую вариационную статистику
                {
                    double t2 = FSmallI(secondStatistic.GroupNumber,secondStatistic.Value,beta);
                    if (secondStatistic.Type == ObservationType.Complete && t2 <= t1)//для полной выборки
                    {
                        double atRisk = 0;
                        foreach (ObservationWithCovariate thirdStatistic in Sample)//числитель произведения - количество объектов с модифицированной наработкой начиная с secondStatistic
                        {
                            double t3 = FSmallI(thirdStatistic.GroupNumber,thirdStatistic.Value , beta);
                            if (t3 >= t2)//больше или равно предыдущей рассматренной второй статистике
                                atRisk++;
                        }
                        // The count includes secondStatistic itself, so it is at least 1 and one
                        // at-risk object gives a factor of 0.
                        if (atRisk != 0)
                            S_result *= 1.0 - 1.0 / atRisk;
                    }
                }
            }
            else//постоянная нагрузка
                foreach (ObservationWithCovariate secondStatistic in Sample)//находим вторую вариационную статистику
                {
                    // Under constant load the covariate difference rescales the other object's
                    // time into obs's time scale.
                    double z_m = CovariateFunction.F(secondStatistic.Plan.Groups[secondStatistic.GroupNumber].Stresses[0].X - obs.Plan.Groups[obs.GroupNumber].Stresses[0].X,beta);
                    if (secondStatistic.Type == ObservationType.Complete && secondStatistic.Value <= obs.Value*z_m)//для полной выборки
                    {
                        double atRisk = 0;
                        foreach (ObservationWithCovariate thirdStatistic in Sample)//числитель произведения - количество объектов с модифицированной наработкой начиная с secondStatistic
                        {
                            if (thirdStatistic.Value >= secondStatistic.Value * CovariateFunction.F(thirdStatistic.Plan.Groups[thirdStatistic.GroupNumber].Stresses[0].X - secondStatistic.Plan.Groups[secondStatistic.GroupNumber].Stresses[0].X,beta))//больше или равно предыдущей рассматренной второй статистике
                                atRisk++;
                        }
                        if (atRisk != 0)
                            S_result *= 1.0 - 1.0 / atRisk;
                    }
                }
            return S_result;
        }

        /// <summary>
        /// Cox-Snell residuals: the Nelson-Aalen cumulative hazard of the modified times (the
        /// times S compares) at each modified time, with the observation's type kept. Under the
        /// model they follow ResidualsLimitingDistribution.
        /// </summary>
        public override Sample<Observation> ResidualSample()
        {
            Vector beta = ParametersToVector();
            var modified = new Sample<Observation>();
            foreach (ObservationWithCovariate obs in Sample)
            {
                double u = Plan.Groups[0].StressNumber > 1 ? FSmall(obs, beta)
                    : obs.Value / CovariateFunction.F(Plan.Groups[obs.GroupNumber].Stresses[0].X, beta);
                modified.AddObservation(new Observation(u, obs.Type));
            }

            var hazard = new NelsonAalen(modified);
            var residual = new Sample<Observation>();
            foreach (var obs in modified)
            {
                residual.AddObservation(new Observation(hazard.NonParametricEstimation(obs.Value), obs.Type));
            }
            return residual;
        }
        /// <summary>
        /// One simulated value for each observation of the sample, in its group, drawn by
        /// inverting the estimated survival function.
        /// </summary>
        public override Sample<ObservationWithCovariate> CreateSample()
        {
            var result = new Sample<ObservationWithCovariate>();
            foreach (ObservationWithCovariate obs in Sample)
                result.AddObservation(new ObservationWithCovariate(SInv(Generator.Rnd(), obs.Stresses[0]), Plan, obs.GroupNumber));
            return result;
        }

        /// <summary>
        /// countObs[g] simulated values in group g of the plan, in group order.
        /// </summary>
        public override Sample<ObservationWithCovariate> CreateSample(int[] countObs)
        {
            var result = new Sample<ObservationWithCovariate>();
            for (int g = 0; g < Plan.GroupsNumber; g++)
                for (int i = 0; i < countObs[g]; i++)
                    result.AddObservation(new ObservationWithCovariate(SInv(Generator.Rnd(), Plan.Groups[g].Stresses[0]), Plan, g));
            return result;
        }

        /// <summary>
        /// Модифицированная наработка к моменту t: сумма по ступеням нагрузки группы, начавшимся к моменту t, времени в ступени, деленного на ковариатную функцию
        /// </summary>
        /// <param type="int" name="numgroup">Номер группы плана</param>
        /// <param type="double" name="t">Момент времени</param>
        /// <param type="Vector" name="beta">Вектор параметров</param>
        /// <returns>Сумма по ступеням нагрузки</returns>
        public double FSmallI(int numgroup, double t, Vector beta)
        {
            // Each step that began at or before t adds the time spent in it, up to t or to the next
            // step's start, divided by its F: steps from 0 and 10 with F equal to 2 and 5 give 7 at
            // t = 20.
            double FSmallI_result = 0;

            for (int i = 0; i < Plan.Groups[numgroup].StressNumber; i++)
            {
                if (t >= Plan.Groups[numgroup].Stresses[i].Value)
                    FSmallI_result += (Math.Min(t, i + 1 < Plan.Groups[numgroup].StressNumber ? Plan.Groups[numgroup].Stresses[i + 1].Value : t) -
                                       Plan.Groups[numgroup].Stresses[i].Value) / (CovariateFunction.F(Plan.Groups[numgroup].Stresses[i].X, beta));
            }
            return FSmallI_result;
        }

        /// <summary>
        /// Модифицированная наработка объекта: сумма по ступеням нагрузки, начавшимся к моменту наблюдения, времени в ступени, деленного на ковариатную функцию
        /// </summary>
        /// <param type="ObservationWithCovariate" name="obs">Объект выборки</param>
        /// <param type="Vector" name="beta">Вектор параметров</param>
        /// <returns>Сумма по ступеням нагрузки</returns>
        public double FSmall(ObservationWithCovariate obs, Vector beta)
        {
            double FSmall_result = 0;

            for (int i = 0; i < obs.Plan.Groups[obs.GroupNumber].StressNumber; i++)
            {
                // Same sum as FSmallI, but step values come from obs.Plan while the covariates
                // come from the model's Plan.
                if (obs.Value >= obs.Plan.Groups[obs.GroupNumber].Stresses[i].Value)
                    FSmall_result += (Math.Min(obs.Value, i + 1 < obs.Plan.Groups[obs.GroupNumber].StressNumber ? obs.Plan.Groups[obs.GroupNumber].Stresses[i + 1].Value : obs.Value) -
                                      obs.Plan.Groups[obs.GroupNumber].Stresses[i].Value) / (CovariateFunction.F(Plan.Groups[obs.GroupNumber].Stresses[i].X, beta));
            }
            return FSmall_result;
        }

        /// <summary>
        /// Находим обратную модифицированную наработку из ступенчатой регрессионной функции
        /// </summary>
        /// <param type="double" name="u">Эквивалентное возраст</param>
        /// <param type="Vector" name="beta">Вектор параметров</param>
        /// <returns>Обратную модифицированную наработку</returns>
        public double InverseStepFunction(int numgroup, double u, Vector beta)
        {
           
            for (int i = 0; i < Plan.Groups[numgroup].StressNumber; i++)
            {
                double value = FSmallI(numgroup, Plan.Groups[numgroup].Stresses[i].Value, beta);
                // An exact match returns the start of that step with no interpolation.
                if (u == value)
                    return Plan.Groups[numgroup].Stresses[i].Value;
                if (u < value)
                {
                    if (i != 0)
                    {
                        // Slope between the two step starts, e.g. values 1 and 3 at times 10 and
                        // 20 give slope 0.2.
                        double b_ = (value - FSmallI(numgroup, Plan.Groups[numgroup].Stresses[i - 1].Value, beta)) / (Plan.Groups[numgroup].Stresses[i].Value - Plan.Groups[numgroup].Stresses[i - 1].Value);
                        double a_ = value - Plan.Groups[numgroup].Stresses[i].Value * b_;
                        return (u - a_) / b_;
                    }
                    // A value below the first step's cumulative value maps to time 0.
                    return 0;
                }
            }
            // Beyond the last step's start the time runs on in that step at the rate of its F.
            return Plan.Groups[numgroup].Stresses[Plan.Groups[numgroup].StressNumber - 1].Value +
                   (u - FSmallI(numgroup, Plan.Groups[numgroup].Stresses[Plan.Groups[numgroup].StressNumber - 1].Value, beta)) *
                   CovariateFunction.F(Plan.Groups[numgroup].Stresses[Plan.Groups[numgroup].StressNumber - 1].X, beta);

        }
        public double Gof()
        {
            Vector Y_bar = new Vector(Plan.Groups[0].Stresses[0].X.Size);
            double sum_statistic = 0;

            for (int i = 0; i < Plan.GroupsNumber; i++)
            {
                for (int j = 0; j < Plan.Groups[0].Stresses[0].X.Size; j++)
                {
                    Y_bar[j] = 0;
                }
            }

            return sum_statistic;
        }

        /// <summary>
        /// Information of the estimating equation U(β) = 0: AᵀV⁻¹A, with A the Jacobian of the score
        /// by central differences and V the sum of the outer products of its terms, so that its
        /// inverse is the sandwich covariance A⁻¹VA⁻ᵀ of the estimate. The score is a step function
        /// of β, so the step is of the order of the estimate's spread, 1/√n.
        /// </summary>
        public override Matrix FisherMatrix()
        {
            var score = (SemiparametricAftLikelihoodFunction)LikelihoodFunction;
            Vector p = ParametersToVector();
            double h = 1 / Math.Sqrt(Sample.Size);
            Matrix a = new Matrix(p.Size, p.Size), v = new Matrix(p.Size, p.Size);
            var terms = new List<Vector>();
            score.Score(p, terms);
            foreach (Vector t in terms)
                v = v + (t & t);
            for (int j = 0; j < p.Size; j++)
            {
                Vector q1 = new Vector(p), q2 = new Vector(p);
                q1[j] += h;
                q2[j] -= h;
                Vector d = (score.Score(q1, null) - score.Score(q2, null)) * (0.5 / h);
                for (int i = 0; i < p.Size; i++)
                    a[i, j] = d[i];
            }
            return a.Transposed() * v.Inverted() * a;
        }

        public override double H(ObservationWithCovariate obs)
        {
            return -Math.Log(S(obs));
        }

        /// <summary>
        /// Under constant load the time t at which S(t) = alpha: the product-limit estimate of the
        /// modified times T/F(X) falls to alpha at some modified time u, and t = u·F(X).
        /// </summary>
        public override double SInv(double alpha, Covariate covariate)
        {
            Vector beta = ParametersToVector();
            var modified = Sample.Select(o => new { U = o.Value / CovariateFunction.F(o.Stresses[0].X, beta), o.Type })
                .OrderBy(o => o.U).ToList();
            double s = 1, u = modified[modified.Count - 1].U;
            for (int i = 0; i < modified.Count; i++)
            {
                if (modified[i].Type != ObservationType.Complete) continue;
                s *= 1.0 - 1.0 / (modified.Count - i);
                if (s <= alpha)
                {
                    u = modified[i].U;
                    break;
                }
            }
            return u * CovariateFunction.F(covariate.X, beta);
        }

        public override RVContinuous ResidualsLimitingDistribution()
        {
            return new RVExponential(0, 1);
        }
    }
}
