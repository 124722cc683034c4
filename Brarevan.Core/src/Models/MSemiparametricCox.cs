/*
 * Fits and uses a semiparametric Cox model in which a parametric covariate function F(x, β) scales
 * a baseline cumulative hazard that is estimated from the sample itself. NonparametricEstimateH
 * adds, for each complete observation up to a given time, one over the sum of F across its risk
 * set. That estimate feeds the residuals, the point hazard H and S, the quantile SInv and both
 * CreateSample overloads. These last three turn a target cumulative-hazard level into a time by
 * inverting the estimate over the failure times with linear interpolation. FisherMatrix and the
 * Schoenfeld residuals reuse the likelihood's risk-set sums.
 */
using System;
using System.Linq;
using Brarevan.LinearAlgebra;
using Brarevan.Optimization;
using Brarevan.RandomGeneratorWrapper;
using Brarevan.Core.ContinuousVariates;
using Brarevan.Core.HomogeneityTests;
using Brarevan.Core.Attributes;

namespace Brarevan.Core.Models
{
    [StatsObject("NameSemiparamtricCox", "Images/Models/MSemiparametricCox.gif")]
    [CovariateFunctions("NameLogLinWithoutFreeTerm", "NameLinWithoutFreeTerm", "NameLogWithoutFreeTerm")]
    public sealed partial class MSemiparametricCox : SemiparametricModel
    {
        #region ParametricModel inheritance

        /// <summary>
        /// Links the partial likelihood to this instance, so optimization runs against this sample
        /// and covariate function.
        /// </summary>
        public MSemiparametricCox(Sample<ObservationWithCovariate> sample, ICovariateFunction covariateFunction, int parametersCount)
            : base(sample, covariateFunction, parametersCount)
        {
            LikelihoodFunction = new SemiparametricCoxLikelihoodFunction() { Model = this };
            Name = Properties.Resources.NameSemiparamtricCox;
        }

        /// <summary>
        /// Baseline cumulative hazard at every sample time, in sample order, with each
        /// observation's type. Example with F equal to 1 everywhere and times 1 (complete), 2
        /// (censored), 3 (complete): the risk set at 1 holds three observations and the one at 3
        /// holds one, so the values are 1/3, 1/3 and 1/3 + 1 = 4/3.
        /// </summary>
        private Sample<Observation> NonparametricEstimateH()
        {
			Vector parameters = ParametersToVector();
            Sample<Observation> result = new Sample<Observation>();

            double hazard, riskSum;
            foreach(ObservationWithCovariate obs in Sample)
            {
                hazard = 0;
                foreach(ObservationWithCovariate obs2 in Sample)
                {
                    riskSum = 0;
                    // Only failures at or before the current time add a jump; each risk sum is
                    // rebuilt from scratch, so the work grows with the cube of the sample size.
                    if(obs2.Value <= obs.Value && (obs2.Type == ObservationType.Complete))
                    {
                        foreach (ObservationWithCovariate obs1 in Sample)
                        {
                            if (obs1.Value >= obs2.Value)
                                riskSum += this.CovariateFunction.F(obs1.Stresses[0].X, parameters);
                        }
                        // The risk set always contains obs2 itself, so riskSum > 0 whenever F is
                        // positive.
                        hazard += 1 / riskSum;
                    }
                }
                result.AddObservation(new Observation(hazard, obs.Type));
            }
            return result;
        }

		/// <summary>
		/// Always calculate for stress profile 0
		/// </summary>
        public override Sample<Observation> ResidualSample()
        {
			// Residual i is F(x)·H(t) and pairs index i of the estimate with index i of the
			// sample, so both must be in the same order.
			Vector parameters = ParametersToVector();
            Sample<Observation> residual = new Sample<Observation>();
            Sample<Observation> H = NonparametricEstimateH();

			for (int i = 0; i < this.Sample.Size; i++)
			{
				ObservationWithCovariate obs = this.Sample[i];
				double covariate = this.CovariateFunction.F(obs.Stresses[0].X, parameters);
				residual.AddObservation(new Observation(covariate * H[i].Value, obs.Type));
			}

            return residual;
        }

