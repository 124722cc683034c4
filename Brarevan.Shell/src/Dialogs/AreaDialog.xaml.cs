/*
 * Shows a rectangle as four border values in a dialog owned by the main window; after a true
 * DialogResult the caller reads Area.
 */
using System.Windows;
using System.Windows.Controls;
using Brarevan.Shell.Controls;

namespace Brarevan.Shell.Dialogs
{
    /// <summary>
    /// AreaDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class AreaDialog : Window
    {
        public Rect Area { get; private set; }

        public AreaDialog(Rect area)
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;

            LeftBorder.Value = area.Left;
            // Top gets Bottom (Y + Height) and Bottom gets Y, so Y grows upward here: Rect(1, 2,
            // 3, 4) shows left 1, right 4, bottom 2, top 6, and OK rebuilds the same Rect.
            TopBorder.Value = area.Bottom;
            RightBorder.Value = area.Left + area.Width;
            BottomBorder.Value = area.Bottom - area.Height;
        }

        void btnOk_Click(object sender, RoutedEventArgs e)
        {
            Area = new Rect(LeftBorder.Value, BottomBorder.Value,
                RightBorder.Value - LeftBorder.Value, TopBorder.Value - BottomBorder.Value);

            DialogResult = true;

            Close();
        }

        void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;

            Close();
        }

        void AreaChanged(object sender, ValueEventArgs<double> e)
        {
            // Strict comparisons keep OK from building a Rect with zero or negative width or
            // height.
            btnOk.IsEnabled = (LeftBorder.Value < RightBorder.Value) &&
                (BottomBorder.Value < TopBorder.Value);
        }
    }
}
