using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Wintellect.PowerCollections;

namespace Brarevan.Core
{
	/// <summary>
	/// Выборка наблюдений.
	/// </summary>
	/// <remarks>XmlSerializer names the root element after the type: SampleOfObservation for
	/// Sample&lt;Observation&gt;, SampleOfObservationWithCovariate for the sample with covariates.</remarks>
	public class Sample<T> : IEnumerable<T>, IXmlSerializable where T : Observation, new()
	{
		private readonly List<T> _observations;

		/// <summary>
		/// Название выборки.
		/// </summary>
		public string Name { get; set; }

		public Sample()
			: this(string.Empty, new BigList<T>())
		{
		}

		public Sample(BigList<T> observations)
			: this(string.Empty, observations)
		{
		}

		/// <param name="name">Название выборки</param>
		/// <param name="observations">Наблюдения; список копируется, сами наблюдения нет</param>
		public Sample(string name, BigList<T> observations)
		{
			if (observations == null) throw new ArgumentNullException("observations");
			Name = name;
			_observations = new List<T>(observations);
		}

		#region Наблюдения

		/// <summary>
		/// Объем выборки.
		/// </summary>
		public int Size
		{
			get { return _observations.Count; }
		}

		public T this[int index]
		{
			get { return _observations[index]; }
		}

		/// <summary>
		/// Adds an observation; Simulation calls this from several threads at once.
		/// </summary>
		public void AddObservation(T observation)
		{
			lock (_observations)
				_observations.Add(observation);
		}

		/// <summary>
		/// Упорядочивает наблюдения по возрастанию (Observation.CompareTo).
		/// </summary>
		public void Sort()
		{
			_observations.Sort();
		}

		/// <summary>
		/// Копия выборки с копиями наблюдений.
		/// </summary>
		public Sample<T> Copy()
		{
			return new Sample<T>(Name, new BigList<T>(_observations.Select(o => (T)o.Clone())));
		}

