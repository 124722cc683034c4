/*
 * Defines the covariate function F(x, β) = exp(x·β)·(1 − (γ·x)·A·exp(x·β))^(−1 − 1/(γ·x)), where
 * Gamma and A are extra coefficients, along with its first partial derivatives. dF treats indices
 * below beta.Size as β components and higher indices as Gamma components. No second derivatives
 * are provided.
 */
using System;
using Brarevan.Core.Attributes;
using Brarevan.Core.Properties;

namespace Brarevan.Core.CovariateFunctions
{
    [StatsObject("NameLogWithoutFreeTermExtended")]
    public sealed class CFLogWithoutFreeTermExtended : ICovariateFunction
    {
        #region ICovariateFunction Members

        public bool IsHaveFreeTerm
        {
            get { return true; }
        }

        #endregion
        public string Name
        {
            get { return Resources.NameLogWithoutFreeTermExtended; }
        }
        #region Properties

        public LinearAlgebra.Vector Gamma { get; set; }
        public double A { get; set; }
        #endregion

        #region ICovariateFunction Members

        /// <summary>
        /// Example: x·β = 0, A = 1 and γ·x = 0.5 give base 0.5 and exponent −3, so F = 8. A
        /// negative base with a non-integer exponent yields NaN.
        /// </summary>
        public double F(LinearAlgebra.Vector x, LinearAlgebra.Vector beta)
        {
            return Math.Exp(x*beta) * Math.Pow(1 - Gamma * x * Math.Exp(x * beta) * A,-1 - 1 / (Gamma * x));
        }

        public double dF(int number, LinearAlgebra.Vector x, LinearAlgebra.Vector beta)
        {
            double derivative;
            double a = Gamma * x;
            double b = Math.Exp(x * beta) * A;
            double c = 1 + 1 / (Gamma * x);
            // Let a = γ·x, b = A·exp(x·β) and c = 1 + 1/a, so F = exp(x·β)(1 − ab)^(−c). The β
            // branch adds the product-rule term that comes through b.
            if (number < beta.Size)
            {
                derivative = x[number] * (Math.Exp(x * beta) * Math.Pow(1 - a * b, -c) + Math.Exp(2 * x * beta) * a * A * c * Math.Pow(1 - a * b, -1 - c));
            }
            else
            {
                // The log(1 − ab)/a² term arises because Gamma enters both a and the exponent c.
                derivative = x[number - beta.Size] * Math.Exp(x * beta) * Math.Pow(1 - a * b, -c)*
                      (Math.Log(1 - a * b) / Math.Pow(a, 2) + c * b / (1 - a * b));
            }

            return derivative;
        }

        /// <summary>
        /// Always throws, so MCox.FisherMatrix cannot use this function for its regression block.
        /// </summary>
        public double ddF(int number1, int number2, LinearAlgebra.Vector x, LinearAlgebra.Vector beta)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
