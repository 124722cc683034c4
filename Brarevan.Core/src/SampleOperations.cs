using System;
using System.Collections.Generic;
using System.Linq;
using Brarevan.Core.NonparametricMethods;

namespace Brarevan.Core
{
	/// <summary>
	/// Класс, хранящий в себе различные преобразования выборок.
	/// </summary>
	public static class SampleOperations
	{
		/// <summary>
		/// Создает выборку объема <paramref name="size"/> из распределения <paramref name="rv"/>, параметры которого заданы.
		/// </summary>
		/// <param name="rv">Распределение, из которого происходит моделирование.</param>
		/// <param name="size">Объем выборки.</param>
		/// <returns>Сгенерированная из данного распределения выборка.</returns>
		public static Sample<Observation> CreateSample(RVariate rv, int size)
		{
			if (rv == null) throw new ArgumentNullException("rv");
			if (size <= 0) throw new ArgumentOutOfRangeException("size");

			// Each value is drawn by inverse transform: a uniform draw is fed to FInv, so the
			// sample follows rv's distribution.
			Func<double[]> generateFunc = () => new[] { rv.FInv(RandomGeneratorWrapper.Generator.Rnd()) };
			Simulation simulation = new Simulation(generateFunc) { UseParallel = true };
			simulation.Simulate(size);

			// The name is taken from rv so that output built from this sample is labelled with its
			// distribution.
			simulation.Samples[0].Name = rv.ToString();
			return simulation.Samples[0];
		}

		public static Sample<ObservationWithCovariate> CreateSample(SemiparametricModel model)
		{
			return model.CreateSample();
		}

		public static Sample<ObservationWithCovariate> CreateSample(SemiparametricModel model, int[] countObs)
		{
			return model.CreateSample(countObs);
		}

		/// <summary>
		/// Редуцирует данные по первому типу цензурирования.
		/// </summary>
		public static void CensoringFirstType<T>(this Sample<T> sample, double censorPoint)
			where T : Observation, new()
		{
			if (sample == null) throw new ArgumentNullException("sample");

			foreach (T observation in sample)
			{
				// Written as a negated comparison, so a NaN value is skipped rather than censored;
				// values equal to censorPoint are censored.
				if (!(observation.Value >= censorPoint)) continue;
				observation.Value = censorPoint;
				observation.Type = ObservationType.RightCensored;
			}
		}

		/// <summary>
		/// Редуцирует данные по первому типу цензурирования из выборки со ступенчатой регрессией.
		/// </summary>
		public static void CensoringFirstType(this Sample<ObservationWithCovariate> sample, double[] censorPoints)
		{
			if (sample == null) throw new ArgumentNullException("sample");
			if (censorPoints == null) throw new ArgumentNullException("censorPoints");

			foreach (ObservationWithCovariate observation in sample)
			{
				// GroupNumber indexes censorPoints directly, so the array needs one entry per
				// group, numbered from zero.
				if (!(observation.Value >= censorPoints[observation.GroupNumber])) continue;
				observation.Value = censorPoints[observation.GroupNumber];
				observation.Type = ObservationType.RightCensored;
			}
		}

		/// <summary>
		/// Редуцирует данные по второму типу цензурирования.
		/// </summary>
		public static void CensoringSecondType<T>(this Sample<T> sample, int completeCount)
			where T : Observation, new()
		{
			if (sample == null)
			{
				throw new ArgumentNullException("sample");
			}
			sample.Sort();
			int i = 0;
			int last = 0;
			int j;
			// j ends past the (completeCount + 1)-th failure, at index last.
			for (j = 0; j < sample.Size && i <= completeCount; j++)
			{
				T observation = sample[j];
				if (observation.Type == ObservationType.Complete)
				{
					i++;
					last = j;
				}
			}
			for (; j < sample.Size; j++)
			{
				T observation = sample[j];
				observation.Value = sample[last].Value;
				observation.Type = ObservationType.RightCensored;
			}
		}

