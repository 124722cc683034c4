namespace Brarevan.Shell.Controls {
    using System;
    using System.Data;
    using System.Windows;
    using System.Windows.Controls;
    using Brarevan.Core;
    
    /// <summary>
    /// The report of a task: the headers, results and tables that its <see cref="ProgressInformer"/>
    /// raises, followed by links to the windows the task made.
    /// </summary>
    public partial class ResultControl : WindowControl {
        
        /// <summary>
        /// The table the next rows go to (the last one whose header was added).
        /// </summary>
        private DataTable _table;

        /// <summary>
        /// Listens to the informer; the task may raise its events on another thread, so each is
        /// handed to this window's thread.
        /// </summary>
        public ResultControl(SampleProjectItem parent, ProgressInformer informer) {
            InitializeComponent();
            ParentProjectItem = parent;
            informer.ResultHeaderAdded += (sender, e) => OnUiThread(() => AddText(e.Argument, FontWeights.Bold));
            informer.ResultAdded += (sender, e) => OnUiThread(() => AddText(e.Argument, FontWeights.Normal));
            informer.TableHeaderAdded += (sender, e) => OnUiThread(() => AddTable(e.Argument));
            informer.TableRowAdded += (sender, e) => OnUiThread(() => {
                if (_table == null) AddTable(new string[e.Argument.Length]);
                _table.Rows.Add(e.Argument);
            });
        }

        /// <summary>
        /// Adds a link that shows the target window (one the task added hidden).
        /// </summary>
        public void AddWindowLink(WindowControl target, string text) {
            var link = new Button { Content = text, HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(0, 4, 0, 0) };
            link.Click += (sender, e) => App.ShowWindow(target);
            Report.Children.Add(link);
        }

        private void OnUiThread(Action action) {
            if (Dispatcher.CheckAccess()) action();
            else Dispatcher.Invoke(action);
        }

        private void AddText(string text, FontWeight weight) {
            Report.Children.Add(new TextBlock { Text = text, FontWeight = weight, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 4, 0, 0) });
        }

        private void AddTable(string[] header) {
            // Columns get plain names, since a header text with a dot or a slash would break the
            // grid's bindings; the header text is shown as the caption.
            _table = new DataTable();
            for (int i = 0; i < header.Length; i++)
                _table.Columns.Add("c" + i).Caption = header[i];
            var table = _table;
            var grid = new DataGrid { IsReadOnly = true, ItemsSource = table.DefaultView, Margin = new Thickness(0, 4, 0, 0) };
            grid.AutoGeneratingColumn += (sender, e) => e.Column.Header = table.Columns[e.PropertyName].Caption;
            Report.Children.Add(grid);
        }
    }
}
