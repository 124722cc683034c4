using Brarevan.Optimization;
using Brarevan.Core.Properties;

namespace Brarevan.Core.DiscreteVariates
{
    /// <summary>
    /// Предоставляет функциональные возможности для случайной переменной, имеющей гипергеометрическое распределение.
    /// </summary>
    public sealed class RVHypergeometric : RVDiscrete
    {
        /// <summary>
        /// Создает случайную величину, имеющую распределение гипергеометрическое распределение с заданными параметрами. 
        /// </summary>
        /// <param name="N">Размер выборки из генеральной совокупности, имеющей N элементов.</param>
        /// <param name="D">Мощность подмножества генеральной совокупности, имеющей D элементов.</param>
        /// <param name="n">Размер выборки из множества, имеющие класс признаков с заданными свойствами.</param>
        public RVHypergeometric(int N, int D, int n)
        {
            Name = Resources.NameHypergeometric;

            // Shift holds N, the population size, restricted to [0, 100000).
            Parameters.Add(
                ParameterType.Shift, new RVDiscreteParameter(
                ParameterType.Shift,
                new ContinuousDomain(new Expression(0), BoundType.Closed, new Expression(100000L), BoundType.Open), N));

            // Scale holds D, and its upper bound refers to the Shift parameter, so Shift must be
            // added first.
            Parameters.Add(
                ParameterType.Scale, new RVDiscreteParameter(
                ParameterType.Scale,
                new ContinuousDomain(new Expression(0), BoundType.Closed, new Expression(Parameters[ParameterType.Shift]), BoundType.Open), D));

            // Form holds n, also bounded by N; the support runs from 0 up to and including n.
            Parameters.Add(
                ParameterType.Form, new RVDiscreteParameter(
                ParameterType.Form,
                new ContinuousDomain(new Expression(0), BoundType.Closed, new Expression(Parameters[ParameterType.Shift]), BoundType.Open), n));

            Domain = new ContinuousDomain(new Expression(0), BoundType.Closed, new Expression(Parameters[ParameterType.Form]), BoundType.Closed);
        }

        protected override double fInDomain(double x)
        {
            int m = (int)x;
            int N = (int)Parameters[ParameterType.Shift].Value;
            int D = (int)Parameters[ParameterType.Scale].Value;
            int n = (int)Parameters[ParameterType.Form].Value;

            // C(D,m)·C(N-D,n-m)/C(N,n); e.g. N=10, D=3, n=2, m=1 gives 3·7/45 ≈ 0.467.
            return MathFunctions.Combination(D, m) * MathFunctions.Combination(N - D, n - m) / MathFunctions.Combination(N, n);
        }

        protected override double FInDomain(double x)
        {
            int m = (int)x;
            double p = 0;
            // Summing the point probabilities makes the cost grow linearly with m.
            for (int i = 0; i <= m; i++)
            {
                p += f(i);
            }

            return p;
        }

        internal override double r(int k)
        {
            int N = (int)Parameters[ParameterType.Shift].Value;
            int D = (int)Parameters[ParameterType.Scale].Value;
            int n = (int)Parameters[ParameterType.Form].Value;

            // P(k+1)/P(k) = (D-k)(n-k)/((k+1)(N-D-n+k+1)); e.g. N=10, D=3, n=2, k=0 gives 6/6 = 1.
            return (double)(D - k) * (n - k) / ((k + 1.0) * (N - D - n + k + 1));
        }
    }
}
