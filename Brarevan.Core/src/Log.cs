using System;

namespace Brarevan.Core
{
    /// <summary>
    /// Журнал сообщений программы. Окно журнала получает сообщения через событие MessageAdded.
    /// </summary>
    public sealed class Log
    {
        private static readonly Log _instance = new Log();

        /// <summary>
        /// Единственный экземпляр журнала
        /// </summary>
        public static Log Instance
        {
            get { return _instance; }
        }

        private Log()
        {
        }

        /// <summary>
        /// Возникает при добавлении сообщения в журнал
        /// </summary>
        public event EventHandler<LogEventArgs> MessageAdded;

        /// <summary>
        /// Добавляет сообщение в журнал
        /// </summary>
        /// <param name="level">Источник сообщения</param>
        /// <param name="message">Текст сообщения</param>
        /// <param name="notification">Режим нотификации пользователя</param>
        public void Add(LogLevel level, string message, LogNotification notification = LogNotification.Normal)
        {
            var handler = MessageAdded;
            if (handler != null)
                handler(this, new LogEventArgs(level, message, notification));
        }
    }

    /// <summary>
    /// Сообщение журнала
    /// </summary>
    public sealed class LogEventArgs : EventArgs
    {
        public LogLevel Level { get; private set; }
        public string Message { get; private set; }
        public LogNotification Notification { get; private set; }

        public LogEventArgs(LogLevel level, string message, LogNotification notification)
        {
            Level = level;
            Message = message;
            Notification = notification;
        }
    }
}
