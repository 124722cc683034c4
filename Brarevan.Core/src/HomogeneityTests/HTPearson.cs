/*
 * Tests two paired samples for correlation. Statistic turns Pearson's r, taken over pairs matched
 * by index, into a t-type statistic. Distribution supplies the Student law with n − 2 degrees of
 * freedom that the statistic is compared with.
 */
using System;
using Brarevan.Core.SpecialVariates;

namespace Brarevan.Core.HomogeneityTests
{
    /// <summary>
    /// Тест Пирсона (коэффициент корреляции двух парных выборок).
    /// </summary>
    public class HTPearson : HomogeneityTest
    {
        public HTPearson(Sample<Observation> sample1, Sample<Observation> sample2)
            : base(sample1, sample2)
        {
        }

        /// <summary>
        /// Модуль статистики |r|·sqrt((n - 2)/(1 - r^2)) по коэффициенту корреляции r пар
        /// (Sample1[i], Sample2[i]).
        /// </summary>
        public override double Statistic()
        {
            // Pairs are matched by position, so samples of unequal size throw before any sum is
            // taken.
            if (Sample1.Size != Sample2.Size)
                throw new Exception("Sample sizes are expected to be equal.");
            int n = Sample1.Size;

            double meanX = Sample1.Mean(), meanY = Sample2.Mean();
            double sxy = 0, sxx = 0, syy = 0;
            for (int i = 0; i < n; i++)
            {
                double dx = Sample1[i].Value - meanX, dy = Sample2[i].Value - meanY;
                sxy += dx * dy;
                sxx += dx * dx;
                syy += dy * dy;
            }

            // For example, r = 0.6 with n = 10 gives 0.6·sqrt(8/0.64) = 0.6·3.536 ≈ 2.121.
            double r = sxy / Math.Sqrt(sxx * syy);
            return Math.Abs(r) * Math.Sqrt((n - 2) / (1 - r * r));
        }

        public override RVariateBase Distribution()
        {
            return new RVStudent(Sample1.Size - 2);
        }
    }
}
