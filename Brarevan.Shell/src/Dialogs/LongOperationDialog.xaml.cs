using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using Brarevan.Core;

namespace Brarevan.Shell.Dialogs
{
    /// <summary>
    /// Runs a long task on a worker thread while showing its progress and status; Cancel asks the
    /// task to stop through its <see cref="ProgressInformer"/>.
    /// </summary>
    public partial class LongOperationDialog : Window
    {
        private readonly ProgressInformer _informer;
        private bool _isRunning;

        /// <summary>
        /// Gets what the task returned (null if it was cancelled or failed).
        /// </summary>
        public object Result { get; private set; }

        public LongOperationDialog(string title, ProgressInformer informer)
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            Title = title;
            _informer = informer;
            informer.ProgressChanged += (sender, e) => Dispatcher.BeginInvoke(new Action(() => Progress.Value = e.Argument));
            informer.StatusChanged += (sender, e) => Dispatcher.BeginInvoke(new Action(() => txtStatus.Text = e.Argument));
        }

        /// <summary>
        /// Shows the dialog and returns when the operation has ended. A failed operation counts as
        /// cancelled, and its message is shown.
        /// </summary>
        public void StartOperation(Func<object> operation)
        {
            Exception error = null;
            Loaded += delegate
            {
                _isRunning = true;
                Task.Factory.StartNew(() =>
                {
                    try { Result = operation(); }
                    catch (Exception e) { error = e; }
                }).ContinueWith(t => Dispatcher.Invoke(() =>
                {
                    _isRunning = false;
                    Close();
                }));
            };
            ShowDialog();

            if (error != null)
            {
                Result = null;
                _informer.StopOperation();
                MessageBox.Show(error.Message, Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Cancel();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The window stays until the task has seen the request and returned.
            if (_isRunning)
            {
                Cancel();
                e.Cancel = true;
            }
        }

        private void Cancel()
        {
            btnCancel.IsEnabled = false;
            if (!_informer.CancelOperation)
                _informer.StopOperation();
        }
    }
}
