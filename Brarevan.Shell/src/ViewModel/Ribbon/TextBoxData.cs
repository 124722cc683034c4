using System.ComponentModel;

namespace Brarevan.Shell.ViewModel.Ribbon
{
    /// <summary>
    /// Предоставляет модель данных текстового поля.
    /// </summary>
    public class TextBoxData : ControlData
    {
        #region Конструкторы

        /// <summary>
        /// Инициализирует новый экземпляр класса.
        /// </summary>
        public TextBoxData()
        {
            // Все выполняется в базовом классе.
        }

        #endregion Конструкторы

        #region Свойства

        /// <summary>
        /// Получает или задает содержимое текстового поля.
        /// </summary>
        public string Text
        {
            get { return _text; }
            set
            {
                // Strings are compared by value, so equal text raises no event. Null and an empty
                // string count as different.
                if (_text != value)
                {
                    _text = value;
                    // The name must match the property name, or bindings to Text are not
                    // refreshed.
                    OnPropertyChanged(new PropertyChangedEventArgs("Text"));
                }
            }
        }
        /// <summary>
        /// Получает или задает содержимое текстового поля.
        /// </summary>
        private string _text;

        #endregion Свойства
    }
}
