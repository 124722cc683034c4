/*
 * Creates a named, empty sample and opens it as a dockable window, with or without covariates.
 * When the caller already fixes the kind, the radio buttons are set and locked. OK with a blank or
 * whitespace-only name does nothing and leaves the dialog open.
 */
using System.Windows;
using Brarevan.Core;
using Brarevan.Shell.Controls;

namespace Brarevan.Shell.Dialogs
{
    /// <summary>
    /// Opens a window with a new empty sample of the given kind (asked when Unknown).
    /// </summary>
    public partial class CreateSampleDialog : Window
    {
        public CreateSampleDialog(SampleType type)
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            if (type != SampleType.Unknown)
            {
                rbWithCovariate.IsChecked = type == SampleType.WithCovariate;
                rbWithoutCovariate.IsEnabled = rbWithCovariate.IsEnabled = false;
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            var name = txtName.Text.Trim();
            if (name.Length == 0)
                return;

            WindowControl control;
            // IsChecked is a nullable bool, so comparing it with true treats an unset (null)
            // button like an unchecked one, and the plain sample is made.
            if (rbWithCovariate.IsChecked == true)
                control = new SampleWithCovariateControl(new Sample<ObservationWithCovariate> { Name = name }, null);
            else
                control = new SampleControl(new Sample<Observation> { Name = name });
            App.AddWindow(control, control.Title, WindowType.Dockable);
            DialogResult = true;
        }
    }
}
