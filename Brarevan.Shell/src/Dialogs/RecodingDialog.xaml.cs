using System.Windows;

namespace Brarevan.Shell.Dialogs
{
    /// <summary>
    /// Asks a value of the table and the value that replaces it.
    /// </summary>
    public partial class RecodingDialog : Window
    {
        public double OldValue
        {
            get { return txtOldValue.Value; }
        }

        public double NewValue
        {
            get { return txtNewValue.Value; }
        }

        public RecodingDialog()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
