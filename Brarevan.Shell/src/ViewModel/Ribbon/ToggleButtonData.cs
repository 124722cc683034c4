using System.ComponentModel;

namespace Brarevan.Shell.ViewModel.Ribbon
{
    /// <summary>
    /// Предоставляет модель данных кнопки-переключателя.
    /// </summary>
    public class ToggleButtonData : ControlData
    {
        /// <summary>
        /// Получает или задает состояние переключателя. Изменение только оповещает привязки и не
        /// выполняет команду.
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            set { if (_isChecked != value) { _isChecked = value; OnPropertyChanged(new PropertyChangedEventArgs("IsChecked")); } }
        }
        private bool _isChecked;
    }
}
