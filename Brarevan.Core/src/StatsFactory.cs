/*
 * Finds, by reflection over the public types of the executing assembly, the distributions, failure
 * distributions, test statistics, homogeneity tests, covariate functions, models and kernel
 * functions that carry a named StatsObjectAttribute, and builds them from that name. Each group is
 * indexed lazily: its property or getter calls the group's Initialize method while a backing field
 * is still null, and that method fills the name-to-type maps and the attribute sets together. The
 * Create methods look the name up and pass their arguments to Activator.CreateInstance. They
 * return null when the name is unknown or construction fails with one of the three caught
 * reflection exceptions. Kernel functions are built once during their scan and the same instance
 * is handed out on every lookup.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Brarevan.Core.Attributes;
using Brarevan.Core.NonparametricMethods;

#endregion

namespace Brarevan.Core
{
	public static class StatsFactory
	{
		/// <summary>
		/// Returns the attribute only when exactly one StatsObjectAttribute is declared on the type
		/// itself; with inherit false, a subclass without its own attribute gets null even if its
		/// base class has one.
		/// </summary>
		[CanBeNull]
		private static StatsObjectAttribute GetStatsInfo(Type type)
		{
			var attributes = type.GetCustomAttributes(typeof (StatsObjectAttribute), false);

			if (attributes.Length == 1)
			{
				return ((StatsObjectAttribute) attributes[0]);
			}
			return null;
		}

		#region Distributions

		private static Dictionary<string, Type> _distributions;

		private static Dictionary<string, Type> Distributions
		{
			get
			{
				if (_distributions == null)
				{
					InitializeDistributions();
				}

				return _distributions;
			}
		}

		/// <summary>
		/// Ordering of this set, and whether two attributes count as the same entry, come from how
		/// StatsObjectAttribute compares, not from scan order.
		/// </summary>
		private static SortedSet<StatsObjectAttribute> _distributionsInfo;

		/// <summary>
		/// InitializeDistributions fills both _distributions and _distributionsInfo, so whichever
		/// getter is used first, one scan serves both.
		/// </summary>
		public static SortedSet<StatsObjectAttribute> GetDistributions()
		{
			if (_distributionsInfo == null)
			{
				InitializeDistributions();
			}

			return _distributionsInfo;
		}

		public static Uri GetDistributionImage(string name)
		{
			// First throws InvalidOperationException when no registered distribution has this
			// name, so callers should pass a name taken from GetDistributions().
			var info = GetDistributions().First(distribution => distribution.Name == name);
			return info.Formula;
		}

		private static void InitializeDistributions()
		{
			_distributions = new Dictionary<string, Type>();
			_distributionsInfo = new SortedSet<StatsObjectAttribute>();

			var assembly = Assembly.GetExecutingAssembly();
			var exportedTypes = assembly.GetExportedTypes();

			foreach (var type in exportedTypes)
			{
				// IsSubclassOf is false for RVContinuous itself, so only derived types are
				// registered; unlike the model scan, abstract types are not skipped here.
				if (type.IsSubclassOf(typeof (RVContinuous)))
				{
					var info = GetStatsInfo(type);

					if (info != null && !string.IsNullOrEmpty(info.Name))
					{
						// Dictionary.Add throws ArgumentException on a repeated key, so two
						// distributions with the same Name make the whole scan throw and leave
						// both collections partly filled.
						_distributions.Add(info.Name, type);
						_distributionsInfo.Add(info);
					}
				}
			}
		}

		/// <summary>
		/// Picks the public instance constructor whose parameter list matches the count and types
		/// of the given values. For example, a name with parameters 0.0 and 1.0 needs a constructor
		/// taking two doubles. With no match, or when the constructor throws, the result is null.
		/// </summary>
		[CanBeNull]
		public static RVContinuous CreateDistribution(string name, params double[] parameters)
		{
			RVContinuous distribution = null;

			Type type;
			if (Distributions.TryGetValue(name, out type))
			{
				// A double[] cannot be passed as object[] because arrays of value types are not
				// covariant, so the values are copied and boxed one by one into a new object
				// array.
				var disParameters = new object[parameters.Length];
				parameters.CopyTo(disParameters, 0);

				try
				{
					distribution = (RVContinuous) Activator.CreateInstance(type,
						BindingFlags.Instance | BindingFlags.Public, null, disParameters, null);
				}
					// exception if the constructor throws an exception
				catch (TargetInvocationException)
				{
				}
					// exception if this caller does not have permission to call this constructor
				catch (MethodAccessException)
				{
				}
					// exception if no matching constructor is found
				catch (MissingMethodException)
				{
				}
			}

			return distribution;
		}

		#endregion

		#region Failure Distributions

		private static Dictionary<string, Type> _failureDistributions;

		/// <summary>
		/// Needs exactly one FailureDistributionAttribute and a named StatsObjectAttribute. It
		/// returns a new attribute that pairs the distribution's name with the failure attribute's
		/// Formula, so the image returned for a failure distribution can differ from the one
		/// returned for the same name among plain distributions.
		/// </summary>
		[CanBeNull]
		private static StatsObjectAttribute GetFailureDistributionInfo(Type type)
		{
			var attributes = type.GetCustomAttributes(typeof (FailureDistributionAttribute), false);
			if (attributes.Length == 1)
			{
				var info = GetStatsInfo(type);
				if (info != null && !string.IsNullOrEmpty(info.Name))
				{
					return new StatsObjectAttribute(info.Name, ((FailureDistributionAttribute) attributes[0]).Formula);
				}
			}
			return null;
		}

		private static SortedSet<StatsObjectAttribute> _failureDistributionsInfo;

		public static SortedSet<StatsObjectAttribute> GetFailureDistributions()
		{
			if (_failureDistributionsInfo == null)
			{
				InitializeFailureDistributions();
			}

			return _failureDistributionsInfo;
		}

		public static Uri GetFailureDistributionImage(string name)
		{
			var info = GetFailureDistributions().First(distribution => distribution.Name == name);
			return info.Formula;
		}

		private static void InitializeFailureDistributions()
		{
			_failureDistributions = new Dictionary<string, Type>();
			_failureDistributionsInfo = new SortedSet<StatsObjectAttribute>();

			var assembly = Assembly.GetExecutingAssembly();
			var exportedTypes = assembly.GetExportedTypes();

			foreach (var type in exportedTypes)
			{
				// The filter and the name check match the distribution scan, so every failure
				// distribution listed here is also listed by GetDistributions().
				if (type.IsSubclassOf(typeof (RVContinuous)))
				{
					var info = GetFailureDistributionInfo(type);

					if (info != null)
					{
						_failureDistributions.Add(info.Name, type);
						_failureDistributionsInfo.Add(info);
					}
				}
			}
		}

		#endregion

		#region Test Statistics

		private static Dictionary<string, Type> _testStatistics;

		private static Dictionary<string, Type> TestStatistics
		{
			get
			{
				if (_testStatistics == null)
				{
					InitializeTestStatistics();
				}

				return _testStatistics;
			}
		}

		private static void InitializeTestStatistics()
		{
			// Filled before it is published, so a caller on another thread never sees it half built.
			var testStatistics = new Dictionary<string, Type>();

			var assembly = Assembly.GetExecutingAssembly();
			var exportedTypes = assembly.GetExportedTypes();

			foreach (var type in exportedTypes)
			{
				if (type.IsSubclassOf(typeof (TestStatistic)))
				{
					var info = GetStatsInfo(type);

					if (info != null && !string.IsNullOrEmpty(info.Name))
					{
						testStatistics.Add(info.Name, type);
					}
				}
			}
			// Assigned only after the loop; until then the TestStatistics getter still sees null
			// and runs its own scan.
			_testStatistics = testStatistics;
		}

		/// <summary>
		/// The constructor is chosen from the two arguments (sample, rvariate) among public
		/// constructors; a type without such a constructor yields null through
		/// MissingMethodException.
		/// </summary>
		[CanBeNull]
		public static TestStatistic CreateTestStatistic(string name, Sample<Observation> sample, RVContinuous rvariate)
		{
			TestStatistic statistic = null;

			Type type;
			if (TestStatistics.TryGetValue(name, out type))
			{
				try
				{
					statistic = (TestStatistic) Activator.CreateInstance(type, new object[] {sample, rvariate});
				}
					// exception if the constructor throws an exception
				catch (TargetInvocationException)
				{
				}
					// exception if this caller does not have permission to call this constructor
				catch (MethodAccessException)
				{
				}
					// exception if no matching constructor is found
				catch (MissingMethodException)
				{
				}
			}
			return statistic;
		}

		#endregion

		#region Homogeneity Statistics

		private static Dictionary<string, Type> _homogeneityStatistics;

		private static Dictionary<string, Type> HomogeneityStatistics
		{
			get
			{
				if (_homogeneityStatistics == null)
				{
					InitializeHomogeneityStatistics();
				}

				return _homogeneityStatistics;
			}
		}

		private static void InitializeHomogeneityStatistics()
		{
			_homogeneityStatistics = new Dictionary<string, Type>();

			var assembly = Assembly.GetExecutingAssembly();
			var exportedTypes = assembly.GetExportedTypes();

			foreach (var type in exportedTypes)
			{
				if (type.IsSubclassOf(typeof (HomogeneityTest)))
				{
					var info = GetStatsInfo(type);

					if (info != null && !string.IsNullOrEmpty(info.Name))
					{
						_homogeneityStatistics.Add(info.Name, type);
					}
				}
			}
		}

		/// <summary>
		/// Same lookup-and-construct path as CreateTestStatistic, but the constructor must accept
		/// the two samples in the order given.
		/// </summary>
		[CanBeNull]
		public static HomogeneityTest CreateHomogeneityTestStatistic(string name, Sample<Observation> sample1, Sample<Observation> sample2)
		{
			HomogeneityTest statistic = null;

			Type type;
			if (HomogeneityStatistics.TryGetValue(name, out type))
			{
				try
				{
					statistic = (HomogeneityTest) Activator.CreateInstance(type, new object[] {sample1, sample2});
				}
					// exception if the constructor throws an exception
				catch (TargetInvocationException)
				{
				}
					// exception if this caller does not have permission to call this constructor
				catch (MethodAccessException)
				{
				}
					// exception if no matching constructor is found
				catch (MissingMethodException)
				{
				}
			}
			return statistic;
		}

		#endregion

		#region Covariate Functions

		private static Dictionary<string, Type> _covariateFunctions;

		private static Dictionary<string, StatsObjectAttribute> _covariateFunctionsInfo;

		private static Dictionary<string, Type> СovariateFunctions
		{
			get
			{
				if (_covariateFunctions == null)
				{
					InitializeCovariateFunctions();
				}

				return _covariateFunctions;
			}
		}

		/// <summary>
		/// Both this property and the one above call InitializeCovariateFunctions, which replaces
		/// both maps together, so their keys always come from the same scan.
		/// </summary>
		private static Dictionary<string, StatsObjectAttribute> CovariateFunctionsInfo
		{
			get
			{
				if (_covariateFunctionsInfo == null)
				{
					InitializeCovariateFunctions();
				}

				return _covariateFunctionsInfo;
			}
		}

		private static void InitializeCovariateFunctions()
		{
			_covariateFunctions = new Dictionary<string, Type>();
			_covariateFunctionsInfo = new Dictionary<string, StatsObjectAttribute>();

			var assembly = Assembly.GetExecutingAssembly();
			var exportedTypes = assembly.GetExportedTypes();

			foreach (var type in exportedTypes)
			{
				// GetInterface matches an interface by its simple name, so any implemented
				// interface named ICovariateFunction qualifies, whatever its namespace; the
				// interface type itself is not matched.
				if (type.GetInterface("ICovariateFunction") != null)
				{
					var info = GetStatsInfo(type);

					if (info != null && !string.IsNullOrEmpty(info.Name))
					{
						_covariateFunctions.Add(info.Name, type);
						_covariateFunctionsInfo.Add(info.Name, info);
					}
				}
			}
		}

		/// <summary>
		/// Only a public parameterless constructor is used; a covariate function without one comes
		/// back as null.
		/// </summary>
		[CanBeNull]
		public static ICovariateFunction CreateCovariateFunction(string name)
		{
			ICovariateFunction function = null;

			Type type;
			if (СovariateFunctions.TryGetValue(name, out type))
			{
				try
				{
					function = (ICovariateFunction) Activator.CreateInstance(type);
				}
					// exception if the constructor throws an exception
				catch (TargetInvocationException)
				{
				}
					// exception if this caller does not have permission to call this constructor
				catch (MethodAccessException)
				{
				}
					// exception if no matching constructor is found
				catch (MissingMethodException)
				{
				}
			}
			return function;
		}

		#endregion

		#region Models

		private static Dictionary<string, Type> Models
		{
			get
			{
				if (_models == null)
				{
					InitializeModels();
				}

				return _models;
			}
		}

		/// <summary>
		/// Returns the covariate function attributes that the model names in its
		/// CovariateFunctionsAttribute, in that order. For a model declaring names "a" and "b" the
		/// list holds two entries. The list is empty when the model is unknown or declares none.
		/// </summary>
		public static List<StatsObjectAttribute> GetСovariateFunctions(string modelName)
		{
			if (_covariateNames == null)
			{
				InitializeModels();
			}

			var covariateFunctions = new List<StatsObjectAttribute>();

			string[] covariateNames;
			if (_covariateNames.TryGetValue(modelName, out covariateNames))
			{
				foreach (var covariateName in covariateNames)
				{
					// The indexer throws KeyNotFoundException if a model lists a name that no
					// registered covariate function carries.
					covariateFunctions.Add(CovariateFunctionsInfo[covariateName]);
				}
			}
			return covariateFunctions;
		}

		public static Uri GetCovariateFunctionImage(string name)
		{
			// Keys equal each attribute's Name, so this search finds the same entry as a key
			// lookup; First throws when nothing matches.
			var info = CovariateFunctionsInfo.First(entry => entry.Value.Name == name);
			return info.Value.Formula;
		}

		private static Dictionary<string, Type> _models;

		private static SortedSet<StatsObjectAttribute> _modelsInfo;

		public static SortedSet<StatsObjectAttribute> GetModels()
		{
			if (_modelsInfo == null)
			{
				InitializeModels();
			}

			return _modelsInfo;
		}

		private static SortedSet<StatsObjectAttribute> _parametricModelsInfo;

		public static SortedSet<StatsObjectAttribute> GetParametricModels()
		{
			if (_parametricModelsInfo == null)
			{
				InitializeModels();
			}

			return _parametricModelsInfo;
		}

		public static Uri GetModelImage(string name)
		{
			var info = GetModels().First(model => model.Name == name);
			return info.Formula;
		}

		private static Dictionary<string, string[]> _covariateNames;

		/// <summary>
		/// Registers only concrete subclasses of SemiparametricModel. All of them go into
		/// _modelsInfo, and those that also derive from ParametricModel go into
		/// _parametricModelsInfo as well. A model whose name repeats one already seen makes Add
		/// throw.
		/// </summary>
		private static void InitializeModels()
		{
			_models = new Dictionary<string, Type>();
			_modelsInfo = new SortedSet<StatsObjectAttribute>();
			_parametricModelsInfo = new SortedSet<StatsObjectAttribute>();
			_covariateNames = new Dictionary<string, string[]>();

			var assembly = Assembly.GetExecutingAssembly();
			var exportedTypes = assembly.GetExportedTypes();

			foreach (var type in exportedTypes)
			{
				if (type.IsSubclassOf(typeof (SemiparametricModel)) && !type.IsAbstract)
				{
					var info = GetStatsInfo(type);
					if (info != null && !string.IsNullOrEmpty(info.Name))
					{
						_models.Add(info.Name, type);
						_modelsInfo.Add(info);
						if (type.IsSubclassOf(typeof (ParametricModel)))
						{
							_parametricModelsInfo.Add(info);
						}

						var attributes = type.GetCustomAttributes(typeof (CovariateFunctionsAttribute), false);
						// A model without exactly one CovariateFunctionsAttribute gets no entry in
						// _covariateNames, and GetСovariateFunctions then returns an empty list
						// for it.
						if (attributes.Length == 1)
						{
							_covariateNames.Add(info.Name, ((CovariateFunctionsAttribute) attributes[0]).Names);
						}
					}
				}
			}
		}

		/// <summary>
		/// The constructor must take the sample, the covariate function and the parameter count, in
		/// that order.
		/// </summary>
		[CanBeNull]
		public static SemiparametricModel CreateModel(string name, Sample<ObservationWithCovariate> sample,
			ICovariateFunction covariateFunction,
			int parametersCount)
		{
			SemiparametricModel model = null;

			Type type;
			if (Models.TryGetValue(name, out type))
			{
				try
				{
					model = (SemiparametricModel) Activator.CreateInstance(type,
						new object[]
							{
								sample,
								covariateFunction,
								parametersCount
							});
				}
					// exception if the constructor throws an exception
				catch (TargetInvocationException)
				{
				}
					// exception if this caller does not have permission to call this constructor
				catch (MethodAccessException)
				{
				}
					// exception if no matching constructor is found
				catch (MissingMethodException)
				{
				}
			}
			return model;
		}

		/// <summary>
		/// This overload adds the random variate before the count. The cast requires the created
		/// object to be a ParametricModel, and InvalidCastException is not among the exceptions
		/// caught below.
		/// </summary>
		[CanBeNull]
		public static ParametricModel CreateModel(string name, Sample<ObservationWithCovariate> sample,
			ICovariateFunction covariateFunction,
			RVContinuous rvariate, int parametersCount)
		{
			ParametricModel model = null;

			Type type;
			if (Models.TryGetValue(name, out type))
			{
				try
				{
					model = (ParametricModel) Activator.CreateInstance(type,
						new object[]
							{
								sample,
								covariateFunction,
								rvariate,
								parametersCount
							});
				}
					// exception if the constructor throws an exception
				catch (TargetInvocationException)
				{
				}
					// exception if this caller does not have permission to call this constructor
				catch (MethodAccessException)
				{
				}
					// exception if no matching constructor is found
				catch (MissingMethodException)
				{
				}
			}
			return model;
		}

		#endregion

		#region Kernel Functions

		/// <summary>
		/// Holds ready instances rather than types, so every CreateKernelFunction call for one name
		/// returns the same shared object.
		/// </summary>
		private static Dictionary<string, IKernelFunction> _kernelFunctions;

		private static List<string> _kernelFunctionsInfo;

		public static List<string> KernelFunctionsInfo
		{
			get
			{
				if (_kernelFunctionsInfo == null)
				{
					InitializeKernelFunctions();
				}

				return _kernelFunctionsInfo;
			}
		}

		private static void InitializeKernelFunctions()
		{
			_kernelFunctions = new Dictionary<string, IKernelFunction>();
			_kernelFunctionsInfo = new List<string>();

			var assembly = Assembly.GetExecutingAssembly();
			var exportedTypes = assembly.GetExportedTypes();

			foreach (var type in exportedTypes)
			{
				if (type.GetInterface("IKernelFunction") != null)
				{
					var info = GetStatsInfo(type);

					if (info != null && !string.IsNullOrEmpty(info.Name))
					{
						// Each kernel function is built here with its parameterless constructor
						// and no try block, so a failing constructor makes the whole scan throw
						// instead of skipping that type.
						_kernelFunctions.Add(info.Name, (IKernelFunction) Activator.CreateInstance(type));
						_kernelFunctionsInfo.Add(info.Name);
					}
				}
			}
		}

		/// <summary>
		/// Checks _kernelFunctions while KernelFunctionsInfo checks _kernelFunctionsInfo; both are
		/// set at the top of InitializeKernelFunctions, so either check starts the same scan. An
		/// unknown name leaves function null.
		/// </summary>
		[CanBeNull]
		public static IKernelFunction CreateKernelFunction(string name)
		{
			if (_kernelFunctions == null)
			{
				InitializeKernelFunctions();
			}

			IKernelFunction function;
			_kernelFunctions.TryGetValue(name, out function);

			return function;
		}

		#endregion
	}
}
