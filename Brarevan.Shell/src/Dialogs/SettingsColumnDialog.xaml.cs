/*
 * Edits the caption of a caller-supplied DataColumn, pre-filling the name from the saved
 * ColumnName setting. It also offers a time-dependence table with two time columns and a value
 * column, shown only while its checkbox is checked. OK copies the name into Column.Caption and
 * sets DialogResult to true.
 */
using System.Data;
using System.Windows;
using Brarevan.Core;
using Brarevan.Shell.Controls;
using Brarevan.Shell.Properties;

namespace Brarevan.Shell.Dialogs
{
    /// <summary>
    /// Предоставляет диалоговое окно для задания колонки.
    /// </summary>
    public partial class SettingsColumnDialog
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса.
        /// </summary>
        public SettingsColumnDialog()
        {
            InitializeComponent();
            txtName.Text = Settings.Default.ColumnName;
            // The table starts with the five rows from CreateTable, and CanUserAddRows lets the
            // user append more.
            tableDepTime.Table = CreateTable();
            tableDepTime.DataGrid.CanUserAddRows = true;
        }

        #region Свойства

        /// <summary>
        /// Получает или задает настройки колонки.
        /// </summary>
        public DataColumn Column { get; set; }

        #endregion Свойства

        #region Методы вспомогательные

        private static DataTable CreateTable()
        {
            var table = new DataTable();
            // The Time resource text gets 1 or 2 appended so the two time columns have distinct
            // names; a DataTable rejects duplicate column names with DuplicateNameException.
            table.Columns.Add(new DataColumn(Properties.Resources.Time + 1, typeof(double)));
            table.Columns.Add(new DataColumn(Properties.Resources.Time + 2, typeof(double)));
            table.Columns.Add(new DataColumn(Properties.Resources.Value, typeof(double)));
            // One default Observation supplies its Value to every cell: each of the five rows is
            // first added empty and then filled column by column through its index.
            var observation = new Observation();
            for (var i = 0; i < 5; i++)
            {
                table.Rows.Add();
                table.Rows[i][0] = observation.Value;
                table.Rows[i][1] = observation.Value;
                table.Rows[i][2] = observation.Value;
            }
            return table;
        }

        #endregion Методы вспомогательные

        #region События управления

        private void CheDepTimeChecked(object sender, RoutedEventArgs e)
        {
            tableDepTime.Visibility = Visibility.Visible;
        }

        private void CheDepTimeUnchecked(object sender, RoutedEventArgs e)
        {
            // Hidden rather than Collapsed keeps the table's space, so the dialog layout does not
            // shift when the checkbox is toggled.
            tableDepTime.Visibility = Visibility.Hidden;
        }

        private void BtnOkClick(object sender, RoutedEventArgs e)
        {
            // Column must be set by the caller before OK is pressed, otherwise this line throws
            // NullReferenceException.
            Column.Caption = txtName.Text;
            DialogResult = true;
        }

        #endregion События управления
    }
}
