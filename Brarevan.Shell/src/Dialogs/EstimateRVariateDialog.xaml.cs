using System.Windows;
using System.Windows.Controls;
using Brarevan.Core;
using Brarevan.Core.Attributes;
using Brarevan.Shell.Controls;

namespace Brarevan.Shell.Dialogs
{
    /// <summary>
    /// Picks the law whose parameters are estimated on a sample, and which of its parameters are
    /// estimated (the rest keep the values shown); OK runs the estimation.
    /// </summary>
    public partial class EstimateRVariateDialog : Window
    {
        private readonly SampleControl _sampleControl;
        private RVContinuous _rvariate;

        public EstimateRVariateDialog(SampleControl sampleControl)
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            _sampleControl = sampleControl;
            cbDistributions.ItemsSource = StatsFactory.GetDistributions();
        }

        private void cbDistributions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _rvariate = StatsFactory.CreateDistribution(((StatsObjectAttribute)cbDistributions.SelectedItem).Name);
            // Every parameter starts ticked, as identification estimates them all.
            if (_rvariate != null)
                foreach (var parameter in _rvariate.ParametersList)
                    parameter.IsEstimated = true;
            Parameters.ItemsSource = _rvariate == null ? null : _rvariate.ParametersList;
            btnOk.IsEnabled = _rvariate != null;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // The starting point is left to the estimator; the dialog stays open if the
            // estimation was cancelled.
            if (_sampleControl.EstimateParameters(_rvariate, null))
                DialogResult = true;
        }
    }
}