		/// <summary>
		/// Редуцирует данные по второму типу цензурирования из выборки со ступенчатой регрессией.
		/// </summary>
		public static void CensoringSecondType(this Sample<ObservationWithCovariate> sample, int[] failCounts)
		{
			if (sample == null) throw new ArgumentNullException("sample");
			if (failCounts == null) throw new ArgumentNullException("failCounts");

			sample.Sort();

			for (int i = 0; i < failCounts.Length; i++)
			{
				int completeCount = 0;
				int last = 0;
				int j;
				// The scan runs over the whole sorted sample but counts only complete observations
				// of group i, so j ends past that group's failCounts[i]-th failure, at index last.
				for (j = 0; j < sample.Size && completeCount < failCounts[i]; j++)
				{
					if (sample[j].Type == ObservationType.Complete && sample[j].GroupNumber == i)
					{
						completeCount++;
						last = j;
					}
				}

				for (; j < sample.Size; j++)
				{
					if (sample[j].GroupNumber == i)
					{
						// Censored at group i's last counted failure.
						sample[j].Value = sample[last].Value;
						sample[j].Type = ObservationType.RightCensored;
					}
				}
			}
		}

		/// <summary>
		/// Редуцирует данные по третьему типу цензурирования.
		/// </summary>
		public static void CensoringThirdType(this Sample<Observation> sample, RVContinuous rv)
		{
			if (sample == null) throw new ArgumentNullException("sample");
			if (rv == null) throw new ArgumentNullException("rv");

			// Only uniform draws are simulated here; they are turned into censoring times with
			// rv.FInv inside the loop.
			Func<double[]> generateFunc = () => new[] { RandomGeneratorWrapper.Generator.Rnd() };
			Simulation simulation = new Simulation(generateFunc) { UseParallel = true };
			simulation.Simulate(sample.Size);
			for (int i = 0; i < sample.Size; i++)
			{
				// Each observation gets its own random censoring time; it is censored at that time
				// only when its value is not below it.
				var time = rv.FInv(simulation.Samples[0][i].Value);
				if (!(sample[i].Value >= time)) continue;
				sample[i].Value = time;
				sample[i].Type = ObservationType.RightCensored;
			}
		}

		/// <summary>
		/// Редуцирует данные модели с помощью выборки с фиксированными сроками окончания экспериментов.
		/// </summary>
		public static void CensoringThirdType(this Sample<Observation> sample, Sample<Observation> etalonSample)
		{
			if (sample == null) throw new ArgumentNullException("sample");
			if (etalonSample == null) throw new ArgumentNullException("etalonSample");

			Func<double[]> generateFunc = () => new[] { RandomGeneratorWrapper.Generator.Rnd() };
			Simulation simulation = new Simulation(generateFunc) { UseParallel = true };
			simulation.Simulate(sample.Size);
			Sample<Observation> simulationSample = simulation.Samples[0];

			// The reference sample is inverted so that its censoring times become the events, and
			// Kaplan–Meier on it estimates the censoring-time distribution.
			Sample<Observation> sampleInv = etalonSample.Inverse();
			KaplanMeier km = new KaplanMeier(sampleInv);

			double[] censoringF = new double[km.FailureTime.Length];
			for (int i = 0; i < km.FailureTime.Length; i++)
			{
				// censoringF holds the estimated distribution function of the censoring time at
				// each of its event times; it is non-decreasing.
				censoringF[i] = 1 - km.NonParametricEstimation(km.FailureTime[i]);
			}

			// With no event times in the inverted reference, no censoring times can be built and
			// the sample is left unchanged.
			if (km.FailureTime.Length != 0)
			{
				double time;
				int j;
				for (int i = 0; i < sample.Size; i++)
				{
					// Below the first step the time is interpolated linearly from zero, e.g. u =
					// 0.1 with censoringF[0] = 0.2 and first time 10 gives 5.
					if (simulationSample[i].Value <= censoringF[0])
					{
						time = simulationSample[i].Value * km.FailureTime[0] / censoringF[0];
					}
					else
					{
						// Finds the first step whose estimated probability reaches the uniform
						// draw.
						for (j = 0; j < censoringF.Length && censoringF[j] < simulationSample[i].Value; j++) ;
						if (simulationSample[i].Value > censoringF[censoringF.Length - 1])
						{
							// Above the last step the time is extrapolated from the last event
							// time, scaled by how far the draw exceeds the last probability.
							time = km.FailureTime[km.FailureTime.Length - 1] * (1 + simulationSample[i].Value - censoringF[censoringF.Length - 1]);
						}
						else
						{
							// Between steps the time is found by linear interpolation between the
							// two neighbouring event times.
							time = (simulationSample[i].Value - censoringF[j - 1]) * (km.FailureTime[j] - km.FailureTime[j - 1])
								/ (censoringF[j] - censoringF[j - 1]) + km.FailureTime[j - 1];
						}
					}
					if (!(sample[i].Value >= time)) continue;
					sample[i].Value = time;
					sample[i].Type = ObservationType.RightCensored;
				}
			}
		}

