namespace Brarevan.Shell.ViewModel.Ribbon
{
    /// <summary>
    /// Предоставляет модель данных составного пункта меню.
    /// </summary>
    public class SplitMenuItemData : MenuItemData
    {
        #region Конструкторы

        /// <summary>
        /// Инициализирует новый экземпляр класса.
        /// </summary>
        public SplitMenuItemData()
        {
            // Все выполняется в базовом классе.
        }

        #endregion Конструкторы
    }
}
