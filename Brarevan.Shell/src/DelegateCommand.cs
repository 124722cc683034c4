using System;
using System.Windows.Input;
using Microsoft.Windows.Input;

namespace Brarevan.Shell
{
    /// <summary>
    /// Command that runs an action; enabled while its predicate holds (always, without one).
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public DelegateCommand(Action execute)
            : this(execute, null)
        {
        }

        public DelegateCommand(Action execute, Func<bool> canExecute)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");
            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>
        /// Raised whenever WPF re-queries the commands (focus, input, active document changes).
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute();
        }

        public void Execute(object parameter)
        {
            _execute();
        }
    }

    /// <summary>
    /// Command that passes its parameter (the chosen gallery item, toggle state or text) to the action.
    /// </summary>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(Cast(parameter));
        }

        public void Execute(object parameter)
        {
            _execute(Cast(parameter));
        }

        /// <summary>
        /// A parameter of another type (or none) is passed as default(T).
        /// </summary>
        protected static T Cast(object parameter)
        {
            return parameter is T ? (T)parameter : default(T);
        }
    }

    /// <summary>
    /// Parameterised command whose ribbon gallery can preview an item while the pointer rests on it.
    /// </summary>
    public class PreviewDelegateCommand<T> : DelegateCommand<T>, IPreviewCommand
    {
        private readonly Action<T> _preview;
        private readonly Action _cancelPreview;

        public PreviewDelegateCommand(Action<T> execute, Func<T, bool> canExecute, Action<T> preview, Action cancelPreview)
            : base(execute, canExecute)
        {
            _preview = preview;
            _cancelPreview = cancelPreview;
        }

        public void Preview(object parameter)
        {
            if (_preview != null)
                _preview(Cast(parameter));
        }

        public void CancelPreview()
        {
            if (_cancelPreview != null)
                _cancelPreview();
        }
    }
}
