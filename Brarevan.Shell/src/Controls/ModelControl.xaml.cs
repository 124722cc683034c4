using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Brarevan.Core;
using Brarevan.Core.Attributes;
using Brarevan.Graphs;
using Brarevan.Shell.Dialogs;
using Brarevan.Shell.Interfaces;
using Properties = Brarevan.Shell.Properties;

namespace Brarevan.Shell.Controls
{
	/// <summary>
	/// A regression model of a sample with covariates (a .ltm document). Without a model it first
	/// asks the sample, the model, its covariate function and (for a parametric model) the law,
	/// then estimates the model or identifies its law; with one it shows the parameters, the graphs
	/// of its functions at a chosen covariate and the prognosis.
	/// </summary>
	public partial class ModelControl : WindowControl, IModelControl
	{
		/// <summary>
		/// Gets the model shown, or null before it is estimated.
		/// </summary>
		public SemiparametricModel Model { get; private set; }

		public bool IsNotNull
		{
			get { return Model != null; }
		}

		public bool IsParametricModel
		{
			get { return Model is ParametricModel; }
		}

		/// <summary>
		/// A new model of any sample with covariates of the project.
		/// </summary>
		public ModelControl()
			: this(null, null, null)
		{
		}

		/// <summary>
		/// Shows the model under the parent's project item; without a model, the parent's sample is
		/// the one a new model is estimated on. The window is not added to the project here.
		/// </summary>
		public ModelControl(SemiparametricModel model, SampleProjectItem parent, string fileName)
			: base(Properties.Resources.ModelFileFilter, Constants.ModelExtension, FileType.Model, fileName)
		{
			InitializeComponent();
			ParentProjectItem = parent;
			Title = Properties.Resources.Model;
			cbSamples.ItemsSource = Project.Instance.SamplesWithCovariate.ToList();
			cbSamples.SelectedItem = parent;
			if (cbSamples.SelectedItem == null)
				cbSamples.SelectedIndex = 0;
			cbModels.ItemsSource = StatsFactory.GetModels();
			cbDistributions.ItemsSource = StatsFactory.GetDistributions();
			cbModels.SelectedIndex = 0;
			cbDistributions.SelectedIndex = 0;
			SetModel(model);
		}

		private void SetModel(SemiparametricModel model)
		{
			Model = model;
			pnlSetup.Visibility = model == null ? Visibility.Visible : Visibility.Collapsed;
			pnlModel.Visibility = model == null ? Visibility.Collapsed : Visibility.Visible;
			if (model == null)
				return;
			SaveAction = file => Model.Save(file);
			Title = txtName.Text = model.ToString();
			Parameters.ItemsSource = model.ParametersList;
			// The covariates the sample's observations were made at, the first one chosen.
			cbCovariates.ItemsSource = model.Sample.Select(o => o.Stress).Distinct().ToList();
			cbCovariates.DisplayMemberPath = "X";
			cbCovariates.SelectedIndex = 0;
		}

		private void cbModels_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var info = cbModels.SelectedItem as StatsObjectAttribute;
			if (info == null)
				return;
			cbCovariateFunctions.ItemsSource = StatsFactory.GetСovariateFunctions(info.Name);
			cbCovariateFunctions.SelectedIndex = 0;
			var isParametric = StatsFactory.GetParametricModels().Any(p => p.Name == info.Name);
			cbDistributions.IsEnabled = btnIdentify.IsEnabled = isParametric;
		}

		/// <summary>
		/// The sample, its project item, the model's name and covariate function chosen, or null
		/// while one is missing.
		/// </summary>
		private Tuple<Sample<ObservationWithCovariate>, SampleProjectItem, string, ICovariateFunction, int> Choice()
		{
			var item = cbSamples.SelectedItem as SampleProjectItem;
			var model = cbModels.SelectedItem as StatsObjectAttribute;
			var function = cbCovariateFunctions.SelectedItem as StatsObjectAttribute;
			if (item == null || model == null || function == null)
				return null;
			var sample = ((SampleWithCovariateControl)item.Control).Sample;
			var covariateFunction = StatsFactory.CreateCovariateFunction(function.Name);
			if (sample.Size == 0 || covariateFunction == null)
				return null;
			// One regression coefficient a covariate component, and one more for a free term.
			var count = sample[0].Stress.X.Size + (covariateFunction.IsHaveFreeTerm ? 1 : 0);
			return Tuple.Create(sample, item, model.Name, covariateFunction, count);
		}

