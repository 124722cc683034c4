/*
 * Shows the settings pages as tabs; there is one, the calculation settings. OK asks each page to
 * save its own values, then closes.
 */
using System.Linq;
using System.Windows;
using Brarevan.Shell.Interfaces;

namespace Brarevan.Shell.Dialogs
{
    /// <summary>
    /// Shows the settings pages; OK saves every page.
    /// </summary>
    public partial class SettingsDialog : Window
    {
        public SettingsDialog()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            Pages.ItemsSource = new ISettingsPage[] { new CalculationSettingsPage() };
            Pages.SelectedIndex = 0;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // The items are the ISettingsPage objects given as ItemsSource, so each one casts.
            foreach (var page in Pages.Items.Cast<ISettingsPage>())
                page.Save();
            DialogResult = true;
        }
    }
}
