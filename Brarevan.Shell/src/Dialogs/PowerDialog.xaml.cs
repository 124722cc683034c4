/*
 * Lets the user pick two samples, one for H0 and one for H1, from the project's samples without
 * covariates, along with a significance level. It then computes power with Tasks.CalculatePower
 * and shows the result in txtPower. Samples_SelectionChanged enables OK only while both combo
 * boxes have a selection. OK fills in the result but leaves the dialog open, so several pairs can
 * be tried in turn, and Cancel closes it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Brarevan.Core;
using Brarevan.Shell.Controls;

namespace Brarevan.Shell.Dialogs
{
    /// <summary>
    /// Предоставляет диалоговое окно для задания параметров вычисления мощности.
    /// </summary>
    public partial class PowerDialog
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса.
        /// </summary>
        public PowerDialog()
        {
            InitializeComponent();
            // With the main window as owner, the dialog stays above it and is minimized and closed
            // along with it.
            Owner = Application.Current.MainWindow;
            // The samples of the project without covariates, the items the OK casts expect.
            cbSamplesH0.ItemsSource = cbSamplesH1.ItemsSource = System.Linq.Enumerable.ToList(Project.Instance.SamplesWithoutCovariate);
        }

        #region События управления

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Each selected item is cast to SampleProjectItem and its control to SampleControl, so
            // an item of any other type throws InvalidCastException; a null selection cannot reach
            // here while OK is disabled.
            var sampleH0 = ((SampleControl) ((SampleProjectItem) cbSamplesH0.SelectedItem).Control).Sample;
            var sampleH1 = ((SampleControl) ((SampleProjectItem) cbSamplesH1.SelectedItem).Control).Sample;
            var alpha = txtAlpha.Value;
            var power = Tasks.CalculatePower(sampleH0, sampleH1, alpha);
            txtPower.Text = Brarevan.Core.Convert.ToString(power);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Samples_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The handler can run while InitializeComponent is still creating controls, so btnOk
            // and both combo boxes are checked for null before use.
            if (btnOk != null)
                btnOk.IsEnabled = cbSamplesH0 != null && cbSamplesH0.SelectedItem != null 
                    && cbSamplesH1 != null && cbSamplesH1.SelectedItem != null;
        }

        #endregion События управления
    }
}
