// ReSharper disable once CheckNamespace
namespace Brarevan.Optimization.Methods
{
    /// <summary>
    /// Метод Розенброка.
    /// </summary>
    public sealed class Rosenbrok : MultivariateOptimizator
    {
        /// <summary>
        /// Adds no members; all behaviour comes from MultivariateOptimizator.
        /// </summary>
        public Rosenbrok(OptimizableFunction function) : base(function)
        {}
    }
}