		/// <summary>
		/// Residual sample Shoenfeld
		/// </summary>
		/// <param name="k">Index of stess (k in 0..n)</param>
        public Sample<Observation> ResidualSchoenfeld(int k)
        {
			// k indexes into the X vector of stress profile 0. Example: a risk set with covariate
			// values 1 and 3 and F values 1 and 3 has a weighted mean of (1 + 9)/4 = 2.5.
			Vector parameters = ParametersToVector();
			Sample<Observation> result = new Sample<Observation>();
			
			double weightedSum, riskSum, covariate;
			
			// Find X for k row
			foreach (ObservationWithCovariate obs in Sample)
			{
				weightedSum = 0;
				riskSum = 0;
				foreach (ObservationWithCovariate obs2 in Sample)
				{
					if (obs2.Value >= obs.Value)
					{
						covariate = this.CovariateFunction.F(obs2.Stresses[0].X, parameters);
						weightedSum += obs2.Stresses[0].X[k] * covariate;
						riskSum += covariate;
					}
				}
				// Covariate k minus its F-weighted mean over the risk set, the observations with
				// time >= this one, censored or not, as in the partial likelihood.
				result.AddObservation(new Observation(obs.Stresses[0].X[k] - weightedSum / riskSum, obs.Type));
			}
			return result;
        }

		/// <summary>
		/// Draws one new time per sample observation, keeping its group number and the model's
		/// plan.
		/// </summary>
		public override Sample<ObservationWithCovariate> CreateSample()
		{
			Vector parameters = ParametersToVector();
			Sample<ObservationWithCovariate> result = new Sample<ObservationWithCovariate>();
			Sample<Observation> H = NonparametricEstimateH();

			// Sort sample for easier comprosion with H
			this.Sample.Sort();
			// The estimate was computed before the sorts, and the index pairing below relies on
			// the two sorts placing each observation and its own hazard value at the same
			// position.
			H.Sort();
			// H1 holds the estimate only at failure times, as knots of a piecewise-linear inverse.
			// It stays index-aligned with failures, and the reads at index 0 need at least one
			// complete observation.
			Sample<Observation> H1 = new Sample<Observation>();
			Sample<ObservationWithCovariate> failures = new Sample<ObservationWithCovariate>();
			int i;
			// Remove Censored obs
			for (i = 0; i < this.Sample.Size; i++)
			{
				if (this.Sample[i].Type == ObservationType.Complete)
				{
					H1.AddObservation(H[i]);
					failures.AddObservation(this.Sample[i]);
				}
			}

			double z, time;
			int j;
			// z divides minus the log of the random draw by F at the observation's covariates,
			// giving the baseline level to invert; SInv applies the same mapping to alpha.
			foreach (ObservationWithCovariate curObs in this.Sample)
			{
				// Generate value from exponential distribution
				z = -System.Math.Log(Generator.Rnd()) / this.CovariateFunction.F(curObs.Stresses[0].X, parameters);

				// Below the first knot the time scales linearly from zero; between knots it is
				// interpolated. Example: knots 0.5 and 1.2 at times 3 and 7 with z = 0.85 give 3 +
				// 4·0.35/0.7 = 5, and z = 0.25 gives 0.25·3/0.5 = 1.5.
				time = 0;
				// Because H - step function we do not need to make interpollation
				if (z < H1[0].Value)
					time = z * failures[0].Value / H1[0].Value;
				else
					if (z >= H1[H1.Size - 1].Value)
						time = failures[failures.Size - 1].Value + (z - H1[H1.Size - 1].Value) * failures[failures.Size - 1].Value;
					else
					{
						for (j = 0; j < H1.Size - 1; j++)
							if (z >= H1[j].Value && z < H1[j + 1].Value)
								//linear interpollation
								time = failures[j].Value + (failures[j + 1].Value - failures[j].Value) * (z - H1[j].Value) / (H1[j + 1].Value - H1[j].Value);
					}
				// Add obs
				result.AddObservation(new ObservationWithCovariate(time, this.Plan, curObs.GroupNumber));
			}
			return result;
		}

