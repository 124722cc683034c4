using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Brarevan.Core;
using Brarevan.Core.Attributes;
using Brarevan.Shell.Controls;

namespace Brarevan.Shell.Dialogs
{
    /// <summary>
    /// The settings of a simulation of the Modelling tab: the law (with the parameters to
    /// estimate) or the model of the project, the statistics, the sample size, the number of runs
    /// and the censoring. Each part is shown only where the simulation needs it.
    /// </summary>
    public partial class SimulationDialog : Window
    {
        private RVContinuous _rvariate;

        /// <summary>
        /// Gets the chosen law, or null.
        /// </summary>
        public RVContinuous RVariate
        {
            get { return _rvariate; }
        }

        /// <summary>
        /// Gets the model of the chosen project item, or null.
        /// </summary>
        public SemiparametricModel Model
        {
            get { return ModelOf(cbModels); }
        }

        /// <summary>
        /// Gets the model of the censoring variable, or null.
        /// </summary>
        public SemiparametricModel CensoringModel
        {
            get { return ModelOf(cbCensoringModels); }
        }

        public List<string> Statistics
        {
            get { return WizardPages.Checked(pnlStatistics); }
        }

        /// <param name="title">The title of the simulation</param>
        /// <param name="models">The project's models to choose from, or null for a law</param>
        /// <param name="statistics">Whether statistics are chosen</param>
        /// <param name="runs">Whether a number of runs is asked</param>
        /// <param name="censoring">Whether the censoring is asked</param>
        public SimulationDialog(string title, IEnumerable<ProjectItem> models, bool statistics, bool runs, bool censoring)
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            Title = title;
            var withModel = models != null;
            pnlLaw.Visibility = pnlSampleSize.Visibility = withModel ? Visibility.Collapsed : Visibility.Visible;
            pnlModel.Visibility = pnlCensoringModel.Visibility = withModel ? Visibility.Visible : Visibility.Collapsed;
            pnlStatistics.Visibility = statistics ? Visibility.Visible : Visibility.Collapsed;
            pnlRuns.Visibility = runs ? Visibility.Visible : Visibility.Collapsed;
            CensoringControl.Visibility = censoring ? Visibility.Visible : Visibility.Collapsed;
            if (!censoring)
                pnlCensoringModel.Visibility = Visibility.Collapsed;
            // The estimated parameters are chosen only when estimates are simulated.
            Parameters.ShowEstimationColumn = !statistics;
            if (withModel)
            {
                cbModels.ItemsSource = models.ToList();
                cbCensoringModels.ItemsSource = Project.Instance.Models.ToList();
                cbModels.SelectedIndex = 0;
            }
            else
            {
                cbDistributions.ItemsSource = StatsFactory.GetDistributions();
                cbDistributions.SelectedIndex = 0;
            }
        }

        private static SemiparametricModel ModelOf(ComboBox comboBox)
        {
            var item = comboBox.SelectedItem as ProjectItem;
            var control = item == null ? null : item.Control as ModelControl;
            return control == null ? null : control.Model;
        }

        private void cbDistributions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _rvariate = StatsFactory.CreateDistribution(((StatsObjectAttribute)cbDistributions.SelectedItem).Name);
            if (_rvariate != null)
                foreach (var parameter in _rvariate.ParametersList)
                    parameter.IsEstimated = true;
            Parameters.ItemsSource = _rvariate == null ? null : _rvariate.ParametersList;
            CensoringControl.RVariate = _rvariate;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            var ready = pnlModel.Visibility == Visibility.Visible ? Model != null : _rvariate != null;
            if (ready && (pnlStatistics.Visibility != Visibility.Visible || Statistics.Count != 0))
                DialogResult = true;
        }
    }
}
