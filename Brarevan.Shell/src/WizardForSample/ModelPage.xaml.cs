using System.Windows;
using System.Windows.Controls;
using Brarevan.Shell.Interfaces;

namespace Brarevan.Shell.WizardForSample
{
    /// <summary>
    /// Estimation of a chosen law's parameters (or regression model) and identification of the best
    /// law of a sample; each law or model found joins the sample's models.
    /// </summary>
    public partial class ModelPage : TabItem, IWizardPage
    {
        private readonly ISampleControl _sampleControl;

        public string PageName
        {
            get { return (string)Header; }
        }

        public ModelPage(ISampleControl sampleControl)
        {
            InitializeComponent();
            _sampleControl = sampleControl;
        }

        private void EstimateParameters_Click(object sender, RoutedEventArgs e) { _sampleControl.EstimateParameters(); }
        private void DistributionIdentification_Click(object sender, RoutedEventArgs e) { _sampleControl.DistributionIdentification(); }
    }
}