		/// <summary>
		/// Creates placeholders for group 0 and then for the later groups, each taking stresses
		/// from the plan and its group number. It then fills every value by the same inversion as
		/// the other overload.
		/// </summary>
		public override Sample<ObservationWithCovariate> CreateSample(int[] countObs)
		{
			Vector parameters = ParametersToVector();
			Sample<ObservationWithCovariate> result = new Sample<ObservationWithCovariate>();

			for (int i = 0; i < countObs[0]; i++)
				result.AddObservation(new ObservationWithCovariate(0, this.Plan, 0));

			// Other groups
			int beginObs = 0;
			for (int i = 0; i < this.Plan.GroupsNumber - 1; i++)
			{
				// Group i+1 takes the next countObs[i+1] places, after beginObs + countObs[i]
				// earlier ones; countObs must have at least GroupsNumber entries. The values are
				// drawn below, with the covariates of these places.
				for (int j = countObs[i]; j < countObs[i + 1] + countObs[i]; j++)
					result.AddObservation(new ObservationWithCovariate(0, this.Plan, i + 1));

                beginObs += countObs[i];
			}

			Sample<Observation> H = NonparametricEstimateH();

			// Sort sample for easier comprosion with H
			this.Sample.Sort();
			H.Sort();
			Sample<Observation> H1 = new Sample<Observation>();
			Sample<ObservationWithCovariate> failures = new Sample<ObservationWithCovariate>();
			int g;
			// Remove Censored obs
			for (g = 0; g < this.Sample.Size; g++)
			{
				if (this.Sample[g].Type == ObservationType.Complete)
				{
					H1.AddObservation(H[g]);
					failures.AddObservation(this.Sample[g]);
				}
			}

			// Times are written into the placeholders in place, so their groups are kept.
			for (g = 0; g < result.Size; g++)
			{
				ObservationWithCovariate curObs = result[g];
				// Generate value from exponential distribution
				double z = -System.Math.Log(Generator.Rnd()) / this.CovariateFunction.F(curObs.Stresses[0].X, parameters);

				double time = 0;
				// Because H - step function we do not need to make interpollation
				if (z < H1[0].Value)
					time = z * failures[0].Value / H1[0].Value;
				else
					if (z >= H1[H1.Size - 1].Value)
						time = failures[failures.Size - 1].Value + (z - H1[H1.Size - 1].Value) * failures[failures.Size - 1].Value;
					else
					{
						for (int j = 0; j < H1.Size - 1; j++)
							if (z >= H1[j].Value && z < H1[j + 1].Value)
								//linear interpollation
								time = failures[j].Value + (failures[j + 1].Value - failures[j].Value) * (z - H1[j].Value) / (H1[j + 1].Value - H1[j].Value);
					}
				// Add obs
				result[g].Value = time;
			}
			return result;
		}

        /// <summary>
        /// Observed information is the negative second derivative of the log partial likelihood for
        /// each parameter pair, summed over complete observations. Each failure adds (dFᵢ·dFⱼ −
        /// F·ddFᵢⱼ)/F² at its own covariates, minus the same form built from the risk-set sums.
        /// </summary>
        public override Matrix FisherMatrix()
        {
            Vector parameters = ParametersToVector();
            Matrix fisher = new Matrix(parameters.Size, parameters.Size);
            for (int index = 0; index < parameters.Size; index++)
            {
                // Only the upper triangle is computed; each entry is mirrored, since the matrix is
                // symmetric.
                for (int index1 = index; index1 < parameters.Size; index1++)
                {
                    double sum = 0;
                    foreach (ObservationWithCovariate obs in this.Sample)
                    {
                        if (obs.Type == ObservationType.Complete)
                        {
                            double dRiskSum = 0;
                            double dRiskSum1 = 0;
                            double riskSum = 0;
                            double ddRiskSum = 0;

                            foreach (ObservationWithCovariate obs1 in this.Sample)
                            {
                                if (obs1.Value >= obs.Value)
                                {
                                    Vector X = obs1.Stresses[0].X;
                                    dRiskSum += CovariateFunction.dF(index, X, parameters);
                                    dRiskSum1 += CovariateFunction.dF(index1, X, parameters);
                                    riskSum += CovariateFunction.F(X, parameters);
                                    ddRiskSum += CovariateFunction.ddF(index, index1, X, parameters);
                                }
                            }
                            double covariate = CovariateFunction.F(obs.Stresses[0].X, parameters);
                            sum += (CovariateFunction.dF(index, obs.Stresses[0].X, parameters) * CovariateFunction.dF(index1, obs.Stresses[0].X, parameters)
                                - covariate * CovariateFunction.ddF(index, index1, obs.Stresses[0].X, parameters))
                                / (covariate * covariate) - (dRiskSum * dRiskSum1 - riskSum * ddRiskSum) / (riskSum * riskSum);
                        }
                    }
                    fisher[index, index1] = sum;
                    fisher[index1, index] = sum;
                }
            }
            return fisher;
        }

