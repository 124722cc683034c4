using Brarevan.Core.ParametersTests;

namespace Brarevan.Core.ConfidenceIntervals
{
    /// <summary>
    /// Предоставляет функциональные возможности доверительного интервала на основе критерия отношения правдоподобия.
    /// </summary>
    public sealed class CILikelihoodRatio : ConfidenceInterval
    {
        /// <summary>  
        /// Создает объект с параметрами выборки и случайной величины.
        /// </summary>
        /// <param name="sample">Выборка.</param> 
        /// <param name="rvariate">Случайная величина.</param>
        /// <param name="alpha">Уровень достоверности.</param>
        public CILikelihoodRatio(Sample<Observation> sample, RVariate rvariate, double alpha) : base(sample, rvariate, alpha)
        {
            // The test and the interval share the same sample and variate.
            ParametersTest = new PTLikelihoodRatio(sample, rvariate);
        }

        /// <summary>
        /// Создает объект на основании модели.
        /// </summary>
        /// <param name="model">Модель</param>
        /// <param name="alpha">Уровень достоверности.</param>
        public CILikelihoodRatio(SemiparametricModel model, double alpha) : base(model, alpha)
        {
            // Model-based construction; the test reads the model's parameters.
            ParametersTest = new PTLikelihoodRatio(model);
        }
    }
}
