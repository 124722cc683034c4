#region Using directives

using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Brarevan.Core;
using Brarevan.Graphs;
using Brarevan.LinearAlgebra;
using Brarevan.Shell.Dialogs;
using Brarevan.Shell.Interfaces;
using Brarevan.Optimization;
using Brarevan.Shell.Properties;
using Debug = System.Diagnostics.Debug;
using Vector = Brarevan.LinearAlgebra.Vector;
using ResultControl = Brarevan.Shell.Controls.ResultControl;

#endregion

namespace Brarevan.Shell.Controls
{
	/// <summary>
	/// A sample control
	/// </summary>
	public partial class SampleControl : WindowControl, ISampleControl
	{
		#region Public Properties

		/// <summary>
		/// Gets the loaded sample
		/// </summary>
		public Sample<Observation> Sample { get; private set; }

		/// <summary>
		/// Gets the referred project item
		/// </summary>
		public SampleProjectItem ProjectItem { get; private set; }

		/// <summary>
		/// Gets a boolean indicating if a sample can be added to a project (returns allways false)
		/// </summary>
		public override bool CanAddToProject
		{
			get { return false; }
		}

		/// <summary>
		/// Gets a boolean indicating if a sample can be removed from a project
		/// </summary>
		public override bool CanRemoveFromProject
		{
			get { return true; }
		}

		#endregion

		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="sample">Reference to a sample model</param>
		/// <param name="fileName">Path of the loaded file</param>
		public SampleControl(Sample<Observation> sample, string fileName = null)
			: base(Properties.Resources.SampleFileFilter, Constants.SampleExtension, FileType.Sample, fileName)
		{
			InitializeComponent();

			// The grid edits a copy built from Sample; Sample itself changes only on Save, on
			// saving to file, or on Cancel (which reloads the grid from it).
			Sample = sample;
			Title = Sample.Name;

			TableEditor.Table = Sample.ToDataTable();

			ProjectItem = new SampleProjectItem(this);

			Project.Instance.AddItem(ProjectItem);

			// Saving to file first rebuilds Sample from the grid, so pending edits are written
			// even if the in-panel Save was never pressed. The table name is set from Sample.Name
			// first, since the sample is rebuilt from the table.
			SaveAction = file =>
			             	{
								TableEditor.Table.TableName = Sample.Name;
								Sample = TableEditor.Table.ToSample();
								Sample.Save(file);
			             	};

			// The Save/Cancel bar stays hidden until an edit ends. CellEditEnding also fires for
			// cancelled edits, so the bar appears then too.
			txtNotification.Visibility = Visibility.Collapsed;
			TableEditor.DataGrid.CellEditEnding += (sender, e) => { txtNotification.Visibility = Visibility.Visible; };
		}

	    #endregion
		#region **** Overriden methods ****

		/// <summary>
		/// Renames the tab to a new name
		/// </summary>
		/// <param name="name"></param>
		protected override void Rename(string name)
		{
			// Renaming changes both the tab title and the sample name, and saving to file copies
			// that name into the table.
			Title = Sample.Name = name;
		}

		#endregion
		#region **** Methods ****

		/// <summary>
		/// Estimates the intensity function of the sample
		/// </summary>
		public void IntensityEstimation()
		{
			var dialog = new KernelFunctionDialog();


			// ShowDialog returns a nullable bool, so only an explicit OK result draws anything.
			if (dialog.ShowDialog() == true)
			{
				var intensity = new Core.NonparametricMethods.IntensityEstimation(Sample,
																				  dialog.Function,
																				  dialog.Method,
																				  dialog.NeighboursNumber);

				var graphics = new List<Graph> { new Graph(
					intensity.NonParametricEstimation,
					string.Format(Properties.Resources.IntensityEstimationGraphic, Sample.Name)) };

				var window = new GraphControl(graphics, ProjectItem);

				App.AddWindow(window, Properties.Resources.IntensityEstimation, WindowType.Dockable);
			}

		}

		/// <summary>
		/// Estimates the density function of the sample
		/// </summary>
		public void DensityEstimation()
		{
			var dialog = new KernelFunctionDialog();


			if (dialog.ShowDialog() == true)
			{
				var density = new Core.NonparametricMethods.DensityEstimation(Sample,
																			  dialog.Function,
																			  dialog.Method,
																			  dialog.NeighboursNumber);

				var graphics = new List<Graph> { new Graph(
					density.NonParametricEstimation,
					string.Format(Properties.Resources.DensityEstimationGraphic, Sample.Name)) };

				var window = new GraphControl(graphics, ProjectItem);

				App.AddWindow(window, Properties.Resources.DensityEstimation, WindowType.Dockable);
			}
		}

