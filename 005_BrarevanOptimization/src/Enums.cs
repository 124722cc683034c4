using System.ComponentModel;

namespace Brarevan.Optimization
{
    /// <summary>
    /// Тип целевой функции.
    /// </summary>
    public enum OptimumType
    {
        Minimum,
        Maximum
    }

    /// <summary>
    /// Тип переменной в терминах оптимизации.
    /// </summary>
    public enum VariableType
    {
        Free,
        Fixed,
        /// <summary>
        /// A Domain variable must stay within its Domain bounds, a Fixed variable is skipped by the
        /// optimisers, and a Free variable has no declared bounds.
        /// </summary>
        Domain
    }

    /// <summary>
    /// Тип схемы дифференцирования.
    /// </summary>
    public enum DifferentiationScheme
    {
        CenterScheme,
        LeftScheme,
        RightScheme
    }

    /// <summary>
    /// Тип домена независимой переменной функции 
    /// </summary>
    public enum DomainType
    {
        RealAxis,
        SemiAxis,
        Interval,
        Segment
    }

    /// <summary>
    /// Тип границы
    /// </summary>
    public enum BoundType
    {
        LeftIn,
        LeftOut,
        RightIn,
        RightOut
    }

    public enum UnivariateMethod
    {
        Dichotomy,
        GoldenSection,
        Parabola
    }

    public enum MultivariateMethod
    {
        [Description("Gauss")]
        Gauss,
        [Description("СonjugateGradients")]
        СonjugateGradients,
        [Description("Rosenbrok")]
        Rosenbrok,
        /// <summary>
        /// This member has no Description attribute, unlike the others.
        /// </summary>
        GeneticAlgorithm,
        [Description("RandomSearch")]
        RandomSearch
    }

    public enum RandomOptimizationMethod
    {
        [Description("Gauss")]
        Gauss,
        [Description("СonjugateGradients")]
        СonjugateGradients,
        [Description("Rosenbrok")]
        Rosenbrok
    }

    /// <summary>
    /// Operation entries are applied to the two values before them in the postfix list, while all
    /// other entries are pushed as operands.
    /// </summary>
    public enum ExpressionType
    {
        Const,
        Variable,
        Expression,
        Operation
    }
}
