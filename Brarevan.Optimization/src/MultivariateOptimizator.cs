using Brarevan.LinearAlgebra;


namespace Brarevan.Optimization
{
    /// <summary>
    /// Абстрактный класс для методов 
    /// нулевого, первого порядка 
    /// для задач многомерной безусловной оптимиации
    /// </summary>
    public abstract class MultivariateOptimizator : Optimizator
    {
        /// <summary>
        /// Метод для одномерной оптимизации
        /// </summary>
        private UnivariateMethod _univariateMethod;

        /// <summary>
        /// Метод для одномерной оптимизации
        /// </summary>
        public UnivariateMethod UnivariateMethod
        {
            get { return _univariateMethod; }
            set { _univariateMethod = value; }
        }


        protected MultivariateOptimizator(OptimizableFunction function)
            : base(function)
        {
            // GoldenSection is the default for line searches made by derived methods.
            UnivariateMethod = UnivariateMethod.GoldenSection;
        }
    }
}
