namespace Brarevan.Shell.Controls
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media;
    using Core;
    using Dialogs;
    using Brarevan.Shell.Converters;
    using Brarevan.Shell.Properties;

    /// <summary>
    /// Interaction logic for TableControl.xaml
    /// </summary>
    public partial class TableControl : INotifyPropertyChanged
    {
        #region Properties

        private DataTable _table;
        /// <summary>
        /// Gets or sets Table.
        /// </summary>
        public DataTable Table
        {
            get { return _table; }
            set
            {
                // Raises only when a different instance is assigned; reassigning the same table
                // does not regenerate the grid's columns.
                if (_table != value)
                {
                    _table = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Table"));
                }
            }
        }

        /// <summary>
        /// Gets the Cut command.
        /// </summary>
        public static RoutedUICommand Cut { get; private set; }

        /// <summary>
        /// Gets the Paste command.
        /// </summary>
        public static RoutedUICommand Paste { get; private set; }

        /// <summary>
        /// Gets the Delete command.
        /// </summary>
        public static RoutedUICommand Delete { get; private set; }
        #endregion

        #region Notify PropertyChanged

        /// <summary>
        /// Occurs when property changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Call every  property changed.
        /// </summary>
        /// <param name="e">PropertyChangedEventArgs</param>
        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the TableControl class.
        /// </summary>
        public TableControl()
        {
            InitializeComponent();
            // The XAML binds ItemsSource to Table against this control, which is why it raises
            // PropertyChanged.
            DataContext = this;
        }

        /// <summary>
        /// Initializes static members of the TableControl class.
        /// </summary>
        static TableControl()
        {
            Utilites.ChangeCulture();

            Cut = new RoutedUICommand("Cut", "Cut", typeof(TableControl));
            Paste = new RoutedUICommand("Paste", "Paste", typeof(TableControl));
            Delete = new RoutedUICommand("Delete", "Delete", typeof(TableControl));

            // Class bindings apply to every TableControl. The static handlers take the instance
            // from sender, which is always a TableControl here.
            CommandManager.RegisterClassCommandBinding(typeof(TableControl), new CommandBinding(Cut, CutCommand_Executed, CutCommand_CanExecuted));
            CommandManager.RegisterClassInputBinding(typeof(TableControl), new InputBinding(Cut, new KeyGesture(Key.X, ModifierKeys.Control)));
            // Shift+Delete cuts to the clipboard, while plain Delete and Ctrl+Delete only zero the
            // cells.
            CommandManager.RegisterClassInputBinding(typeof(TableControl), new InputBinding(Cut, new KeyGesture(Key.Delete, ModifierKeys.Shift)));

            CommandManager.RegisterClassCommandBinding(typeof(TableControl), new CommandBinding(Paste, PasteCommand_Executed, PasteCommand_CanExecuted));
            CommandManager.RegisterClassInputBinding(typeof(TableControl), new InputBinding(Paste, new KeyGesture(Key.V, ModifierKeys.Control)));
            CommandManager.RegisterClassInputBinding(typeof(TableControl), new InputBinding(Paste, new KeyGesture(Key.Insert, ModifierKeys.Shift)));

            CommandManager.RegisterClassCommandBinding(typeof(TableControl), new CommandBinding(Delete, DeleteCommand_Executed, DeleteCommand_CanExecuted));
            CommandManager.RegisterClassInputBinding(typeof(TableControl), new InputBinding(Delete, new KeyGesture(Key.Delete)));
            CommandManager.RegisterClassInputBinding(typeof(TableControl), new InputBinding(Delete, new KeyGesture(Key.Delete, ModifierKeys.Control)));
        }
        #endregion

        #region Methods

        /// <summary>
        /// Add Row.
        /// </summary>
        public void AddRow()
        {
            // An empty value array gives each column its default value.
            Table.Rows.Add(new object[] { });
        }

        /// <summary>
        /// Remove Row.
        /// </summary>
        public void RemoveRow()
        {
            // SelectedItems is live: removing a row drops it from the grid and from the selection,
            // which is what moves the loop on. The new-row placeholder is not a DataRowView and
            // stays selected, so the loop ends once only it is left.
            var selectedRows = DataGrid.SelectedItems;

            while (selectedRows.Count > 0)
            {
                var dataRowView = selectedRows.OfType<DataRowView>().FirstOrDefault();

                if (dataRowView != null)
                {
                    Table.Rows.Remove(dataRowView.Row);
                }
                else
                {
                    break;
                }
            }
        }
        
        /// <summary>
        /// Add Column.
        /// </summary>
        /// <param name="columnName">Column Name.</param>
        public void AddColumn(string columnName)
        {
            // The column is added to a copy and the copy assigned, so the setter raises
            // PropertyChanged and the grid regenerates its columns. Existing rows keep their
            // values.
            DataTable copyTable = Table.Copy();
            copyTable.Columns.Add(new DataColumn(columnName, typeof(double)));
            Table = copyTable;
        }

        /// <summary>
        /// Remove Column.
        /// </summary>
        /// <param name="columnName"></param>
        public void RemoveColum(string columnName)
        {
            DataTable copyTable = Table.Copy();
            // Columns.Remove throws ArgumentException for an unknown name; the throw happens on
            // the copy, so Table is left unchanged.
            copyTable.Columns.Remove(columnName);
            Table = copyTable;
        }

        /// <summary>
        /// Select cells 
        /// </summary>
        /// <param name="columnHeader"></param>
        private void SelectCellInColumn(DataGridColumnHeader columnHeader)
        {
            DataGrid.UnselectAllCells();

            foreach (var item in DataGrid.Items)
            {
                DataGrid.CurrentCell = new DataGridCellInfo(item, columnHeader.Column);
                DataGrid.SelectedCells.Add(DataGrid.CurrentCell);
            }
        }

        /// <summary>
        /// Set Status dialog.
        /// </summary>
        /// <returns>True if untracked data.</returns>
        private static bool StatusPaste()
        {
            var statusDialog = new StatusDialog();
            // ShowDialog returns bool?; comparing with true makes a null result count as false.
            return statusDialog.ShowDialog() == true;
        }

        /// <summary>
        /// Change Status to ObservationType.
        /// </summary>
        /// <param name="statusData">Status Data.</param>
        /// <returns>ObservationType.</returns>
        private static ObservationType ToObservationType(string statusData)
        {
            var type = ObservationType.RightCensored;
            var arrayStatus = ObservationTypeSelector.Items;

            // Matches either the selector's item text or the digit. Any other text stays
            // RightCensored: "0" gives RightCensored, "1" gives Complete, "x" gives RightCensored.
            if (statusData == arrayStatus[0] || statusData == "0")
            {
                type = ObservationType.RightCensored;
            }

            if (statusData == arrayStatus[1] || statusData == "1")
            {
                type = ObservationType.Complete;
            }

            return type;
        }

        /// <summary>
        /// Execute Delete Command.
        /// </summary>
        private static void DeleteCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Values are addressed by the column's place in Columns, which follows the table's
                // columns however the user reorders them. Status cells have no zero and are kept.
                DataGrid dataGrid = ((TableControl)sender).DataGrid;
                IList<DataGridCellInfo> cells = dataGrid.SelectedCells;

                foreach (var cell in cells)
                {
                    DataGridColumn column = cell.Column;
                    DataRowView dataRow = (DataRowView)cell.Item;
                    if (!(column is DataGridComboBoxColumn))
                        dataRow[dataGrid.Columns.IndexOf(column)] = Brarevan.Core.Convert.ToDouble("0");
                }
            }
            catch (Exception)
            {
                // Cells cleared before an exception keep 0; the rest keep their values.
                Log.Instance.Add(LogLevel.Shell, Properties.Resources.Log_PasteError, LogNotification.Good);
            }
        }

        /// <summary>
        /// Can Execute Delete Command.
        /// </summary>
        private static void DeleteCommand_CanExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            if ((((TableControl)sender).DataGrid.SelectedCells.Count > 0))
            {
                e.CanExecute = true;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Execute Cut Command.
        /// </summary>
        private static void CutCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DataGrid dataGrid = ((TableControl)sender).DataGrid;
            // The new-row placeholder holds no values, so its cells are left out.
            IList<DataGridCellInfo> cells = dataGrid.SelectedCells.Where(cell => cell.Item is DataRowView).ToList();

            var clipboardText = new StringBuilder();

            // CanExecute enables Cut only with at least one selected cell of a row, so cells[0]
            // exists. Values are addressed by the column's place in Columns, which follows the
            // table's columns however the user reorders them; status cells are copied but kept.
            DataGridColumn column = cells[0].Column;
            DataRowView dataRow = (DataRowView)cells[0].Item;
            object val = dataRow[dataGrid.Columns.IndexOf(column)];
            clipboardText.Append(val);
            if (!(column is DataGridComboBoxColumn))
                dataRow[dataGrid.Columns.IndexOf(column)] = 0;

            for (int i = 1; i < cells.Count; i++)
            {
                column = cells[i].Column;
                // A new line starts whenever a cell is in the first cell's column, so
                // SelectedCells is read as row by row. For a 2×2 selection holding a, b, c, d the
                // clipboard gets "a\tb" + newline + "c\td". AppendLine uses Environment.NewLine,
                // the separator Paste splits on.
                if (cells[0].Column.DisplayIndex == column.DisplayIndex)
                {
                    clipboardText.AppendLine();
                }
                else
                {
                    clipboardText.Append("\t");
                }

                dataRow = (DataRowView)cells[i].Item;
                val = dataRow[dataGrid.Columns.IndexOf(column)];
                clipboardText.Append(val);
                if (!(column is DataGridComboBoxColumn))
                    dataRow[dataGrid.Columns.IndexOf(column)] = 0;
            }

            Clipboard.SetText(clipboardText.ToString());
            // The same BeginEdit/CommitEdit pair follows every direct write to rows in this
            // control.
            dataGrid.BeginEdit();
            dataGrid.CommitEdit();
        }

        /// <summary>
        /// Can Execute Cut Command.
        /// </summary>
        private static void CutCommand_CanExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            if ((((TableControl)sender).DataGrid.SelectedCells.Any(cell => cell.Item is DataRowView)))
            {
                e.CanExecute = true;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Execute Paste Command.
        /// </summary>
        private static void PasteCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Settings Untracked
            Settings.Default.ApplyToAll = false;

            DataGrid dataGrid = ((TableControl)sender).DataGrid;
            DataTable dataTable = ((TableControl)sender).Table;

            string pasteString = Clipboard.GetText();

            try
            {
                if (pasteString.Length > 0)
                {
                    // On Windows the separator is "\r\n"; text split only by "\n" stays as one
                    // line.
                    var lines = pasteString.Split(new[] { Environment.NewLine }, StringSplitOptions.None);

                    // Pasting starts at the current cell. With no current cell, CurrentColumn is
                    // null and the exception is caught and logged below. Lines go to the rows in
                    // the order the grid shows them (sorted or filtered) when the paste starts,
                    // and fields to the columns in the order they are shown.
                    int currentRowIndex = dataGrid.Items.IndexOf(dataGrid.CurrentItem);
                    int currentColumnDisplayIndex = dataGrid.CurrentColumn.DisplayIndex;
                    var rows = dataGrid.Items.OfType<DataRowView>().ToList();

                    bool continuePaste = true;
                    for (int i = 0; i < lines.Length && continuePaste != false; i++)
                    {
                        string line = lines[i];
                        // Lines past the last row are dropped and no rows are added. Empty lines
                        // do not advance the row, so a trailing newline or a blank line adds no
                        // gap.
                        if (currentRowIndex < rows.Count && line.Length > 0)
                        {
                            var fields = line.Split('\t');

                            for (int j = 0; j < fields.Length; j++)
                            {
                                // Fields past the last column are dropped. An empty field keeps
                                // the cell's value but still moves one column, so "1\t\t3" pasted
                                // at column 2 writes columns 2 and 4.
                                if (currentColumnDisplayIndex + j < dataTable.Columns.Count && fields[j].Length > 0)
                                {
                                    int columnIndex = dataGrid.Columns.IndexOf(dataGrid.ColumnFromDisplayIndex(currentColumnDisplayIndex + j));
                                    // Only status and double columns are written; fields for other
                                    // column types are skipped.
                                    if (dataTable.Columns[columnIndex].DataType == typeof(ObservationTypeSelector))
                                    {
                                        rows[currentRowIndex].Row[columnIndex] = new ObservationTypeSelector(ToObservationType(fields[j]));
                                        continue;
                                    }

                                    if (dataTable.Columns[columnIndex].DataType == typeof(double))
                                    {
                                        // A parse failure throws and ends the paste; cells already
                                        // written keep their new values.
                                        rows[currentRowIndex].Row[columnIndex] = Brarevan.Core.Convert.ToDouble(fields[j]);
                                    }
                                }
                            }

                            currentRowIndex++;
                        }
                    }
                }
            }
            catch (Exception)
            {
                Log.Instance.Add(LogLevel.Shell, Properties.Resources.Log_PasteError, LogNotification.Good);
            }
            finally
            {
                // In finally, so the grid is refreshed after a failed paste too.
                dataGrid.BeginEdit();
                dataGrid.CommitEdit();
            }
        }

        /// <summary>
        /// Can Execute Paste Command.
        /// </summary>
        private static void PasteCommand_CanExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            // Paste needs text on the clipboard, not a selection; Cut and Delete need at least one
            // selected cell.
            if (Clipboard.ContainsData(DataFormats.Text))
            {
                e.CanExecute = true;
                e.Handled = true;
            }
        }

        /// <summary>
        ///  Sets the header and gives a type column.
        /// </summary>
        private void DataGrid_OnAutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            // Status columns become combo boxes over the selector items. The binding path is the
            // header text, so the header must equal the column name.
            if (e.PropertyType == typeof(ObservationTypeSelector))
            {
                e.Column = new DataGridComboBoxColumn
                    {
                        Header = e.Column.Header,
                        ItemsSource = ObservationTypeSelector.Items,
                        TextBinding = new Binding(e.Column.Header.ToString()) { Converter = ObservationTypeSelector.Converter }
                    };
                return;
            }

            // Double columns keep the generated text column but are bound through
            // DoubleToStringConverter, again by header text.
            if (e.PropertyType == typeof(double))
            {
                ((DataGridTextColumn)e.Column).Binding = new Binding(e.Column.Header.ToString())
                    {
                        Converter = new DoubleToStringConverter()
                    };
            }
        }

        /// <summary>
        /// Preview key down.
        /// </summary>
        private void DataGridPreviewKeyDown(object sender, KeyEventArgs e)
        {
            var itemBox = e.OriginalSource as TextBox;
            int columnIndex, rowIndex;

            // TextBox Preview.
            if (itemBox != null)
            {
                // Up and Down always, Right only with the caret at the end and Left only at the
                // start. The edit is committed so the typed value is kept, and the same cell is
                // made current again. The key is not marked handled, so the grid still moves.
                if (e.Key == Key.Up || e.Key == Key.Down || ((e.Key == Key.Right) && (itemBox.CaretIndex == itemBox.Text.Length)) || ((e.Key == Key.Left) && (itemBox.CaretIndex == 0)))
                {
                    DataGridCellInfo cell = DataGrid.CurrentCell;
                    columnIndex = DataGrid.Columns.IndexOf(cell.Column);
                    rowIndex = DataGrid.Items.IndexOf(DataGrid.CurrentCell.Item);

                    DataGrid.CommitEdit();
                    DataGrid.CurrentCell = new DataGridCellInfo(DataGrid.Items[rowIndex], DataGrid.Columns[columnIndex]);
                    return;
                }
            }

            // ComboBox Preview.
            var itemCell = e.OriginalSource as DataGridCell;
            if (itemCell != null)
            {
                // The new-row placeholder has no row to store a status in.
                if (itemCell.Column is DataGridComboBoxColumn && DataGrid.CurrentCell.Item is DataRowView)
                {
                    // Key 1 stores Complete and key 0 stores RightCensored, as pasted 1 and 0 do. The
                    // row is found by its position in Items, the column by its place in Columns.
                    if ((e.Key == Key.D1 || e.Key == Key.NumPad1))
                    {
                        DataGridCellInfo cell = DataGrid.CurrentCell;
                        columnIndex = DataGrid.Columns.IndexOf(cell.Column);
                        rowIndex = DataGrid.Items.IndexOf(DataGrid.CurrentCell.Item);
                        ((DataRowView)DataGrid.Items[rowIndex]).Row[columnIndex] = new ObservationTypeSelector(ObservationType.Complete);

                        DataGrid.BeginEdit();
                        DataGrid.CommitEdit();
                        return;
                    }

                    if ((e.Key == Key.D0 || e.Key == Key.NumPad0))
                    {
                        DataGridCellInfo cell = DataGrid.CurrentCell;
                        columnIndex = DataGrid.Columns.IndexOf(cell.Column);
                        rowIndex = DataGrid.Items.IndexOf(DataGrid.CurrentCell.Item);
                        ((DataRowView)DataGrid.Items[rowIndex]).Row[columnIndex] = new ObservationTypeSelector(ObservationType.RightCensored);

                        DataGrid.BeginEdit();
                        DataGrid.CommitEdit();
                    }
                }
            }
        }

        /// <summary>
        /// Settings Column Click.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The column is the one whose header was right-clicked (ColumnInfo); its new name is
            // the caption, since the samples read their columns by name.
            var settingColumn = new SettingsColumnDialog { Column = Table.Columns[Settings.Default.ColumnIndex] };
            if (settingColumn.ShowDialog() == true)
                DataGrid.Columns[Settings.Default.ColumnIndex].Header = settingColumn.Column.Caption;
        }

        /// <summary>
        /// Filtering Click.
        /// </summary>
        private void Filtering_Click(object sender, RoutedEventArgs e)
        {
            var filteringDialog = new FilteringDialog();
            if (filteringDialog.ShowDialog() != true)
                return;
            try
            {
                // The grid shows the table's default view, so the filter hides the other rows.
                Table.DefaultView.RowFilter = filteringDialog.Filter;
            }
            catch (Exception error)
            {
                // A malformed expression (EvaluateException, SyntaxErrorException) leaves the rows as
                // they were.
                Log.Instance.Add(LogLevel.Shell, error.Message, LogNotification.Critical);
            }
        }

        /// <summary>
        /// Recoding Click.
        /// </summary>
        private void Recoding_Click(object sender, RoutedEventArgs e)
        {
            var recodingDialog = new RecodingDialog();
            if (recodingDialog.ShowDialog() != true)
                return;
            // Recodes the column whose header was right-clicked (ColumnInfo); only numbers are
            // recoded.
            int column = Settings.Default.ColumnIndex;
            foreach (DataRow row in Table.Rows)
            {
                if (row.RowState != DataRowState.Deleted && row[column] is double && (double)row[column] == recodingDialog.OldValue)
                    row[column] = recodingDialog.NewValue;
            }
            DataGrid.BeginEdit();
            DataGrid.CommitEdit();
        }

        #endregion

        /// <summary>
        /// Handler ColumnInfo.
        /// </summary>
        private void ColumnInfo(object sender, MouseButtonEventArgs e)
        {
            // Retrieve the clicked header
            DependencyObject parent = e.OriginalSource as DependencyObject;
            // Walks up from the clicked element to its header; a right-click outside any header
            // reaches null and returns.
            while (parent != null && !(parent is DataGridColumnHeader))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }

            if (parent == null)
            {
                return;
            }

            if (!(parent is DataGridColumnHeader))
            {
                return;
            }

            var columnHeader = parent as DataGridColumnHeader;
            // Records the clicked header's place in Columns, which is the table column's index
            // however the user reorders them, and its text; nothing is recorded for clicks outside
            // a header.
            Settings.Default.ColumnIndex = DataGrid.Columns.IndexOf(columnHeader.Column);
            Settings.Default.ColumnName = columnHeader.Column.Header.ToString();
        }
    }
}