		/// <summary>
		/// Редуцирует данные по третьему типу цензурирования из выборки со ступенчатой регрессией.
		/// </summary>
		public static void CensoringThirdType(this Sample<ObservationWithCovariate> sample, SemiparametricModel model)
		{
			if (sample == null) throw new ArgumentNullException("sample");
			if (model == null) throw new ArgumentNullException("model");

			// A fresh sample from the model is paired index by index with this one and used as
			// censoring times, so it needs at least sample.Size observations.
			Sample<ObservationWithCovariate> censoringSample = model.CreateSample();
			for (int i = 0; i < sample.Size; i++)
			{
				if (censoringSample[i].Value > sample[i].Value) continue;
				sample[i].Value = censoringSample[i].Value;
				sample[i].Type = ObservationType.RightCensored;
			}
		}

		/// <summary>
		/// Автоматически редуцирует данные  в зависимости от выбранного типа цензурирования <paramref name="etSample"/>
		/// </summary>
		public static void CensoringAuto(this Sample<Observation> sample, Sample<Observation> etSample)
		{
			if (sample == null) throw new ArgumentNullException("sample");
			if (etSample == null) throw new ArgumentNullException("etSample");
			// The two samples are paired element by element, so their sizes must match.
			if (sample.Size != etSample.Size) throw new ArgumentException("Объемы выборок должны быть равны");

			// Sorting puts complete observations first among equal values, so the scans below stop
			// at the first censored value.
			etSample.Sort();

			switch (etSample.CensoringType)
			{
				case CensoringType.RightFirst:
					int i = 0;
					while (i < etSample.Size && etSample[i].Type == ObservationType.Complete)
					{
						i++;
					}
					// The first censored value of the sorted reference is used as the fixed
					// censoring point.
					sample.CensoringFirstType(etSample[i].Value);
					break;
				case CensoringType.RightFirstMulti:
					i = 0;
					while (i < etSample.Size && etSample[i].Type == ObservationType.Complete)
					{
						i++;
					}
					// Random censoring built from the reference comes first; the fixed censoring
					// point is applied on top of it.
					sample.CensoringThirdType(etSample);
					sample.CensoringFirstType(etSample[i].Value);
					break;
				case CensoringType.RightSecond:
					// The failure count is the reference's complete count minus one, as
					// CensoringSecondType expects its own argument.
					sample.CensoringSecondType(sample.Size - etSample.CensoredObservationsCount - 1);
					break;
				case CensoringType.RightSecondMulti:
					sample.CensoringThirdType(etSample);
					sample.CensoringSecondType(sample.Size - etSample.CensoredObservationsCount - 1);
					break;
				case CensoringType.RightFirstSecond:
					i = 0;
					while (i < etSample.Size && etSample[i].Type == ObservationType.Complete)
					{
						i++;
					}
					sample.CensoringSecondType(sample.Size - etSample.CensoredObservationsCount - 1);
					sample.CensoringFirstType(etSample[i].Value);
					break;
				case CensoringType.RightFirstSecondMulti:
					i = 0;
					while (i < etSample.Size && etSample[i].Type == ObservationType.Complete)
					{
						i++;
					}
					sample.CensoringThirdType(etSample);
					sample.CensoringSecondType(sample.Size - etSample.CensoredObservationsCount - 1);
					sample.CensoringFirstType(etSample[i].Value);
					break;
				case CensoringType.RightMulti:
					sample.CensoringThirdType(etSample);
					break;
				case CensoringType.Unknown:
					throw new ArgumentException("sample.CensoringType is unknown");
			}
		}