		/// <summary>
		/// Estimates the parameters of the given <see cref="RVContinuous"/>
		/// </summary>
		/// <param name="rv">The parameters wanted to be estimated</param>
		/// <param name="x0">The initial parameters vector</param>
		public bool EstimateParameters(RVContinuous rv, Vector x0)
		{
			// Returns true unless the user cancelled the long operation. In that case no window is
			// added.
			Log.Instance.Add(LogLevel.Stats, Properties.Resources.Log_DistributionEstimation);

			var informer = new ProgressInformer();
			// The result window is created before the operation so that it is bound to the
			// informer the tasks report to.
			var window = new ResultControl(ProjectItem, informer);

			var dialog = new LongOperationDialog(Properties.Resources.ParametersEstimationTitle, informer);


			dialog.StartOperation(() =>
			                      	{
			                      		Tasks.Estimation(Sample, rv, x0, informer);
										// Intervals are computed after estimation at a fixed 95%
										// level, that is at the significance level 0.05.
										Tasks.CalculateConfidenceIntervals(Sample, rv, 0.05, informer);
			                      		// Only Identification reads the operation result, so
			                      		// nothing is returned here.
			                      		return null;
			                      	});

			if (informer.CancelOperation == false)
			{
				// The distribution window gets a clone, while the reliability curve below captures
				// rv itself.
				var rvControl = new RVariateControl((RVContinuous)rv.Clone(), ProjectItem);
				App.AddWindow(rvControl, rvControl.Title, WindowType.Hidden);
				// The law joins the sample's models, where the wizard's tests and prognosis find it.
				rvControl.AddToProject(ProjectItem);

				var kaplan = new Core.NonparametricMethods.KaplanMeier(Sample);

				var graphics = new List<Graph>
				               	{
				               		new Graph(
								kaplan.NonParametricEstimation,
								string.Format(Properties.Resources.KaplanMeierEstimationGraphic, Sample.Name)),
							new Graph(
								g => 1.0 - rv.F(g),
								string.Format(Properties.Resources.ReliabilityFunctionGraphic, rv))
				               	};


				var graph = new GraphControl(graphics, ProjectItem);
				App.AddWindow(graph, Properties.Resources.ReliabilityFunctionEstimation, WindowType.Hidden);

				// The linked windows are added hidden and are reached through these links on the
				// docked result window, which is added last.
				window.AddWindowLink(graph, Properties.Resources.ShowReliabilityFunctionEstimation);
				window.AddWindowLink(rvControl, Properties.Resources.ShowDistribution);

				App.AddWindow(window, Properties.Resources.ParametersEstimation, WindowType.Dockable);
			}

			return informer.CancelOperation == false;
		}

		/// <summary>
		/// Identifies the best distribution of this sample
		/// </summary>
		[CanBeNull]public RVContinuous Identification()
		{
			// Returns null if the dialog or operation is cancelled, or if the identification
			// yields no distribution.
			RVContinuous rv = null;
			var dialog = new ChooseDistributionDialog(StatsFactory.GetDistributions(), false);

			if (dialog.ShowDialog() == true)
			{
				Log.Instance.Add(LogLevel.Stats, Properties.Resources.DistributionIdentification);
				var informer = new ProgressInformer();
				var window = new ResultControl(ProjectItem, informer);

				var operation = new LongOperationDialog(Properties.Resources.IdentificationTitle, informer);

				// The value returned here becomes operation.Result, which is cast to RVContinuous below.
				operation.StartOperation(()=> Tasks.DistributionIdentification(Sample, dialog.Distributions, informer));

				if (informer.CancelOperation == false)
				{
					// The result window is shown even when no distribution was found.
					App.AddWindow(window, Properties.Resources.DistributionIdentification, WindowType.Dockable);

					rv = (RVContinuous) operation.Result;
					if (rv != null)
					{
						var rvControl = new RVariateControl((RVContinuous) rv.Clone(), ProjectItem);
						App.AddWindow(rvControl, rvControl.Title, WindowType.Hidden);
						rvControl.AddToProject(ProjectItem);

						var kaplan = new Core.NonparametricMethods.KaplanMeier(Sample);

						var graphics = new List<Graph>
				                   	{
				                   		new Graph(
				                   			kaplan.NonParametricEstimation,
				                   			string.Format(Properties.Resources.KaplanMeierEstimationGraphic, Sample.Name)),
				                   		new Graph(
				                   			g => 1.0 - rv.F(g),
				                   			string.Format(Properties.Resources.ReliabilityFunctionGraphic, rv))
				                   	};


						var graph = new GraphControl(graphics, ProjectItem);
						App.AddWindow(graph, Properties.Resources.ReliabilityFunctionEstimation, WindowType.Hidden);

						window.AddWindowLink(graph, Properties.Resources.ShowReliabilityFunctionEstimation);
						window.AddWindowLink(rvControl, Properties.Resources.ShowBestDistribution);
					}

				}
			}

			return rv;
		}

