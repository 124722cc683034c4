using System.Collections.Generic;
using Brarevan.LinearAlgebra;
using Wintellect.PowerCollections;

namespace Brarevan.Core.TestStatistics
{
    /// <summary>
    /// Статистика Пирсона.
    /// </summary>
    public class TSPearson : TestStatistic
    {
        private readonly List<double> _intervals;
        private Sample<Observation> _intervaled;
        private int _nObserv;

        /// <summary>
        /// Создает интервалы для выборки по данным точкам на координатном луче.
        /// </summary>
        /// <param name="invar">Исходная выборка.</param>
        /// <param name="intervals">Массив точек.</param>
        /// <returns>Интервалы.</returns>
        public static Sample<Observation> CreateIntervals(Sample<Observation> invar, List<double> intervals)
        {
            // Sorts the caller's sample in place.
            invar.Sort();
            if (intervals.Count < 1)
            {
                return invar.Copy();
            }
            var sample = new Sample<Observation>(new BigList<Observation>());
            int k = 0;
            int cellCount = 0;
            int position = 0;
            // Emits one count per interval; after the last boundary, all remaining observations go
            // to the final cell via invar.Size - position.
            foreach (var observation in invar)
            {
                if (observation.Value >= intervals[k])
                {
                    // Each boundary the observation reaches closes a cell, so a cell it skips is
                    // emitted empty.
                    while (k < intervals.Count && observation.Value >= intervals[k])
                    {
                        k++;
                        sample.AddObservation(new Observation(cellCount));
                        cellCount = 0;
                    }
                    // The observation that crosses a boundary opens the next cell, hence cellCount
                    // restarts at 1.
                    cellCount = 1;
                }
                else
                {
                    cellCount++;
                }
                if (k == intervals.Count)
                {
                    sample.AddObservation(new Observation(invar.Size - position));
                    break;
                }
                position++;
            }
            // When the largest observation lies below the last boundary, its cell and the cells
            // above it, the last open one included, are emitted here.
            if (k < intervals.Count)
            {
                for (; k < intervals.Count; k++, cellCount = 0)
                    sample.AddObservation(new Observation(cellCount));
                sample.AddObservation(new Observation(0));
            }
            return sample;
        }

        /// <summary>
        /// Создает статистику Пирсона.
        /// </summary>
        /// <param name="sample">Цензурированная выборка [Lawless J.F., стр. 466.]</param>
        /// <param name="rvariate">конкретная теоретическая закон распределения</param>
        /// <param name="nIntervals">Число интервалов.</param>
        public TSPearson(Sample<Observation> sample, RVariate rvariate, int nIntervals)
            : base(sample, rvariate)
        {
            _nObserv = sample.Size;
            _intervals = new List<double>(nIntervals);
            // Default boundaries are the integers 1 … nIntervals-1, giving nIntervals cells.
            for (var i = 0; i < nIntervals - 1; i++)
                _intervals.Add(i + 1);
            _intervaled = CreateIntervals(sample, _intervals);
        }

        /// <summary>
        /// Создает статистику Пирсона.
        /// </summary>
        /// <param name="sample">Цензурированная выборка [Lawless J.F., стр. 466.]</param>
        /// <param name="rvariate">конкретная теоретическая закон распределения</param>
        /// <param name="intervals">конкретные точки, которые разграничивают интервалы</param>
        public TSPearson(Sample<Observation> sample, RVariate rvariate, IEnumerable<double> intervals)
            : base(sample, rvariate)
        {
            _intervals = new List<double>(intervals);
            _nObserv = sample.Size;
            _intervaled = CreateIntervals(sample, _intervals);
        }

        /// <summary>
        /// Continuous case: cell probabilities are CDF differences, the last cell takes 1 minus the
        /// rest; the result is n·Σ(p - ν)²/p.
        /// </summary>
        private double CFunction(Vector x)
        {
            Rvariate.ApplyParameters(x);
            double pr = 0;
            double statistic = 0;
            // Needs at least two cells; a cell with zero model probability divides by zero.
            int k = _intervaled.Size;
            double pi; double nInt;
            pi = Rvariate.F(_intervals[0]);
            pr += pi;
            nInt = _intervaled[0].Value / _nObserv;
            statistic += ((pi - nInt) * (pi - nInt)) / pi;
            for (int i = 1; i < k - 1; i++)
            {
                pi = Rvariate.F(_intervals[i]) - Rvariate.F(_intervals[i - 1]);
                pr += pi;
                nInt = _intervaled[i].Value / _nObserv;
                statistic += ((pi - nInt) * (pi - nInt)) / (pi);
            }
            pi = 1 - pr;
            nInt = _intervaled[k - 1].Value / _nObserv;
            statistic += ((pi - nInt) * (pi - nInt)) / pi;
            statistic *= _nObserv;
            return statistic;
        }

        public override double Function(Vector x)
        {
            if (Rvariate is RVContinuous)
                return CFunction(x);
            Rvariate.ApplyParameters(x);
            double pr = 0;
            double statistic = 0;
            int k = _intervaled.Size;
            double pi; double nInt;
            // Discrete case: the first cell uses the probability mass at boundary-1, shifted by
            // one, and is added only if that mass is positive.
            if (Rvariate.f(0.0000001 + _intervals[0] - 1) > 0)
            {
                pi = Rvariate.f(0 + _intervals[0] - 1);
                pr += pi;
                nInt = _intervaled[0].Value / _nObserv;
                statistic += ((pi - nInt) * (pi - nInt)) / pi;
            }
            for (int i = 1; i < k - 1; i++)
            {
                pi = Rvariate.F(_intervals[i] - 1) - Rvariate.F(_intervals[i - 1] - 1);
                pr += pi;
                nInt = _intervaled[i].Value / _nObserv;
                statistic += ((pi - nInt) * (pi - nInt)) / (pi);
            }
            pi = 1 - pr;
            nInt = _intervaled[k - 1].Value / _nObserv;
            statistic += ((pi - nInt) * (pi - nInt)) / pi;
            statistic *= _nObserv;
            return statistic;
        }
    }
}
