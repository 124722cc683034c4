using System.Reflection;
using System.Windows;

namespace Brarevan.Shell.Dialogs
{
    /// <summary>
    /// Shows the name, version and purpose of the program.
    /// </summary>
    public partial class AboutDialog : Window
    {
        public AboutDialog()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            txtVersion.Text = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }
    }
}
