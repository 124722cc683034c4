namespace Brarevan.Shell.Controls {
    using System.Windows;
    
    /// <summary>
    /// ReportControl
    /// </summary>
    public partial class ReportControl : AvalonDock.DocumentContent {
        
        /// <summary>
        /// Loads the layout declared in ReportControl.xaml; no further setup happens here.
        /// </summary>
        public ReportControl() {
            InitializeComponent();
        }
    }
}