		public IEnumerator<T> GetEnumerator()
		{
			return _observations.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion

		#region Цензурирование

		/// <summary>
		/// Число цензурированных наблюдений.
		/// </summary>
		public int CensoredObservationsCount
		{
			get { return _observations.Count(o => o.Type != ObservationType.Complete); }
		}

		/// <summary>
		/// Число полных наблюдений.
		/// </summary>
		public int CompletedObservationsCount
		{
			get { return _observations.Count(o => o.Type == ObservationType.Complete); }
		}

		/// <summary>
		/// Type of censoring read from the data. Censored values all equal and above every complete
		/// value mean the first type (a fixed end time); equal to the largest complete value, the
		/// second type (the end at a failure). Censored values below the largest one add
		/// "multiple". Data with left-censored values, or whose largest censored value lies below a
		/// complete one, give RightMulti.
		/// </summary>
		public CensoringType CensoringType
		{
			get
			{
				var censored = _observations.Where(o => o.Type == ObservationType.RightCensored).Select(o => o.Value).ToList();
				if (censored.Count == 0)
					return _observations.Any(o => o.Type == ObservationType.LeftCensored) ? CensoringType.Unknown : CensoringType.Complete;

				var last = censored.Max();
				var multi = censored.Any(v => v < last);
				var complete = _observations.Where(o => o.Type == ObservationType.Complete).Select(o => o.Value).ToList();
				var maxComplete = complete.Count == 0 ? double.NegativeInfinity : complete.Max();

				if (last > maxComplete)
					return multi ? CensoringType.RightFirstMulti : CensoringType.RightFirst;
				if (last == maxComplete)
					return multi ? CensoringType.RightSecondMulti : CensoringType.RightSecond;
				return CensoringType.RightMulti;
			}
		}

		#endregion

		#region Статистики

		/// <summary>
		/// Минимальное значение.
		/// </summary>
		public double Min
		{
			get { return _observations.Min(o => o.Value); }
		}

		/// <summary>
		/// Максимальное значение.
		/// </summary>
		public double Max
		{
			get { return _observations.Max(o => o.Value); }
		}

		/// <summary>
		/// Выборочное среднее.
		/// </summary>
		public double Mean()
		{
			return _observations.Average(o => o.Value);
		}

		/// <summary>
		/// Несмещенная выборочная дисперсия относительно заданного среднего.
		/// </summary>
		public double Variance(double mean)
		{
			return Size > 1 ? _observations.Sum(o => (o.Value - mean) * (o.Value - mean)) / (Size - 1) : 0;
		}

		/// <summary>
		/// Выборочное среднеквадратичное отклонение.
		/// </summary>
		public double StandardDeviation
		{
			get { return Math.Sqrt(Variance(Mean())); }
		}

		/// <summary>
		/// Стандартная ошибка среднего.
		/// </summary>
		public double StandardMeanError
		{
			get { return StandardDeviation / Math.Sqrt(Size); }
		}

		/// <summary>
		/// Выборочная квантиль уровня p, линейная интерполяция между порядковыми статистиками.
		/// </summary>
		public double Quantile(double p)
		{
			var values = _observations.Select(o => o.Value).OrderBy(v => v).ToArray();
			var h = (values.Length - 1) * Math.Min(Math.Max(p, 0), 1);
			var i = (int)Math.Floor(h);
			return i + 1 < values.Length ? values[i] + (h - i) * (values[i + 1] - values[i]) : values[i];
		}

		/// <summary>
		/// Медиана.
		/// </summary>
		public double Median
		{
			get { return Quantile(0.5); }
		}

		/// <summary>
		/// Интерквартильный размах.
		/// </summary>
		public double InterquartileRange
		{
			get { return Quantile(0.75) - Quantile(0.25); }
		}

		/// <summary>
		/// Размах.
		/// </summary>
		public double Range
		{
			get { return Max - Min; }
		}

		/// <summary>
		/// Estimate of the left end of the support, the minimum moved left by the mean gap between
		/// order statistics: (n·x(1) − x(n)) / (n − 1), which is unbiased for a uniform law.
		/// </summary>
		public double MeanLeft()
		{
			return Size > 1 ? Min - (Max - Min) / (Size - 1) : Min;
		}

		/// <summary>
		/// Estimate of the right end of the support, (n·x(n) − x(1)) / (n − 1).
		/// </summary>
		public double MeanRight()
		{
			return Size > 1 ? Max + (Max - Min) / (Size - 1) : Max;
		}

		/// <summary>
		/// Эмпирическая функция распределения: доля наблюдений, не превосходящих x.
		/// </summary>
		public double EmpiricalDistributionFunction(double x)
		{
			return (double)_observations.Count(o => o.Value <= x) / Size;
		}

		/// <summary>
		/// Эмпирическая функция надежности.
		/// </summary>
		public double EmpiricalReliabilityFunction(double x)
		{
			return 1 - EmpiricalDistributionFunction(x);
		}

		/// <summary>
		/// Выборка средних рангов: ранг каждого наблюдения (от 1) в исходном порядке, равным
		/// значениям дается их средний ранг.
		/// </summary>
		public Sample<Observation> CreateSampleRankMean()
		{
			var values = _observations.Select(o => o.Value).ToArray();
			var sorted = values.OrderBy(v => v).ToArray();
			var ranks = new Sample<Observation>(Name, new BigList<Observation>());
			foreach (var o in _observations)
			{
				// Ranks first..last (1-based) hold the value; their mean is the mid-rank.
				var first = Array.BinarySearch(sorted, o.Value);
				while (first > 0 && sorted[first - 1] == o.Value) first--;
				var last = first;
				while (last + 1 < sorted.Length && sorted[last + 1] == o.Value) last++;
				ranks.AddObservation(new Observation((first + last) / 2.0 + 1, o.Type));
			}
			return ranks;
		}

		#endregion

		#region Файлы и таблицы

		/// <summary>
		/// Сохраняет выборку в XML-файл.
		/// </summary>
		public void Save(string fileName)
		{
			using (var writer = XmlWriter.Create(fileName, new XmlWriterSettings { Indent = true }))
				new XmlSerializer(typeof(Sample<T>)).Serialize(writer, this);
		}

		/// <summary>
		/// Открывает выборку из XML-файла, записанного Save.
		/// </summary>
		public static Sample<T> Open(string fileName)
		{
			using (var reader = XmlReader.Create(fileName))
				return (Sample<T>)new XmlSerializer(typeof(Sample<T>)).Deserialize(reader);
		}

		public XmlSchema GetSchema()
		{
			return null;
		}

		/// <summary>
		/// Reads the Name attribute, the plan of a sample with covariates and one Observation
		/// element per observation, with its Value, Type and, with covariates, Group.
		/// </summary>
		public void ReadXml(XmlReader reader)
		{
			Name = reader.GetAttribute("Name") ?? string.Empty;
			_observations.Clear();
			if (reader.IsEmptyElement)
			{
				reader.Read();
				return;
			}
			reader.ReadStartElement();
			PlanExperiment plan = null;
			if (reader.IsStartElement("Plan"))
			{
				plan = new PlanExperiment();
				plan.ReadXml(reader);
			}
			while (reader.IsStartElement("Observation"))
			{
				var o = new T
				{
					Value = XmlConvert.ToDouble(reader.GetAttribute("Value")),
					Type = (ObservationType)Enum.Parse(typeof(ObservationType), reader.GetAttribute("Type"))
				};
				var oc = o as ObservationWithCovariate;
				if (oc != null)
				{
					oc.Plan = plan;
					oc.GroupNumber = XmlConvert.ToInt32(reader.GetAttribute("Group"));
				}
				_observations.Add(o);
				reader.Skip();
			}
			reader.ReadEndElement();
		}

		public void WriteXml(XmlWriter writer)
		{
			writer.WriteAttributeString("Name", Name ?? string.Empty);
			var plan = _observations.OfType<ObservationWithCovariate>().Select(o => o.Plan).FirstOrDefault(p => p != null);
			if (plan != null)
			{
				writer.WriteStartElement("Plan");
				plan.WriteXml(writer);
				writer.WriteEndElement();
			}
			foreach (var o in _observations)
			{
				writer.WriteStartElement("Observation");
				writer.WriteAttributeString("Value", XmlConvert.ToString(o.Value));
				writer.WriteAttributeString("Type", o.Type.ToString());
				var oc = o as ObservationWithCovariate;
				if (oc != null)
					writer.WriteAttributeString("Group", XmlConvert.ToString(oc.GroupNumber));
				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Таблица наблюдений для редактирования: столбцы значения (double) и типа
		/// (ObservationTypeSelector); имя таблицы — название выборки.
		/// </summary>
		public DataTable ToDataTable()
		{
			var table = new DataTable(Name);
			table.Columns.Add(SampleTable.ValueColumn, typeof(double));
			table.Columns.Add(SampleTable.TypeColumn, typeof(ObservationTypeSelector));
			foreach (var o in _observations)
				table.Rows.Add(o.Value, new ObservationTypeSelector(o.Type));
			return table;
		}

		#endregion

		public override string ToString()
		{
			return Name;
		}
	}

	/// <summary>
	/// Обратное к Sample.ToDataTable преобразование.
	/// </summary>
	public static class SampleTable
	{
		/// <summary>
		/// Имя столбца значений.
		/// </summary>
		public const string ValueColumn = "Value";

		/// <summary>
		/// Имя столбца типов наблюдений.
		/// </summary>
		public const string TypeColumn = "Type";

		/// <summary>
		/// Builds a sample from a table made by ToDataTable and edited: rows with no value are
		/// skipped, and a missing type counts as complete. The sample takes the table's name.
		/// </summary>
		public static Sample<Observation> ToSample(this DataTable table)
		{
			if (table == null) throw new ArgumentNullException("table");
			var sample = new Sample<Observation>(table.TableName, new BigList<Observation>());
			foreach (DataRow row in table.Rows)
			{
				if (row.RowState == DataRowState.Deleted || row[ValueColumn] == DBNull.Value) continue;
				var type = row[TypeColumn];
				sample.AddObservation(new Observation(System.Convert.ToDouble(row[ValueColumn]),
					type == DBNull.Value ? ObservationType.Complete : ((ObservationTypeSelector)type).Type));
			}
			return sample;
		}
	}
}
