/*
 * These tests exercise the optimization library: univariate searches, multivariate methods and
 * random search minimize or maximize functions wrapped in a small OptimizableFunction subclass.
 * They also check how ContinuousDomain reads bound types and argument order, and how expression
 * constants are parsed. Each optimizer test builds a function whose Variables give each
 * coordinate's type and domain, sets a start point X0, calls Optimize and checks the returned
 * vector. Constant variables are expected to come back exactly at their start values.
 */
using System;
using Brarevan.LinearAlgebra;
using Brarevan.Optimization;
using Brarevan.Optimization.Methods;
using Xunit;

public class OptimizationTests
{
    // A function built as Core builds its own: a subclass that adds its variables.
    class Fn : OptimizableFunction
    {
        readonly Func<Vector, double> _f;
        /// <summary>
        /// Variables are added in the order given, so variable k describes coordinate x[k] of the
        /// vector passed to Function.
        /// </summary>
        public Fn(Func<Vector, double> f, params Variable[] variables) { _f = f; Variables.AddRange(variables); }
        public override double Function(Vector x) { return _f(x); }
    }

    [Fact]
    public void UnivariateMethodsFindTheOptimum()
    {
        // HazardEstimation's form: one argument, X0 set afterwards, no interval.
        var golden = new GoldenSectionSearch(new Fn(x => (x[0] - 0.3) * (x[0] - 0.3), new Variable())) { X0 = new Vector(0.01) };
        Assert.Equal(0.3, golden.Optimize()[0], 4);
        // The test expects only coordinate 1 to move. The maximum of -(x1 - 2)² is at x1 = 2, and
        // x[0] must keep its start value 5.
        var dichotomy = new DichotomySearch(new Fn(x => -(x[1] - 2) * (x[1] - 2), new Variable(), new Variable()), 1)
            { OptimumType = OptimumType.Maximum, X0 = new Vector(5, 0) };
        var max = dichotomy.Optimize();
        Assert.Equal(2, max[1], 4);
        Assert.Equal(5, max[0]);
    }

    // A tilted valley with its minimum at (1, -2); the third variable is a Core constant and stays at 5.
    static Fn Valley()
    {
        // The x0, x1 part is a quadratic form with matrix [[1, 1.5], [1.5, 10]]. Its determinant
        // is 10 - 2.25 = 7.75 > 0, so (1, -2) is its unique minimum. The (x2 - 3)² term would pull
        // x2 to 3, but that variable is constant.
        return new Fn(x => (x[0] - 1) * (x[0] - 1) + 10 * (x[1] + 2) * (x[1] + 2) + 3 * (x[0] - 1) * (x[1] + 2) + (x[2] - 3) * (x[2] - 3),
            new Variable(VariableType.Continuous, new ContinuousDomain(-5, BoundType.Closed, 5, BoundType.Closed)),
            new Variable(VariableType.Estimated, new ContinuousDomain(-10, BoundType.Open, 10, BoundType.Close)),
            new Variable(VariableType.Constant));
    }

    [Theory]
    [InlineData("Gauss")]
    [InlineData("MSG")]
    [InlineData("Rosenbrok")]
    [InlineData("RandomSearch")]
    public void MultivariateMethodsFindTheMinimumSkippingConstants(string method)
    {
        var f = Valley();
        Optimizator opt = method == "Gauss" ? new Gaussian(f)
            : method == "MSG" ? new MSG(f)
            : method == "Rosenbrok" ? (Optimizator)new Rosenbrok(f)
            : new RandomSearch(f, RandomOptimizationMethod.Rosenbrok) { MaxIterationNumber = 10 };
        // The start point's third entry, 5, is the value the constant must keep.
        opt.X0 = new Vector(4, 3, 5);
        var p = opt.Optimize();
        Assert.Equal(1, p[0], 2);
        Assert.Equal(-2, p[1], 2);
        // Exact equality: a constant coordinate is expected to be untouched, not merely near its
        // start.
        Assert.Equal(5, p[2]);
    }

    [Fact]
    public void RandomSearchFindsAMaximumWithinTheDomains()
    {
        // The maximum of -(x0 - 2)² - (x1 - x0)² is at (2, 2), which lies inside both (0, 3]
        // domains.
        var f = new Fn(x => -Math.Pow(x[0] - 2, 2) - Math.Pow(x[1] - x[0], 2),
            new Variable(VariableType.Continuous, new ContinuousDomain(0, BoundType.Open, 3, BoundType.Closed)),
            new Variable(VariableType.Continuous, new ContinuousDomain(0, BoundType.Open, 3, BoundType.Closed)));
        var opt = new RandomSearch(f, RandomOptimizationMethod.Gauss) { MaxIterationNumber = 10, OptimumType = OptimumType.Maximum };
        var p = opt.Optimize();
        Assert.Equal(2, p[0], 2);
        Assert.Equal(2, p[1], 2);
    }

