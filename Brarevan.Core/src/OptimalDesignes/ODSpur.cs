using Brarevan.LinearAlgebra;

namespace Brarevan.Core.OptimalDesignes
{
	/// <summary>
	/// A-optimal design (Spur is the trace) built on the model.
	/// </summary>
	public class ODSpur : OptimalDesign
	{
		public ODSpur(SemiparametricModel model) : base(model) { }

		/// <summary>
		/// A-optimality: the trace of the inverse of the design's information matrix.
		/// </summary>
		public override double Function(Vector x)
		{
			return FisherMatrix(x).Inverted().Trace();
		}
	}
}
