using AvalonDock;

namespace Brarevan.Shell.Controls
{
    /// <summary>
    /// Предоставляет пользовательский элемент управления для отображения журнала.
    /// </summary>
    public partial class LogControl
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса.
        /// </summary>
        public LogControl()
        {
            // Title comes from a XAML binding to the LogCaption setting, so nothing here sets it.
            InitializeComponent();
        }
    }
}
