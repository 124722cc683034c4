/*
 * Asks for a window's new name. The field starts with the current title, selected, so typing
 * replaces it. OK stays disabled while the trimmed name is empty.
 */
using System.Windows;
using System.Windows.Controls;

namespace Brarevan.Shell.Dialogs
{
    /// <summary>
    /// Asks a new, non-empty name for a window.
    /// </summary>
    public partial class RenameDialog : Window
    {
        /// <summary>
        /// Gets the name entered.
        /// </summary>
        public string NewName
        {
            get { return txtName.Text.Trim(); }
        }

        public RenameDialog(WindowControl control)
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            txtName.Text = control.Title;
            txtName.SelectAll();
            txtName.Focus();
        }

        private void txtName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // NewName trims the text, so a name of only spaces, such as "  ", still disables OK.
            btnOk.IsEnabled = NewName.Length != 0;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
