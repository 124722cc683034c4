/*
 * Lazily builds and caches the ribbon view models for the modelling commands: three GroupData
 * groups and seven ButtonData buttons. Each getter takes one shared lock and looks up a fixed
 * string key in DataCollection. It creates the model on first access and returns the same instance
 * on every later call. Each button's command calls a Modelling method on CommonData.MainWindow
 * when executed, does nothing if there is no main window, and uses CommonData.DefaultCanExecute to
 * decide availability.
 */
using System;
using Brarevan.Shell.Properties;
using Brarevan.Shell.ViewModel.Ribbon;
using System.Collections.Generic;

namespace Brarevan.Shell.ViewModel
{
    /// <summary>
    /// Предоставляет модель данных связанную с моделированием.
    /// </summary>
    public static class ModellingModel
    {
        #region Поля

        /// <summary>
        /// Предоставляет объект для блокировки (для синхронизации потоков).
        /// </summary>
        private static readonly object LockObject = new object();

        /// <summary>
        /// Предоставляет коллекцию моделей данных (для повторного использования).
        /// </summary>
        private static readonly Dictionary<string, ControlData> DataCollection = new Dictionary<string, ControlData>();

        #endregion Поля

        /// <summary>
        /// Получает группу моделей данных для управления моделированием выборки.
        /// </summary>
        public static ControlData Sample
        {
            get
            {
                // Every getter locks the same LockObject, so the check and the insert run as one
                // step and two threads reading a property for the first time cannot both create a
                // model or write to the Dictionary at once.
                lock (LockObject)
                {
                    // The key string appears three times, in the check, the store and the return;
                    // if the return key differs from the stored one, the getter throws
                    // KeyNotFoundException.
                    if (!DataCollection.ContainsKey("Sample"))
                    {
                        // The group's access key is S, the same KeyTip given to the
                        // StatisticDistribution group.
                        var data = new GroupData(Resources.Sample) { KeyTip = "S" };
                        DataCollection["Sample"] = data;
                    }
                    // Returns the cached instance, so any state the ribbon sets on it, such as
                    // through data binding, persists across every access.
                    return DataCollection["Sample"];
                }
            }
        }

