using Brarevan.Optimization;

namespace Brarevan.Core
{
	/// <summary>
	/// Параметр закона распределения или модели.
	/// </summary>
	public class Parameter : IValue
	{
		/// <summary>
		/// Значение параметра.
		/// </summary>
		public double Value { get; set; }

		/// <summary>
		/// Имя параметра.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Значение в виде строки.
		/// </summary>
		public string StringValue
		{
			get { return Convert.ToString(Value); }
		}

		/// <summary>
		/// Оценивается ли параметр.
		/// </summary>
		public bool IsEstimated { get; set; }

		/// <summary>
		/// A regular parameter is estimated through the likelihood and its derivatives; a
		/// non-regular one (such as a bound of the support) by its own rule.
		/// </summary>
		public bool IsRegular { get; set; }

		/// <summary>
		/// Доверительный интервал.
		/// </summary>
		public Interval ConfidenceInterval { get; set; }

		/// <summary>
		/// Значение статистики Вальда.
		/// </summary>
		public string WaldStatistic { get; set; }

		/// <summary>
		/// The value under the tested hypothesis; it starts at the value the parameter was created
		/// with.
		/// </summary>
		public double EqualValue { get; set; }

		/// <summary>
		/// Область допустимых значений.
		/// </summary>
		public Domain Domain { get; protected set; }

		/// <summary>
		/// Левая граница области допустимых значений.
		/// </summary>
		public double LeftBound
		{
			get { return Domain.Min; }
		}

		/// <summary>
		/// Правая граница области допустимых значений.
		/// </summary>
		public double RightBound
		{
			get { return Domain.Max; }
		}

		/// <summary>
		/// Параметр со значением 0 на всей числовой оси.
		/// </summary>
		public Parameter()
			: this(0, string.Empty)
		{
		}

		/// <summary>
		/// Параметр на всей числовой оси.
		/// </summary>
		public Parameter(double value, string name)
			: this(value, name, new ContinuousDomain())
		{
		}

		protected Parameter(double value, string name, Domain domain)
		{
			Value = value;
			EqualValue = value;
			Name = name;
			Domain = domain;
			IsRegular = true;
		}

		/// <summary>
		/// Лежит ли значение в области допустимых значений.
		/// </summary>
		public bool IsCorrect(double value)
		{
			return Domain.IsCorrect(value);
		}

		/// <summary>
		/// Starting point for the optimiser: the current value if it is admissible, otherwise a
		/// point inside the domain near its nearer finite bound.
		/// </summary>
		public double InitialEstimate()
		{
			if (IsCorrect(Value))
				return Value;
			double min = LeftBound, max = RightBound;
			bool finiteMin = min > double.MinValue, finiteMax = max < double.MaxValue;
			if (finiteMin && finiteMax)
				return 0.5 * (min + max);
			if (finiteMin)
				return min + 1;
			return finiteMax ? max - 1 : 0;
		}

		/// <summary>
		/// Имя параметра: так параметр подставляется в названия выборок оценок.
		/// </summary>
		public override string ToString()
		{
			return Name;
		}
	}
}