		private void btnEstimate_Click(object sender, RoutedEventArgs e)
		{
			var choice = Choice();
			var law = cbDistributions.SelectedItem as StatsObjectAttribute;
			if (choice == null)
				return;
			var model = cbDistributions.IsEnabled && law != null
				? StatsFactory.CreateModel(choice.Item3, choice.Item1, choice.Item4, StatsFactory.CreateDistribution(law.Name), choice.Item5)
				: StatsFactory.CreateModel(choice.Item3, choice.Item1, choice.Item4, choice.Item5);
			if (model == null)
				return;
			if (model is ParametricModel)
				Tasks.MarkEstimatedParameters((ParametricModel)model);

			var informer = new ProgressInformer();
			var window = new ResultControl(choice.Item2, informer);
			new LongOperationDialog(Properties.Resources.ParametersEstimationTitle, informer).StartOperation(() =>
			{
				Tasks.Estimation(choice.Item1, model, null, informer);
				Tasks.CalculateConfidenceIntervals(model, 0.05, informer);
				Tasks.CalculateWaldStatistic(model, informer);
				return null;
			});
			if (informer.CancelOperation)
				return;
			ShowModel(model, choice.Item2, window, Properties.Resources.ParametersEstimation);
		}

		private void btnIdentify_Click(object sender, RoutedEventArgs e)
		{
			var choice = Choice();
			var dialog = new ChooseDistributionDialog(StatsFactory.GetDistributions(), false);
			if (choice == null || dialog.ShowDialog() != true)
				return;

			var informer = new ProgressInformer();
			var window = new ResultControl(choice.Item2, informer);
			var operation = new LongOperationDialog(Properties.Resources.IdentificationTitle, informer);
			operation.StartOperation(() => Tasks.FailureDistributionIdentification(choice.Item3, choice.Item1, choice.Item4,
				choice.Item5, dialog.Distributions, informer));
			var best = operation.Result as Tuple<ParametricModel, RVContinuous>;
			if (informer.CancelOperation)
				return;
			if (best == null || best.Item1 == null)
				App.AddWindow(window, Properties.Resources.DistributionIdentification, WindowType.Dockable);
			else
				ShowModel(best.Item1, choice.Item2, window, Properties.Resources.DistributionIdentification);
		}

		/// <summary>
		/// Shows the model found here, puts it under its sample in the project and shows the report.
		/// </summary>
		private void ShowModel(SemiparametricModel model, SampleProjectItem item, ResultControl window, string title)
		{
			ParentProjectItem = item;
			SetModel(model);
			AddToProject(item);
			window.AddWindowLink(this, Properties.Resources.ShowModel);
			App.AddWindow(window, title, WindowType.Dockable);
		}

		#region IModelControl

		private Covariate Covariate
		{
			get { return (Covariate)cbCovariates.SelectedItem; }
		}

		public void DistributionFunction()
		{
			var covariate = Covariate;
			ShowGraph(t => 1 - Model.S(t, covariate), Properties.Resources.DistributionFunction);
		}

		public void RiskFunction()
		{
			var covariate = Covariate;
			ShowGraph(t => Model.H(t, covariate), Properties.Resources.RiskFunction);
		}

		public void ReliabilityFunction()
		{
			var covariate = Covariate;
			ShowGraph(t => Model.S(t, covariate), Properties.Resources.ReliabilityFunction);
		}

		public void FrequencyFunction()
		{
			var covariate = Covariate;
			var model = (ParametricModel)Model;
			ShowGraph(t => model.f(t, covariate), Properties.Resources.FrequencyFunction);
		}

		public void IntensityFunction()
		{
			var covariate = Covariate;
			var model = (ParametricModel)Model;
			ShowGraph(t => model.h(t, covariate), Properties.Resources.IntensityFunction);
		}

		public void Prognosis()
		{
			var dialog = new PrognosisDialog(this);
			if (dialog.ShowDialog() != true)
				return;
			var informer = new ProgressInformer();
			var window = new ResultControl(ParentProjectItem, informer);
			Tasks.Prognosis(Model, dialog.Time, Covariate, informer);
			App.AddWindow(window, Properties.Resources.Prognosis, WindowType.Dockable);
		}

		#endregion

		private void ShowGraph(Func<double, double> function, string title)
		{
			var graphs = new List<Graph> { new Graph(function, string.Format("{0} ({1})", title, Model.Name)) };
			App.AddWindow(new GraphControl(graphs, ParentProjectItem), title, WindowType.Dockable);
		}
	}
}
