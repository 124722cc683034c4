using System;

namespace Brarevan.Core
{
	/// <summary>
	/// Наблюдение выборки: значение и тип (полное или цензурированное).
	/// </summary>
	public class Observation : IComparable<Observation>, ICloneable
	{
		/// <summary>
		/// Значение наблюдения.
		/// </summary>
		public double Value { get; set; }

		/// <summary>
		/// Тип наблюдения.
		/// </summary>
		public ObservationType Type { get; set; }

		/// <summary>
		/// Полное наблюдение со значением 0.
		/// </summary>
		public Observation()
			: this(0)
		{
		}

		/// <summary>
		/// Полное наблюдение.
		/// </summary>
		/// <param name="value">Значение наблюдения</param>
		public Observation(double value)
			: this(value, ObservationType.Complete)
		{
		}

		/// <summary>
		/// Наблюдение заданного типа.
		/// </summary>
		/// <param name="value">Значение наблюдения</param>
		/// <param name="type">Тип наблюдения</param>
		public Observation(double value, ObservationType type)
		{
			Value = value;
			Type = type;
		}

		/// <summary>
		/// Orders by value; among equal values a left-censored observation comes first, then a
		/// complete one, then a right-censored one, as the censoring scans expect.
		/// </summary>
		public int CompareTo(Observation other)
		{
			int c = Value.CompareTo(other.Value);
			return c != 0 ? c : Rank(Type).CompareTo(Rank(other.Type));
		}

		private static int Rank(ObservationType type)
		{
			return type == ObservationType.LeftCensored ? 0 : type == ObservationType.Complete ? 1 : 2;
		}

		/// <summary>
		/// Копия наблюдения (поверхностная: ссылка на план общая).
		/// </summary>
		public virtual object Clone()
		{
			return MemberwiseClone();
		}
	}
}
