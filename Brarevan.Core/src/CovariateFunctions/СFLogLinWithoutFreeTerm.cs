/*
 * Computes the covariate function exp(x*beta) for a log-linear model with no free term, which is
 * why IsHaveFreeTerm reports false. F gives its value, and dF and ddF give its first and second
 * partial derivatives with respect to entries of beta.
 */
using Brarevan.Core.Attributes;
using Brarevan.Core.CovariateFunctions;
using Brarevan.Core.Properties;
using Brarevan.LinearAlgebra;

namespace Brarevan.Core.CovariateFunctions
{
    [StatsObject("NameLogLinWithoutFreeTerm", "Images/CovariateFunctions/CFLogLinWithoutFreeTerm.gif")]
    public sealed class СFLogLinWithoutFreeTerm : ICovariateFunction
    {
        #region ICovariateFunction Members

        public bool IsHaveFreeTerm
        {
            get { return false; }
        }

        public string Name
        {
            get { return Resources.NameLogLinWithoutFreeTerm; }
        }

        public double F(Vector x, Vector beta)
        {
            return MathFunctions.Exp(x*beta);
        }

        /// <summary>
        /// Differentiating exp(x*beta) by beta[number] brings down one factor x[number], so the
        /// result is x[number] times F; number indexes both vectors.
        /// </summary>
        public double dF(int number, Vector x, Vector beta)
        {
            return x[number]*MathFunctions.Exp(x*beta);
        }

        /// <summary>
        /// A second derivative by beta[number2] brings down x[number2], so the result is the same
        /// when number1 and number2 are swapped.
        /// </summary>
        public double ddF(int number1, int number2, Vector x, Vector beta)
        {
            return x[number1]*x[number2]*MathFunctions.Exp(x*beta);
        }

        #endregion
    }
}
