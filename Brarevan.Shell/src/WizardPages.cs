using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Brarevan.Core;
using Brarevan.Shell.Controls;
using Brarevan.Shell.Dialogs;

namespace Brarevan.Shell
{
    /// <summary>
    /// What the wizard pages share: running a test with its report, and the names ticked.
    /// </summary>
    internal static class WizardPages
    {
        /// <summary>
        /// Runs the task with progress and cancel, and shows its report unless it was cancelled.
        /// </summary>
        public static void Run(SampleProjectItem item, string title, Action<ProgressInformer> task)
        {
            var informer = new ProgressInformer();
            var window = new ResultControl(item, informer);
            new LongOperationDialog(title, informer).StartOperation(() =>
            {
                task(informer);
                return null;
            });
            if (!informer.CancelOperation)
                App.AddWindow(window, title, WindowType.Dockable);
        }

        /// <summary>
        /// The contents of the ticked check boxes of the panel.
        /// </summary>
        public static List<string> Checked(Panel panel)
        {
            return panel.Children.OfType<CheckBox>().Where(c => c.IsChecked == true).Select(c => (string)c.Content).ToList();
        }
    }
}
