/*
 * Forwards each button of this tab to the SampleControl method of the same name. The page holds
 * only that control and checks nothing itself. How each estimate is computed and where its result
 * opens is decided by the control.
 */
using System.Windows;
using System.Windows.Controls;
using Brarevan.Shell.Controls;
using Brarevan.Shell.Interfaces;

namespace Brarevan.Shell.WizardForSample
{
    /// <summary>
    /// Descriptive statistics, empirical functions, Kaplan–Meier, Nelson–Aalen and kernel
    /// estimates of a sample.
    /// </summary>
    public partial class NonparametricMethodsPage : TabItem, IWizardPage
    {
        private readonly SampleControl _sampleControl;

        public string PageName
        {
            get { return (string)Header; }
        }

        public NonparametricMethodsPage(SampleControl sampleControl)
        {
            InitializeComponent();
            _sampleControl = sampleControl;
        }

        /// <summary>
        /// None of these handlers is subscribed in this code, so they are hooked up in the page's
        /// markup. Renaming one also means changing the markup.
        /// </summary>
        private void DescriptiveStatistics_Click(object sender, RoutedEventArgs e) { _sampleControl.DescriptiveStatistics(); }
        private void EmpiricalDistributionFunction_Click(object sender, RoutedEventArgs e) { _sampleControl.EmpiricalDistributionFunction(); }
        private void EmpiricalReliabilityFunction_Click(object sender, RoutedEventArgs e) { _sampleControl.EmpiricalReliabilityFunction(); }
        private void KaplanMeierEstimation_Click(object sender, RoutedEventArgs e) { _sampleControl.KaplanMeierEstimation(); }
        private void NelsonAalenEstimation_Click(object sender, RoutedEventArgs e) { _sampleControl.NelsonAalenEstimation(); }
        /// <summary>
        /// Only this page, over samples without covariates, offers density and intensity estimates.
        /// </summary>
        private void DensityEstimation_Click(object sender, RoutedEventArgs e) { _sampleControl.DensityEstimation(); }
        private void IntensityEstimation_Click(object sender, RoutedEventArgs e) { _sampleControl.IntensityEstimation(); }
    }
}
