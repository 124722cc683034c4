using System.Windows;

namespace Brarevan.Shell.Dialogs
{
    /// <summary>
    /// Asks the name of a window and the sample of the project (or "Other") it goes under.
    /// </summary>
    public partial class AddToProjectDialog : Window
    {
        /// <summary>
        /// Gets the name entered.
        /// </summary>
        public string NewName
        {
            get { return txtName.Text.Trim(); }
        }

        /// <summary>
        /// Gets the chosen project item.
        /// </summary>
        public SampleProjectItem ParentProjectItem
        {
            get { return (SampleProjectItem)cbParent.SelectedItem; }
        }

        public AddToProjectDialog(WindowControl control)
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            cbParent.ItemsSource = Project.Instance.AllItems;
            cbParent.SelectedItem = control.ParentProjectItem ?? Project.Instance.OtherItems;
            txtName.Text = control.Title;
        }

        private void Input_Changed(object sender, RoutedEventArgs e)
        {
            if (btnOk != null)
                btnOk.IsEnabled = NewName.Length != 0 && cbParent.SelectedItem != null;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
