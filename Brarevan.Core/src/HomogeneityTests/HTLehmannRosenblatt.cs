using System;
using System.Collections.Generic;
using Brarevan.Core.Attributes;
using Brarevan.Core.SpecialVariates;
using Brarevan.Optimization;

namespace Brarevan.Core.HomogeneityTests
{
    /// <summary>
    /// Предоставляет функциональные возможности для однородности выборок по критерию Лемана-Розенблатта.
    /// </summary>
    [StatsObject("NameLehmannRosenblatt")]
    public class HTLehmannRosenblatt : HomogeneityTest
    {
        /// <summary>
        /// Создает критерий Лемана-Розенблатта однородности двух выборок.
        /// </summary>
        /// <param name="sample1">Первая выборка, имеющая распределение Fx.</param>
        /// <param name="sample2">Вторая выборка, имеющая распределение Fy.</param>
        public HTLehmannRosenblatt(Sample<Observation> sample1, Sample<Observation> sample2) : base (sample1, sample2)
        {

        }


        public override double Statistic()
        {
            // Pools both samples so that ranks are taken over the combined ordering.
            int n = Sample1.Size + Sample2.Size;
            var x = new double[n];
            // Each entry is {original index, sample number 0 or 1}, and it is sorted in step with
            // x.
            List<int>[] tags = new List<int>[Sample1.Size + Sample2.Size]; //0 - номер элемента, 1 - выборка, которой принадлежит элемент
            
            var y = new double[n];
            for (int i = 0; i < Sample1.Size; i++)
            {
                x[i] = Sample1[i].Value;
                tags[i] = new List<int>(){i,0};
            }
            for (int i = Sample1.Size; i < n; i++)
            {
                x[i] = Sample2[i - Sample1.Size].Value;
                tags[i] = new List<int>(){i,1};
            }
            // Sorting by value reorders the tags in step, so the tags then follow ascending value.
            Array.Sort(x,tags);
            for(int i=0;i<n;i++)
                y[tags[i][0]] = i+1;

            int j, shift=0;

            // Ties get the average of their ranks, e.g. a tie at sorted positions 3 and 4 gets 3.5
            // each.
            for (int i = 0; i < n; i+=shift)
            {
                shift = 0;
                while (i + shift < n && x[i] == x[i + shift]) shift++;
                if (shift > 1)
                {
                    int rankSum = 0;
                    for (j = 0; j < shift; j++)
                        rankSum += i + j + 1;
                    double mean = (double)rankSum / shift;
                    for (j = i; j < i + shift; j++)
                        y[tags[j][0]] = mean;
                }
            }
            double squares1 = 0, squares2 = 0;
            int rank1 = 0, rank2 = 0;
            // Runs over sorted positions, counting how many elements of each sample have been seen
            // so far, which is the rank within that sample; y holds the pooled ranks by original index.
            for (int i = 0; i < n; i++)
            {
                if (tags[i][1] == 0)
                {
                    rank1++;
                    squares1 += Math.Pow(y[tags[i][0]] - rank1, 2);
                }
                else
                {
                    rank2++;
                    squares2 += Math.Pow(y[tags[i][0]] - rank2, 2);
                }
            }

            // Lehmann–Rosenblatt statistic: weighted sums of squared rank differences, minus the
            // centering term (4mn-1)/(6(m+n)).
            return (Sample1.Size*squares1 + Sample2.Size * squares2) / ((double)n*Sample1.Size*Sample2.Size) -
                (4.0 * Sample1.Size * Sample2.Size - 1) / (6.0 * n);
        }

        public override RVariateBase Distribution()
        {
            // The limiting distribution of the statistic under homogeneity is the one used here.
            return new RVa1();
        }
    }
}
