using System;
using System.Linq;
using Brarevan.Core;
using Brarevan.Shell.Controls;
using Brarevan.Shell.Dialogs;
using Properties = Brarevan.Shell.Properties;

namespace Brarevan.Shell
{
    /// <summary>
    /// The simulations of the Modelling tab that MainWindow's Modelling methods hand on to: each
    /// asks its settings, runs with progress and cancel, and opens the samples it made.
    /// </summary>
    public static class Modelling
    {
        /// <summary>
        /// A sample of a model of the project (by its plan), censored as asked.
        /// </summary>
        public static void SampleWithCovariate()
        {
            var dialog = new SimulationDialog(Properties.Resources.ModellingSampleWithCovariateToolTip, Project.Instance.Models, false, false, true);
            if (dialog.ShowDialog() != true)
                return;
            var model = dialog.Model;
            var censoring = dialog.CensoringControl;
            var sample = SampleOperations.CreateSample(model);
            switch (censoring.CensoringType)
            {
                case ModellingCensoringType.RightFirst:
                    sample.CensoringFirstType(censoring.CensoringPoint.Value);
                    break;
                case ModellingCensoringType.RightSecond:
                    sample.CensoringSecondType(CompleteCount(censoring, sample.Size));
                    break;
                case ModellingCensoringType.RightMulti:
                    if (dialog.CensoringModel != null)
                        sample.CensoringThirdType(dialog.CensoringModel);
                    break;
            }
            if (string.IsNullOrEmpty(sample.Name))
                sample.Name = model.Name;
            var control = new SampleWithCovariateControl(sample, null);
            App.AddWindow(control, control.Title, WindowType.Dockable);
        }

        /// <summary>
        /// The distribution of the estimates of a law's parameters (one sample a parameter).
        /// </summary>
        public static void EstimationDistribution()
        {
            var title = Properties.Resources.ModellingEstimationDistributionToolTip;
            var dialog = new SimulationDialog(title, null, false, true, true);
            if (dialog.ShowDialog() != true)
                return;
            var rv = dialog.RVariate;
            int n = dialog.SampleSize.Value, runs = dialog.Runs.Value;
            var censoring = dialog.CensoringControl;
            ModellingCensoringType type = censoring.CensoringType;
            double point = censoring.CensoringPoint.Value;
            int count = CompleteCount(censoring, n);
            var failure = censoring.FailureDistribution;
            Simulate(title, informer => Tasks.SimulateEstimateDistribution(rv, n, runs, type, point, count, failure, informer));
        }

        /// <summary>
        /// The distribution of the estimates of a parametric model's parameters.
        /// </summary>
        public static void EstimationDistributionWithCovariate()
        {
            var title = Properties.Resources.ModellingEstimationDistributionWithCovariateToolTip;
            var dialog = new SimulationDialog(title, Project.Instance.ParametricModels, false, true, true);
            if (dialog.ShowDialog() != true)
                return;
            var model = (ParametricModel)dialog.Model;
            var censoringModel = dialog.CensoringModel as ParametricModel;
            int runs = dialog.Runs.Value;
            var censoring = dialog.CensoringControl;
            ModellingCensoringType type = censoring.CensoringType;
            double point = censoring.CensoringPoint.Value;
            // A plan with groups takes the point and the exact complete count of each group, the same share
            // censored in every group.
            var groups = Enumerable.Range(0, model.Plan.GroupsNumber).ToArray();
            var points = groups.Select(g => point).ToArray();
            var counts = groups.Select(g => CompleteCount(censoring, model.Sample.Count(o => o.GroupNumber == g)) + 1).ToArray();
            int count = CompleteCount(censoring, model.Sample.Size);
            Simulate(title, informer => Tasks.SimulateEstimateDistributionWithCovariate(model, runs, type, point, points, count, counts, censoringModel, informer));
        }

        /// <summary>
        /// The distribution of goodness-of-fit statistics of a law (one sample a statistic).
        /// </summary>
        public static void StatisticDistribution()
        {
            var title = Properties.Resources.ModellingStatisticDistributionToolTip;
            var dialog = new SimulationDialog(title, null, true, true, true);
            if (dialog.ShowDialog() != true)
                return;
            var rv = dialog.RVariate;
            var names = dialog.Statistics;
            int n = dialog.SampleSize.Value, runs = dialog.Runs.Value;
            var censoring = dialog.CensoringControl;
            ModellingCensoringType type = censoring.CensoringType;
            double point = censoring.CensoringPoint.Value;
            int count = CompleteCount(censoring, n);
            var failure = censoring.FailureDistribution;
            Simulate(title, informer => Tasks.SimulateStatisticDistribution(rv, names, n, runs, type, point, count, failure, informer));
        }

        /// <summary>
        /// The distribution of goodness-of-fit statistics of a parametric model on its sample.
        /// </summary>
        public static void StatisticDistributionWithCovariate()
        {
            var title = Properties.Resources.ModellingStatisticDistributionWithCovariateToolTip;
            var dialog = new SimulationDialog(title, Project.Instance.ParametricModels, true, true, false);
            if (dialog.ShowDialog() != true)
                return;
            var model = (ParametricModel)dialog.Model;
            var names = dialog.Statistics;
            int runs = dialog.Runs.Value;
            Simulate(title, informer => Tasks.SimulateStatisticDistributionWithCovariate(model.Sample, model, names, runs, informer, true));
        }

        /// <summary>
        /// The number of complete observations of n, less one as Core's whole-sample type II
        /// censoring takes it, when the censored share is the control's degree.
        /// </summary>
        private static int CompleteCount(CensoringControl censoring, int n)
        {
            return n - (int)Math.Round(n * censoring.CensoringDegree.Value) - 1;
        }

        /// <summary>
        /// Runs a simulation with progress and cancel, and opens the samples it made unless it was
        /// cancelled.
        /// </summary>
        private static void Simulate(string title, Func<ProgressInformer, Sample<Observation>[]> simulation)
        {
            var informer = new ProgressInformer();
            var dialog = new LongOperationDialog(title, informer);
            dialog.StartOperation(() => simulation(informer));
            var samples = dialog.Result as Sample<Observation>[];
            if (informer.CancelOperation || samples == null)
                return;
            foreach (var sample in samples)
                ShowSample(sample);
        }

        private static void ShowSample(Sample<Observation> sample)
        {
            var control = new SampleControl(sample);
            App.AddWindow(control, control.Title, WindowType.Dockable);
        }
    }
}
