/*
 * Evaluates the Cox partial log-likelihood of the owning model's sample, and its partial
 * derivatives, for a trial parameter vector through the OptimizableFunction overrides. Each
 * complete observation adds log F at its covariates minus log of the sum of F over its risk set:
 * every observation whose time is at or above its own, censored ones included. Censored
 * observations only ever enter risk sets.
 */
using System;
using Brarevan.LinearAlgebra;
using Brarevan.Core.Models;
using Brarevan.Optimization;

namespace Brarevan.Core.Models
{
    #region Semiparametric

    /// <summary>
    /// Semiparamtric Cox lilelihood function and its derivative
    /// </summary>
    public partial class MSemiparametricCox
    {
        private class SemiparametricCoxLikelihoodFunction : OptimizableFunction
        {
            /// <summary>
            /// Must be set before either method runs; the outer constructor assigns it.
            /// </summary>
            public MSemiparametricCox Model;

            public override double Function(Vector beta)
            {
                double result = 0, riskSum, covariate;
                foreach (ObservationWithCovariate obs in Model.Sample)
                {
                    if (obs.Type == ObservationType.Complete)
                    {
                        riskSum = 0;
                        foreach (ObservationWithCovariate obs2 in Model.Sample)
                        {
                            if (obs2.Value >= obs.Value)
                                riskSum += Model.CovariateFunction.F(obs2.Stresses[0].X, beta);
                        }
                        covariate = Model.CovariateFunction.F(obs.Stresses[0].X, beta);
                        // A non-positive F or risk sum would leave the log undefined, so a large
                        // penalty is subtracted instead. Example: F = 2 with a risk sum of 5 adds
                        // log(0.4), about -0.92.
                        if (covariate > 0 && riskSum > 0)
                            result += System.Math.Log(covariate / riskSum);
                        else
                            result -= Constants.BigValue;
                    }
                }
                // A total of zero or more is returned as -BigValue.
                return (result < 0) ? result : (-Constants.BigValue);
            }

            public override double dFunction(Vector beta, int number)
            {
                double result = 0;
                double dRiskSum,  riskSum, dCovariate, covariate;

                foreach (ObservationWithCovariate obs1 in Model.Sample)
                {
                        dRiskSum = 0;
                        riskSum = 0;
                        foreach (ObservationWithCovariate obs2 in Model.Sample)
                        {
                            if (obs2.Value >= obs1.Value)
                            {
                                dRiskSum += Model.CovariateFunction.dF(number, obs2.Stresses[0].X, beta);
                                riskSum += Model.CovariateFunction.F(obs2.Stresses[0].X, beta);
                            }
                        }
                        dCovariate = Model.CovariateFunction.dF(number, obs1.Stresses[0].X, beta);
                        covariate = Model.CovariateFunction.F(obs1.Stresses[0].X, beta);
                        // Risk sums are built for every observation, but only complete ones add
                        // dF/F minus dRiskSum/riskSum, the derivative of the same log term with
                        // respect to parameter number.
                        if (obs1.Type == ObservationType.Complete)
                            if (covariate > 0 && riskSum > 0)
                                result += dCovariate / covariate - dRiskSum / riskSum;
                            else
                                result -= Constants.BigValue;
                }
                return result;
            }
        }
        #endregion
    }
}
