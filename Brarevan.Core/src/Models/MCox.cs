/*
 * Implements a parametric Cox proportional-hazards model. An observation's cumulative hazard is
 * F(x, β)·H0(t), where F is the covariate function applied to its first stress vector and H0 comes
 * from the baseline variate Rvariate, so S(t|x) = S0(t)^F. The nested likelihood class evaluates
 * the log-likelihood and its gradient by writing trial vectors into the model through
 * ApplyParameters. FisherMatrix returns the observed information at the current parameters.
 * Sampling, censored-value imputation and SInv all invert S0 through Rvariate.SInv, and
 * CalculateObservationValue retries the inversion while its result is not finite.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brarevan.Core.Attributes;
using Brarevan.Core.ContinuousVariates;
using Brarevan.Core.Properties;
using Brarevan.LinearAlgebra;
using Brarevan.Optimization;
using Brarevan.RandomGeneratorWrapper;

namespace Brarevan.Core.Models
{
    /// <summary>
    /// Cox model
    /// </summary>
    [StatsObject("NameCox", "Images/Models/MCox.gif")]
    [CovariateFunctions(new[] { "NameLogLinWithoutFreeTerm", "NameLinWithoutFreeTerm", "NameLogWithoutFreeTerm" })]
    public sealed class MCox : ParametricModel
    {
        #region .ctor

        // The likelihood object keeps a reference back to this model and reads Sample,
        // CovariateFunction and Rvariate from it on every evaluation.
        public MCox(Sample<ObservationWithCovariate> sample, ICovariateFunction covariateFunction,
                RVContinuous rvariate, int parametersCount) : base(sample, covariateFunction, rvariate, parametersCount)
        {
            LikelihoodFunction = new CoxLikelihoodFunction { Model = this };
            Name = Resources.NameCox;
        }

        #endregion

        #region Properties

        // Lists the baseline parameters except Shift, in dictionary enumeration order, followed by
        // the regression coefficients.
        public override List<Parameter> ParametersList
        {
            get
            {
                return
                    Rvariate.Parameters.Where(p => p.Key != ParameterType.Shift).Select(p => p.Value).Concat(
                        RegressParameters).ToList();
            }
        }

        #endregion

        #region Interface Implementation

        // Simulates one value per existing observation, keeping its group. Because S(t|x) =
        // S0(t)^F, a uniform draw u maps to t = S0⁻¹(u^(1/F)). Example: u = 0.25 and F = 2 give
        // baseline survival 0.5, so t is the baseline median.
        public override Sample<ObservationWithCovariate> CreateSample()
        {
            var x = RegressParametersToVector();

            var retSample = new Sample<ObservationWithCovariate>();
            foreach (var obs in Sample)
            {
                double value = CalculateObservationValue(() =>
                                                             {
                                                                 double alpha = Math.Pow(Generator.Rnd(),
                                                                                         1 /
                                                                                         CovariateFunction.F(obs.Stresses[0].X, x));
                                                                 return Rvariate.SInv(alpha);
                                                             });
                retSample.AddObservation(new ObservationWithCovariate(value, Plan, obs.GroupNumber));
            }

            return retSample;
        }

        // countObs[g] is the number of observations to create in group g, and the array needs at
        // least Plan.GroupsNumber entries. Placeholders with value 0 are added group by group,
        // then each receives a simulated value from its group's first stress.
        public override Sample<ObservationWithCovariate> CreateSample(int[] countObs)
        {
            var x = RegressParametersToVector();

            var retSample = new Sample<ObservationWithCovariate>();
            int numTotal = 0;

            for (int g = 0; g < Plan.GroupsNumber; g++)
                numTotal += countObs[g];

            for (int i = 0; i < countObs[0]; i++) retSample.AddObservation(new ObservationWithCovariate(0, Plan, 0));
            for (int g = 0; g < Plan.GroupsNumber - 1; g++)
            {
                // Runs countObs[g + 1] times, adding that many observations of group g + 1.
                for (int i = countObs[g]; i < countObs[g + 1] + countObs[g]; i++)
                    retSample.AddObservation(new ObservationWithCovariate(0, Plan, g + 1));
            }

            // numTotal counts every placeholder, so g walks the whole new sample in insertion
            // order.
            for (int g = 0; g < numTotal; g++)
            {
                double alpha = Math.Pow(Generator.Rnd(), 1 / CovariateFunction.F(retSample[g].Stresses[0].X, x));
                retSample[g].Value = Rvariate.SInv(alpha);
            }

            return retSample;
        }

        // Computes Cox–Snell residuals F·H0(t) and keeps each observation's type. Under the model
        // these are unit exponential, which is what ResidualsLimitingDistribution returns.
        public override Sample<Observation> ResidualSample()
        {
            var x = RegressParametersToVector();

            var retSample = new Sample<Observation>();
            double index;
            foreach (var obs in Sample)
            {
                index = CovariateFunction.F(obs.Stresses[0].X, x);
                retSample.AddObservation(new Observation(index * Rvariate.H(obs.Value), obs.Type));
            }

            return retSample;
        }

        // Only right-censored observations are replaced, each by a draw beyond its censoring time;
        // all other values are copied unchanged.
        public override Sample<ObservationWithCovariate> CensoredToCompleteRandom()
        {
            var x = RegressParametersToVector();

            var retSample = new Sample<ObservationWithCovariate>();
            foreach (var obs in Sample)
            {
                double value = obs.Value;
                if (obs.Type == ObservationType.RightCensored)
                {
                    value = CalculateObservationValue(() =>
                                                          {
                                                              // target is uniform on (0, S(c|x)), so the drawn
                                                              // time survives past the censoring time c. Raising
                                                              // target to 1/F turns it into a baseline survival
                                                              // level for Rvariate.SInv.
                                                              double target = S(obs) * Generator.Rnd();
                                                              double alpha = Math.Pow(target,
                                                                                      1 /
                                                                                      CovariateFunction.F(obs.Stresses[0].X, x));
                                                              return Rvariate.SInv(alpha);
                                                          });
                }
                retSample.AddObservation(new ObservationWithCovariate(value, Plan, obs.GroupNumber));
            }

            return retSample;
        }

        public override SemiparametricModel ParametricToSemiparametric(Sample<ObservationWithCovariate> sample)
        {
            return new MSemiparametricCox(sample, CovariateFunction,
                                                                        RegressParametersToVector().Size);
        }

        // Builds the observed information, the negative Hessian of Σcomplete log(F·h0) − Σ F·H0.
        // Baseline parameters occupy the first Rvariate.Dimension rows and columns, and regression
        // coefficients follow.
        public override Matrix FisherMatrix()
        {
            var x = RegressParametersToVector();
            var inf = new Matrix(ParametersToVector().Size, ParametersToVector().Size);
            for (int i = 0; i < ParametersToVector().Size; i++)
            {
                if (i < Rvariate.Dimension)
                {
                    // A non-regular baseline parameter gets a unit row and column, with zeros
                    // elsewhere, which separates it from the rest of the matrix.
                    if (!Parameters[i].IsRegular)
                    {
                        for (int j = 0; j < ParametersToVector().Size; j++)
                        {
                            if (i == j)
                                inf[i, j] = 1;
                            else
                                inf[i, j] = 0;
                        }
                    }
                    else
                    {
                        for (int j = 0; j < ParametersToVector().Size; j++)
                        {
                            if (j < Rvariate.Dimension)
                            {
                                if (!Parameters[j].IsRegular)
                                {
                                    if (i == j)
                                        inf[i, j] = 1;
                                    else
                                        inf[i, j] = 0;
                                }
                                else
                                {
                                    // The index is cast directly to ParameterType, so baseline
                                    // position i must equal that type's numeric value.
                                    var par1 = (ParameterType) i;
                                    var par2 = (ParameterType) j;

                                    foreach (ObservationWithCovariate obs in Sample)
                                    {
                                        inf[i, j] += CovariateFunction.F(obs.Stresses[0].X, x)*
                                                     Rvariate.ddH(par1, par2, obs.Value);
                                        if (obs.Type == ObservationType.Complete)
                                        {
                                            double h = Rvariate.h(obs.Value);
                                            // A non-positive baseline hazard has no logarithm, so
                                            // BigValue is subtracted instead, matching the penalty
                                            // in the likelihood.
                                            if (h > 0)
                                            {
                                                inf[i, j] += -(Rvariate.ddh(par1, par2, obs.Value)/h -
                                                             Rvariate.dh(par1, obs.Value)*Rvariate.dh(par2, obs.Value)/
                                                             (h*h));
                                            }
                                            else inf[i, j] += -Constants.BigValue;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Mixed entry ∂H0/∂θ·∂F/∂β. The log terms contribute nothing here
                                // because log h0 and log F separate.
                                var par = (ParameterType) i;
                                foreach (ObservationWithCovariate obs in Sample)
                                {
                                    inf[i, j] += Rvariate.dH(par, obs.Value) *
                                                 CovariateFunction.dF(j - Rvariate.Dimension, obs.Stresses[0].X, x);
                                }
                            }
                        }
                    }
                }
                else
                {
                    for (int j = 0; j < ParametersToVector().Size; j++)
                    {
                        if (j < Rvariate.Dimension)
                        {
                            if (!Parameters[j].IsRegular)
                            {
                                inf[i, j] = 0;
                            }
                            else
                            {
                                var par2 = (ParameterType) j;
                                foreach (ObservationWithCovariate obs in Sample)
                                {
                                    inf[i, j] += Rvariate.dH(par2, obs.Value) *
                                                 CovariateFunction.dF(i - Rvariate.Dimension, obs.Stresses[0].X, x);
                                }
                            }
                        }
                        else
                        {
                            // The regression block is H0·∂²F plus, for complete observations,
                            // −(F·∂²F − ∂F·∂F)/F², which is the negative second derivative of log
                            // F.
                            foreach (ObservationWithCovariate obs in Sample)
                            {
                                Vector stress = obs.Stresses[0].X;
                                double ddF = CovariateFunction.ddF(i - Rvariate.Dimension, j - Rvariate.Dimension,
                                                                   stress,
                                                                   x);
                                inf[i, j] += Rvariate.H(obs.Value) * ddF;
                                if (obs.Type == ObservationType.Complete)
                                {
                                    double index = CovariateFunction.F(stress, x);
                                    if (index > 0)
                                    {
                                        inf[i, j] += -(index * ddF -
                                                     CovariateFunction.dF(i - Rvariate.Dimension, stress, x) *
                                                     CovariateFunction.dF(j - Rvariate.Dimension, stress, x))/
                                                     (index * index);
                                    }
                                    else
                                        inf[i, j] += -Constants.BigValue;
                                }
                            }
                        }
                    }
                }
            }

            return inf;
        }

        public override double H(ObservationWithCovariate obs)
        {
            var x = RegressParametersToVector();
            return CovariateFunction.F(obs.Stresses[0].X, x) * Rvariate.H(obs.Value);
        }

        public override double S(ObservationWithCovariate obs)
        {
            return Math.Exp(-H(obs));
        }

        public override double h(ObservationWithCovariate obs)
        {
            var x = RegressParametersToVector();
            return CovariateFunction.F(obs.Stresses[0].X, x) * Rvariate.h(obs.Value);
        }

        // Computes the density as h·S; h and S each rebuild the regression vector.
        public override double f(ObservationWithCovariate obs)
        {
            return h(obs)*S(obs);
        }

        // Returns the time at which S(t|covariate) = alpha, using alpha^(1/F) as the baseline
        // survival level. Example: alpha 0.25 and F 2 give level 0.5. The lambda draws nothing
        // random, so a non-finite result repeats on every retry.
        public override double SInv(double alpha, Covariate covariate)
        {
            var beta = RegressParametersToVector();
            return CalculateObservationValue(() =>
                                                         {
                                                             double baselineSurvival = Math.Pow(alpha,
                                                                                    1 /
                                                                                    CovariateFunction.F(
                                                                                        covariate.X, beta));
                                                             return Rvariate.SInv(baselineSurvival);
                                                         });
        }

        // Calls function until it returns a finite number, up to 100 calls, and throws
        // OverflowException once the 100th call has been made. Retrying helps only when function
        // draws new random numbers.
        private static double CalculateObservationValue(Func<double> function)
        {
            double value;
            int count = 0;
            do
            {
                value = function.Invoke();
                count++;
            } while ((double.IsNaN(value) || double.IsInfinity(value)) && count < 100);

            if (count == 100)
            {
                throw new OverflowException(
                    "Не удается смоделировать корректное значение наблюдения");
            }

            return value;
        }

        #endregion

        #region base override

        public override RVContinuous ResidualsLimitingDistribution()
        {
            return new RVExponential(0, 1);
        }

        // X0 is null before the first call, so isFirstCall must be taken before the base call
        // fills X0. Only then, and only when the baseline scale is estimated, is index 1 of the
        // start point set to the sample maximum.
        public override void ParametersToOptimizableVariables<T>(Optimizator optimizator, Sample<T> sample)
        {
            if (optimizator == null)
                throw new ArgumentNullException("optimizator");
            if (sample == null)
                throw new ArgumentNullException("sample");

            bool isFirstCall = optimizator.X0 == null;

            base.ParametersToOptimizableVariables(optimizator, sample);

            if (isFirstCall && Rvariate.Parameters[ParameterType.Scale].IsEstimated)
            {
                optimizator.X0[1] = sample.Max;
            }
        }

        #endregion

        #region Nested type: CoxLikelihoodFunction

        // Computes the log-likelihood as an OptimizableFunction. Each evaluation writes its
        // argument into the model through ApplyParameters, so afterwards the model holds the last
        // vector evaluated.
        private sealed class CoxLikelihoodFunction : OptimizableFunction
        {
            public MCox Model;
            public override double Function(Vector beta)
            {
                Model.ApplyParameters(beta);
                var x = Model.RegressParametersToVector();

                // Sums log(F·h0) over complete observations and subtracts F·H0 for every
                // observation, including censored ones. Example: one complete observation with F =
                // 2, h0 = 0.5 and H0 = 0.3 gives log 1 − 0.6 = −0.6.
                double f = 0;
                foreach (var obs in Model.Sample)
                {
                    double index = Model.CovariateFunction.F(obs.Stresses[0].X, x);

                    if (obs.Type == ObservationType.Complete)
                    {
                        double h = Model.Rvariate.h(obs.Value);

                        // A non-positive F or h0 has no logarithm, so a large penalty steers the
                        // optimizer away from such points.
                        if (index > 0 && h > 0)
                            f += Math.Log(index * h);
                        else
                            f -= Constants.BigValue;
                    }
                    double Hf = Model.Rvariate.H(obs.Value);
                    f -= index * Hf;
                }
                return f;
            }

            public override double dFunction(Vector beta, int number)
            {
                Model.ApplyParameters(beta);
                var x = Model.RegressParametersToVector();

                double f = 0;
                // Indices below Rvariate.Dimension are baseline parameters, cast to ParameterType.
                // Their gradient is Σcomplete ∂h0/h0 − Σ F·∂H0.
                if (number < Model.Rvariate.Dimension)
                {
                    var par = (ParameterType)number;
                    foreach (var obs in Model.Sample)
                    {
                        if (obs.Type == ObservationType.Complete)
                        {
                            double h = Model.Rvariate.h(obs.Value);
                            if (h > 0)
                                f += Model.Rvariate.dh(par, obs.Value) / h;
                            else
                                f += -Constants.BigValue;
                        }
                        f += -Model.CovariateFunction.F(obs.Stresses[0].X, x) * Model.Rvariate.dH(par, obs.Value);
                    }
                }
                else
                {
                    // For regression coefficient number − Rvariate.Dimension, the term −∂F·H0 is
                    // added for every observation, censored or not.
                    foreach (var obs in Model.Sample)
                    {
                        // The complete-observation term is (log F)' = dF/F for the coefficient.
                        double dCovariate = Model.CovariateFunction.dF(number - Model.Rvariate.Dimension, obs.Stresses[0].X, x);
                        if (obs.Type == ObservationType.Complete)
                        {
                            double covariate = Model.CovariateFunction.F(obs.Stresses[0].X, x);
                            if (covariate > 0)
                                f += dCovariate / covariate;
                            else
                                f += -Constants.BigValue;
                        }
                        f += -dCovariate * Model.Rvariate.H(obs.Value);
                    }
                }
                return f;
            }
        }
        #endregion
    }
}
