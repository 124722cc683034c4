/*
 * Collects a prognosis time and, for model controls other than Controls.ModelControl, a
 * probability. The caller reads Time and Probability after ShowDialog returns true.
 */
using System.Windows;
using System.Windows.Controls;
using Brarevan.Shell.Interfaces;

namespace Brarevan.Shell.Dialogs
{
    /// <summary>
    /// Предоставляет диалоговое окно для задания прогнозирования значений.
    /// </summary>
    public partial class PrognosisDialog
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса.
        /// </summary>
        public PrognosisDialog(IModelControl modelControl)
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            // Hidden keeps the probability box's layout space, so the dialog does not resize;
            // Probability still returns whatever value the hidden box holds.
            if (modelControl is Controls.ModelControl)
                txtProbability.Visibility = Visibility.Hidden;
        }

        #region Свойства

        public double Time
        {
            get { return txtTime.Value; }
        }

        public double Probability
        {
            get { return txtProbability.Value; }
        }

        #endregion Свойства

        #region События управления

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window opened with ShowDialog makes ShowDialog return
            // true, and the caller then reads Time and Probability.
            DialogResult = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        #endregion События управления
    }
}
