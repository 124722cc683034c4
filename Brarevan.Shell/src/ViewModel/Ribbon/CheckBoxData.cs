/*
 * Ribbon check-box view model that adds an IsChecked flag to ControlData; it raises
 * PropertyChanged only when the value actually changes.
 */
using System.ComponentModel;

namespace Brarevan.Shell.ViewModel.Ribbon
{
    public class CheckBoxData : ControlData
    {
        private bool _isChecked;
        public bool IsChecked
        {
            get { return _isChecked; }
            set { if (_isChecked != value) { _isChecked = value; OnPropertyChanged(new PropertyChangedEventArgs("IsChecked")); } }
        }

        public CheckBoxData()
        {
        }
    }
}
