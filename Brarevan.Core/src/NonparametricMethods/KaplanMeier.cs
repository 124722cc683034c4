using System.Linq;

namespace Brarevan.Core.NonparametricMethods
{
    /// <summary>
    /// Оценка Каплана-Мейера (множительная оценка) функции надежности по цензурированной выборке.
    /// </summary>
    public sealed class KaplanMeier : NonParametricMethod<Observation>
    {
        /// <summary>
        /// Оценка функции надежности в каждый момент отказа
        /// </summary>
        private readonly double[] _survival;

        public KaplanMeier(Sample<Observation> sample) : base(sample)
        {
            DifferentFailure();
            NumberOfFailuresAndCensored();

            _survival = new double[FailureTime.Length];
            double s = 1;
            int i = 0;
            for (int j = 0; j < FailureTime.Length; j++)
            {
                // The risk set at a failure time holds every observation not less than it, so an
                // observation censored at that very time is still at risk.
                while (Sample[i].Value < FailureTime[j]) i++;
                s *= 1 - (double)NumberOfFailures[j] / (Sample.Size - i);
                _survival[j] = s;
            }
        }

        /// <summary>
        /// Различные моменты отказов в порядке возрастания
        /// </summary>
        protected override void DifferentFailure()
        {
            FailureTime = Sample.Where(o => o.Type == ObservationType.Complete).Select(o => o.Value).Distinct().ToArray();
        }

        /// <summary>
        /// Возвращает оценку функции надежности в момент <paramref name="t"/>: произведение
        /// (1 - d/n) по моментам отказов, не превосходящим t.
        /// </summary>
        public override double NonParametricEstimation(double t)
        {
            double s = 1;
            for (int j = 0; j < FailureTime.Length && FailureTime[j] <= t; j++)
                s = _survival[j];
            return s;
        }
    }
}
