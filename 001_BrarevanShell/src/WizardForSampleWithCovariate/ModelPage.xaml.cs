using System.Windows;
using System.Windows.Controls;
using Brarevan.Shell.Controls;
using Brarevan.Shell.Interfaces;

namespace Brarevan.Shell.WizardForSampleWithCovariate
{
    /// <summary>
    /// Estimation of a regression model of a sample with covariates and identification of its
    /// failure law (both in a new model window); each model found joins the sample's models.
    /// </summary>
    public partial class ModelPage : TabItem, IWizardPage
    {
        private readonly ISampleControl _sample;

        public string PageName
        {
            get { return (string)Header; }
        }

        public ModelPage(SampleWithCovariateControl sampleControl)
        {
            InitializeComponent();
            _sample = sampleControl;
        }

        private void EstimateParameters_Click(object sender, RoutedEventArgs e) { _sample.EstimateParameters(); }
        private void DistributionIdentification_Click(object sender, RoutedEventArgs e) { _sample.DistributionIdentification(); }
    }
}
