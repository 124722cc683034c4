using System;
using System.Linq;
using Brarevan.Core.Attributes;
using Brarevan.Core.ContinuousVariates;

namespace Brarevan.Core.HomogeneityTests
{
    /// <summary>
    /// Обобщенный критерий Уилкоксона (Гехана) однородности двух цензурированных выборок
    /// в форме Мантеля.
    /// </summary>
    [StatsObject("NameGehan")]
    public class HTGehan : HomogeneityTest
    {
        public HTGehan(Sample<Observation> sample1, Sample<Observation> sample2) : base(sample1, sample2) { }

        /// <summary>
        /// Модуль W/sqrt(D): W - сумма оценок U первой выборки, где U наблюдения - число
        /// наблюдений объединенной выборки, заведомо меньших его, минус число заведомо больших;
        /// D = n1·n2·ΣU²/(n(n - 1)) по объединенной выборке.
        /// </summary>
        public override double Statistic()
        {
            var all = Sample1.Concat(Sample2).ToList();
            double w = 0, d = 0;
            for (int k = 0; k < all.Count; k++)
            {
                double u = all.Count(o => Less(o, all[k])) - all.Count(o => Less(all[k], o));
                d += u * u;
                if (k < Sample1.Size)
                    w += u;
            }
            int n = all.Count;
            return Math.Abs(w) / Math.Sqrt(Sample1.Size * (double)Sample2.Size * d / (n * (n - 1.0)));
        }

        /// <summary>
        /// Наблюдение a заведомо меньше b: a - отказ раньше b, а если b цензурировано, то не позже.
        /// </summary>
        private static bool Less(Observation a, Observation b)
        {
            return a.Type == ObservationType.Complete &&
                   (a.Value < b.Value || (a.Value == b.Value && b.Type != ObservationType.Complete));
        }

        /// <summary>
        /// W/sqrt(D) асимптотически стандартный нормальный, его модуль - полунормальный.
        /// </summary>
        public override RVariateBase Distribution()
        {
            return new RVSemiNormal(0, 1);
        }
    }
}
