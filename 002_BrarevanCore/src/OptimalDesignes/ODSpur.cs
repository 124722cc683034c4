using Brarevan.LinearAlgebra;

namespace Brarevan.Core.OptimalDesignes
{
	/// <summary>
	/// Optimal design that adds nothing of its own to the base OptimalDesign built on the model.
	/// </summary>
	public class ODSpur : OptimalDesign
	{
		public ODSpur(Model model) : base(model) { }
	}
}
