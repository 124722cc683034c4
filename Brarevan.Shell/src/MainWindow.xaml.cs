using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Ribbon;
using System.Windows.Input;
using AvalonDock;
using Brarevan.Core;
using Brarevan.Shell.Controls;
using Brarevan.Shell.Dialogs;
using Brarevan.Shell.Interfaces;
using Brarevan.Shell.ViewModel;

namespace Brarevan.Shell
{
    /// <summary>
    /// The main window: the ribbon (application menu, modelling and graph tabs) over the docking
    /// area that holds the project tree, the log and the documents.
    /// </summary>
    public partial class MainWindow : RibbonWindow
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets the docking manager holding the documents.
        /// </summary>
        public DockingManager DockingManager
        {
            get { return Docking; }
        }

        /// <summary>
        /// Opens the wizard of the sample chosen in the project tree, or else of the active
        /// document's sample.
        /// </summary>
        public void ShowWizard()
        {
            var item = ProjectTree.SelectedItem as SampleProjectItem;
            if (item == null)
            {
                var control = CommonData.CurrentControl<WindowControl>();
                var sampleControl = control as ISampleControl;
                item = sampleControl != null ? sampleControl.ProjectItem : control != null ? control.ParentProjectItem : null;
            }
            // The "Other" node has no sample window, so it has no wizard.
            if (item == null || item.Control == null)
                return;

            var wizard = new WizardControl(item);
            App.AddWindow(wizard, wizard.Title, WindowType.Dockable);
        }

        /// <summary>
        /// Shows the settings dialog; its OK saves every settings page.
        /// </summary>
        public void Settings()
        {
            new SettingsDialog().ShowDialog();
        }

        /// <summary>
        /// Simulates a sample of the chosen law, censored as the dialog says, and opens it.
        /// </summary>
        public void ModellingSample()
        {
            var dialog = new ModellingSampleDialog();
            if (dialog.ShowDialog() != true || dialog.RVariate == null)
                return;

            var sample = SampleOperations.CreateSample(dialog.RVariate, dialog.Size.Value);
            Censor(sample, dialog.CensoringType, dialog.CensoringPoint, dialog.CensoringDegree, dialog.FailureDistribution);
            var sampleControl = new SampleControl(sample);
            App.AddWindow(sampleControl, sampleControl.Title, WindowType.Dockable);
        }

        /// <summary>
        /// Simulates a sample of a model with covariates (SampleOperations.CreateSample(model)).
        /// </summary>
        public void ModellingSampleWithCovariate()
        {
            Modelling.SampleWithCovariate();
        }

        /// <summary>
        /// Simulates the distribution of a law's parameter estimates
        /// (Tasks.SimulateEstimateDistribution).
        /// </summary>
        public void ModellingEstimationDistribution()
        {
            Modelling.EstimationDistribution();
        }

        /// <summary>
        /// Simulates the distribution of a model's parameter estimates
        /// (Tasks.SimulateEstimateDistributionWithCovariate).
        /// </summary>
        public void ModellingEstimationDistributionWithCovariate()
        {
            Modelling.EstimationDistributionWithCovariate();
        }

        /// <summary>
        /// Simulates the distribution of goodness-of-fit statistics
        /// (Tasks.SimulateStatisticDistribution).
        /// </summary>
        public void ModellingStatisticDistribution()
        {
            Modelling.StatisticDistribution();
        }

        /// <summary>
        /// Simulates the distribution of a model's test statistics
        /// (Tasks.SimulateStatisticDistributionWithCovariate).
        /// </summary>
        public void ModellingStatisticDistributionWithCovariate()
        {
            Modelling.StatisticDistributionWithCovariate();
        }

        /// <summary>
        /// Simulates the distributions of the chosen homogeneity statistics: each replicate draws
        /// two samples of the law, censors each as its part of the dialog says and computes every
        /// statistic; one sample of values per statistic is opened.
        /// </summary>
        public void ModellingHomogeneityDistribution()
        {
            var dialog = new Dialogs.ModellingHomogeneityDistribution();
            if (dialog.ShowDialog() != true || dialog.RVariate == null || dialog.Statistics.Count == 0)
                return;

            var rv = dialog.RVariate;
            var names = dialog.Statistics;
            int size1 = dialog.SampleSize1.Value, size2 = dialog.SampleSize2.Value;
            var type1 = dialog.CensoringType1;
            var type2 = dialog.CensoringType2;
            double point1 = dialog.CensoringPoint1, point2 = dialog.CensoringPoint2;
            double degree1 = dialog.CensoringDegree1, degree2 = dialog.CensoringDegree2;
            var failure1 = dialog.FailureDistribution1;
            var failure2 = dialog.FailureDistribution2;

            var simulation = new Simulation(() =>
            {
                var sample1 = SampleOperations.CreateSample(rv, size1);
                Censor(sample1, type1, point1, degree1, failure1);
                var sample2 = SampleOperations.CreateSample(rv, size2);
                Censor(sample2, type2, point2, degree2, failure2);
                return names.Select(name =>
                {
                    var test = StatsFactory.CreateHomogeneityTestStatistic(name, sample1, sample2);
                    return test == null ? double.NaN : test.Statistic();
                }).ToArray();
            }, names.Count);
            simulation.Simulate(dialog.Size.Value);

            for (int i = 0; i < names.Count; i++)
            {
                simulation.Samples[i].Name = names[i];
                var sampleControl = new SampleControl(simulation.Samples[i]);
                App.AddWindow(sampleControl, sampleControl.Title, WindowType.Dockable);
            }
        }

        /// <summary>
        /// Censors a simulated sample: at the point (first type), leaving the share 1 - degree of
        /// the observations complete (second type), or by draws of the failure law (multiple).
        /// </summary>
        private static void Censor(Sample<Observation> sample, ModellingCensoringType type, double point, double degree, RVContinuous failureDistribution)
        {
            switch (type)
            {
                case ModellingCensoringType.RightFirst:
                    sample.CensoringFirstType(point);
                    break;
                case ModellingCensoringType.RightSecond:
                    sample.CensoringSecondType(sample.Size - (int)Math.Round(sample.Size * degree) - 1);
                    break;
                case ModellingCensoringType.RightMulti:
                    sample.CensoringThirdType(failureDistribution);
                    break;
            }
        }

        /// <summary>
        /// Opens the recent file chosen in the application menu.
        /// </summary>
        private void RecentFile_SelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var control = e.NewValue as WindowControl;
            if (control == null)
                return;
            ((RibbonGallery)sender).SelectedItem = null;
            Commands.OpenFile(control.FileType, control.FileName);
        }

        /// <summary>
        /// Exit (ApplicationCommands.Close from the application menu) closes the main window.
        /// </summary>
        private void CloseCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }
    }
}
