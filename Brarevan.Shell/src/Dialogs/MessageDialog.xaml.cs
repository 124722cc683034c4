/*
 * Asks a titled question, with the caller's texts on both buttons; only OK sets a result of true.
 */
using System.Windows;

namespace Brarevan.Shell.Dialogs
{
    /// <summary>
    /// Asks a question; ShowDialog returns true for the OK button.
    /// </summary>
    public partial class MessageDialog : Window
    {
        public MessageDialog(string title, string message, string okText, string cancelText)
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            Title = title;
            txtMessage.Text = message;
            btnOk.Content = okText;
            btnCancel.Content = cancelText;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a dialog opened with ShowDialog and makes that call
            // return true.
            DialogResult = true;
        }
    }
}
