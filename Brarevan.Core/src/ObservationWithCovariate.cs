using System.Linq;
using Wintellect.PowerCollections;

namespace Brarevan.Core
{
	/// <summary>
	/// Наблюдение, полученное в группе плана эксперимента, со значениями объясняющих переменных.
	/// </summary>
	public class ObservationWithCovariate : Observation
	{
		/// <summary>
		/// Номер группы плана.
		/// </summary>
		public int GroupNumber { get; set; }

		/// <summary>
		/// План эксперимента, в группе которого получено наблюдение.
		/// </summary>
		public PlanExperiment Plan { get; set; }

		/// <summary>
		/// Ступени нагрузки группы, упорядоченные по моменту начала (Covariate.Value).
		/// </summary>
		public OrderedSet<Covariate> Stresses
		{
			get { return Plan.Groups[GroupNumber].Stresses; }
		}

		/// <summary>
		/// Index of the stress acting at the observation's value: the last stress that began at or
		/// before it. With one stress (no steps) it is always 0.
		/// </summary>
		public int StressNumber
		{
			get { return System.Math.Max(0, Stresses.Count(s => s.Value <= Value) - 1); }
		}

		/// <summary>
		/// Нагрузка, действующая в момент наблюдения.
		/// </summary>
		public Covariate Stress
		{
			get { return Stresses[StressNumber]; }
		}

		public ObservationWithCovariate()
		{
		}

		/// <summary>
		/// Полное наблюдение в группе плана.
		/// </summary>
		/// <param name="value">Значение наблюдения</param>
		/// <param name="plan">План эксперимента</param>
		/// <param name="groupNumber">Номер группы плана</param>
		public ObservationWithCovariate(double value, PlanExperiment plan, int groupNumber)
			: base(value)
		{
			Plan = plan;
			GroupNumber = groupNumber;
		}
	}
}