        /// <summary>
        /// Получает модель данных для управления моделированием выборки без ковариат.
        /// </summary>
        public static ControlData SampleWithoutCovariate
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Sample Without Covariate"))
                    {
                        // Builds the button's label and tooltip from resources and its large image
                        // from a pack URI into the application's own resources.
                        var data = new ButtonData
                        {
                            Label = Resources.WithoutCovariate,
                            LargeImage = new Uri("pack://application:,,,/Images/model_sample.png"),
                            ToolTipTitle = Resources.ModellingSampleToolTip,
                        };
                        // CommonData.MainWindow is read when the command runs, not when the button
                        // is built, so a button cached before the main window exists still works
                        // once it does; while it is null the click does nothing.
                        Action action = () =>
                            {
                                var mainWindow = CommonData.MainWindow;
                                if (mainWindow != null)
                                    mainWindow.ModellingSample();
                            };
                        // Every button here uses the same CommonData.DefaultCanExecute, so all
                        // seven become available or unavailable together.
                        data.Command = new DelegateCommand(action, CommonData.DefaultCanExecute);
                        DataCollection["Sample Without Covariate"] = data;
                    }
                    // Returns the cached instance on this and every later call.
                    return DataCollection["Sample Without Covariate"];
                }
            }
        }

        /// <summary>
        /// Получает модель данных для управления моделированием выборки с ковариатами.
        /// </summary>
        public static ControlData SampleWithCovariate
        {
            get
            {
                // The same shared lock as the other getters guards the first-time creation of the
                // covariate variant.
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Sample With Covariate"))
                    {
                        // The label is the WithCovariate resource, which it shares with the other
                        // two covariate buttons; the image, tooltip and called method tell them
                        // apart.
                        var data = new ButtonData
                        {
                            Label = Resources.WithCovariate,
                            LargeImage = new Uri("pack://application:,,,/Images/model_sample_cov.png"),
                            ToolTipTitle = Resources.ModellingSampleWithCovariateToolTip,
                        };
                        // Calls ModellingSampleWithCovariate on the main window at execution time,
                        // and skips the call when MainWindow is null.
                        Action action = () =>
                            {
                                var mainWindow = CommonData.MainWindow;
                                if (mainWindow != null)
                                    mainWindow.ModellingSampleWithCovariate();
                            };
                        data.Command = new DelegateCommand(action, CommonData.DefaultCanExecute);
                        DataCollection["Sample With Covariate"] = data;
                    }
                    return DataCollection["Sample With Covariate"];
                }
            }
        }

        /// <summary>
        /// Получает группу моделей данных для управления моделированием распределения оценки.
        /// </summary>
        public static ControlData EstimationDistribution
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Estimation Distribution"))
                    {
                        // The group's access key is E, and it is the only group here using that
                        // key.
                        var data = new GroupData(Resources.EstimationDistribution) { KeyTip = "E" };
                        DataCollection["Estimation Distribution"] = data;
                    }
                    return DataCollection["Estimation Distribution"];
                }
            }
        }

        /// <summary>
        /// Получает модель данных для управления моделированием распределения оценки без ковариат.
        /// </summary>
        public static ControlData EstimationDistributionWithoutCovariate
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Estimation Distribution Without Covariate"))
                    {
                        // The label is WithoutCovariate, the same as the sample button; this
                        // button differs by its image, its tooltip and the method it calls.
                        var data = new ButtonData
                        {
                            Label = Resources.WithoutCovariate,
                            LargeImage = new Uri("pack://application:,,,/Images/model_est.png"),
                            ToolTipTitle = Resources.ModellingEstimationDistributionToolTip,
                        };
                        // The lambda captures nothing, so the cached command always calls
                        // whichever main window is current at the time of the click.
                        Action action = () =>
                            {
                                var mainWindow = CommonData.MainWindow;
                                if (mainWindow != null)
                                    mainWindow.ModellingEstimationDistribution();
                            };
                        data.Command = new DelegateCommand(action, CommonData.DefaultCanExecute);
                        DataCollection["Estimation Distribution Without Covariate"] = data;
                    }
                    return DataCollection["Estimation Distribution Without Covariate"];
                }
            }
        }

        /// <summary>
        /// Получает модель данных для управления моделированием распределения оценки с ковариатами.
        /// </summary>
        public static ControlData EstimationDistributionWithCovariate
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Estimation Distribution With Covariate"))
                    {
                        // Built only once, while the lock is held; later calls skip this block and
                        // return the stored object.
                        var data = new ButtonData
                        {
                            Label = Resources.WithCovariate,
                            LargeImage = new Uri("pack://application:,,,/Images/model_est_cov.png"),
                            ToolTipTitle = Resources.ModellingEstimationDistributionWithCovariateToolTip,
                        };
                        // Calls ModellingEstimationDistributionWithCovariate on the main window
                        // when executed, and does nothing if there is none.
                        Action action = () =>
                            {
                                var mainWindow = CommonData.MainWindow;
                                if (mainWindow != null)
                                    mainWindow.ModellingEstimationDistributionWithCovariate();
                            };
                        data.Command = new DelegateCommand(action, CommonData.DefaultCanExecute);
                        DataCollection["Estimation Distribution With Covariate"] = data;
                    }
                    return DataCollection["Estimation Distribution With Covariate"];
                }
            }
        }

        /// <summary>
        /// Получает группу моделей данных для управления моделированием распределения статистик.
        /// </summary>
        public static ControlData StatisticDistribution
        {
            get
            {
                lock (LockObject)
                {
                    // The first access creates the statistic distribution group under the shared
                    // lock.
                    if (!DataCollection.ContainsKey("Statistic Distribution"))
                    {
                        // The access key S is the same KeyTip set on the Sample group.
                        var data = new GroupData(Resources.StatisticDistribution) { KeyTip = "S" };
                        DataCollection["Statistic Distribution"] = data;
                    }
                    return DataCollection["Statistic Distribution"];
                }
            }
        }

        /// <summary>
        /// Получает модель данных для управления моделированием распределения статистик без ковариат.
        /// </summary>
        public static ControlData StatisticDistributionWithoutCovariate
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Statistic Distribution Without Covariate"))
                    {
                        // The WithoutCovariate label is shared with the two other covariate-free
                        // buttons; the G.png image sets this one apart.
                        var data = new ButtonData
                        {
                            Label = Resources.WithoutCovariate,
                            LargeImage = new Uri("pack://application:,,,/Images/G.png"),
                            ToolTipTitle = Resources.ModellingStatisticDistributionToolTip,
                        };
                        // Calls ModellingStatisticDistribution on the main window at the time of
                        // execution.
                        Action action = () =>
                            {
                                var mainWindow = CommonData.MainWindow;
                                if (mainWindow != null)
                                    mainWindow.ModellingStatisticDistribution();
                            };
                        data.Command = new DelegateCommand(action, CommonData.DefaultCanExecute);
                        DataCollection["Statistic Distribution Without Covariate"] = data;
                    }
                    return DataCollection["Statistic Distribution Without Covariate"];
                }
            }
        }

        /// <summary>
        /// Получает модель данных для управления моделированием распределения статистик с ковариатами.
        /// </summary>
        public static ControlData StatisticDistributionWithCovariate
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Statistic Distribution With Covariate"))
                    {
                        // Built like the other covariate buttons, but with its own image and
                        // tooltip.
                        var data = new ButtonData
                        {
                            Label = Resources.WithCovariate,
                            LargeImage = new Uri("pack://application:,,,/Images/G_cov.png"),
                            ToolTipTitle = Resources.ModellingStatisticDistributionWithCovariateToolTip,
                        };
                        // Calls ModellingStatisticDistributionWithCovariate on the main window
                        // when clicked, and does nothing if MainWindow is null.
                        Action action = () =>
                            {
                                var mainWindow = CommonData.MainWindow;
                                if (mainWindow != null)
                                    mainWindow.ModellingStatisticDistributionWithCovariate();
                            };
                        data.Command = new DelegateCommand(action, CommonData.DefaultCanExecute);
                        DataCollection["Statistic Distribution With Covariate"] = data;
                    }
                    return DataCollection["Statistic Distribution With Covariate"];
                }
            }
        }

        /// <summary>
        /// Получает модель данных для управления моделированием распределения статистики однородности.
        /// </summary>
        public static ControlData HomogeneityDistribution
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Homogeneity Distribution"))
                    {
                        // The only button with its own label resource and no with/without
                        // covariate partner; it has no matching group property in this class.
                        var data = new ButtonData
                        {
                            Label = Resources.ModellingHomogeneityDistributionLabel,
                            LargeImage = new Uri("pack://application:,,,/Images/GG.png"),
                            ToolTipTitle = Resources.ModellingHomogeneityDistributionToolTip,
                        };
                        // Calls ModellingHomogeneityDistribution on the main window when clicked,
                        // following the same null check as the other commands.
                        Action action = () =>
                            {
                                var mainWindow = CommonData.MainWindow;
                                if (mainWindow != null)
                                    mainWindow.ModellingHomogeneityDistribution();
                            };
                        data.Command = new DelegateCommand(action, CommonData.DefaultCanExecute);
                        DataCollection["Homogeneity Distribution"] = data;
                    }
                    // Returns the single cached homogeneity button on this and every later call.
                    return DataCollection["Homogeneity Distribution"];
                }
            }
        }
    }
}
