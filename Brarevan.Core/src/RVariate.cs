using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Brarevan.LinearAlgebra;
using Brarevan.Optimization;

namespace Brarevan.Core
{
	/// <summary>
	/// Случайная величина с параметрами, которые можно оценивать.
	/// </summary>
	/// <remarks>The parameter vector lists the parameters by ParameterType, so its i-th entry is
	/// the parameter (ParameterType)i, as the models assume.</remarks>
	public abstract class RVariate : RVariateBase, IParameters, ICloneable
	{
		/// <summary>
		/// Параметры закона распределения.
		/// </summary>
		public Dictionary<ParameterType, RVParameter> Parameters { get; private set; }

		protected RVariate()
		{
			Parameters = new Dictionary<ParameterType, RVParameter>();
		}

		/// <summary>
		/// Параметры в порядке их номеров.
		/// </summary>
		public IEnumerable<Parameter> ParametersList
		{
			get { return Parameters.OrderBy(p => p.Key).Select(p => (Parameter)p.Value); }
		}

		/// <summary>
		/// Число параметров.
		/// </summary>
		public int Dimension
		{
			get { return Parameters.Count; }
		}

		/// <summary>
		/// Значение параметра.
		/// </summary>
		public double this[ParameterType parameterType]
		{
			get { return Parameters[parameterType].Value; }
			set { Parameters[parameterType].Value = value; }
		}

		/// <summary>
		/// Оцениваемые параметры в виде флагов.
		/// </summary>
		internal EstimatedParameter EstimatedParameters
		{
			get
			{
				return Parameters.Where(p => p.Value.IsEstimated)
					.Aggregate(EstimatedParameter.None, (e, p) => e | (EstimatedParameter)(1 << (int)p.Key));
			}
		}

		#region IParameters

		/// <summary>
		/// Adds one optimiser variable per parameter, in vector order: an estimated parameter
		/// varies within its domain, any other is fixed. A non-regular estimated parameter that the
		/// law estimates by its own rule (EstimateNonregularParameter) is set here and fixed too.
		/// X0 is set to the parameters' starting values when the optimiser has none; a given X0
		/// keeps its values, apart from those of the parameters estimated by their own rule.
		/// </summary>
		public void ParametersToOptimizableVariables<T>(Optimizator optimizator, Sample<T> sample) where T : Observation, new()
		{
			if (optimizator == null) throw new ArgumentNullException("optimizator");
			if (sample == null) throw new ArgumentNullException("sample");

			if (optimizator.X0 == null)
				optimizator.X0 = new Vector(ParametersList.Select(p => p.IsEstimated ? p.InitialEstimate() : p.Value).ToArray());
			var i = 0;
			foreach (var p in Parameters.OrderBy(p => p.Key))
			{
				var byRule = p.Value.IsEstimated && !p.Value.IsRegular && EstimateNonregularParameter(p.Key, sample);
				var estimated = p.Value.IsEstimated && !byRule;
				optimizator.Function.Variables.Add(estimated
					? new Variable(VariableType.Domain, p.Value.Domain)
					: new Variable(VariableType.Fixed));
				if (byRule)
					optimizator.X0[i] = p.Value.Value;
				i++;
			}
		}

		public void ApplyParameters(Vector x)
		{
			if (x == null) throw new ArgumentNullException("x");
			if (x.Size != Dimension) throw new ArgumentException("Vector.Size != Dimension");

			var i = 0;
			foreach (var p in ParametersList)
				p.Value = x[i++];
		}

		public Vector ParametersToVector()
		{
			return new Vector(ParametersList.Select(p => p.Value).ToArray());
		}

		/// <summary>
		/// Имя i-го параметра вектора.
		/// </summary>
		public string ParameterName(int i)
		{
			return GetParameterName(Parameters.Keys.OrderBy(k => k).ElementAt(i));
		}

		#endregion

		/// <summary>
		/// Имя параметра.
		/// </summary>
		internal virtual string GetParameterName(ParameterType parameter)
		{
			return RVParameter.TypeName(parameter, false);
		}

		/// <summary>
		/// Parameters from the given one on, as "name = value" joined by the separator.
		/// </summary>
		public string ParametersToString(ParameterType from, string separator)
		{
			return string.Join(separator, Parameters.Where(p => p.Key >= from).OrderBy(p => p.Key)
				.Select(p => string.Format("{0} = {1}", GetParameterName(p.Key), Convert.ToString(p.Value.Value))));
		}

		/// <summary>
		/// Оценивает нерегулярный параметр по выборке.
		/// </summary>
		/// <returns>false, если закон не задает правила для этого параметра</returns>
		/// <remarks>A shift that bounds the support from the left is put below the sample minimum by
		/// the gap to the next smallest value, as its interval rests on the minimum; the likelihood
		/// grows without bound as the shift nears the minimum.</remarks>
		protected virtual bool EstimateNonregularParameter<T>(ParameterType parameterType, Sample<T> sample) where T : Observation, new()
		{
			if (parameterType != ParameterType.Shift || sample.Size < 2) return false;
			var least = sample.Select(o => o.Value).OrderBy(x => x).Take(2).ToArray();
			Parameters[parameterType].Value = 2 * least[0] - least[1];
			return true;
		}

		/// <summary>
		/// Квантиль функции надежности: SInv(p) = FInv(1 - p).
		/// </summary>
		public virtual double SInv(double alpha)
		{
			return FInv(1 - alpha);
		}

