/*
 * Forwards each button of this tab to the SampleWithCovariateControl method of the same name,
 * keeping no other state. This page has no density or intensity estimates; only the page for
 * samples without covariates offers them.
 */
using System.Windows;
using System.Windows.Controls;
using Brarevan.Shell.Controls;
using Brarevan.Shell.Interfaces;

namespace Brarevan.Shell.WizardForSampleWithCovariate
{
    /// <summary>
    /// Descriptive statistics, empirical functions, Kaplan–Meier and Nelson–Aalen estimates of a
    /// sample with covariates.
    /// </summary>
    public partial class NonparametricMethodsPage : TabItem, IWizardPage
    {
        private readonly SampleWithCovariateControl _sampleControl;

        public string PageName
        {
            get { return (string)Header; }
        }

        public NonparametricMethodsPage(SampleWithCovariateControl sampleControl)
        {
            InitializeComponent();
            _sampleControl = sampleControl;
        }

        /// <summary>
        /// These handlers are not subscribed in code, so the markup wires them. Renaming one also
        /// means changing the markup.
        /// </summary>
        private void DescriptiveStatistics_Click(object sender, RoutedEventArgs e) { _sampleControl.DescriptiveStatistics(); }
        private void EmpiricalDistributionFunction_Click(object sender, RoutedEventArgs e) { _sampleControl.EmpiricalDistributionFunction(); }
        private void EmpiricalReliabilityFunction_Click(object sender, RoutedEventArgs e) { _sampleControl.EmpiricalReliabilityFunction(); }
        private void KaplanMeierEstimation_Click(object sender, RoutedEventArgs e) { _sampleControl.KaplanMeierEstimation(); }
        private void NelsonAalenEstimation_Click(object sender, RoutedEventArgs e) { _sampleControl.NelsonAalenEstimation(); }
    }
}
