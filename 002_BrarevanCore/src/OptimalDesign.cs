using Brarevan.Optimization;
using System;

namespace Brarevan.Core
{
	/// <summary>
	/// Represents methods of optimal design problem searching.
	/// </summary>
	public abstract class OptimalDesign : OptimizableFunction
	{
		/// <summary>
		/// Gets the instance of used model.
		/// </summary>
		protected Model Model;

		/// <summary>
		/// Every design needs a model, so null is rejected here rather than failing later in
		/// derived classes.
		/// </summary>
		protected OptimalDesign(Model model)
		{
			if (model == null)
				throw new ArgumentNullException("model");

			this.Model = model;
		}

	}
}