		/// <summary>
		/// Автоматически редуцирует данные  в зависимости от выбранного типа цензурирования <paramref name="etSample"/>
		/// </summary>
		public static void CensoringAuto(this Sample<ObservationWithCovariate> sample, Sample<ObservationWithCovariate> etSample)
		{
			if (sample == null) throw new ArgumentNullException("sample");
			if (etSample == null) throw new ArgumentNullException("etSample");
			if (sample.Size != etSample.Size) throw new ArgumentException("Объемы выборок должны быть равны");

			// The group count is read before sorting and from the first observation, so the
			// reference must not be empty.
			int groupCount = etSample[0].Plan.GroupsNumber;
			etSample.Sort();

			switch (etSample.CensoringType)
			{
				case CensoringType.RightFirst:
				case CensoringType.RightFirstMulti:
					// With one observation per group, the whole sample is censored at a single
					// point.
					if (groupCount == etSample.Size)
						sample.CensoringFirstType(etSample[etSample.Size - 1].Value);
					else
					{
						Sample<ObservationWithCovariate>[] sampleGroups = new Sample<ObservationWithCovariate>[groupCount];
						Sample<ObservationWithCovariate>[] etSampleGroups = new Sample<ObservationWithCovariate>[groupCount];
						for (int i = 0; i < groupCount; i++)
						{
							sampleGroups[i] = new Sample<ObservationWithCovariate>();
							etSampleGroups[i] = new Sample<ObservationWithCovariate>();
						}
						// Both samples are split into groups by GroupNumber; the group objects
						// share the observations with the original samples.
						for (int i = 0; i < etSample.Size; i++)
						{
							ObservationWithCovariate observation = sample[i];
							sampleGroups[observation.GroupNumber].AddObservation(observation);
							observation = etSample[i];
							etSampleGroups[observation.GroupNumber].AddObservation(observation);
						}
						for (int i = 0; i < groupCount; i++)
						{
							sampleGroups[i].Sort();
							etSampleGroups[i].Sort();
							ObservationWithCovariate observation = etSampleGroups[i][etSampleGroups[i].Size - 1];
							// A group is censored only when the largest value of its reference
							// group is right-censored.
							if (observation.Type == ObservationType.RightCensored) sampleGroups[i].CensoringFirstType(observation.Value);
						}
						// This rebuilds the grouped observations into a new sample object, but
						// only the local parameter is reassigned, so the caller's sample is
						// changed only through the shared observations.
						sample = new Sample<ObservationWithCovariate>();
						for (int i = 0; i < groupCount; i++)
						{
							for (int j = 0; j < sampleGroups[i].Size; j++) sample.AddObservation(sampleGroups[i][j]);
						}
					}
					break;
				case CensoringType.RightSecond:
				case CensoringType.RightSecondMulti:
					if (groupCount == etSample.Size)
						sample.CensoringSecondType(sample.Size - etSample.CensoredObservationsCount - 1);
					else
					{
						Sample<ObservationWithCovariate>[] sampleGroups = new Sample<ObservationWithCovariate>[groupCount];
						Sample<ObservationWithCovariate>[] etSampleGroups = new Sample<ObservationWithCovariate>[groupCount];
						for (int i = 0; i < groupCount; i++)
						{
							sampleGroups[i] = new Sample<ObservationWithCovariate>();
							etSampleGroups[i] = new Sample<ObservationWithCovariate>();
						}
						for (int i = 0; i < etSample.Size; i++)
						{
							ObservationWithCovariate observation = sample[i];
							sampleGroups[observation.GroupNumber].AddObservation(observation);
							observation = etSample[i];
							etSampleGroups[observation.GroupNumber].AddObservation(observation);
						}
						for (int i = 0; i < groupCount; i++)
							sampleGroups[i].CensoringSecondType(sampleGroups[i].Size - etSampleGroups[i].CensoredObservationsCount - 1);
						sample = new Sample<ObservationWithCovariate>();
						for (int i = 0; i < groupCount; i++)
						{
							for (int j = 0; j < sampleGroups[i].Size; j++)
							{
								sample.AddObservation(sampleGroups[i][j]);
							}
						}
					}
					break;
				case CensoringType.Unknown:
					throw new ArgumentException("etSample.CensoringType is unknown");
			}
		}

