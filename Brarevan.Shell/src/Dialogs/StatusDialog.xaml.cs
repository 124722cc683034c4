using System.Windows;

namespace Brarevan.Shell.Dialogs
{
    /// <summary>
    /// Asks the status of pasted observations; ShowDialog returns true for censored (untracked)
    /// ones.
    /// </summary>
    public partial class StatusDialog : Window
    {
        public StatusDialog()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = rbUntracked.IsChecked == true;
        }
    }
}
