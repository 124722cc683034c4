using System;
using System.Windows;
using System.Windows.Controls;
using Brarevan.Core;

namespace Brarevan.Shell.Controls
{
    /// <summary>
    /// Предоставляет сетку данных для отображения и обработки информации параметров.
    /// </summary>
    public partial class ParametersGrid
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса.
        /// </summary>
        public ParametersGrid()
        {
            InitializeComponent();
            // Estimation, confidence interval and Wald columns start hidden. Callers turn them on
            // through these write-only setters.
            ShowEstimationColumn = false;
            ShowConfidenceIntervalColumn = false;
            ShowWaldStatisticColumn = false;
        }

        /// <summary>
        /// Получает или задает значение, определяющее должен ли отображаться столбец "Оценка".
        /// </summary>
        public bool ShowEstimationColumn
        {
            // One flag drives three columns: the IsEstimated check box and both bounds.
            set { IsEstimated.Visibility = LeftBound.Visibility = RightBound.Visibility = 
                value ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// Получает или задает значение, определяющее должен ли отображаться столбец "Доверительный интервал".
        /// </summary>
        public bool ShowConfidenceIntervalColumn
        {
            set { ConfidenceInterval.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// Получает или задает значение, определяющее должен ли отображаться столбец "Статистика Валда".
        /// </summary>
        public bool ShowWaldStatisticColumn
        {
            set { WaldStatistic.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }
        
        private void DataGrid_OnCurrentCellChanged(object sender, EventArgs e)
        {
            // Entering the check box column, by mouse or keyboard, toggles IsEstimated at once, so
            // one click flips it without edit mode. A null column falls through to BeginEdit.
            if (CurrentCell.Column is DataGridCheckBoxColumn)
            {
                // The cast assumes every row is a Parameter.
                var currentRow = (Parameter)CurrentItem;
                currentRow.IsEstimated = !currentRow.IsEstimated;
            }
            else
                BeginEdit();
        }
    }
}
