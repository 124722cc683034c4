/*
 * Wraps a caller-supplied delegate as an optimizable function of a fixed number of variables.
 * Derivative queries use a delegate set through the chainable setters when present and otherwise
 * fall back to the base class.
 */
using System.Linq;
using Brarevan.LinearAlgebra;

namespace Brarevan.Optimization
{
    /// <summary>
    /// Represent a function function class which is constructed from delegait(s).
    /// </summary>
    public class DelegateBased : OptimizableFunction
    {
        private readonly FunctionDelegate _pointFunction;

        /// <summary>
        /// A null slot means the base class computes that derivative.
        /// </summary>
        private readonly FunctionDelegate[] _dpointFunction;

        /// <summary>
        /// Slots [i,j] and [j,i] are separate, so a symmetric Hessian entry must be set at both
        /// indices.
        /// </summary>
        private readonly FunctionDelegate[,] _d2pointFunction;

        public delegate double FunctionDelegate(Vector x);

        public DelegateBased(FunctionDelegate function, int dimension)
        {
            _pointFunction = function;
            for (int i = 0; i < dimension; i++)
                Variables.Add(new Variable());

            _dpointFunction = new FunctionDelegate[dimension];
            // Both tables start all null, so until a setter is called every derivative comes from
            // the base class.
            _d2pointFunction = new FunctionDelegate[dimension, dimension];
        }

        public override double Function(Vector x) => _pointFunction(x);

        public override double dFunction(Vector x, int i)
        {
            if (_dpointFunction[i] != null) return _dpointFunction[i](x);
            else return base.dFunction(x, i);
        }

        public override double ddFunction(Vector x, int i, int j)
        {
            if (_d2pointFunction[i,j] != null) return _d2pointFunction[i,j](x);
            else return base.ddFunction(x, i, j);
        }

        public DelegateBased SetFirstDerivative(FunctionDelegate dPointFunction, int variableIndex)
        {
            // An index outside 0 to dimension-1 throws IndexOutOfRangeException; a later call
            // replaces the earlier delegate.
            _dpointFunction[variableIndex] = dPointFunction;
            return this;
        }

        public DelegateBased SetSecondDerivative(FunctionDelegate d2PointFunction, int variableIndexFirst, int variableIndexSecond)
        {
            _d2pointFunction[variableIndexFirst, variableIndexSecond] = d2PointFunction;
            return this;
        }
    }
}
