/*
 * Shows the laws and models of one sample and forwards each button to the IModelControl chosen in
 * cbModels. The Model property reads the selection again on every access, so the buttons always
 * act on the current choice. The frequency and intensity buttons are enabled only while a
 * parametric model is chosen.
 */
using System.Windows;
using System.Windows.Controls;
using Brarevan.Shell.Interfaces;

namespace Brarevan.Shell.WizardForSample
{
    /// <summary>
    /// The functions of a law or model of the sample's models, and the prognosis by it.
    /// </summary>
    public partial class PrognosisPage : TabItem, IWizardPage
    {
        public string PageName
        {
            get { return (string)Header; }
        }

        public PrognosisPage(ISampleControl sampleControl)
        {
            InitializeComponent();
            // The live Models collection of the sample's project item. The sample control itself
            // is not kept after the constructor.
            cbModels.ItemsSource = sampleControl.ProjectItem.Models.Items;
        }

        /// <summary>
        /// Gets the chosen model, or null.
        /// </summary>
        private IModelControl Model
        {
            get
            {
                var item = cbModels.SelectedItem as ProjectItem;
                var model = item == null ? null : item.Control as IModelControl;
                // A control whose IsNotNull is false counts as no choice, so the buttons ignore it
                // just as they ignore an empty selection.
                return model != null && model.IsNotNull ? model : null;
            }
        }

        private void cbModels_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The enabled state changes only on a selection change. Until the first selection, the
            // buttons keep the state the markup gives them.
            btnFrequency.IsEnabled = btnIntensity.IsEnabled = Model != null && Model.IsParametricModel;
        }

        /// <summary>
        /// Each handler checks Model again, so clearing the selection or choosing an unusable model
        /// makes the button a no-op rather than a call on null.
        /// </summary>
        private void DistributionFunction_Click(object sender, RoutedEventArgs e) { if (Model != null) Model.DistributionFunction(); }
        private void ReliabilityFunction_Click(object sender, RoutedEventArgs e) { if (Model != null) Model.ReliabilityFunction(); }
        private void RiskFunction_Click(object sender, RoutedEventArgs e) { if (Model != null) Model.RiskFunction(); }
        private void FrequencyFunction_Click(object sender, RoutedEventArgs e) { if (Model != null) Model.FrequencyFunction(); }
        private void IntensityFunction_Click(object sender, RoutedEventArgs e) { if (Model != null) Model.IntensityFunction(); }
        private void Prognosis_Click(object sender, RoutedEventArgs e) { if (Model != null) Model.Prognosis(); }
    }
}