		/// <summary>
		/// Выкидывает все цензурированные наблюдения и возвращает чистую выборку (без них).
		/// </summary>
		public static Sample<T> CensoredToCompleteDelete<T>(this Sample<T> sample)
			where T : Observation, new()
		{
			if (sample == null) throw new ArgumentNullException("sample");

			Sample<T> completeSample = new Sample<T>();

			foreach (T item in sample)
			{
				// Only complete observations are kept; the original objects are added, not copies.
				if (item.Type == ObservationType.Complete)
				{
					completeSample.AddObservation(item);
				}
			}

			return completeSample;
		}

		/// <summary>
		/// Заменяет все цензурированные наблюдения экземплярами случайной величины с данным распределением,
		/// имеющими значения, большие или равные цензурированному значению.
		/// </summary>
		public static Sample<Observation> CensoredToCompleteRandom(this Sample<Observation> sample, RVariate rv)
		{
			if (sample == null) throw new ArgumentNullException("sample");
			if (rv == null) throw new ArgumentNullException("rv");

			Sample<Observation> completeSample = new Sample<Observation>();

			foreach (Observation item in sample)
			{
				double v = item.Value;

				if (item.Type == ObservationType.RightCensored)
				{
					// The uniform draw is shifted into [F(c), 1), so FInv returns a value at or
					// beyond the censored value c.
					double censoredF = rv.F(item.Value);
					double u = censoredF + (1 - censoredF) * RandomGeneratorWrapper.Generator.Rnd();
					v = rv.FInv(u);
				}

				completeSample.AddObservation(new Observation(v));
			}

			return completeSample;

		}

		public static Sample<ObservationWithCovariate> CensoredToCompleteRandom(this Sample<ObservationWithCovariate> sample, ParametricModel model)
		{
			return model.CensoredToCompleteRandom();
		}

		/// <summary>
		/// Заменяет все цензурированные наблюдения их математическими ожиданиями при условии, что они
		/// больше или равны цензурированному значению.
		/// </summary>
		public static Sample<Observation> CensoredToCompleteExpected(this Sample<Observation> sample, RVContinuous rv)
		{
			if (sample == null) throw new ArgumentNullException("sample");
			if (rv == null) throw new ArgumentNullException("rv");

			Sample<Observation> completeSample = new Sample<Observation>();

			foreach (Observation item in sample)
			{
				double v = item.Value;

				if (item.Type == ObservationType.RightCensored)
				{
					// The conditional mean beyond c is the generalized expectation divided by the
					// tail probability 1 − F(c); for a point where F(c) is 1 this divides by zero.
					double den = 1 - rv.F(item.Value);
					v = rv.GeneralizedExpectation(item.Value) / den;
				}

				completeSample.AddObservation(new Observation(v));
			}

			return completeSample;
		}


