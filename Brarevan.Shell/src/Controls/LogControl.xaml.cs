using System;
using System.Collections.ObjectModel;
using AvalonDock;
using Brarevan.Core;

namespace Brarevan.Shell.Controls
{
    /// <summary>
    /// Предоставляет пользовательский элемент управления для отображения журнала.
    /// </summary>
    public partial class LogControl
    {
        /// <summary>
        /// Сообщения журнала, полученные с момента создания окна.
        /// </summary>
        private readonly ObservableCollection<LogEventArgs> _entries = new ObservableCollection<LogEventArgs>();

        /// <summary>
        /// Инициализирует новый экземпляр класса.
        /// </summary>
        public LogControl()
        {
            // Title comes from a XAML binding to the LogCaption setting, so nothing here sets it.
            InitializeComponent();
            Entries.ItemsSource = _entries;
            // Messages may come from the threads of long operations, so they are added on the
            // window's own thread.
            Log.Instance.MessageAdded += (sender, e) => Dispatcher.BeginInvoke(new Action(() =>
            {
                _entries.Add(e);
                Entries.ScrollIntoView(e);
            }));
        }
    }
}
