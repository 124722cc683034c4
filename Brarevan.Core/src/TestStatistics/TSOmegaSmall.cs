/*
 * Computes the omega-squared (Mises) goodness-of-fit statistic for a sample against a parametric
 * distribution, and supplies the reference distribution the statistic is compared with. Function
 * first loads a parameter vector into the base class's Rvariate. It then compares that
 * distribution function with a Kaplan–Meier based estimate at each failure time and scales the
 * resulting integral by the total number of failures. Distribution looks up a reference law in a
 * fixed table, keyed by the distribution's resource name, the set of estimated parameters and, for
 * gamma, the current form value. Combinations outside the table give null.
 */
using System;
using System.Linq;
using Brarevan.Core.ContinuousVariates;
using Brarevan.Core.NonparametricMethods;
using Brarevan.Core.Properties;
using Brarevan.Core.SpecialVariates;
using Brarevan.Core.Attributes;
using Brarevan.LinearAlgebra;

namespace Brarevan.Core.TestStatistics
{
    /// <summary>
    /// Статистика Мизеса
    /// </summary>
    [StatsObject("NameOmegaSmall")]
    public sealed class TSOmegaSmall : TestStatistic
    {
        #region Constructor

        /// <summary>
        /// Hands the sample and distribution to TestStatistic, which exposes them to Function as
        /// Sample and Rvariate.
        /// </summary>
        public TSOmegaSmall(Sample<Observation> sample, RVariate rvariate)
            : base(sample, rvariate)
        {
        }

        #endregion

        #region TestStatistic Members

        /// <summary>
        /// Evaluates np·∫(Fn − u)² du over u = F(t) in [0, 1], where Fn is the step estimate 1 −
        /// KaplanMeier and F is Rvariate's distribution function under x. The integral is split at
        /// the transformed failure times, so each piece is a polynomial in u.
        /// </summary>
        public override double Function(Vector x)
        {
            // This must precede every Rvariate.F call below, because F is evaluated under these
            // parameters; Rvariate keeps them after the method returns.
            Rvariate.ApplyParameters(x);

            // A new estimate is built from Sample on every call.
            KaplanMeier km = new KaplanMeier(Sample);
            // With n failure times, r holds n+1 step heights and er holds n+2 bounds, so step r[i]
            // spans [er[i], er[i+1]].
            var r = new double[km.FailureTime.Length + 1];
            var er = new double[km.FailureTime.Length + 2];

            r[0] = 0;
            // r[i] is the estimate just after failure time i−1, taken as 1 minus the Kaplan–Meier
            // value there; the loop stops before i = n because r[n] is set next.
            for (int i = 1; i < km.FailureTime.Length; i++)
                r[i] = 1 - km.NonParametricEstimation(km.FailureTime[i-1]);
            // The last step, from the last failure time up to u = 1, is set to 1. When n is 0 this
            // overwrites r[0], and w_sq ends at 1/3.
            r[km.FailureTime.Length] = 1;

            // er maps each failure time t to u = F(t), with 0 and 1 added as the outer bounds.
            er[0] = 0;
            for (int i = 1; i < km.FailureTime.Length + 1; i++)
                er[i] = Rvariate.F(km.FailureTime[i-1]);
            er[km.FailureTime.Length + 1] = 1;

            double w_sq = 0;
            for (int i = 1; i < km.FailureTime.Length + 1; i++)
            {
                // On each interval, ∫(r − u)² du = r²Δu − rΔ(u²) + Δ(u³)/3. Only the first two
                // terms are summed here. The interval [0, er[1]] has r[0] = 0, so it adds nothing
                // to them and the loop skips it.
                w_sq = w_sq + r[i]*r[i]*(er[i + 1] - er[i]) - r[i]*(Math.Pow(er[i + 1], 2) - Math.Pow(er[i], 2));
            }
            // The cubic terms telescope over all intervals to (1³ − 0³)/3. Example: one failure
            // time with F = 0.5 gives r = {0, 1} and er = {0, 0.5, 1}. The loop yields 0.5 − 0.75
            // = −0.25, and adding 1/3 gives 1/12, matching ∫u² du on [0, 0.5] plus ∫(1 − u)² du on
            // [0.5, 1].
            w_sq += 1/3.0;
            // The scale factor is the sum of NumberOfFailures over the failure times, not a sample
            // size.
            double np = 0;
            for (int i = 0; i < km.NumberOfFailures.Length; i++)
                np += km.NumberOfFailures[i];
            return np*w_sq;
        }