		/// <summary>
		/// Превращает выборку в выборку со сменой цензурирования.
		/// </summary>
		public static Sample<Observation> Inverse(this Sample<Observation> sample)
		{
			if (sample == null) throw new ArgumentNullException("sample");
			Sample<Observation> invSample = new Sample<Observation>();
			sample.Sort();
			int i;
			// i ends at the last complete observation in sorted order, or −1 if there is none.
			for (i = sample.Size - 1; i >= 0 && sample[i].Type != ObservationType.Complete; i--) ;
			int j;
			// j moves back over a run of equal values in the tail after i, so that run is kept as
			// it is.
			for (j = sample.Size - 1; j >= i + 1 && sample[j].Value == sample[j - 1].Value; j--) ;
			int k;
			for (k = 0; k < j; k++)
			{
				// Observations before j are cloned with their type flipped; those from j on are
				// added as they are and shared with the source sample.
				Observation observation = (Observation)sample[k].Clone();
				observation.Type = sample[k].Type == ObservationType.Complete ? ObservationType.RightCensored : ObservationType.Complete;
				invSample.AddObservation(observation);
			}
			for (k = j; k < sample.Size; k++) invSample.AddObservation(sample[k]);
			return invSample;
		}

		/// <summary>
		/// Превращает выборку в выборку со сменой цензурирования.
		/// </summary>
		public static Sample<ObservationWithCovariate> Inverse(this Sample<ObservationWithCovariate> sample)
		{
			if (sample == null) throw new ArgumentNullException("sample");
			Sample<ObservationWithCovariate> invSample = new Sample<ObservationWithCovariate>();
			// The group count is read from the first observation, so the sample must not be empty.
			int groupCount = sample[0].Plan.GroupsNumber;

			if (groupCount == sample.Size)
			{
				
				sample.Sort();
				int i;
				for (i = sample.Size - 1; i >= 0 && sample[i].Type != ObservationType.Complete; i--) ;
				int j;
				for (j = sample.Size - 1; j >= i + 1 && sample[j].Value == sample[j - 1].Value; j--) ;
				int k;
				for (k = 0; k < j; k++)
				{
					ObservationWithCovariate observation = (ObservationWithCovariate)sample[k].Clone();
					observation.Type = sample[k].Type == ObservationType.Complete ? ObservationType.RightCensored : ObservationType.Complete;
					invSample.AddObservation(observation);
				}
				for (k = j; k < sample.Size; k++) invSample.AddObservation(sample[k]);
			}
			else
			{
				Sample<ObservationWithCovariate>[] sampleGroups = new Sample<ObservationWithCovariate>[groupCount];
				for (int i = 0; i < groupCount; i++) sampleGroups[i] = new Sample<ObservationWithCovariate>();

				foreach (ObservationWithCovariate observation in sample) sampleGroups[observation.GroupNumber].AddObservation((ObservationWithCovariate)observation.Clone());

				for (int i = 0; i < groupCount; i++)
				{
					sampleGroups[i].Sort();
					int j;
					for (j = sampleGroups[i].Size - 1; j >= 0 && sampleGroups[i][j].Type != ObservationType.Complete; j--) ;
					int k;
					for (k = sampleGroups[i].Size - 1; k >= j + 1 && sampleGroups[i][k].Value == sampleGroups[i][k - 1].Value; k--) ;
					// The groups hold clones, so flipping their types leaves the source sample as it is.
					for (int u = 0; u < k; u++) sampleGroups[i][u].Type = sampleGroups[i][u].Type == ObservationType.Complete ? ObservationType.RightCensored : ObservationType.Complete;
				}
                for (int i = 0; i < groupCount; i++)
                {
                    for (int j = 0; j < sampleGroups[i].Size; j++) invSample.AddObservation(sampleGroups[i][j]);
                }
			}

			return invSample;
		}

		private static bool IsContains(this LinearAlgebra.Vector x, LinearAlgebra.Vector y)
		{
			if (x == null) throw new ArgumentNullException("x");
			if (y == null) throw new ArgumentNullException("y");
			if (x.Size != y.Size) return false;
			for (int i = 0; i < x.Size; i++)
			{
				// A NaN in y acts as a wildcard that matches any value in x.
				if (!Double.IsNaN(y[i]) && x[i] != y[i]) return false;
			}
			return true;
		}

