/*
 * Runs goodness-of-fit and parameter tests for a regression model of a sample with covariates. The
 * model is chosen from the sample's project item. Each handler reads the chosen model, the test
 * names checked in its panel and txtAlpha. It returns without a message if either the model or the
 * test names are missing, and otherwise passes a task to WizardPages.Run under the sample's
 * project item and this tab's header.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Brarevan.Core;
using Brarevan.Shell.Controls;
using Brarevan.Shell.Interfaces;

namespace Brarevan.Shell.WizardForSampleWithCovariate
{
    /// <summary>
    /// Goodness-of-fit and parameter tests of a model of the sample's models.
    /// </summary>
    public partial class HypothesisTestingPage : TabItem, IWizardPage
    {
        private readonly SampleWithCovariateControl _sampleControl;

        public string PageName
        {
            get { return (string)Header; }
        }

        public HypothesisTestingPage(SampleWithCovariateControl sampleControl)
        {
            InitializeComponent();
            _sampleControl = sampleControl;
            // A live collection, so models estimated later join the list without rebinding.
            cbModels.ItemsSource = sampleControl.ProjectItem.Models.Items;
        }

        /// <summary>
        /// Gets the chosen model, or null.
        /// </summary>
        private SemiparametricModel Model
        {
            get
            {
                var item = cbModels.SelectedItem as ProjectItem;
                // Only entries backed by a ModelControl count. The tests then run on that
                // control's SemiparametricModel.
                var control = item == null ? null : item.Control as ModelControl;
                return control == null ? null : control.Model;
            }
        }

        private void GoodnessOfFit_Click(object sender, RoutedEventArgs e)
        {
            var model = Model;
            var names = WizardPages.Checked(pnlGoodnessOfFit);
            // Only an explicit true selects Approximation; false or null selects Modelling.
            var parameters = rbApproximation.IsChecked == true ? HypotesisTestParameters.Approximation : HypotesisTestParameters.Modelling;
            var alpha = txtAlpha.Value;
            // Unlike the test for samples without covariates, this call also receives the names of
            // every failure distribution known to StatsFactory, read at click time.
            if (model != null && names.Count != 0)
                WizardPages.Run(_sampleControl.ProjectItem, PageName, informer => Tasks.HypotesisTest(_sampleControl.Sample, model, names, alpha, parameters, informer,
                    StatsFactory.GetFailureDistributions().Select(a => a.Name).ToList()));
        }

        private void Parameters_Click(object sender, RoutedEventArgs e)
        {
            var model = Model;
            var names = WizardPages.Checked(pnlParameters);
            var alpha = txtAlpha.Value;
            // The parameter test receives only the model; the sample is used here only for its
            // project item.
            if (model != null && names.Count != 0)
                WizardPages.Run(_sampleControl.ProjectItem, PageName, informer => Tasks.ParametersHypothesisTest(model, names, alpha, informer));
        }
    }
}
