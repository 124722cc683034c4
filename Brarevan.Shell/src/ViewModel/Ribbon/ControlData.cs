/*
 * Holds the label, images, tooltip, key tip and command of a ribbon control for binding. Each
 * setter stores a new value and raises PropertyChanged with that property's name, so bound ribbon
 * elements refresh; setting an equal value raises nothing. ComboBoxData derives from it and adds
 * no members.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace Brarevan.Shell.ViewModel.Ribbon
{
    /// <summary>
    /// Предоставляет базовую модель данных элемента управления ленты.
    /// </summary>
    public class ControlData : INotifyPropertyChanged
    {
        #region Свойства

        /// <summary>
        /// Получает или задает подпись.
        /// </summary>
        public string Label
        {
            get { return _label; }
            // String != compares text, so assigning the same label again raises no event.
            set { if (_label != value) { _label = value; OnPropertyChanged(new PropertyChangedEventArgs("Label")); } }
        }
        private string _label;

        /// <summary>
        /// Получает или задает маленькое изображение.
        /// </summary>
        public Uri SmallImage
        {
            get { return _smallImage; }
            // Uri's != operator compares the two addresses by value, not by reference.
            set { if (_smallImage != value) { _smallImage = value; OnPropertyChanged(new PropertyChangedEventArgs("SmallImage")); } }
        }
        private Uri _smallImage;

        /// <summary>
        /// Получает или задает большое изображение.
        /// </summary>
        public Uri LargeImage
        {
            get { return _largeImage; }
            set { if (_largeImage != value) { _largeImage = value; OnPropertyChanged(new PropertyChangedEventArgs("LargeImage")); } }
        }
        private Uri _largeImage;

        /// <summary>
        /// Получает или задает заголовок подсказки.
        /// </summary>
        public string ToolTipTitle
        {
            get { return _toolTipTitle; }
            set { if (_toolTipTitle != value) { _toolTipTitle = value; OnPropertyChanged(new PropertyChangedEventArgs("ToolTipTitle")); } }
        }
        private string _toolTipTitle;

        /// <summary>
        /// Получает или задает описание подсказки.
        /// </summary>
        public string ToolTipDescription
        {
            get { return _toolTipDescription; }
            set { if (_toolTipDescription != value) { _toolTipDescription = value; OnPropertyChanged(new PropertyChangedEventArgs("ToolTipDescription")); } }
        }
        private string _toolTipDescription;

        /// <summary>
        /// Получает или задает клавишу доступа.
        /// </summary>
        public string KeyTip
        {
            get { return _keyTip; }
            set { if (_keyTip != value) { _keyTip = value; OnPropertyChanged(new PropertyChangedEventArgs("KeyTip")); } }
        }
        private string _keyTip;

        /// <summary>
        /// Получает или задает команду.
        /// </summary>
        public ICommand Command
        {
            get { return _command; }
            // ICommand has no equality operator, so a different command object raises the event
            // even if it behaves the same.
            set { if (_command != value) { _command = value; OnPropertyChanged(new PropertyChangedEventArgs("Command")); } }
        }
        private ICommand _command;

        #endregion Свойства

        #region INotifyPropertyChanged

        /// <summary>
        /// Bindings match the name string in the event arguments against their path, so each name
        /// passed in must be spelled exactly as its property.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Derived models can call this to report changes to their own properties.
        /// </summary>
        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Reading the event into a local first means a handler removed after the null check
            // cannot cause a null call.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, e);
        }

        #endregion INotifyPropertyChanged
    }
}
