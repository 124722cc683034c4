/*
 * Scores how far a fitted parametric model is from the Kaplan–Meier estimate of a possibly
 * censored sample, and supplies the null distribution that score should be compared against.
 * Function applies a candidate parameter vector to the model, rebuilds the Kaplan–Meier estimate,
 * sums a log-weighted term over the failure times, and scales the result by the total failure
 * count. Distribution looks up a distribution by the model's resource name and the exact set of
 * parameters marked as estimated; the Gamma entries also depend on the current shape value. Both
 * methods act on the shared Rvariate and Sample held by the base class.
 */
using System;
using System.Linq;
using Brarevan.Core.Attributes;
using Brarevan.Core.ContinuousVariates;
using Brarevan.Core.NonparametricMethods;
using Brarevan.Core.Properties;
using Brarevan.Core.SpecialVariates;
using Brarevan.LinearAlgebra;

namespace Brarevan.Core.TestStatistics
{
    /// <summary>
    /// Large value of test statistics imply the rejection of the null hypothesis at a (1 - alpha) confidence level.
    /// </summary>
    [StatsObject("NameOmegaBig")]
    public sealed class TSOmegaBig : TestStatistic
    {
        /// <summary>
        /// Keeps nothing of its own: the sample and the model go to the base class, which exposes
        /// them as Sample and Rvariate.
        /// </summary>
        public TSOmegaBig(Sample<Observation> sample, RVariate rvariate)
            : base(sample, rvariate)
        {
        }

        #region Functions

        /// <inheritdoc />
        public override double Function(Vector x)
        {
            // Must run before the loop that calls Rvariate.F, since F reads the parameters set
            // here; calling Function again with a new x overwrites the previous parameter set on
            // the same shared model.
            Rvariate.ApplyParameters(x);
            // The Kaplan–Meier estimate depends only on the sample, yet it is rebuilt on every
            // call.
            var kme = new KaplanMeier(Sample);

            double[] empirical;
            double[] fitted;
            int i;

            empirical = new double[kme.FailureTime.Length + 1];
            fitted = new double[kme.FailureTime.Length + 2];
            empirical[0] = 0;
            // empirical[i] holds the Kaplan–Meier CDF just after failure time i-1, so the array runs
            // 0, F(t1)..F(t(n-1)), 1 with n+1 entries; the last failure time is never queried
            // because its slot is forced to 1.
            for (i = 1; i < kme.FailureTime.Length; i++)
                empirical[i] = 1 - kme.NonParametricEstimation(kme.FailureTime[i - 1]);
            // With no failure times this writes index 0, so the array becomes just [1]; with n
            // failure times it closes the last slot at 1.
            empirical[kme.FailureTime.Length] = 1;
            fitted[0] = 0;
            // fitted holds the model CDF at each failure time, padded with 0 and 1 at both ends,
            // which gives n+2 entries; only indices 1..n are read by the sum.
            for (i = 1; i < kme.FailureTime.Length + 1; i++)
                fitted[i] = Rvariate.F(kme.FailureTime[i - 1]);
            fitted[kme.FailureTime.Length + 1] = 1;

            // Walks the n failure times once; each step pairs fitted[i] with the empirical values
            // at i-1 and i.
            double z = 0;
            for (i = 1; i < kme.FailureTime.Length + 1; i++)
            {
                // A fitted CDF of exactly 0 or 1 at an observed failure time would make a log
                // infinite. Such a step instead adds Constants.BigValue, so parameter vectors that
                // put zero or full mass at a data point get a very large statistic.
                if (fitted[i] == 0)
                {
                    z += Constants.BigValue;
                }
                else if (fitted[i] == 1)
                {
                    z += Constants.BigValue;
                }
                else
                {
                    // Each term integrates the logs of the fitted CDF at one failure time against
                    // the change in squared Kaplan–Meier lower and upper masses, so no step uses
                    // an endpoint of 0 or 1 from fitted and both logs stay finite here.
                    z = z + Math.Log(fitted[i])*(Math.Pow(empirical[i - 1], 2) - Math.Pow(empirical[i], 2))
                        - Math.Log(1 - fitted[i])*(Math.Pow(1 - empirical[i - 1], 2) - Math.Pow(1 - empirical[i], 2));
                }
            }

            // Example with one failure time and fitted[1] = 0.5, where empirical is [0, 1]: the
            // term is ln 0.5·(0 − 1) − ln 0.5·(1 − 0) ≈ 0.693 + 0.693 = 1.386, so z becomes about
            // 0.386. With no failure times the loop does not run and z is −1.
            z = z - 1;

            // d is the total of the failure counts across all failure times, so tied failures at
            // one time count once each, not once per time.
            double d = 0;
            for (i = 0; i < kme.NumberOfFailures.Length; i++)
                d = d + kme.NumberOfFailures[i];

            // Scales the bracketed sum by the failure count. In the one-failure example above the
            // result is about 0.386. Larger values weigh against the fitted model.
            return (d*z);
        }