    // Core's bound names as its calls pass them (bounds 0 and 1; a lone bound is a lower one).
    [Theory]
    [InlineData(BoundType.Open, BoundType.Close, false, true)]
    [InlineData(BoundType.Closed, BoundType.Open, true, false)]
    [InlineData(BoundType.Open, BoundType.Closed, false, true)]
    [InlineData(BoundType.Close, BoundType.Infinite, true, false)]
    [InlineData(BoundType.CLOSED, BoundType.OPEN, true, false)]
    [InlineData(BoundType.Exclusive, BoundType.Inclusive, false, true)]
    [InlineData(BoundType.OpenMinus, BoundType.OpenPlus, false, false)]
    [InlineData(BoundType.LeftClosed, BoundType.RightClosed, true, true)]
    [InlineData(BoundType.Open, BoundType.ClosedOpen, false, false)]
    [InlineData(BoundType.Closed, BoundType.ClosedOpen, true, false)]
    [InlineData(BoundType.Open, BoundType.OpenClosed, false, true)]
    [InlineData(BoundType.Closed, BoundType.UnClosed, true, false)]
    [InlineData(BoundType.Open, null, false, true)]
    [InlineData(BoundType.Exclusive, null, false, true)]
    [InlineData(BoundType.OpenMinus, null, false, true)]
    [InlineData(BoundType.Closed, null, true, true)]
    [InlineData(BoundType.Close, null, true, true)]
    [InlineData(BoundType.CLOSED, null, true, true)]
    [InlineData(BoundType.LeftClosed, null, true, true)]
    [InlineData(BoundType.None, null, true, true)]
    [InlineData(BoundType.NONE, null, true, true)]
    public void ContinuousDomainTakesCoreBoundNames(BoundType t0Type, BoundType? t1Type, bool leftIn, bool rightIn)
    {
        var lone = t1Type == null;
        // Named arguments pair each bound value with its own type.
        var d = lone ? new ContinuousDomain(0, t0Type) : new ContinuousDomain(t0: 0, t0BoundType: t0Type, t1: 1, t1BoundType: t1Type.Value);
        // A lone bound has no right end, so a large value probes that side.
        var right = lone ? 1e9 : 1;
        // The checks in order are: the left bound, the midpoint, the right bound, a point just
        // left of 0 and a point just past the right end. Only a lone bound admits the last point.
        Assert.Equal(new[] { leftIn, true, rightIn, false, lone },
            new[] { d.IsCorrect(0), d.IsCorrect(0.5), d.IsCorrect(right), d.IsCorrect(-1e-3), d.IsCorrect(right + 1e-3) });
    }

    [Fact]
    public void ContinuousDomainKeepsEachBoundsTypeWhenGivenRightToLeft()
    {
        // (0; 1]: the closed 1 is passed first, the open 0 second.
        var d = new ContinuousDomain(1, BoundType.Closed, 0, BoundType.Open);
        // The bounds are given right to left, yet the open type stays with 0 and the closed type
        // with 1, giving (0; 1].
        Assert.Equal(new[] { false, true, true }, new[] { d.IsCorrect(0), d.IsCorrect(0.5), d.IsCorrect(1) });
        Assert.Equal(1, d.Max);
    }

    [Fact]
    public void ContinuousDomainMinAndMaxLieInsideOpenBoundsAwayFromZero()
    {
        // As LogLogist's form domain, with a left bound of 20.
        var d = new ContinuousDomain(20, BoundType.Open, 100000, BoundType.Infinite);
        // Min and Max must themselves be admissible, so with an open left bound at 20, Min has to
        // lie strictly above 20.
        Assert.True(d.IsCorrect(d.Min));
        Assert.True(d.IsCorrect(d.Max));
    }

    [Fact]
    public void ExpressionTreeReadsDotConstantsUnderACommaCulture()
    {
        var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
        // The ru-RU culture uses a comma as its decimal separator, so a culture-dependent parse
        // would misread "0.5".
        System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("ru-RU");
        try
        {
            // 0.5 · 4 = 2.
            Assert.Equal(2, new RegularExpressionTree("0.5*4").Value);
        }
        finally
        {
            // Restoring the culture in finally keeps later tests on this thread unaffected even
            // when the assertion fails.
            System.Threading.Thread.CurrentThread.CurrentCulture = culture;
        }
    }
}
