using System;
using System.Linq;

namespace Brarevan.Core
{
    /// <summary>
    /// Предоставляет функциональные возможности для множества всех случайных переменных с дискретным множеством возможных значений.
    /// </summary>
    public abstract class RVDiscrete : RVariate
    {
        /// <summary>
        /// Ratio P(k+1)/P(k) used to step through the probabilities without recomputing each one
        /// from scratch.
        /// </summary>
        internal abstract double r(int k);

        public override double FInv(double alpha)
        {
            // Walks upward from the lowest value of the domain, taking probabilities off alpha
            // until it turns negative, or until the probabilities run out past the first
            // positive one (alpha at or near 1), that is until a probability takes nothing more off
            // the remainder; a subnormal one times a ratio above one half would never turn zero.
            // Values of zero probability below the first positive one are stepped over with f,
            // since the ratio cannot leave a zero.
            var x = (int)Domain.Min;
            var p = alpha;
            var s = f(x);

            do
            {
                p -= s;
                s = s > 0 ? s * r(x) : f(x + 1);
                x++;
            }

            while (p >= 0.0 && (p - s < p || p == alpha));

            // x has already been incremented past the value whose probability sent p below zero
            // (or the last one taken), so one is subtracted.
            return x - 1;
        }

        /// <summary>
        /// Only enum names starting with "Discrete" are matched; First throws when no such name
        /// maps to the given parameter.
        /// </summary>
        internal override string GetParameterName(ParameterType parameter) =>
            Enum.GetNames(typeof(ParameterType))
                .Where(s => s.StartsWith(@"Discrete") && (ParameterType)Enum.Parse(typeof(ParameterType), s) == parameter)
                .First();
    }
}
