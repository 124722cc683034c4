using System.ComponentModel;
using System.Windows;

namespace Brarevan.Shell.ViewModel
{
    /// <summary>
    /// What the ribbon models share: the main window, the design-mode flag and the active document.
    /// </summary>
    public static class CommonData
    {
        /// <summary>
        /// Gets the application's main window, or null (in the designer, or before it is created).
        /// </summary>
        public static MainWindow MainWindow
        {
            get { return Application.Current == null ? null : Application.Current.MainWindow as MainWindow; }
        }

        /// <summary>
        /// Gets a value indicating whether the code runs inside a XAML designer.
        /// </summary>
        public static bool IsInDesignMode
        {
            get { return DesignerProperties.GetIsInDesignMode(new DependencyObject()); }
        }

        /// <summary>
        /// Commands that are always available.
        /// </summary>
        public static bool DefaultCanExecute()
        {
            return true;
        }

        /// <summary>
        /// True while the active document is a T.
        /// </summary>
        public static bool CanExecute<T>() where T : class
        {
            return CurrentControl<T>() != null;
        }

        /// <summary>
        /// Gets the active document of the docking manager as T, or null.
        /// </summary>
        public static T CurrentControl<T>() where T : class
        {
            var mainWindow = MainWindow;
            return mainWindow == null || mainWindow.DockingManager == null ? null : mainWindow.DockingManager.ActiveContent as T;
        }
    }
}
