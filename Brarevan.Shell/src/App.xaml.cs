using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using AvalonDock;
using Brarevan.Shell.ViewModel;

namespace Brarevan.Shell
{
    /// <summary>
    /// The application: it keeps the open files and the recent files, and puts windows into the
    /// main window's docking manager.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// How many recent files the application menu lists.
        /// </summary>
        private const int RecentFilesCount = 10;

        private static readonly Dictionary<string, WindowControl> Files = new Dictionary<string, WindowControl>();
        private static readonly ObservableCollection<WindowControl> Recent = new ObservableCollection<WindowControl>();

        /// <summary>
        /// Gets the open windows, keyed by the exact path of their file.
        /// </summary>
        public static IDictionary<string, WindowControl> OpenedFiles
        {
            get { return Files; }
        }

        /// <summary>
        /// Gets the windows last opened or saved, the latest first, one per file.
        /// </summary>
        public static ObservableCollection<WindowControl> RecentFiles
        {
            get { return Recent; }
        }

        private static DockingManager DockingManager
        {
            get { return CommonData.MainWindow.DockingManager; }
        }

        /// <summary>
        /// Brings the window to front (showing it again if it was hidden or closed).
        /// </summary>
        public static void ShowWindow(DocumentContent control)
        {
            DockingManager.Show(control);
        }

        /// <summary>
        /// Puts the window under the title into the docking manager: docked as the active document,
        /// in a floating window, or hidden until ShowWindow.
        /// </summary>
        public static void AddWindow(DocumentContent control, string title, WindowType type)
        {
            control.Title = title;
            switch (type)
            {
                case WindowType.Floating:
                    DockingManager.ShowAsFloatingWindow(control);
                    break;
                case WindowType.Hidden:
                    DockingManager.Hide(control);
                    break;
                default:
                    DockingManager.Show(control);
                    break;
            }
        }

        /// <summary>
        /// Puts the window's file at the top of the recent files.
        /// </summary>
        public static void AddRecentFile(WindowControl control)
        {
            if (control.FileName == null)
                return;
            foreach (var same in Recent.Where(item => item.FileName == control.FileName).ToList())
                Recent.Remove(same);
            Recent.Insert(0, control);
            while (Recent.Count > RecentFilesCount)
                Recent.RemoveAt(RecentFilesCount);
        }

        /// <summary>
        /// Closes every window of the docking manager (before another project is read).
        /// </summary>
        public static void CloseWindows()
        {
            foreach (var content in DockingManager.Contents)
                content.Close();
            Files.Clear();
        }
    }
}
