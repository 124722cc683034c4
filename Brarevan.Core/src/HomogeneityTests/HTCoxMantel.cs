using System;
using System.Linq;
using Brarevan.Core.Attributes;
using Brarevan.Core.ContinuousVariates;

namespace Brarevan.Core.HomogeneityTests
{
    /// <summary>
    /// Критерий Кокса-Мантеля однородности двух цензурированных выборок.
    /// </summary>
    [StatsObject("NameCoxMantel")]
    public class HTCoxMantel : HomogeneityTest
    {
        public HTCoxMantel(Sample<Observation> sample1, Sample<Observation> sample2) : base(sample1, sample2) { }

        /// <summary>
        /// Модуль U/sqrt(I): U = r2 - Σm·A - число отказов второй выборки минус ожидаемое, где в
        /// каждый момент отказа m - число отказов, r - число наблюдений под риском, A - доля
        /// второй выборки среди них; I = Σm(r - m)/(r - 1)·A(1 - A).
        /// </summary>
        public override double Statistic()
        {
            var times = Sample1.Concat(Sample2).Where(o => o.Type == ObservationType.Complete)
                .Select(o => o.Value).Distinct();
            double u = 0, i = 0;
            foreach (var t in times)
            {
                double r2 = Sample2.Count(o => o.Value >= t);
                double r = Sample1.Count(o => o.Value >= t) + r2;
                double m = Sample1.Count(o => o.Value == t && o.Type == ObservationType.Complete);
                double m2 = Sample2.Count(o => o.Value == t && o.Type == ObservationType.Complete);
                m += m2;
                double a = r2 / r;
                u += m2 - m * a;
                if (r > 1)
                    i += m * (r - m) / (r - 1) * a * (1 - a);
            }
            return Math.Abs(u) / Math.Sqrt(i);
        }

        /// <summary>
        /// U/sqrt(I) асимптотически стандартный нормальный, его модуль - полунормальный.
        /// </summary>
        public override RVariateBase Distribution()
        {
            return new RVSemiNormal(0, 1);
        }
    }
}
