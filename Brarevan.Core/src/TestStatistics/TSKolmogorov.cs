/*
 * Computes a Kolmogorov-type goodness-of-fit statistic for a sample and picks the distribution it
 * is judged against. Function applies a parameter vector to Rvariate and builds a Kaplan–Meier
 * estimate from the sample. At each recorded failure time it compares one minus that estimate with
 * Rvariate.F, then scales the larger of the upward and downward gaps by the failure count.
 * Distribution returns RVKolmogorov when no parameter is estimated. Otherwise it returns a fixed
 * RVGamma or RVBeta3 chosen by family name, the estimated-parameter combination and, for the gamma
 * family, its form value; unlisted cases give null.
 */
using System;
using Brarevan.Optimization;
using Brarevan.Core.Properties;
using Brarevan.Core.Attributes;
using Brarevan.Core.ContinuousVariates;
using Brarevan.Core.NonparametricMethods;
using Brarevan.Core.SpecialVariates;
using System.Linq;

namespace Brarevan.Core.TestStatistics
{
    [StatsObject("NameKolmogorovStatistic")]
    public sealed class TSKolmogorov : TestStatistic
    {
        /// <summary>
        /// Sample and variate are passed to TestStatistic, and Function reads them back through the
        /// Sample and Rvariate properties.
        /// </summary>
        public TSKolmogorov(Sample<Observation> sample, RVariate rvariate) : base(sample, rvariate) { }

        /// <summary>
        /// The vector is applied through ApplyParameters before anything else, so every Rvariate.F
        /// value computed below uses parameters taken from x.
        /// </summary>
        public override double Function(Brarevan.LinearAlgebra.Vector x)
        {
            Rvariate.ApplyParameters(x);
            // A new Kaplan–Meier estimate is built on each call, and its FailureTime length fixes
            // the sizes of both arrays below.
            var km = new KaplanMeier(Sample);
            //Vektor s leve vrednostjo Kaplan-Meierove ocene funkcije zanesljivosti v zapisanih izpadnih casih
            var empirical = new double[km.FailureTime.Length + 1];
            //Vektor ocene porazdelitvene funkcije v zapisanih izpadnih casih
            var fitted = new double[km.FailureTime.Length + 2];
            // Entry 0 is a zero sentinel, so the step-below comparison at i = 1 measures against
            // 0.
            empirical[0] = 0;
            // Entry i holds one minus the estimate at FailureTime[i-1], i.e. the estimated
            // distribution function at that failure time; the last entry stays below 1 when the
            // largest observations are censored.
            for (int i = 1; i < km.FailureTime.Length + 1; i++)
                empirical[i] = 1 - km.NonParametricEstimation(km.FailureTime[i - 1]);

            // fitted is padded by one more slot than empirical; index Length + 1 is written but
            // never read by the deviation loop below.
            fitted[0] = 0;
            // Both arrays share one index: fitted[i] is the model distribution function at
            // FailureTime[i − 1] and is paired with empirical[i].
            for (int i = 1; i < km.FailureTime.Length + 1; i++)
                fitted[i] = Rvariate.F(km.FailureTime[i - 1]);
            fitted[km.FailureTime.Length + 1] = 1;
            //Najvecje odstopanje ocen funkcij
            double gamma = 0;
            // gamma holds the largest amount by which the empirical step exceeds the model, and
            // gamma1 the largest amount by which the model exceeds the step just below. Both start
            // at 0, so negative gaps never count.
            double gamma1 = 0;
            for (int i = 1; i < km.FailureTime.Length + 1; i++)
            {
                // Upper gap at the i-th failure time. For example, empirical[i] = 0.40 and
                // fitted[i] = 0.32 give 0.08.
                var value = empirical[i] - fitted[i];
                if (value > gamma)
                    gamma = value;
                // The lower gap compares the model with the previous step, empirical[i − 1], which
                // for i = 1 is the zero sentinel. For example, fitted[1] = 0.05 gives 0.05.
                value = fitted[i] - empirical[i - 1];
                if (value > gamma1)
                    gamma1 = value;
            }
            // N sums every entry of km.NumberOfFailures and is held as a double, so the products
            // and the square root below stay in floating point.
            double N = 0;
            for (int i = 0; i < km.NumberOfFailures.Length; i++)
                N += km.NumberOfFailures[i];
            // The result is sqrt(N)·D + 1/(6·sqrt(N)), where D is the larger gap. For example, N =
            // 25 and D = 0.2 give (30 + 1)/30 ≈ 1.033. Equal gaps take the else branch with the
            // same value, and N = 0 divides by zero, giving +∞.
            if (gamma > gamma1)
                return (6 * N * gamma + 1)/(6 * Math.Sqrt(N));
            else
                return (6 * N * gamma1 + 1)/(6 * Math.Sqrt(N));
        }

