using System;
using System.Linq;
using Brarevan.Optimization;

namespace Brarevan.Core
{
	/// <summary>
	/// Параметр закона распределения.
	/// </summary>
	public class RVParameter : Parameter
	{
		/// <summary>
		/// Вид параметра.
		/// </summary>
		public ParameterType ParameterType { get; private set; }

		public RVParameter(ParameterType parameterType, Domain domain, double value)
			: this(parameterType, domain, value, string.Empty)
		{
		}

		/// <param name="parameterType">Вид параметра</param>
		/// <param name="domain">Область допустимых значений</param>
		/// <param name="value">Значение</param>
		/// <param name="name">Имя; пустое имя заменяется названием вида параметра</param>
		public RVParameter(ParameterType parameterType, Domain domain, double value, string name)
			: base(value, name, domain)
		{
			if (domain == null) throw new ArgumentNullException("domain");
			ParameterType = parameterType;
			if (string.IsNullOrEmpty(name))
				Name = TypeName(parameterType, false);
		}

		/// <summary>
		/// ParameterType gives two names to the values 0-2; this picks the discrete or the
		/// continuous one.
		/// </summary>
		internal static string TypeName(ParameterType parameterType, bool discrete)
		{
			return Enum.GetNames(typeof(ParameterType))
				.First(s => s.StartsWith("Discrete") == discrete && (ParameterType)Enum.Parse(typeof(ParameterType), s) == parameterType);
		}
	}

	/// <summary>
	/// Параметр дискретного закона распределения.
	/// </summary>
	public class RVDiscreteParameter : RVParameter
	{
		public RVDiscreteParameter(ParameterType parameterType, Domain domain, double value)
			: base(parameterType, domain, value, TypeName(parameterType, true))
		{
		}
	}
}