		/// <summary>
		/// Partial expectation above x, the integral of t·f(t) from x to the right end; left of the
		/// domain it is the whole expectation, right of it 0.
		/// </summary>
		public double GeneralizedExpectation(double x)
		{
			if (InDomain(x))
				return GeneralizedExpectationInDomain(x);
			return BelowDomain(x) ? GeneralizedExpectationInDomain(Domain != null ? Domain.Min : double.MinValue) : 0;
		}

		/// <summary>
		/// By default the integral of FInv(u) over u from F(x) to 1, which equals that of t·f(t).
		/// </summary>
		protected virtual double GeneralizedExpectationInDomain(double x)
		{
			return MathFunctions.GaussIntegration(FInv, F(x), 1, 200);
		}

		#region Информация Фишера

		/// <summary>
		/// Fisher information matrix of the sample, its size times the information of one
		/// observation, over all parameters in vector order.
		/// </summary>
		public Matrix EstimateFisherMatrix(Sample<Observation> sample)
		{
			if (sample == null) throw new ArgumentNullException("sample");
			var keys = Parameters.Keys.OrderBy(k => k).ToArray();
			var m = new Matrix(keys.Length, keys.Length);
			for (var i = 0; i < keys.Length; i++)
				for (var j = i; j < keys.Length; j++)
					m[i, j] = m[j, i] = sample.Size * FisherInformation(keys[i], keys[j]);
			return m;
		}

		/// <summary>
		/// Fisher information of one observation, E[∂ln f/∂θ1 · ∂ln f/∂θ2]; by default computed
		/// numerically as the integral over u in (0, 1) of the product of the scores at FInv(u).
		/// </summary>
		public virtual double FisherInformation(ParameterType pt1, ParameterType pt2)
		{
			return MathFunctions.GaussIntegration(u =>
			{
				var x = FInv(u);
				var fx = f(x);
				return fx > 0 ? ScoreDensity(pt1, x) * ScoreDensity(pt2, x) / (fx * fx) : 0;
			}, 0, 1, 100);
		}

		/// <summary>
		/// Derivative of the density with respect to a parameter, numeric by central difference.
		/// RVContinuous gives its own analytic or numeric derivative.
		/// </summary>
		internal virtual double ScoreDensity(ParameterType parameterType, double x)
		{
			return NumericDerivative(parameterType, () => f(x));
		}

		/// <summary>
		/// Central difference of a function of the parameters with respect to one parameter; the
		/// parameter is restored afterwards.
		/// </summary>
		internal double NumericDerivative(ParameterType parameterType, Func<double> function)
		{
			var p = Parameters[parameterType];
			var value = p.Value;
			var delta = 1e-5 * Math.Max(1, Math.Abs(value));
			try
			{
				p.Value = value + delta;
				var v2 = function();
				p.Value = value - delta;
				var v1 = function();
				return 0.5 * (v2 - v1) / delta;
			}
			finally
			{
				p.Value = value;
			}
		}

		#endregion

		#region Клонирование, открытие, сохранение

		/// <summary>
		/// A law of the same type with the same parameter values and flags.
		/// </summary>
		public object Clone()
		{
			var clone = Create(GetType(), ParametersList.Select(p => p.Value).ToArray());
			clone.CopyParameters(this);
			return clone;
		}

		/// <summary>
		/// Makes a law through its parameterless constructor or, lacking one (the discrete laws),
		/// through the constructor taking one argument per parameter, in vector order.
		/// </summary>
		private static RVariate Create(Type type, double[] values)
		{
			var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
			if (type.GetConstructor(flags, null, Type.EmptyTypes, null) != null)
				return (RVariate)Activator.CreateInstance(type, true);
			var ctor = type.GetConstructors().First(c => c.GetParameters().Length == values.Length);
			return (RVariate)ctor.Invoke(ctor.GetParameters()
				.Select((a, i) => System.Convert.ChangeType(values[i], a.ParameterType)).ToArray());
		}

		private void CopyParameters(RVariate source)
		{
			foreach (var p in source.Parameters)
			{
				var q = Parameters[p.Key];
				q.Value = p.Value.Value;
				q.IsEstimated = p.Value.IsEstimated;
				q.IsRegular = p.Value.IsRegular;
				q.EqualValue = p.Value.EqualValue;
			}
		}

		/// <summary>
		/// Сохраняет закон распределения в XML-файл (корневой элемент RVariate).
		/// </summary>
		public void Save(string fileName)
		{
			new XElement("RVariate",
				new XAttribute("Type", GetType().FullName),
				new XAttribute("Name", Name ?? string.Empty),
				Parameters.OrderBy(p => p.Key).Select(p => new XElement("Parameter",
					new XAttribute("Type", p.Key),
					new XAttribute("Value", p.Value.Value),
					new XAttribute("IsEstimated", p.Value.IsEstimated)))
				).Save(fileName);
		}

		/// <summary>
		/// Открывает закон распределения, сохраненный Save.
		/// </summary>
		public static RVariate Open(string fileName)
		{
			var root = XElement.Load(fileName);
			var rv = Create(Type.GetType(root.Attribute("Type").Value, true),
				root.Elements("Parameter").Select(e => (double)e.Attribute("Value")).ToArray());
			foreach (var e in root.Elements("Parameter"))
			{
				var p = rv.Parameters[(ParameterType)Enum.Parse(typeof(ParameterType), e.Attribute("Type").Value)];
				p.Value = (double)e.Attribute("Value");
				p.IsEstimated = (bool)e.Attribute("IsEstimated");
			}
			return rv;
		}

		#endregion

		/// <summary>
		/// Название закона с значениями параметров, например «Name(0; 1)».
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0}({1})", Name, string.Join("; ", ParametersList.Select(p => Convert.ToString(p.Value))));
		}
	}
}