        /// <summary>
        /// Chooses a reference distribution for the statistic from the model's Name and its
        /// EstimatedParameters flags. Null is returned for any model name or flag combination not
        /// listed below, so callers must handle a missing distribution.
        /// </summary>
        [CanBeNull]
        public override RVariateBase Distribution(RVContinuous rv)
        {
            // With no parameter marked as estimated, an RVa2 is returned. This check comes first,
            // so every later branch has at least one estimated parameter.
            if (rv.Parameters.Count(p => p.Value.IsEstimated) == 0)
                return new RVa2();
            // Every comparison below uses == on the combined flags, so a branch matches only that
            // exact set. For example, Scale plus Form does not match a branch that tests Scale
            // alone.
            var estimated = rv.EstimatedParameters;

            // The two model names share one entry, and it covers only the case where the scale
            // alone is estimated.
            if (rv.Name == Resources.NameExponential || rv.Name == Resources.NameReley)
            {
                #region Scale

                if (estimated == EstimatedParameter.Scale)
                    return new RVSbJohnson(0.09, 7.5, 3.8386, 1.3429);

                #endregion
                // Reached when some other parameter set is estimated for these models, for example
                // when a shift is estimated.
                return null;
            }
            if (rv.Name == Resources.NameSemiNormal)
            {
                #region Scale

                if (estimated == EstimatedParameter.Scale)
                    return new RVSbJohnson(0.1, 11.5, 4.2019, 1.2918);

                #endregion
                return null;
            }
            if (rv.Name == Resources.NameMaxwell)
            {
                #region Scale

                if (estimated == EstimatedParameter.Scale)
                    return new RVSbJohnson(0.101, 7.8, 3.9591, 1.3296);

                #endregion
                return null;
            }
            // Three exclusive cases are covered: location with scale, location alone, and scale
            // alone. Each returns an RVBeta3 with its own constants.
            if (rv.Name == Resources.NameNormal)
            {
                #region Location and Scale

                if (estimated == (EstimatedParameter.Shift | EstimatedParameter.Scale))
                    return new RVBeta3(0.0775, 2.717, 4.7262, 4.6575, 9.4958);

                #endregion

                #region Location

                if (estimated == EstimatedParameter.Shift)
                    return new RVBeta3(0.09, 7.9065, 4.1081, 5.0598, 16.9721);

                #endregion

                #region Scale

                if (estimated == EstimatedParameter.Scale)
                    return new RVBeta3(0.105, 12.603, 3.4638, 2.33, 35.7115);

                #endregion
                return null;
            }
            if (rv.Name == Resources.NameCauchy)
            {
                #region Location and Scale

                if (estimated == (EstimatedParameter.Shift | EstimatedParameter.Scale))
                    return new RVSbJohnson(0.099, 5.837, 3.29, 1.129);

                #endregion

                #region Location

                if (estimated == EstimatedParameter.Shift)
                    return new RVSbJohnson(0.1, 7.81, 3.4814, 1.2375);

                #endregion

                #region Scale

                if (estimated == EstimatedParameter.Scale)
                    return new RVSbJohnson(0.11, 18, 3.783, 1.0678);

                #endregion
                return null;
            }
            // Covers scale with shape, scale alone, and shape alone. A location estimate in any
            // form falls through to null.
            if (rv.Name == Resources.NameWeibull)
            {
                #region Scale and Form

                if (estimated == (EstimatedParameter.Scale | EstimatedParameter.Form))
                    return new RVSbJohnson(0.07, 3, 3.483, 1.5138);

                #endregion

                #region Scale

                if (estimated == EstimatedParameter.Scale)
                    return new RVSbJohnson(0.085, 13, 4.799, 1.402);

                #endregion

                #region Form

                if (estimated == EstimatedParameter.Form)
                    return new RVSbJohnson(0.125, 14.496, 3.512, 1.064);

                #endregion
                return null;
            }
            // Both names share one set of entries, keyed on shift and scale combinations rather
            // than on shape.
            if (rv.Name == Resources.NameMinimum || rv.Name == Resources.NameMaximum)
            {
                #region Location and Scale

                if (estimated == (EstimatedParameter.Shift | EstimatedParameter.Scale))
                    return new RVSbJohnson(0.07, 3, 3.483, 1.5138);

                #endregion

                #region Location

                if (estimated == EstimatedParameter.Shift)
                    return new RVSbJohnson(0.085, 13, 4.799, 1.402);

                #endregion

                #region Scale

                if (estimated == EstimatedParameter.Scale)
                    return new RVSbJohnson(0.125, 14.496, 3.512, 1.064);

                #endregion
                return null;
            }
            // The Gamma entries also depend on the model's current Form value. Because Form can be
            // among the estimated parameters, the chosen entry can change after fitting.
            if (rv.Name == Resources.NameGamma)
            {
                #region Scale and Form

                if (estimated == (EstimatedParameter.Scale | EstimatedParameter.Form))
                {
                    // The thresholds are tried in ascending order, so the first bound the shape
                    // falls under wins. For example, Form = 2 fails < 0.4, < 0.75 and < 1.5, and
                    // matches < 2.5. Any value of 4.5 or more reaches the final return.
                    if (rv[ParameterType.Form] < 0.4)
                        return new RVBeta3(0.073, 2.9212, 4.5322, 4.06, 10.0718);
                    if (rv[ParameterType.Form] < 0.75)
                        return new RVBeta3(0.073, 2.5872, 5.0079, 4.056, 10.0292);
                    if (rv[ParameterType.Form] < 1.5)
                        return new RVBeta3(0.073, 2.3427, 5.0034, 4.1093, 9.161);
                    if (rv[ParameterType.Form] < 2.5)
                        return new RVBeta3(0.073, 2.2754, 4.9237, 4.2091, 8.6643);
                    if (rv[ParameterType.Form] < 3.5)
                        return new RVBeta3(0.073, 2.2512, 4.9475, 4.207, 8.6686);
                    if (rv[ParameterType.Form] < 4.5)
                        return new RVBeta3(0.073, 2.239, 4.9274, 4.2279, 8.5573);
                    return new RVBeta3(0.073, 2.2314, 4.9207, 4.2432, 8.4881);
                }

                #endregion

                #region Scale

                // The same shape bins as above are used when only the scale is estimated, each
                // with its own constants.
                if (estimated == EstimatedParameter.Scale)
                {
                    if (rv[ParameterType.Form] < 0.4)
                        return new RVBeta3(0.1088, 6.0416, 3.3848, 2.8829, 14.684);
                    if (rv[ParameterType.Form] < 0.75)
                        return new RVBeta3(0.077, 5.2436, 5.0045, 2.9358, 18.8524);
                    if (rv[ParameterType.Form] < 1.5)
                        return new RVBeta3(0.077, 4.3804, 5.0314, 3.1848, 15.4626);
                    if (rv[ParameterType.Form] < 2.5)
                        return new RVBeta3(0.077, 3.8304, 4.9479, 3.3747, 13.0426);
                    if (rv[ParameterType.Form] < 3.5)
                        return new RVBeta3(0.077, 3.6867, 5.0367, 3.4129, 12.9013);
                    if (rv[ParameterType.Form] < 4.5)
                        return new RVBeta3(0.077, 3.6302, 4.9432, 3.5038, 12.224);
                    return new RVBeta3(0.077, 3.6051, 4.881, 3.5762, 11.7894);
                }

                #endregion

                #region Form

                // The same shape bins are used again when only the shape is estimated.
                if (estimated == EstimatedParameter.Form)
                {
                    if (rv[ParameterType.Form] < 0.4)
                        return new RVBeta3(0.112, 4.3439, 3.1073, 3.7039, 8.6717);
                    if (rv[ParameterType.Form] < 0.75)
                        return new RVBeta3(0.112, 4.0132, 3.1104, 3.7292, 8.0678);
                    if (rv[ParameterType.Form] < 1.5)
                        return new RVBeta3(0.112, 3.677, 3.1149, 3.7919, 7.4813);
                    if (rv[ParameterType.Form] < 2.5)
                        return new RVBeta3(0.112, 3.85, 3.0434, 4.162, 7.1516);
                    if (rv[ParameterType.Form] < 3.5)
                        return new RVBeta3(0.112, 3.3972, 3.0565, 3.9092, 6.7844);
                    if (rv[ParameterType.Form] < 4.5)
                        return new RVBeta3(0.112, 3.3993, 3.0531, 3.9437, 6.7619);
                    return new RVBeta3(0.112, 3.4024, 3.0502, 3.964, 6.751);
                }

                #endregion
                return null;
            }
            // Only the shape parameters are keyed here, either both or one alone. Any set that
            // includes Scale or Shift returns null.
            if (rv.Name == Resources.NameSbJohnson)
            {
                #region Form and Form2

                if (estimated == (EstimatedParameter.Form | EstimatedParameter.Form2))
                    return new RVBeta3(0.082, 4, 4.0891, 5.9708, 9.6497);

                #endregion

                #region Form

                if (estimated == EstimatedParameter.Form)
                    return new RVBeta3(0.084, 4.6551, 4.2657, 4.3788, 11.4946);

                #endregion

                #region Form2

                if (estimated == EstimatedParameter.Form2)
                    return new RVBeta3(0.088, 12.6019, 4.1703, 2.3363, 42.0833);

                #endregion
                return null;
            }
            // Several flag sets share one result in each group. Scale with Form2, with or without
            // Form, or Form with Form2, all take the first entry. Scale alone, Form alone, or the
            // two together take the second.
            if (rv.Name == Resources.NameSlJohnson)
            {
                #region Scale, Form and Form2

                if (estimated == (EstimatedParameter.Scale | EstimatedParameter.Form | EstimatedParameter.Form2)
                    || estimated == (EstimatedParameter.Form | EstimatedParameter.Form2)
                    || estimated == (EstimatedParameter.Scale | EstimatedParameter.Form2))
                    return new RVBeta3(0.082, 4, 4.0891, 5.9708, 9.6497);

                #endregion

                #region Scale and Form

                if (estimated == (EstimatedParameter.Scale | EstimatedParameter.Form)
                    || estimated == EstimatedParameter.Scale
                    || estimated == EstimatedParameter.Form)
                    return new RVBeta3(0.084, 4.6551, 4.2657, 4.3788, 11.4946);

                #endregion

                #region Form2

                if (estimated == EstimatedParameter.Form2)
                    return new RVBeta3(0.088, 12.6019, 4.1703, 2.3363, 42.0833);

                #endregion
                return null;
            }
            // Every combination tested here is distinct, so the order of the checks does not
            // change the result. Sets not listed, such as Shift with Form, Form2 and Scale in
            // another mix, still end at the null below.
            if (rv.Name == Resources.NameSuJohnson)
            {
                #region Location, Scale, Form and Form2

                if (estimated == (EstimatedParameter.Shift | EstimatedParameter.Scale | EstimatedParameter.Form | EstimatedParameter.Form2))
                    return new RVBeta3(0.05, 1.0517, 7.1015, 5.8708, 7.1323);

                #endregion
                #region Scale, Form and Form2

                if (estimated == (EstimatedParameter.Scale | EstimatedParameter.Form | EstimatedParameter.Form2))
                    return new RVBeta3(0.067, 2.6199, 5.5158, 4.3512, 14.775);

                #endregion

                #region Location, Form and Form2

                if (estimated == (EstimatedParameter.Shift | EstimatedParameter.Form | EstimatedParameter.Form2))
                    return new RVBeta3(0.065, 2.5087, 5.3306, 5.8858, 10.7581);

                #endregion

                #region Location, Scale and Form2

                if (estimated == (EstimatedParameter.Shift | EstimatedParameter.Scale | EstimatedParameter.Form2))
                    return new RVBeta3(0.073, 2.7865, 5.184, 3.2993, 19.3614);

                #endregion

                #region Location, Scale and Form
                
                if (estimated == (EstimatedParameter.Shift | EstimatedParameter.Scale | EstimatedParameter.Form))
                    return new RVBeta3(0.060, 1.8803, 5.7098, 6.8325, 7.9837);

                #endregion

                #region Form and Form2

                if (estimated == (EstimatedParameter.Form | EstimatedParameter.Form2))
                    return new RVBeta3(0.082, 4, 4.0891, 5.9708, 9.6497);

                #endregion

                #region Scale and form2

                if (estimated == (EstimatedParameter.Scale | EstimatedParameter.Form2))
                    return new RVBeta3(0.090, 5.8, 3.8896, 1.6253, 31.182);

                #endregion

                #region Scale and Form

                if (estimated == (EstimatedParameter.Scale | EstimatedParameter.Form))
                    return new RVBeta3(0.07, 3.0625, 5.5268, 4.9114, 13.1278);

                #endregion

                #region Location and Scale

                if (estimated == (EstimatedParameter.Shift | EstimatedParameter.Scale))
                    return new RVBeta3(0.08, 3.7865, 4.4276, 4.30288, 14.6688);

                #endregion

                #region Location and Form2
                
                if (estimated == (EstimatedParameter.Shift | EstimatedParameter.Form2))
                    return new RVBeta3(0.074, 6.561, 4.6199, 5.2874, 19.2708);

                #endregion

                #region Location and form

                if (estimated == (EstimatedParameter.Shift | EstimatedParameter.Form))
                    return new RVBeta3(0.070, 4.5052, 5.6629, 3.4912, 25.16);
                
                #endregion
                
                #region Form2

                if (estimated == EstimatedParameter.Form2)
                    return new RVBeta3(0.088, 12.6019, 4.1703, 2.3363, 42.0833);

                #endregion
                
                #region Form
                
                if (estimated == EstimatedParameter.Form)
                    return new RVBeta3(0.082, 4.6551, 4.2329, 4.5369, 10.8807);
                
                #endregion

                #region Scale
                
                if (estimated == EstimatedParameter.Scale)
                    return new RVBeta3(0.092, 6.5202, 3.5597, 4.9656, 11.418);
                
                #endregion

                #region location
                
                if (estimated == EstimatedParameter.Shift)
                    return new RVBeta3(0.01, 0.6601, 3.699, 3.8775, 11.9942);
                
                #endregion

                // Reached for a SuJohnson parameter set that matches none of the combinations
                // above.
                return null;
            }
            // Any model name not matched above has no reference distribution here.
            return null;
        }

        #endregion
    }
}
