using System;
using System.Collections.Generic;
using System.Linq;
using Brarevan.Core;
using Brarevan.Graphs;
using Brarevan.Shell.Interfaces;
using Properties = Brarevan.Shell.Properties;

namespace Brarevan.Shell.Controls
{
	/// <summary>
	/// A sample with covariates (a .ltc document), shown read-only: each observation with its type,
	/// group of the plan and the covariate it was made at. The twin of <see cref="SampleControl"/>; its models are
	/// estimated and identified in a <see cref="ModelControl"/>.
	/// </summary>
	public partial class SampleWithCovariateControl : WindowControl, ISampleControl
	{
		/// <summary>
		/// Gets the loaded sample
		/// </summary>
		public Sample<ObservationWithCovariate> Sample { get; private set; }

		/// <summary>
		/// Gets the referred project item
		/// </summary>
		public SampleProjectItem ProjectItem { get; private set; }

		public override bool CanAddToProject
		{
			get { return false; }
		}

		public override bool CanRemoveFromProject
		{
			get { return true; }
		}

		public SampleWithCovariateControl(Sample<ObservationWithCovariate> sample, string fileName)
			: base(Properties.Resources.SampleFileFilter, Constants.SampleWithCovariateExtension, FileType.Sample, fileName)
		{
			InitializeComponent();
			Sample = sample;
			Title = Sample.Name;
			Table.ItemsSource = Sample.Select(o => new
			{
				o.Value,
				o.Type,
				Group = o.GroupNumber,
				Covariate = o.Stress.X.ToString()
			}).ToList();

			ProjectItem = new SampleProjectItem(this);
			Project.Instance.AddItem(ProjectItem);
			SaveAction = file => Sample.Save(file);
		}

		protected override void Rename(string name)
		{
			Title = Sample.Name = name;
		}

		/// <summary>
		/// The observations without their covariates, for the estimators of one sample.
		/// </summary>
		private Sample<Observation> Observations()
		{
			var observations = new Sample<Observation> { Name = Sample.Name };
			foreach (var o in Sample)
				observations.AddObservation(new Observation(o.Value, o.Type));
			return observations;
		}

		#region ISampleControl

		public void DescriptiveStatistics()
		{
			var informer = new ProgressInformer();
			var window = new ResultControl(ProjectItem, informer);
			Tasks.DescriptiveStatistics(Sample, informer);
			App.AddWindow(window, Properties.Resources.DescriptiveStatistics, WindowType.Dockable);
		}

		public void EmpiricalDistributionFunction()
		{
			ShowGraph(Sample.EmpiricalDistributionFunction, Properties.Resources.EmpiricalDistributionFunctionGraphic,
				Properties.Resources.EmpiricalDistributionFunction);
		}

		public void EmpiricalReliabilityFunction()
		{
			ShowGraph(Sample.EmpiricalReliabilityFunction, Properties.Resources.EmpiricalReliabilityFunctionGraphic,
				Properties.Resources.EmpiricalReliabilityFunction);
		}

		public void KaplanMeierEstimation()
		{
			ShowGraph(new Core.NonparametricMethods.KaplanMeier(Observations()).NonParametricEstimation,
				Properties.Resources.KaplanMeierEstimationGraphic, Properties.Resources.KaplanMeierEstimation);
		}

		public void NelsonAalenEstimation()
		{
			ShowGraph(new Core.NonparametricMethods.NelsonAalen(Observations()).NonParametricEstimation,
				Properties.Resources.NelsonAalenEstimationGraphic, Properties.Resources.NelsonAalenEstimation);
		}

		/// <summary>
		/// Opens a new model of this sample, to be estimated
		/// </summary>
		public void EstimateParameters()
		{
			var window = new ModelControl(null, ProjectItem, null);
			App.AddWindow(window, window.Title, WindowType.Dockable);
		}

		/// <summary>
		/// Opens a new model of this sample, whose failure law is to be identified
		/// </summary>
		public void DistributionIdentification()
		{
			EstimateParameters();
		}

		#endregion

		private void ShowGraph(Func<double, double> function, string graphFormat, string title)
		{
			var graphs = new List<Graph> { new Graph(function, string.Format(graphFormat, Sample.Name), Mode.NoDots) };
			App.AddWindow(new GraphControl(graphs, ProjectItem), title, WindowType.Dockable);
		}
	}
}
