using System;
using System.Windows;

namespace Brarevan.Shell.Dialogs
{
    /// <summary>
    /// Shows the tips one after another (one tip a line of the Tips resource).
    /// </summary>
    public partial class TipsDialog : Window
    {
        private readonly string[] _tips = Properties.Resources.Tips.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        private int _index;

        public TipsDialog()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            txtTip.Text = _tips[0];
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            _index = (_index + 1) % _tips.Length;
            txtTip.Text = _tips[_index];
        }
    }
}
