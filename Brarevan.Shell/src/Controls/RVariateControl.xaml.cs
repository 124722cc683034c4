using System;
using System.Collections.Generic;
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
	/// A law of distribution (a .ltd document): its parameters, the graphs of its functions and the
	/// prognosis by it.
	/// </summary>
	public partial class RVariateControl : WindowControl, IModelControl
	{
		/// <summary>
		/// Gets the law shown, or null while a new one is not chosen yet.
		/// </summary>
		public RVContinuous RVariate { get; private set; }

		public bool IsNotNull
		{
			get { return RVariate != null; }
		}

		public bool IsParametricModel
		{
			get { return true; }
		}

		/// <summary>
		/// A new law, chosen from the registered ones.
		/// </summary>
		public RVariateControl(SampleProjectItem parent)
			: this(null, parent)
		{
			cbDistributions.ItemsSource = StatsFactory.GetDistributions();
			cbDistributions.Visibility = Visibility.Visible;
		}

		/// <summary>
		/// Shows the law under the parent's project item; it is not added to the project here.
		/// </summary>
		public RVariateControl(RVContinuous rvariate, SampleProjectItem parent, string fileName = null)
			: base(Properties.Resources.DistributionFileFilter, Constants.DistributionExtension, FileType.Distribution, fileName)
		{
			InitializeComponent();
			ParentProjectItem = parent;
			cbDistributions.Visibility = Visibility.Collapsed;
			Title = Properties.Resources.Distribution;
			SetRVariate(rvariate);
		}

		private void SetRVariate(RVContinuous rv)
		{
			RVariate = rv;
			SaveAction = rv == null ? null : new Action<string>(file => RVariate.Save(file));
			if (rv == null)
				return;
			txtName.Text = rv.ToString();
			Title = rv.ToString();
			Parameters.ItemsSource = rv.ParametersList;
		}

		private void cbDistributions_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			SetRVariate(StatsFactory.CreateDistribution(((StatsObjectAttribute)cbDistributions.SelectedItem).Name));
		}

		#region IModelControl

		public void DistributionFunction()
		{
			ShowGraph(RVariate.F, Properties.Resources.DistributionFunction);
		}

		public void RiskFunction()
		{
			ShowGraph(RVariate.H, Properties.Resources.RiskFunction);
		}

		public void ReliabilityFunction()
		{
			ShowGraph(RVariate.S, Properties.Resources.ReliabilityFunction);
		}

		public void FrequencyFunction()
		{
			ShowGraph(RVariate.f, Properties.Resources.FrequencyFunction);
		}

		public void IntensityFunction()
		{
			ShowGraph(RVariate.h, Properties.Resources.IntensityFunction);
		}

		public void Prognosis()
		{
			var dialog = new PrognosisDialog(this);
			if (dialog.ShowDialog() != true)
				return;
			var informer = new ProgressInformer();
			var window = new ResultControl(ParentProjectItem, informer);
			Tasks.Prognosis(RVariate, dialog.Time, dialog.Probability, informer);
			App.AddWindow(window, Properties.Resources.Prognosis, WindowType.Dockable);
		}

		#endregion

		private void ShowGraph(Func<double, double> function, string title)
		{
			var graphs = new List<Graph> { new Graph(function, string.Format("{0} ({1})", title, RVariate)) };
			App.AddWindow(new GraphControl(graphs, ParentProjectItem), title, WindowType.Dockable);
		}
	}
}
