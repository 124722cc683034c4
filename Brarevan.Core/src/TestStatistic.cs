using System;
using Brarevan.Optimization;

namespace Brarevan.Core
{
    /// <summary>
    /// Статистика критерия проверки гипотезы о законе распределения. Значение статистики
    /// вычисляется как функция от вектора параметров закона.
    /// </summary>
    public abstract class TestStatistic : OptimizableFunction
    {
        /// <summary>
        /// Выборка наблюдений
        /// </summary>
        protected Sample<Observation> Sample;

        /// <summary>
        /// Предполагаемый закон распределения
        /// </summary>
        protected RVariate Rvariate;

        protected TestStatistic(Sample<Observation> sample, RVariate rvariate)
        {
            if (sample == null) throw new ArgumentNullException("sample");
            if (rvariate == null) throw new ArgumentNullException("rvariate");

            Sample = sample;
            Rvariate = rvariate;
        }

        /// <summary>
        /// Возвращает предельное распределение (аппроксимацию) статистики для закона
        /// <paramref name="rv"/> или null, если оно неизвестно.
        /// </summary>
        [CanBeNull]
        public virtual RVariateBase Distribution(RVContinuous rv)
        {
            return null;
        }
    }
}
