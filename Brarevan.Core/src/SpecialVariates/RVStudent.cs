using System;
using Brarevan.Core.ContinuousVariates;
using Brarevan.SpecialFunctionsWrapper;

namespace Brarevan.Core.SpecialVariates
{
    /// <summary>
    /// Representing student statistical criterion
    /// </summary>
    public class RVStudent : RVariateBase
    {
        /// <summary>
        /// Constructor of Student statistical criterion instance.
        /// </summary>
        /// <param name="n">Number of degrees of freedom.</param>
        public RVStudent(int n)
        {
            // Degrees of freedom must be positive; the density divides by n.
            if (n <= 0)
                throw new ArgumentOutOfRangeException("n");
            _n = n;
            Name = Properties.Resources.NameStudent;
        }

        protected override double fInDomain(double x)
        {
            // Closed-form Student t density, Γ((n+1)/2)(1+x²/n)^(-(n+1)/2) / (Γ(n/2)√(nπ)), with
            // Γ((n+1)/2)/(Γ(n/2)√π) taken as 1/B(1/2, n/2), which does not overflow for large n.
            return Math.Pow(1 + x * x / _n, -_n / 2.0 - 0.5) /
                (SpecialFunctions.Beta(0.5, _n / 2.0) * Math.Sqrt(_n));
        }

        protected override double FInDomain(double x)
        {
            return SpecialFunctions.FStudent(x, _n);
        }

        public override string ToString()
        {
            return String.Format("{0}({1})", Name, _n);
        }

        private readonly int _n;
    }
}
