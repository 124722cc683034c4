using System;
using Brarevan.LinearAlgebra;

namespace Brarevan.Core
{
    /// <summary>
    /// Критерий проверки гипотезы о значениях параметров закона распределения по выборке или
    /// параметров модели.
    /// </summary>
    public abstract class ParametersTest
    {
        /// <summary>
        /// Выборка (при проверке параметров закона распределения)
        /// </summary>
        protected Sample<Observation> Sample { get; private set; }

        /// <summary>
        /// Закон распределения (при проверке параметров закона распределения)
        /// </summary>
        protected RVariate Rvariate { get; private set; }

        /// <summary>
        /// Модель (при проверке параметров модели)
        /// </summary>
        protected SemiparametricModel SemiparametricModel { get; private set; }

        protected ParametersTest(Sample<Observation> sample, RVariate rvariate)
        {
            if (sample == null) throw new ArgumentNullException("sample");
            if (rvariate == null) throw new ArgumentNullException("rvariate");

            Sample = sample;
            Rvariate = rvariate;
        }

        protected ParametersTest(SemiparametricModel model)
        {
            if (model == null) throw new ArgumentNullException("model");

            SemiparametricModel = model;
        }

        /// <summary>
        /// Статистика критерия для гипотезы, заданной по умолчанию
        /// </summary>
        public abstract double Statistic();

        /// <summary>
        /// Статистика критерия для гипотезы о равенстве параметров вектору <paramref name="beta0"/>
        /// </summary>
        public abstract double Statistic(Vector beta0);
    }
}
