/*
 * Runs a user function repeatedly and puts component j of each returned array into sample j, so
 * there is one sample per dimension. Simulate appends to the existing samples and never clears
 * them, so repeated calls accumulate observations. Progress is reported to an optional
 * ProgressInformer.
 */
using System;
using System.Threading.Tasks;
using Wintellect.PowerCollections;
using Brarevan.Optimization;
using Brarevan.Core.Attributes;

namespace Brarevan.Core
{
	public sealed class Simulation
	{
		private readonly Func<double[]> _function;
		private readonly int _dimension;

		public Sample<Observation>[] Samples { get; private set; }
		public bool UseParallel { get; set; }
		public ProgressInformer Informer { get; set; }

		/// <summary>
		/// Each call of function must return at least dimension values; any extra values are
		/// ignored. The samples are named SimulationResult_0, SimulationResult_1, and so on.
		/// </summary>
		public Simulation(Func<double[]> function, int dimension = 1)
		{
			if (function == null) throw new ArgumentNullException("function");
			if (dimension <= 0) throw new ArgumentOutOfRangeException("dimension");
			_function = function;
			_dimension = dimension;
			Samples = new Sample<Observation>[dimension];
			for (int i = 0; i < dimension; i++)
			{
				Samples[i] = new Sample<Observation>(string.Format("SimulationResult_{0}", i), new BigList<Observation>());
			}
		}

		public void Simulate(int count)
		{
			if (Informer != null)
			{
				// The maximum is reset to this call's count on each Simulate.
				Informer.MaxIteration = count;
			}
			if (UseParallel)
			{
				Parallel.For(0, count,
								 (i) =>
								 {
									 double[] x = _function.Invoke();
									 for (int j = 0; j < _dimension; j++)
									 {
										 Samples[j].AddObservation(new Observation(x[j]));
									 }
									 if (Informer != null)
									 {
										 // Iterations finish in no fixed order, so progress is
										 // read from the size of the first sample rather than from
										 // i.
										 Informer.ChangeIteration(Samples[0].Size);
									 }
								 }
					);
			}
			else
			{
				for (int i = 0; i < count; i++)
				{
					double[] x = _function.Invoke();
					for (int j = 0; j < _dimension; j++)
					{
						Samples[j].AddObservation(new Observation(x[j]));
					}
					if (Informer != null)
					{
						// The sequential loop reports the number drawn so far, so the last report is
						// count.
						Informer.ChangeIteration(i + 1);
					}
				}
			}
		}
	}
}
