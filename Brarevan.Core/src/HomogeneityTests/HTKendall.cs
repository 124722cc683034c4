/*
 * Computes a Kendall rank-correlation statistic for two equal-size paired samples, referred to the
 * standard normal distribution. Statistic sorts the pairs by the first sample's values, writes
 * them back into both samples, ranks each with mean ranks, counts discordant pairs and normalises
 * the resulting tau.
 */
using System;
using Brarevan.Core.ContinuousVariates;
using Brarevan.Core.NonparametricMethods;

namespace Brarevan.Core.HomogeneityTests
{
    /// <summary>
    /// Тест Кендалла.
    /// </summary>
    public class HTKendall : HomogeneityTest
    {
        public HTKendall(Sample<Observation> sample1, Sample<Observation> sample2)
            : base(sample1, sample2)
        {
        }

        public override double Statistic()
        {
            if (Sample1.Size != Sample2.Size)
                throw new Exception("Sample sizes are expected to be equal.");
            int n = Sample1.Size;

            var x = new double[n];
            var y = new double[n];

            for (int i = 0; i < n; i++)
            {
                x[i] = Sample1[i].Value;
                y[i] = Sample2[i].Value;
            }

            // Sorts x and moves y's elements in step, keeping each pair together.
            Array.Sort(x, y); // переставляет элементы массива в порядке возрастания

            // Overwrites the callers' observation values, so both samples stay reordered after the
            // call.
            for (int i = 0; i < n; i++)
            {
                Sample1[i].Value = x[i];
                Sample2[i].Value = y[i];
            }

            Sample<Observation> sampleRankA = Sample1.CreateSampleRankMean(); //создание выборки среднких рангов 
            Sample<Observation> sampleRankB = Sample2.CreateSampleRankMean();

            // The result is |1 − 4k/(n(n−1))| / sqrt(2(2n+5)/(9n(n−1))); for n = 4 and k = 0 that
            // gives 1 / 0.4907 ≈ 2.04.
            int k = 0;

            for (int i = 0; i < n - 1; i++)
            {
                // Since A's ranks never decrease with index, a pair is discordant when B's rank
                // falls, or B ties while A does not.
                for (int j = i + 1; j < n; j++)
                    if ((sampleRankB[i].Value > sampleRankB[j].Value) ||
                        ((sampleRankB[i].Value == sampleRankB[j].Value) && (sampleRankA[i].Value != sampleRankA[j].Value)))
                        k++;
            }
            // несогласуемые пары наблюдений = K 

            return Math.Abs(1 - 4 * k/((double) n*(n - 1)))/
                       (Math.Sqrt(2*(2*n + 5)/(9*((double) n*(n - 1)))));
        }

        public override RVariateBase Distribution()
        {
            return new RVNormal(0, 1);
        }
    }
}
