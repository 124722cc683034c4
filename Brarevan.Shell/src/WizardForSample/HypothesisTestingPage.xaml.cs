/*
 * Runs hypothesis tests over the one sample behind this wizard tab. Each of the three button
 * handlers reads its inputs when clicked: the chosen law or other sample, the test names checked
 * in its panel, and txtAlpha. If nothing is chosen or no test is checked, the handler returns
 * without a message. Otherwise it hands a task that writes to a progress informer to
 * WizardPages.Run, together with the sample's project item and this tab's header.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Brarevan.Core;
using Brarevan.Shell.Controls;
using Brarevan.Shell.Interfaces;

namespace Brarevan.Shell.WizardForSample
{
    /// <summary>
    /// Goodness-of-fit and parameter tests of a law of the sample's models, and homogeneity tests
    /// of the sample and another one of the project.
    /// </summary>
    public partial class HypothesisTestingPage : TabItem, IWizardPage
    {
        /// <summary>
        /// The sample under test. Its ProjectItem supplies the model list and is passed to
        /// WizardPages.Run.
        /// </summary>
        private readonly SampleControl _sampleControl;

        public string PageName
        {
            get { return (string)Header; }
        }

        public HypothesisTestingPage(SampleControl sampleControl)
        {
            InitializeComponent();
            _sampleControl = sampleControl;
            // Models.Items is an ObservableCollection, so laws that join the sample's models later
            // show up in the list without rebinding it.
            cbModels.ItemsSource = sampleControl.ProjectItem.Models.Items;
            // The other samples are listed each time the list opens, as samples come and go.
            cbSamples.DropDownOpened += delegate
            {
                // The sample itself is left out by comparing Control references. ToList takes a
                // snapshot, so samples added while the list is open appear only on the next
                // opening.
                cbSamples.ItemsSource = Project.Instance.SamplesWithoutCovariate.Where(i => i.Control != _sampleControl).ToList();
            };
        }

        /// <summary>
        /// Gets the chosen law, or null.
        /// </summary>
        private RVContinuous RVariate
        {
            get
            {
                var item = cbModels.SelectedItem as ProjectItem;
                // A selected entry whose window is not an RVariateControl, such as a regression
                // model, yields null, and then the goodness-of-fit and parameter buttons do
                // nothing.
                var control = item == null ? null : item.Control as RVariateControl;
                return control == null ? null : control.RVariate;
            }
        }

        private void GoodnessOfFit_Click(object sender, RoutedEventArgs e)
        {
            var rv = RVariate;
            var names = WizardPages.Checked(pnlGoodnessOfFit);
            // Only an explicit true selects Approximation; false or null (an unset radio button)
            // selects Modelling.
            var parameters = rbApproximation.IsChecked == true ? HypotesisTestParameters.Approximation : HypotesisTestParameters.Modelling;
            var alpha = txtAlpha.Value;
            // All inputs are read before this check, and the lambda captures them, so later edits
            // to the page do not affect a task that is already running.
            if (rv != null && names.Count != 0)
                WizardPages.Run(_sampleControl.ProjectItem, PageName, informer => Tasks.HypotesisTest(_sampleControl.Sample, rv, names, alpha, parameters, informer));
        }

        private void Parameters_Click(object sender, RoutedEventArgs e)
        {
            var rv = RVariate;
            var names = WizardPages.Checked(pnlParameters);
            var alpha = txtAlpha.Value;
            if (rv != null && names.Count != 0)
                WizardPages.Run(_sampleControl.ProjectItem, PageName, informer => Tasks.ParametersHypothesisTest(_sampleControl.Sample, rv, names, alpha, informer));
        }

        private void Homogeneity_Click(object sender, RoutedEventArgs e)
        {
            var item = cbSamples.SelectedItem as ProjectItem;
            var names = WizardPages.Checked(pnlHomogeneity);
            var alpha = txtAlpha.Value;
            if (item != null && names.Count != 0)
            {
                // The other sample is taken at click time and captured, so the task works on the
                // same Sample object as that sample's window.
                var other = ((SampleControl)item.Control).Sample;
                WizardPages.Run(_sampleControl.ProjectItem, PageName, informer => Tasks.HomogeneityHypothesisTest(_sampleControl.Sample, other, names, alpha, informer));
            }
        }
    }
}