		/// <summary>
		/// Выделяет из выборки подвыборку с заданными значениями объясняющих переменных.
		/// </summary>
		/// <param name="x">Значения объясняющих переменных.</param>
		/// <returns>Подвыборка.</returns>
		public static Sample<Observation> Subsample(this Sample<ObservationWithCovariate> sample, LinearAlgebra.Vector x)
		{
			if (sample == null) throw new ArgumentNullException("sample");
			IEnumerable<Observation> selected = from obs in sample
										   where IsContains(obs.Stress.X, x)
										   select new Observation(obs.Value, obs.Type);
			// The selected observations are copied, so changes to the subsample do not reach the
			// source.
			return new Sample<Observation>(new Wintellect.PowerCollections.BigList<Observation>(selected));
		}

		/// <summary>
		/// Вычисляет размер подвыборки с заданными значениями объясняющих переменных.
		/// </summary>
		/// <param name="x">Значения объясняющих переменных.</param>
		/// <returns>Объем подвыборки.</returns>
		public static int SubsampleSize(this Sample<ObservationWithCovariate> sample, LinearAlgebra.Vector x)
		{
			if (sample == null) throw new ArgumentNullException("sample");
			IEnumerable<Observation> selected = from obs in sample
					   where IsContains(obs.Stress.X, x)
					   select new Observation(obs.Value, obs.Type);
			int count = 0;
			foreach (Observation observation in selected)
				count++;
			return count;
		}

		/// <summary>
		/// Выделяет из выборки подвыборку только полных (нецензурированных) наблюдений.
		/// </summary>
		/// <returns>Подвыборка.</returns>
		public static Sample<Observation> Subsample<T>(this Sample<T> sample)
			where T : Observation, new()
		{
			if (sample == null) throw new ArgumentNullException("sample");
			Wintellect.PowerCollections.BigList<Observation> observations = new Wintellect.PowerCollections.BigList<Observation>();
			for (int i = 0; i < sample.Size; i++)
			{
				if (sample[i].Type.Equals(ObservationType.Complete))
					observations.Add(new Observation(sample[i].Value, ObservationType.Complete));
			}
			return new Sample<Observation>(new Wintellect.PowerCollections.BigList<Observation>(observations));
		}

		/// <summary>
		/// Вычисляет объем выборки заданной группы групировании в выборке со ступенчатой регрессией.
		/// </summary>
		/// <param name="groupNumber">Номер группы.</param>
		/// <returns>Количество наблюдений в группе.</returns>
		public static int GetObservationsCount(this Sample<ObservationWithCovariate> sample, int groupNumber)
		{
			IEnumerable<ObservationWithCovariate> groupSample = from observationWithCovariate in sample
									    where (observationWithCovariate.GroupNumber == groupNumber)
									    select observationWithCovariate;
			return groupSample.Count();
		}

		/// <summary>
		/// Производит группировку непрерывной случайной величины по равновероятному принципу.
		/// </summary>
		/// <param name="K">Количество групп.</param>
		/// <param name="rv">Непрерывная случайная величина, по которой производится группирование.</param>
		/// <param name="a">Массив, в который записываются границы групп.</param>
		public static void GroupingEquiprobable<T>(this Sample<T> sample, int K, RVContinuous rv, LinearAlgebra.Vector a)
			where T : Observation, new()
		{
			if (sample == null) throw new ArgumentNullException("sample");

			for (int i = 0; i <= K; i++)
			{
				// Boundary i is the i/K quantile, so a needs K + 1 slots; the ends are FInv(0) and
				// FInv(1).
				a[i] = rv.FInv((double)i / K);
			}
		}

