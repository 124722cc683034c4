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
        Domain,
        // Core's names: a constant keeps its X0 slot; a continuous or estimated one has a domain.
        Constant = Fixed,
        Continuous = Domain,
        Estimated = Domain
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
        RightOut,
        // Core's names. Those naming a side are that side's type. The others are given the side
        // they are passed in by ContinuousDomain (a lone bound is a lower one): up to OpenClosed
        // they are open on the left, from ClosedOpen closed; on the right OpenClosed and those
        // after ClosedOpen are closed.
        LeftClosed = LeftIn, LeftInclosed = LeftIn, LeftNotInclosed = LeftOut, OpenMinus = LeftOut,
        RightClosed = RightIn, RightInclosed = RightIn, RightNotInclosed = RightOut, OpenPlus = RightOut,
        Open, OPEN, Exclusive, UnClosed, Infinite, OpenClosed,
        ClosedOpen, Closed, Close, CLOSED, Inclusive, None, NONE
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
