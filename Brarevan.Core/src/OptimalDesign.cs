using Brarevan.LinearAlgebra;
using Brarevan.Optimization;
using System;
using System.Linq;
using Wintellect.PowerCollections;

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
		protected SemiparametricModel Model;

		/// <summary>
		/// Every design needs a model, so null is rejected here rather than failing later in
		/// derived classes.
		/// </summary>
		protected OptimalDesign(SemiparametricModel model)
		{
			if (model == null)
				throw new ArgumentNullException("model");

			this.Model = model;
		}

		/// <summary>
		/// Information matrix of a design that gives the share x[k] of the observations to plan
		/// group k: the sum of x[k] times the model's Fisher matrix per observation of group k.
		/// </summary>
		protected Matrix FisherMatrix(Vector x)
		{
			Matrix result = null;
			for (int k = 0; k < Model.Plan.GroupsNumber; k++)
			{
				int group = k;
				var sample = new Sample<ObservationWithCovariate>(new BigList<ObservationWithCovariate>(Model.Sample.Where(o => o.GroupNumber == group)));
				if (sample.Size == 0) continue;
				var m = Model.Copy(sample).FisherMatrix() * (x[k] / sample.Size);
				result = result == null ? m : result + m;
			}
			return result;
		}

	}
}
