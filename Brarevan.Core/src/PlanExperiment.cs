using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Brarevan.LinearAlgebra;

namespace Brarevan.Core
{
	/// <summary>
	/// План эксперимента: группы объектов, испытываемых при своих нагрузках.
	/// </summary>
	public class PlanExperiment : IXmlSerializable
	{
		/// <summary>
		/// Группы плана.
		/// </summary>
		public List<GroupPlan> Groups { get; private set; }

		/// <summary>
		/// Число групп плана.
		/// </summary>
		public int GroupsNumber
		{
			get { return Groups.Count; }
		}

		/// <summary>
		/// Тип плана.
		/// </summary>
		public PlanType Type { get; set; }

		public PlanExperiment()
		{
			Groups = new List<GroupPlan>();
		}

		/// <summary>
		/// The distinct stresses of all groups; groups may share one Covariate object, which must be
		/// scaled only once.
		/// </summary>
		private IEnumerable<Covariate> DistinctStresses()
		{
			return Groups.SelectMany(g => g.Stresses).Distinct(ReferenceComparer.Instance);
		}

		/// <summary>
		/// Нормирует план: каждая компонента объясняющих переменных делится на наибольший модуль её
		/// значений по плану.
		/// </summary>
		/// <returns>Нормирующие множители компонент, нужные ReNormPlan</returns>
		public double[] NormPlan()
		{
			var stresses = DistinctStresses().ToList();
			var size = stresses.Count == 0 ? 0 : stresses[0].X.Size;
			var plan = new double[size];
			for (var k = 0; k < size; k++)
			{
				var max = stresses.Max(s => Math.Abs(s.X[k]));
				// A component that is zero everywhere is left as it is.
				plan[k] = max > 0 ? max : 1;
				foreach (var s in stresses)
					s.X[k] /= plan[k];
			}
			return plan;
		}

		/// <summary>
		/// Возвращает план к исходному масштабу и пересчитывает оценки коэффициентов регрессии.
		/// </summary>
		/// <param name="plan">Множители, возвращённые NormPlan</param>
		/// <param name="parameters">Вектор параметров модели; коэффициенты при компонентах
		/// объясняющих переменных стоят в его конце (свободный член, если он есть, перед ними)</param>
		public void ReNormPlan(double[] plan, Vector parameters)
		{
			if (plan == null) throw new ArgumentNullException("plan");
			if (parameters == null) throw new ArgumentNullException("parameters");

			foreach (var s in DistinctStresses())
				for (var k = 0; k < plan.Length; k++)
					s.X[k] *= plan[k];

			// β'·x' = β·x with x' = x / c, so β = β' / c.
			var first = parameters.Size - plan.Length;
			for (var k = 0; k < plan.Length; k++)
				parameters[first + k] /= plan[k];
		}

		public XmlSchema GetSchema()
		{
			return null;
		}

		/// <summary>
		/// Reads the element written by WriteXml: the type attribute and one GroupPlan element per
		/// group.
		/// </summary>
		public void ReadXml(XmlReader reader)
		{
			Type = (PlanType)Enum.Parse(typeof(PlanType), reader.GetAttribute("Type") ?? PlanType.Random.ToString());
			Groups.Clear();
			if (reader.IsEmptyElement)
			{
				reader.Read();
				return;
			}
			reader.ReadStartElement();
			while (reader.IsStartElement("GroupPlan"))
			{
				var group = new GroupPlan();
				group.ReadXml(reader);
				Groups.Add(group);
			}
			reader.ReadEndElement();
		}

		public void WriteXml(XmlWriter writer)
		{
			writer.WriteAttributeString("Type", Type.ToString());
			foreach (var group in Groups)
			{
				writer.WriteStartElement("GroupPlan");
				group.WriteXml(writer);
				writer.WriteEndElement();
			}
		}

		private sealed class ReferenceComparer : IEqualityComparer<Covariate>
		{
			public static readonly ReferenceComparer Instance = new ReferenceComparer();

			public bool Equals(Covariate x, Covariate y)
			{
				return ReferenceEquals(x, y);
			}

			public int GetHashCode(Covariate obj)
			{
				return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
			}
		}
	}
}