        /// <summary>
        /// Rebuilds the baseline estimate up to obs's time on every call, then scales it by F at
        /// obs.Stress.X.
        /// </summary>
        public override double H(ObservationWithCovariate obs)
        {
            Vector parameters = ParametersToVector();
            double hazard = 0;
            foreach(ObservationWithCovariate obs2 in Sample)
            {
                double riskSum = 0;
                if(obs2.Value <= obs.Value && (obs2.Type == ObservationType.Complete))
                {
                    foreach(ObservationWithCovariate obs3 in Sample)
                    {
                        if(obs3.Value >= obs2.Value)
                            riskSum += this.CovariateFunction.F(obs3.Stresses[0].X, parameters);
                    }
                    hazard += 1 / riskSum;
                }
            }
            return this.CovariateFunction.F(obs.Stress.X, parameters) * hazard; 
        }

        /// <summary>
        /// Goes from 1 at H = 0 toward 0 as the hazard grows.
        /// </summary>
        public override double S(ObservationWithCovariate obs)
        {
            return System.Math.Exp(-H(obs));
        }

        // Invert reliability function for given probability
        public override double SInv(double alpha, Covariate covariate)
        {
			Vector parameters = ParametersToVector();
			Sample<Observation> H = NonparametricEstimateH();

			// Sort sample for easier comprosion with H
			this.Sample.Sort();
			H.Sort();
			Sample<Observation> H1 = new Sample<Observation>();
			Sample<ObservationWithCovariate> failures = new Sample<ObservationWithCovariate>();
			int i;
			// Remove Censored obs
			for (i = 0; i < this.Sample.Size; i++)
			{
				if (this.Sample[i].Type == ObservationType.Complete)
				{
					H1.AddObservation(H[i]);
					failures.AddObservation(this.Sample[i]);
				}
			}

			// This is the baseline level at which S equals alpha for these covariates. Example:
			// alpha = exp(-1) with F = 2 gives z = 0.5, which is then mapped to a time through the
			// failure knots.
			double z = -System.Math.Log(alpha) / this.CovariateFunction.F(covariate.X, parameters);

			double time = 0;
			// Because H - step function we do not need to make interpollation
			if (z < H1[0].Value)
				time = z * failures[0].Value / H1[0].Value;
			else
				if (z >= H1[H1.Size - 1].Value)
					time = failures[failures.Size - 1].Value + (z - H1[H1.Size - 1].Value) * failures[failures.Size - 1].Value;
				else
				{
					for (int j = 0; j < H1.Size - 1; j++)
						if (z >= H1[j].Value && z < H1[j + 1].Value)
							//linear interpollation
							time = failures[j].Value + (failures[j + 1].Value - failures[j].Value) * (z - H1[j].Value) / (H1[j + 1].Value - H1[j].Value);
				}

			return time;
		}
        #endregion
        #region SemiparamtricModel inheritance

        // Harrell statistic (Pearson test)
        public double HarrellStatistic(int k, ParametricModel model)
        {
            // Censored times are replaced by complete ones through the given parametric model
            // before ranking.
            Sample<ObservationWithCovariate> newSample = SampleOperations.CensoredToCompleteRandom(this.Sample, model);
            // A Pearson test between the rank-mean sample and the Schoenfeld residuals of
            // covariate k; only its statistic is returned.
            HTPearson test = new HTPearson(newSample.CreateSampleRankMean(), ResidualSchoenfeld(k));

            return test.Statistic();
        }

        //random value residual sample distribution
        public override RVContinuous ResidualsLimitingDistribution()
        {
            // Fixed parameters 0 and 1, whatever the fitted values.
            return new RVExponential(0, 1);
        }

    
        #endregion
    }
}
