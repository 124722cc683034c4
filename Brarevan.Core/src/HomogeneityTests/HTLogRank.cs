using Brarevan.Core.Attributes;
using Brarevan.Core.ContinuousVariates;
using Brarevan.Core.Properties;
using Brarevan.LinearAlgebra;
using System;
using System.Linq;

namespace Brarevan.Core.HomogeneityTests
{
    /// <summary>
    /// Classe HTLogRank: Logrank test
    /// Homogeneity test comparing two samples
    /// </summary>
    [StatsObject("NameLogRank")]
    public class HTLogRank : HomogeneityTest
    {
        /// <summary>
        /// constructor: Set the two samples to test (inherited from HomogeneityTest)
        /// </summary>
        /// <param name="sample1">the sample of Observations 1</param>
        /// <param name="sample2">the sample of Observations 2</param>
        public HTLogRank(Sample<Observation> sample1, Sample<Observation> sample2) : base(sample1, sample2) { }

        /// <summary>
        /// Method to calculate the value of Logrank test
        /// </summary>
        public override double Statistic()
        {
            double observedMinusExpected = 0;
            double v = 0;

            // Each complete observation adds one risk-set term, with n1 and n2 counting
            // observations at or above that time, censored ones included.
            foreach (var o1 in Sample1)
                if (o1.Type == ObservationType.Complete)
                {
                    int n1 = Sample1.Count(obs => obs.Value >= o1.Value);
                    int n2 = Sample2.Count(obs => obs.Value >= o1.Value);
                    int n = n1 + n2;
                    // d1 and d count only complete observations tied at this value.
                    int d1 = Sample1.Count(obs => obs.Value == o1.Value && obs.Type == ObservationType.Complete);
                    int d = d1 + Sample2.Count(obs => obs.Value == o1.Value && obs.Type == ObservationType.Complete);
                    // d1 - n1*d/n is the observed minus the expected events of sample 1 at this
                    // time; each of the d tied complete observations adds 1/d of it, so the time
                    // counts once.
                    observedMinusExpected = observedMinusExpected + (d1 - (double)n1 * d / n) / d
                            ;
                    // The hypergeometric variance term n1*n2*d*(n-d)/(n^2*(n-1)), 0 when n = 1.
                    v = v + ((double)n1 * n2 * d * (n - d)) / ((double)n * n * Math.Max(n - 1, 1)) / d;
                }
            // Sample2 repeats the same sum, so a tie shared by both samples is also split over
            // all its complete observations.
            foreach (var o2 in Sample2)
                if (o2.Type == ObservationType.Complete)
                {
                    int n1 = Sample1.Count(obs => obs.Value >= o2.Value);
                    int n2 = Sample2.Count(obs => obs.Value >= o2.Value);
                    int n = n1 + n2;
                    int d1 = Sample1.Count(obs => obs.Value == o2.Value && obs.Type == ObservationType.Complete);
                    int d = d1 + Sample2.Count(obs => obs.Value == o2.Value && obs.Type == ObservationType.Complete);
                    observedMinusExpected = observedMinusExpected + (d1 - (double)n1 * d / n) / d;
                    v = v + ((double)n1 * n2 * d * (n - d)) / ((double)n * n * Math.Max(n - 1, 1)) / d;
                }
            // The standardised difference is standard normal; its absolute value makes the test
            // two-sided. v is 0 when there are no complete observations or when every risk set is
            // a single time with d = n, and then the ratio is not a finite number.
            return Math.Abs(observedMinusExpected / Math.Sqrt(v));
        }

        public override RVariateBase Distribution()
        {
            return new RVSemiNormal(0, 1);
        }
    }
}
