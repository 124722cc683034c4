/*
 * Minimizes a multivariate function by conjugate gradients. Each pass runs a one-dimensional
 * search of the chosen UnivariateMethod along the current direction to get the step lambda, then
 * moves there. The next direction is built from the new antigradient, and every Dimension passes
 * it restarts from the plain antigradient. It stops when the squared direction or the squared step
 * falls to Eps squared.
 */
using System;

using Brarevan.LinearAlgebra;


namespace Brarevan.Optimization.Methods
{
    /// <summary>
    /// Метод сопряженных градиентов
    /// </summary>
    public sealed class MSG : MultivariateOptimizator
    {
        public MSG(OptimizableFunction function)
            : base(function)
        {

        }

        /// <summary>
        /// Antigradient with zero in every Fixed component, so fixed variables never move along the
        /// direction.
        /// </summary>
        Vector MinusGrad(Vector x)
        {
            var grad = new Vector(Function.Dimension);
            for (int i = 0; i < Function.Dimension; i++)
            {
                if (Function.Variables[i].Type != VariableType.Fixed)
                {
                    grad[i] = -Function.dF(x, i);
                }
            }
            return grad;
        }

        /// <summary>
        /// Метод сопряженных градиентов
        /// </summary>
        /// <returns>Возвращает точку минимума</returns>
        public override Vector Optimize()
        {
            if (X0 == null) CreateX0();

            var xPlus = new Vector(X0);
            var gradPlus = MinusGrad(xPlus);

            var searchDirection = new Vector(gradPlus);
            var eps2 = Eps * Eps;
            Vector x;
            IterationNumber = 0;
            do
            {
                IterationNumber++; //нумерация итераций
                x = new Vector(xPlus);
                var grad = new Vector(gradPlus);

                // The line search treats the step length as variable 0 of a function built from
                // the point and the direction. It gets no interval, so it brackets one itself.
                LambdaFunction f = new LambdaFunction(Function, xPlus, searchDirection);
                UnivariateOptimizator uOpt;
                uOpt = UnivariateOptimizator.CreateOptimizator(UnivariateMethod, f, 0);
                
                uOpt.Eps = Eps;
                var lambda = uOpt.Optimize()[0];
                xPlus = x + lambda * searchDirection;
                CurrentX = xPlus;
                gradPlus = MinusGrad(xPlus);

                // With Dimension 2, passes 2, 4 and 6 reset to steepest descent. The other passes
                // use the Fletcher-Reeves ratio of squared antigradients.
                if (IterationNumber % Function.Dimension == 0)
                {
                    //первый способ обновления - через Dimension шагов
                    searchDirection = new Vector(gradPlus);
                }
                else
                {
                    //второй способ обновления - по формуле Флетчера-Ривса
                    var beta = gradPlus.Square() / grad.Square();
                    searchDirection = gradPlus + beta * searchDirection;
                }
            }
            while (searchDirection.Square() > eps2 && (x - xPlus).Square() > eps2);

            return xPlus;
        }
    }
}
