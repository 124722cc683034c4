using Brarevan.LinearAlgebra;

namespace Brarevan.Core.OptimalDesignes
{
    public class ODDeterminant : OptimalDesign
    {
        /// <summary>
        /// Construction is delegated entirely to the base class.
        /// </summary>
        public ODDeterminant(SemiparametricModel model) : base(model)
        {
        }

        /// <summary>
        /// D-optimality: the determinant of the design's information matrix.
        /// </summary>
        public override double Function(Vector x)
        {
            return FisherMatrix(x).Determinant();
        }
    }
}
