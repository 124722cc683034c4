using System.Windows.Controls.Ribbon;

namespace Brarevan.Shell.ViewModel.Ribbon
{
    /// <summary>
    /// Предоставляет модель данных группы кнопок.
    /// </summary>
    public class GroupData : ControlData
    {
        #region Конструкторы

        /// <summary>
        /// Инициализирует новый экземпляр класса.
        /// </summary>
        /// <param name="header">Заголовок вкладки.</param>
        public GroupData(string header)
        {
            // The header is stored as Label. The class adds nothing else over ControlData.
            Label = header;
        }

        #endregion Конструкторы
    }
}
