using System;
using System.ComponentModel;
using Brarevan.LinearAlgebra;
using Brarevan.RandomGeneratorWrapper;

namespace Brarevan.Core
{
    /// <summary>
    /// Режим нотификации пользователя об ошибке
    /// </summary>
    public enum LogNotification
    {
        /// <summary>
        /// Обычное сообщение
        /// </summary>
        Normal,

        /// <summary>
        /// Критическая ошибка
        /// </summary>
        Critical,

        /// <summary>
        /// Отладочное сообщение. Удачная операция
        /// </summary>
        Good
    }

    /// <summary>
    /// Типы наблюдений
    /// </summary>
    public enum ObservationType
    {
        /// <summary>
        /// Полная выборка
        /// </summary>
        Complete = 1,
        /// <summary>
        /// Левое цензурирование
        /// </summary>
        LeftCensored = -1,
        /// <summary>
        /// Правое цензурирование
        /// </summary>
        RightCensored = 0,
    }

    /// <summary>
    /// Уровни логирования (для разделения по источникам)
    /// </summary>
    [Flags]
    public enum LogLevel
    {
        /// <summary>
        ///Консольные операции
        /// </summary>
        Shell = 1,
        /// <summary>
        /// Статистический модуль
        /// </summary>
        Stats = 2,
        /// <summary>
        /// Модуль, отвечающий за проект
        /// </summary>
        Project = 4,
        /// <summary>
        /// Все сообщения
        /// </summary>
        All = 0xFFFF,
    }

    /// <summary>
    /// Язык интерфейса
    /// </summary>
    public enum Language
    {
        /// <summary>
        /// Русский
        /// </summary>
        [Description("Russian")]
        Russian,
        /// <summary>
        /// Английский
        /// </summary>
        [Description("English")]
        English
    }
}
