using System.Windows;

namespace Brarevan.Shell.Dialogs
{
    /// <summary>
    /// Asks a row filter for the table (a DataView row filter expression; empty shows all rows).
    /// </summary>
    public partial class FilteringDialog : Window
    {
        /// <summary>
        /// Gets the filter entered.
        /// </summary>
        public string Filter
        {
            get { return txtFilter.Text; }
        }

        public FilteringDialog()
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
