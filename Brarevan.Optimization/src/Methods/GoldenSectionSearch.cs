/*
 * Minimizes the function along one coordinate by golden-section search. It first fills in X0 and a
 * bracketing interval when they are missing. Each pass then shrinks the interval while reusing one
 * interior point, so a pass costs one new evaluation, and it stops once the width is at most Eps.
 */
using System;
using Brarevan.LinearAlgebra;

namespace Brarevan.Optimization.Methods
{

    /// <summary>
    /// Метод Золотого сечения
    /// </summary>
    public sealed class GoldenSectionSearch : UnivariateOptimizator
    {
        /// <summary>
        /// Метод Золотого сечения
        /// </summary>
        public GoldenSectionSearch(OptimizableFunction function, int variableIndex = 0, Interval interval = null)
            : base(function, variableIndex, interval)
        { }

        /// <summary>
        /// Метод Золотого сечения
        /// </summary>
        /// <returns>Возвращает точку минимума</returns>
        public override Vector Optimize()
        {
            if (X0 == null) CreateX0();
            if (Interval == null) FindInterval();

            var a = Interval.A; var b = Interval.B;
            // Interior points sit at fractions 0.382 and 0.618. For [0, 1], the left branch gives
            // [0, 0.618], reuses 0.382 as the upper point and adds 0.236.
            var y1 = a + 0.381966011250105 * (b - a); var z1 = a + 0.618033988749895 * (b - a);
            var fy = UnivariateFunction(y1); var fz = UnivariateFunction(z1);
            CurrentX = new Vector(X0);

            IterationNumber = 0;
            do
            {
                // Each pass cuts the width by about 0.618, so a unit interval reaches Eps = 1e-5
                // after about 24 passes. The IterationNumber setter throws once passes exceed
                // MaxIterationNumber.
                if (fy < fz)
                {
                    b = z1;
                    z1 = y1; fz = fy;
                    y1 = a + 0.381966011250105 * (b - a);
                    fy = UnivariateFunction(y1);
                }
                else
                {
                    a = y1;
                    y1 = z1; fy = fz;
                    z1 = a + 0.618033988749895 * (b - a);
                    fz = UnivariateFunction(z1);
                }
                CurrentX[VariableIndex] = 0.5 * (a + b);
                CurrentEps = System.Math.Abs(b - a);
                IterationNumber++;

            } while (CurrentEps > Eps);

            return CurrentX;
        }
    }
}
