using System.Windows.Controls.Ribbon;

namespace Brarevan.Shell.ViewModel.Ribbon
{
    /// <summary>
    /// Предоставляет модель данных разделителя.
    /// </summary>
    public class SeparatorData : ControlData
    {
        #region Конструкторы

        /// <summary>
        /// Инициализирует новый экземпляр класса.
        /// </summary>
        public SeparatorData()
        {
            // Все выполняется в базовом классе.
        }

        #endregion Конструкторы
    }
}
