using System.Linq;

namespace Brarevan.Core.NonparametricMethods
{
    /// <summary>
    /// Оценка Нельсона-Аалена накопленной функции интенсивности отказов по цензурированной выборке.
    /// </summary>
    public sealed class NelsonAalen : NonParametricMethod<Observation>
    {
        /// <summary>
        /// Оценка накопленной функции интенсивности в каждый момент отказа
        /// </summary>
        private readonly double[] _hazard;

        public NelsonAalen(Sample<Observation> sample) : base(sample)
        {
            DifferentFailure();
            NumberOfFailuresAndCensored();

            _hazard = new double[FailureTime.Length];
            double h = 0;
            int i = 0;
            for (int j = 0; j < FailureTime.Length; j++)
            {
                // As in Kaplan-Meier, the risk set holds every observation not less than the
                // failure time.
                while (Sample[i].Value < FailureTime[j]) i++;
                h += (double)NumberOfFailures[j] / (Sample.Size - i);
                _hazard[j] = h;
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
        /// Возвращает оценку накопленной функции интенсивности в момент <paramref name="t"/>:
        /// сумму d/n по моментам отказов, не превосходящим t.
        /// </summary>
        public override double NonParametricEstimation(double t)
        {
            double h = 0;
            for (int j = 0; j < FailureTime.Length && FailureTime[j] <= t; j++)
                h = _hazard[j];
            return h;
        }
    }
}