        /// <summary>
        /// Returns the reference distribution of the statistic for rv, or null when rv's family or
        /// its set of estimated parameters has no table entry. The constructor arguments are fixed
        /// table constants and are not derived here.
        /// </summary>
        [CanBeNull]
        public override RVariateBase Distribution(RVContinuous rv)
        {
            // With no estimated parameters, every family gets the same RVa1 object.
            if (rv.Parameters.Count(p => p.Value.IsEstimated) == 0)
                return new RVa1();
            // ep is a flag combination and every test below uses ==, so only the exact set
            // matches. For example, a normal rv with only Shift estimated takes the Shift branch,
            // not Shift|Scale.
            EstimatedParameter ep = rv.EstimatedParameters;
            // Families are told apart by comparing rv.Name with Resources strings, so names from
            // any other source match nothing and give null.
            if (rv.Name == Resources.NameExponential || rv.Name == Resources.NameReley)
            {
                if (ep == EstimatedParameter.Scale)
                    return new RVSbJohnson(0.011, 1.0792, 3.3738, 1.2145);
                return null;
            }
            if (rv.Name == Resources.NameSemiNormal)
            {
                if (ep == EstimatedParameter.Scale)
                    return new RVSbJohnson(0.012, 1.5527, 3.527, 1.1515);
                return null;
            }
            if (rv.Name == Resources.NameMaxwell)
            {
                if (ep == EstimatedParameter.Scale)
                    return new RVSbJohnson(0.0118, 0.9786, 3.353, 1.22);
                return null;
            }
            if (rv.Name == Resources.NameNormal)
            {
                if (ep == (EstimatedParameter.Shift | EstimatedParameter.Scale))
                    return new RVBeta3(0.009, 0.5116, 4.1153, 4.1748, 11.035);
                if (ep == EstimatedParameter.Shift)
                    return new RVBeta3(0.0084, 0.6632, 4.433, 3.6365, 13.92);
                if (ep == EstimatedParameter.Scale)
                    return new RVSbJohnson(0.016, 2.5477, 3.153, 0.9448);
                return null;
            }
            if (rv.Name == Resources.NameCauchy)
            {
                if (ep == (EstimatedParameter.Shift | EstimatedParameter.Scale))
                    return new RVSbJohnson(0.011, 1, 3.4364, 1.0678);
                if (ep == EstimatedParameter.Shift)
                    return new RVSbJohnson(0.0129, 0.595, 2.359, 1.0732);
                if (ep == EstimatedParameter.Scale)
                    return new RVSbJohnson(0.013, 2.69, 3.1895, 0.9134);
                return null;
            }
            if (rv.Name == Resources.NameWeibull)
            {
                if (ep == (EstimatedParameter.Scale | EstimatedParameter.Form))
                    return new RVSbJohnson(0.007, 0.4986, 3.3854, 1.4453);
                if (ep == EstimatedParameter.Scale)
                    return new RVSbJohnson(0.01, 1.1632, 3.498, 1.2236);
                if (ep == EstimatedParameter.Form)
                    return new RVSbJohnson(0.015, 2.753, 3.343, 0.9817);
                return null;
            }
            // These three objects are the same as the Weibull ones, but under different keys:
            // Weibull's Scale|Form, Scale and Form correspond here to Shift|Scale, Shift and
            // Scale.
            if (rv.Name == Resources.NameMinimum || rv.Name == Resources.NameMaximum)
            {
                if (ep == (EstimatedParameter.Shift | EstimatedParameter.Scale))
                    return new RVSbJohnson(0.007, 0.4986, 3.3854, 1.4453);
                if (ep == EstimatedParameter.Shift)
                    return new RVSbJohnson(0.01, 1.1632, 3.498, 1.2236);
                if (ep == EstimatedParameter.Scale)
                    return new RVSbJohnson(0.015, 2.753, 3.343, 0.9817);
                return null;
            }
            // For gamma the result also depends on the form value rv holds at call time, read
            // through its indexer. Form is bucketed by the strict upper bounds 0.4, 0.75, 1.5,
            // 2.5, 3.5 and 4.5, and the final return covers 4.5 and above.
            if (rv.Name == Resources.NameGamma)
            {
                if (ep == (EstimatedParameter.Scale | EstimatedParameter.Form))
                {
                    if (rv[ParameterType.Form] < 0.4)
                        return new RVBeta3(0.0145, 0.6189, 2.3607, 4.084, 7.0606);
                    if (rv[ParameterType.Form] < 0.75)
                        return new RVBeta3(0.013, 0.5372, 2.7216, 3.9844, 7.4493);
                    if (rv[ParameterType.Form] < 1.5)
                        return new RVBeta3(0.012, 0.4508, 3.0, 3.8959, 7.3247);
                    if (rv[ParameterType.Form] < 2.5)
                        return new RVBeta3(0.0118, 0.4246, 3.0533, 3.9402, 7.1173);
                    if (rv[ParameterType.Form] < 3.5)
                        return new RVBeta3(0.0117, 0.4163, 3.0703, 3.9618, 7.034);
                    if (rv[ParameterType.Form] < 4.5)
                        return new RVBeta3(0.0116, 0.4122, 3.0967, 3.9539, 7.064);

                    return new RVBeta3(0.0084, 0.4098, 4.4332, 3.6256, 10.552);
                }

                // Example: with only Scale estimated and form 2.0, the tests for 0.4, 0.75 and 1.5
                // fail and the < 2.5 branch is taken.
                if (ep == EstimatedParameter.Scale)
                {
                    if (rv[ParameterType.Form] < 0.4)
                        return new RVBeta3(0.013, 0.75, 3.2722, 1.9596, 16.1768);
                    if (rv[ParameterType.Form] < 0.75)
                        return new RVBeta3(0.013, 0.6, 3.2296, 2.1984, 14.3153);
                    if (rv[ParameterType.Form] < 1.5)
                        return new RVBeta3(0.013, 0.6, 3.1201, 2.546, 11.12);
                    if (rv[ParameterType.Form] < 2.5)
                        return new RVBeta3(0.013, 0.6, 2.9463, 3.1124, 9.116);
                    if (rv[ParameterType.Form] < 3.5)
                        return new RVBeta3(0.013, 0.6, 2.884, 3.3796, 8.4342);
                    if (rv[ParameterType.Form] < 4.5)
                        return new RVBeta3(0.013, 0.6, 2.8522, 3.5285, 8.1044);

                    return new RVBeta3(0.013, 0.6, 2.8249, 3.628, 7.8756);
                }
                if (ep == EstimatedParameter.Form)
                {
                    if (rv[ParameterType.Form] < 0.4)
                        return new RVBeta3(0.0125, 0.7755, 3.0247, 3.2256, 11.113);
                    if (rv[ParameterType.Form] < 0.75)
                        return new RVBeta3(0.0125, 0.7214, 3.0143, 3.3504, 10.095);
                    if (rv[ParameterType.Form] < 1.5)
                        return new RVBeta3(0.0125, 0.6346, 2.9928, 3.4716, 8.8275);
                    if (rv[ParameterType.Form] < 2.5)
                        return new RVBeta3(0.0125, 0.5786, 2.9909, 3.5333, 8.201);
                    if (rv[ParameterType.Form] < 3.5)
                        return new RVBeta3(0.0125, 0.5549, 2.9737, 3.5528, 7.8843);
                    if (rv[ParameterType.Form] < 4.5)
                        return new RVBeta3(0.0125, 0.5418, 2.9677, 3.5426, 7.7632);

                    return new RVBeta3(0.0125, 0.5334, 2.9638, 3.5465, 7.6558);
                }
                // Any other gamma combination, such as one including Shift, falls through to null.
                return null;
            }
            if (rv.Name == Resources.NameSbJohnson)
            {
                if (ep == (EstimatedParameter.Form | EstimatedParameter.Form2))
                    return new RVBeta3(0.0086, 0.5119, 4.3897, 4.0574, 12.1009);
                if (ep == EstimatedParameter.Form)
                    return new RVBeta3(0.0086, 0.6908, 4.2304, 3.8058, 13.1934);
                if (ep == EstimatedParameter.Form2)
                    return new RVBeta3(0.0114, 2.07821, 2.9153, 2.0048, 33.4135);
                return null;
            }
            // Several sets share one object here: three sets map to the first, three to the
            // second, and Form2 alone to a third. These use the same constructor arguments as the
            // SbJohnson entries for Form|Form2, Form and Form2.
            if (rv.Name == Resources.NameSlJohnson)
            {
                if (ep == (EstimatedParameter.Scale | EstimatedParameter.Form | EstimatedParameter.Form2) ||
                    ep == (EstimatedParameter.Form | EstimatedParameter.Form2) ||
                    ep == (EstimatedParameter.Scale | EstimatedParameter.Form2))
                    return new RVBeta3(0.0086, 0.5119, 4.3897, 4.0574, 12.1009);
                if (ep == (EstimatedParameter.Scale | EstimatedParameter.Form) ||
                    ep == EstimatedParameter.Scale ||
                    ep == EstimatedParameter.Form)
                    return new RVBeta3(0.0086, 0.6908, 4.2304, 3.8058, 13.1934);
                if (ep == EstimatedParameter.Form2)
                    return new RVBeta3(0.0114, 2.07821, 2.9153, 2.0048, 33.4135);
                return null;
            }
            // Each of the fifteen non-empty subsets of Shift, Scale, Form and Form2 has its own
            // entry, so this family returns null only when ep is none of them.
            if (rv.Name == Resources.NameSuJohnson)
            {
                if (ep == (EstimatedParameter.Shift | EstimatedParameter.Scale | EstimatedParameter.Form | EstimatedParameter.Form2))
                    return new RVBeta3(0.0052, 0.3151, 6.9736, 6.6406, 13.7433);
                if (ep == (EstimatedParameter.Scale | EstimatedParameter.Form | EstimatedParameter.Form2))
                    return new RVBeta3(0.0075, 0.4707, 5.2574, 3.644, 19.9213);
                if (ep == (EstimatedParameter.Shift | EstimatedParameter.Form | EstimatedParameter.Form2))
                    return new RVBeta3(0.0065, 0.4777, 5.775, 4.7935, 18.1182);
                if (ep == (EstimatedParameter.Shift | EstimatedParameter.Scale | EstimatedParameter.Form2))
                    return new RVBeta3(0.007, 0.421, 5.6379, 4.0985, 18.5518);
                if (ep == (EstimatedParameter.Shift | EstimatedParameter.Scale | EstimatedParameter.Form))
                    return new RVBeta3(0.0052, 0.2883, 7.35, 5.4726, 13.7452);
                if (ep == (EstimatedParameter.Form | EstimatedParameter.Form2))
                    return new RVBeta3(0.0086, 0.5119, 4.3897, 4.0574, 12.1009);
                if (ep == (EstimatedParameter.Scale | EstimatedParameter.Form2))
                    return new RVBeta3(0.012, 2.3084, 2.4905, 1.6985, 45.9674);
                if (ep == (EstimatedParameter.Scale | EstimatedParameter.Form))
                    return new RVBeta3(0.0075, 0.4659, 5.203, 3.9325, 15.6968);
                if (ep == (EstimatedParameter.Shift | EstimatedParameter.Scale))
                    return new RVBeta3(0.0075, 0.3929, 4.7686, 4.6085, 11.1421);
                if (ep == (EstimatedParameter.Shift | EstimatedParameter.Form2))
                    return new RVBeta3(0.0075, 1, 4.6011, 5.737, 19.158);
                if (ep == (EstimatedParameter.Shift | EstimatedParameter.Form))
                    return new RVBeta3(0.0071, 0.638, 5.954, 3.1023, 30.6943);
                if (ep == EstimatedParameter.Form2)
                    return new RVBeta3(0.0114, 2.07821, 2.9153, 2.0048, 33.4235);
                if (ep == EstimatedParameter.Form)
                    return new RVBeta3(0.01, 0.6908, 3.6736, 3.9355, 11.2146);
                if (ep == EstimatedParameter.Scale)
                    return new RVBeta3(0.015, 1.75, 2.2077, 1.725, 28.4959);
                if (ep == EstimatedParameter.Shift)
                    return new RVBeta3(0.01, 0.6601, 3.699, 3.8775, 11.9942);
                return null;
            }
            // Families not listed above give null, which the CanBeNull attribute signals to
            // callers.
            return null;
        }

        #endregion
    }
}