		/// <summary>
		/// Производит группировку непрерывной случайной величины по равновероятному принципу.
		/// Границы областей, являющихся равновероятными соответствуют мат. ожиданиям цензурированных справа наблюдений.
		/// Границы групп соответствуют конкретым значениям группируемой случайной величины.
		/// </summary>
		/// <param name="K">Количество групп.</param>
		/// <param name="rv">Непрерывная случайная величина, по которой производится группирование.</param>
		/// <param name="a">Массив, в который записываются границы групп.</param>
		public static void GroupingEquiprobableSample<T>(this Sample<T> sample, int K, RVContinuous rv, LinearAlgebra.Vector a)
			where T : Observation, new()
		{
			if (sample == null) throw new ArgumentNullException("sample");

			a[0] = rv.FInv(0);
			a[K] = rv.FInv(1);

			Sample<Observation> completeSample = sample.Subsample();
			double d = (rv.F(completeSample.MeanRight()) - rv.F(completeSample.MeanLeft())) / K;

			for (int i = 1; i < K; i++)
			{
				a[i] = rv.FInv(rv.F(completeSample.MeanLeft()) + i * d);
			}
		}

		/// <summary>
		/// Производит группировку случайной величины по равночастотному принципу
		/// (т.е. по условию приблизительно одинакового числа на волне)
		/// </summary>
		/// <param name="K">Количество групп</param>
		/// <param name="a">Массив, в который записываются границы групп.</param>
		public static void GroupingEquifrequent<T>(this Sample<T> sample, int K, LinearAlgebra.Vector a)
			where T : Observation, new()
		{
			if (sample == null) throw new ArgumentNullException("sample");

			sample.Sort();

			Sample<Observation> subSample = sample.Subsample();

			a[0] = Double.NegativeInfinity;
			a[K] = Double.PositiveInfinity;
			for (int group = 1; group < K; group++)
			{
				a[group] = subSample.Quantile((double)group / K);
			}
		}

		/// <summary>
		/// Алгоритм группировки Никулина
		/// </summary>
		/// <param name="K">Количество групп</param>
		/// <param name="rv">Непрерывная случайная величина</param>
		/// <param name="a">Массив, в который записываются границы групп.</param>
		public static void GroupingNikulin<T>(this Sample<T> sample, int K, RVContinuous rv, LinearAlgebra.Vector a)
			where T : Observation, new()
		{
			if (sample == null) throw new ArgumentNullException("sample");
			sample.Sort();
			LinearAlgebra.Vector p = new LinearAlgebra.Vector(K);
			int n = sample.Size - sample.CensoredObservationsCount;
			for (int i = 0; i < K; i++)
			{
				// Each group's expected count is an equal share of the complete observations.
				p[i] = (double)n / K;
			}
			a[0] = Double.NegativeInfinity;
			a[K] = sample[sample.Size - 1].Value;

			double[] stat = new double[sample.Size];
			double[] f = new double[sample.Size];

			double[] pCumul = new double[K];
			pCumul[0] = p[0];
			for (int i = 1; i < K; i++)
			{
				pCumul[i] = pCumul[i - 1] + p[i];
			}
			stat[0] = rv.H(sample[0].Value);
			f[0] = (sample.Size - 1) * rv.H(sample[0].Value) + stat[0];

			int k = 0;
			for (int i = 1; i < K; i++)
			{
				// Moves k forward until the cumulative hazard reaches the target for the boundary.
				while (k < sample.Size - 1 && pCumul[i - 1] > f[k])
				{
					k++;
					stat[k] = stat[k - 1] + rv.H(sample[k].Value);
					f[k] = (sample.Size - k - 1) * rv.H(sample[k].Value) + stat[k];
				}
				if (!k.Equals(0))
				{
					// The leftover hazard is spread over the n − k points that remain; the bound
					// is where the survival function is exp(−P).
					double P = (pCumul[i - 1] - stat[k - 1]) / (sample.Size - k);
					P = Math.Exp(-P);
					a[i] = rv.FInv(1 - P);
				}
			}
		}
	}
}