        /// <summary>
        /// Null is returned whenever the family name, or the exact combination of estimated
        /// parameters, is not listed below.
        /// </summary>
        [CanBeNull]
        public override RVariateBase Distribution(RVContinuous rv)
        {
            // This check runs before any name test, so with no estimated parameter every family
            // gets the plain Kolmogorov distribution.
            if (rv.Parameters.Count(p => p.Value.IsEstimated) == 0)
                return new RVKolmogorov();
            // EstimatedParameters combines flags, and each case label below matches only its exact
            // combination. For example, the exponential and Rayleigh branch lists only Scale, so
            // Shift | Scale returns null there.
            EstimatedParameter ep = rv.EstimatedParameters;
            // Exponential and Rayleigh share one branch and one RVGamma argument set.
            if (rv.Name == Resources.NameExponential || rv.Name == Resources.NameReley)
            {
                switch (ep)
                {
                    case EstimatedParameter.Scale:
                        return new RVGamma(0.295, 0.0861, 5.1092);
                }
                return null;
            }
            if (rv.Name == Resources.NameSemiNormal)
            {
                switch (ep)
                {
                    case EstimatedParameter.Scale:
                        return new ContinuousVariates.RVGamma(0.31, 0.1001, 4.5462);
                }
                return null;
            }
            if (rv.Name == Resources.NameMaxwell)
            {
                switch (ep)
                {
                    case EstimatedParameter.Scale:
                        return new RVGamma(0.287, 0.0794, 5.4566);
                }
                return null;
            }
            // For the normal family, each of the three listed combinations returns a different
            // object: RVGamma when both shift and scale are estimated, and RVBeta3 when only one
            // of them is.
            if (rv.Name == Resources.NameNormal)
            {
                switch (ep)
                {
                    case EstimatedParameter.Shift | EstimatedParameter.Scale:
                        return new RVGamma(0.262, 0.058, 6.4721);
                    case EstimatedParameter.Shift:
                        return new ContinuousVariates.RVBeta3(0.300, 1.4774, 5.2604, 7.4327, 2.1872);
                    case EstimatedParameter.Scale:
                        return new ContinuousVariates.RVBeta3(0.303, 2.3872, 4.8849, 5.2341, 3.6279);
                }
                return null;
            }
            if (rv.Name == Resources.NameCauchy)
            {
                switch (ep)
                {
                    case EstimatedParameter.Shift | EstimatedParameter.Scale:
                        return new RVGamma(0.26, 0.0654, 5.3642);
                    case EstimatedParameter.Shift:
                        return new RVGamma(0.2528, 0.078, 5.986);
                    case EstimatedParameter.Scale:
                        return new RVGamma(0.335, 0.1463, 3.0987);
                }
                return null;
            }
            // The Weibull branch and the Minimum/Maximum branch use the same three RVGamma
            // argument sets. They are keyed by Scale | Form, Scale and Form here, and by Shift |
            // Scale, Shift and Scale in the Minimum/Maximum branch.
            if (rv.Name == Resources.NameWeibull)
            {
                switch (ep)
                {
                    case EstimatedParameter.Scale | EstimatedParameter.Form:
                        return new RVGamma(0.2598, 0.0563, 6.6012);
                    case EstimatedParameter.Scale:
                        return new RVGamma(0.292, 0.0848, 5.2194);
                    case EstimatedParameter.Form:
                        return new RVGamma(0.335, 0.1355, 3.6805);
                }
                return null;
            }
            if (rv.Name == Resources.NameMinimum || rv.Name == Resources.NameMaximum)
            {
                switch (ep)
                {
                    case EstimatedParameter.Shift | EstimatedParameter.Scale:
                        return new RVGamma(0.2598, 0.0563, 6.6012);
                    case EstimatedParameter.Shift:
                        return new RVGamma(0.292, 0.0848, 5.2194);
                    case EstimatedParameter.Scale:
                        return new RVGamma(0.335, 0.1355, 3.6805);
                }
                return null;
            }
            // For the gamma family, the choice also depends on rv[ParameterType.Form], tested
            // against the upper limits 0.4, 0.75, 1.5, 2.5, 3.5 and 4.5. The first limit the value
            // falls below wins, and any value from 4.5 up takes the last object.
            if (rv.Name == Resources.NameGamma)
            {
                switch (ep)
                {
                    case EstimatedParameter.Scale | EstimatedParameter.Form:
                        // For example, a form of 2.0 fails the tests for 0.4, 0.75 and 1.5 and
                        // receives the argument set of the below-2.5 band.
                        if (rv[ParameterType.Form] < 0.4)
                            return new ContinuousVariates.RVBeta3(0.27, 1.507, 6.9705, 5.6777, 3.6297);
                        if (rv[ParameterType.Form] < 0.75)
                            return new ContinuousVariates.RVBeta3(0.2774, 1.4483, 6.4083, 5.9339, 3.2063);
                        if (rv[ParameterType.Form] < 1.5)
                            return new ContinuousVariates.RVBeta3(0.2903, 1.3607, 5.6031, 6.1293, 2.7065);
                        if (rv[ParameterType.Form] < 2.5)
                            return new ContinuousVariates.RVBeta3(0.2862, 1.328, 5.8324, 6.1446, 2.7546);
                        if (rv[ParameterType.Form] < 3.5)
                            return new ContinuousVariates.RVBeta3(0.2827, 1.3203, 6.0393, 6.1276, 2.8312);
                        if (rv[ParameterType.Form] < 4.5)
                            return new ContinuousVariates.RVBeta3(0.2807, 1.317, 6.1584, 6.1187, 2.8748);
                        return new ContinuousVariates.RVBeta3(0.2801, 1.314, 6.1957, 6.1114, 2.8894);
                    // The same banding applies when only scale is estimated, with its own argument
                    // sets, and again for a form-only estimate.
                    case EstimatedParameter.Scale:
                        if (rv[ParameterType.Form] < 0.4)
                            return new ContinuousVariates.RVBeta3(0.281, 1.944, 6.6871, 4.8368, 4.4047);
                        if (rv[ParameterType.Form] < 0.75)
                            return new ContinuousVariates.RVBeta3(0.28, 4.847, 6.9356, 5.0081, 4.3582);
                        if (rv[ParameterType.Form] < 1.5)
                            return new ContinuousVariates.RVBeta3(0.282, 1.6875, 6.7187, 5.374, 3.7755);
                        if (rv[ParameterType.Form] < 2.5)
                            return new ContinuousVariates.RVBeta3(0.282, 4.00, 5.8359, 22.6032, 2.1921);
                        if (rv[ParameterType.Form] < 3.5)
                            return new ContinuousVariates.RVBeta3(0.282, 4.00, 5.9055, 24.4312, 2.0996);
                        if (rv[ParameterType.Form] < 4.5)
                            return new ContinuousVariates.RVBeta3(0.282, 4.00, 5.9419, 27.1264, 1.9151);
                        return new ContinuousVariates.RVBeta3(0.282, 4.00, 5.8774, 30.0692, 1.7199);
                    case EstimatedParameter.Form:
                        if (rv[ParameterType.Form] < 0.4)
                            return new ContinuousVariates.RVBeta3(0.28, 1.6503, 6.4536, 5.7519, 3.3099);
                        if (rv[ParameterType.Form] < 0.75)
                            return new ContinuousVariates.RVBeta3(0.28, 1.6154, 6.386, 5.9685, 3.1228);
                        if (rv[ParameterType.Form] < 1.5)
                            return new ContinuousVariates.RVBeta3(0.28, 1.5501, 6.1176, 6.4704, 2.6933);
                        if (rv[ParameterType.Form] < 2.5)
                            return new ContinuousVariates.RVBeta3(0.28, 1.484, 6.1387, 6.5644, 2.6021);
                        if (rv[ParameterType.Form] < 3.5)
                            return new ContinuousVariates.RVBeta3(0.28, 1.459, 6.1221, 6.6131, 2.5536);
                        if (rv[ParameterType.Form] < 4.5)
                            return new ContinuousVariates.RVBeta3(0.28, 1.4494, 6.0827, 6.7095, 2.4956);
                        return new ContinuousVariates.RVBeta3(0.28, 1.4432, 6.0887, 6.7265, 2.4894);
                }
                return null;
            }
            // SbJohnson has no Shift or Scale cases, so only combinations of its two form flags
            // are matched.
            if (rv.Name == Resources.NameSbJohnson)
            {
                switch (ep)
                {
                    case EstimatedParameter.Form | EstimatedParameter.Form2:
                        return new ContinuousVariates.RVBeta3(0.27, 1.6143, 6.6559, 8.1766, 2.9405);
                    case EstimatedParameter.Form:
                        return new ContinuousVariates.RVBeta3(0.27, 1.479, 6.3484, 7.4913, 2.3663);
                    case EstimatedParameter.Form2:
                        return new ContinuousVariates.RVBeta3(0.27, 2.3878, 6.8242, 4.7737, 5.2621);
                }
                return null;
            }
            // SlJohnson maps seven flag combinations onto the three RVBeta3 argument sets used by
            // SbJohnson. Form2 paired with another flag shares the first set, combinations of
            // Scale and Form share the second, and Form2 alone takes the third.
            if (rv.Name == Resources.NameSlJohnson)
            {
                switch (ep)
                {
                    // The stacked case labels fall through to one return, so each of these three
                    // exact combinations yields an object built from the same arguments.
                    case EstimatedParameter.Scale | EstimatedParameter.Form | EstimatedParameter.Form2:
                    case EstimatedParameter.Form | EstimatedParameter.Form2:
                    case EstimatedParameter.Scale | EstimatedParameter.Form2:
                        return new ContinuousVariates.RVBeta3(0.27, 1.6143, 6.6559, 8.1766, 2.9405);
                    case EstimatedParameter.Scale | EstimatedParameter.Form:
                    case EstimatedParameter.Scale:
                    case EstimatedParameter.Form:
                        return new ContinuousVariates.RVBeta3(0.27, 1.479, 6.3484, 7.4913, 2.3663);
                    case EstimatedParameter.Form2:
                        return new ContinuousVariates.RVBeta3(0.27, 2.3878, 6.8242, 4.7737, 5.2621);
                }
                return null;
            }
            // SuJohnson lists all fifteen non-empty combinations of its four flags. Each has its
            // own RVBeta3 argument set, except Form alone and Form2 alone, which reuse the
            // SbJohnson sets.
            if (rv.Name == Resources.NameSuJohnson)
            {
                switch (ep)
                {
                    case EstimatedParameter.Shift | EstimatedParameter.Scale |
                         EstimatedParameter.Form | EstimatedParameter.Form2:
                        return new ContinuousVariates.RVBeta3(0.27, 0.9839, 6.1239, 7.9516, 2.24033);
                    case EstimatedParameter.Scale | EstimatedParameter.Form | EstimatedParameter.Form2:
                        return new ContinuousVariates.RVBeta3(0.27, 1.4361, 6.2414, 6.4027, 3.7458);
                    case EstimatedParameter.Shift | EstimatedParameter.Form | EstimatedParameter.Form2:
                        return new ContinuousVariates.RVBeta3(0.26, 1.1317, 6.4262, 6.9732, 2.7325);
                    case EstimatedParameter.Shift | EstimatedParameter.Scale | EstimatedParameter.Form2:
                        return new ContinuousVariates.RVBeta3(0.25, 1.1766, 7.1354, 8.0363, 2.7466);
                    case EstimatedParameter.Shift | EstimatedParameter.Scale | EstimatedParameter.Form:
                        return new ContinuousVariates.RVBeta3(0.25, 0.9291, 6.6889, 8.1712, 2.3857);
                    case EstimatedParameter.Form | EstimatedParameter.Form2:
                        return new ContinuousVariates.RVBeta3(0.270, 1.426, 6.4792, 7.0243, 2.8437);
                    case EstimatedParameter.Scale | EstimatedParameter.Form2:
                        return new ContinuousVariates.RVBeta3(0.270, 2.4123, 5.9751, 4.4559, 5.6810);
                    case EstimatedParameter.Scale | EstimatedParameter.Form:
                        return new ContinuousVariates.RVBeta3(0.27, 1.4226, 6.4496, 6.7714, 3.3119);
                    case EstimatedParameter.Shift | EstimatedParameter.Scale:
                        return new ContinuousVariates.RVBeta3(0.27, 1.0904, 6.2438, 6.9161, 2.5011);
                    case EstimatedParameter.Shift | EstimatedParameter.Form2:
                        return new ContinuousVariates.RVBeta3(0.27, 1.2838, 6.4839, 7.0152, 2.7376);
                    case EstimatedParameter.Shift | EstimatedParameter.Form:
                        return new ContinuousVariates.RVBeta3(0.27, 1.3317, 6.3069, 6.1065, 3.2916);
                    case EstimatedParameter.Form2:
                        return new ContinuousVariates.RVBeta3(0.27, 2.3878, 6.8242, 4.7737, 5.2621);
                    case EstimatedParameter.Form:
                        return new ContinuousVariates.RVBeta3(0.27, 1.479, 6.3484, 7.4913, 2.3663);
                    case EstimatedParameter.Scale:
                        return new ContinuousVariates.RVBeta3(0.29, 2.3802, 5.3417, 4.644, 4.7448);
                    case EstimatedParameter.Shift:
                        return new ContinuousVariates.RVBeta3(0.27, 1.6516, 6.6252, 7.4025, 3.0590);
                }
                return null;
            }
            // Any family name not matched above ends here with null, even when some of its
            // parameters are estimated.
            return null;
        }
    }
}