		/// <summary>
		/// Calculates the descriptive statistics
		/// </summary>
		public void DescriptiveStatistics()
		{
			var informer = new ProgressInformer();
			var window = new ResultControl(ProjectItem, informer);

			// Runs on the calling thread without a progress dialog or a cancel check.
			Tasks.DescriptiveStatistics(Sample, informer);

			App.AddWindow(window, Properties.Resources.DescriptiveStatistics, WindowType.Dockable);
		}

		/// <summary>
		/// Estimates the empirical distribution function of a sample
		/// </summary>
		public void EmpiricalDistributionFunction()
		{
			var graphics = new List<Graph> { new Graph(
				Sample.EmpiricalDistributionFunction,
				string.Format(Properties.Resources.EmpiricalDistributionFunctionGraphic, Sample.Name),
				Mode.NoDots) };

			var window = new GraphControl(graphics, ProjectItem);

			App.AddWindow(window, Properties.Resources.EmpiricalDistributionFunction, WindowType.Dockable);
		}

		/// <summary>
		/// Estimates the empirical reliability function of a sample
		/// </summary>
		public void EmpiricalReliabilityFunction()
		{
			var graphics = new List<Graph>	{ new Graph(
				Sample.EmpiricalReliabilityFunction,
				string.Format(Properties.Resources.EmpiricalReliabilityFunctionGraphic, Sample.Name),
				Mode.NoDots) };

			var window = new GraphControl(graphics, ProjectItem);

			App.AddWindow(window, Properties.Resources.EmpiricalReliabilityFunction, WindowType.Dockable);

		}

		/// <summary>
		/// Estimates the Kaplan-Meier model of a sample
		/// </summary>
		public void KaplanMeierEstimation()
		{
			var kaplan = new Core.NonparametricMethods.KaplanMeier(Sample);

			var graphics = new List<Graph> { new Graph(
				kaplan.NonParametricEstimation,
				string.Format(Properties.Resources.KaplanMeierEstimationGraphic, Sample.Name),
				Mode.NoDots) };

			var window = new GraphControl(graphics, ProjectItem);

			App.AddWindow(window, Properties.Resources.KaplanMeierEstimation, WindowType.Dockable);
		}

		/// <summary>
		/// Estimates the Nelson-Aalen model of a sample
		/// </summary>
		public void NelsonAalenEstimation()
		{
			var nelson = new Core.NonparametricMethods.NelsonAalen(Sample);

			var graphics = new List<Graph> { new Graph(
				nelson.NonParametricEstimation,
				string.Format(Properties.Resources.NelsonAalenEstimationGraphic, Sample.Name),
				Mode.NoDots) };

			var window = new GraphControl(graphics, ProjectItem);

			App.AddWindow(window, Properties.Resources.NelsonAalenEstimation, WindowType.Dockable);
		}

		/// <summary>
		/// Create a window to estimation of its parameters
		/// </summary>
		public void EstimateParameters()
		{
			var dialog = new EstimateRVariateDialog(this);
			dialog.ShowDialog();
		}

		/// <summary>
		/// Identifies the best distribution of this sample
		/// </summary>
		public void DistributionIdentification()
		{
			// The identified distribution is discarded here.
			Identification();
		}

        /// <summary>
        /// Handles the Save button click event
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event arguments</param>
        /// <remarks>Saves the current table and removes the notification</remarks>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Only the in-memory sample is updated; nothing is written to file. The table name is
            // set from Sample.Name first, as on saving to file, so a rename is kept.
            TableEditor.Table.TableName = Sample.Name;
            Sample = TableEditor.Table.ToSample();
            txtNotification.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Handles the Cancel button click event
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event arguments</param>
        /// <remarks>Restores the last save of the table</remarks>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Discards grid edits by rebuilding the table from the last kept sample.
            TableEditor.Table = Sample.ToDataTable();
            txtNotification.Visibility = Visibility.Collapsed;
        }
        #endregion
	}
}
