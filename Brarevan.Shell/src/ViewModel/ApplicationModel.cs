/*
 * Builds ribbon and menu entries (buttons, split menus and menu items with labels, icons, tooltips
 * and commands) on first request and hands out the same instance afterwards. Every property getter
 * follows one pattern: under a single shared lock it checks a string-keyed dictionary, creates and
 * stores the entry if its key is absent, and returns the stored one. Commands mostly forward to
 * Commands, Project.Instance or CommonData, and look up the current main window, project or active
 * control only when they run. Because all entries sit in one dictionary, each getter's key must
 * stay distinct from every other getter's key.
 */
using System.Collections.Generic;
using System.Windows.Input;
using AvalonDock;
using Brarevan.Shell.Properties;
using Brarevan.Shell.ViewModel.Ribbon;

namespace Brarevan.Shell.ViewModel
{
    /// <summary>
    /// アプリケーションモデル
    /// </summary>
    public static class ApplicationModel
    {
        /// <summary>
        /// 共通オブジェクト
        /// </summary>
        private static readonly object LockObject = new object();

        /// <summary>
        /// データリスト
        /// </summary>
        private static readonly Dictionary<string, ControlData> DataCollection = new Dictionary<string, ControlData>();

        #region ヘルプ

        /// <summary>
        /// ヘルプ
        /// </summary>
        public static ControlData Help
        {
            // Repeated calls return the one ButtonData created here, so every place that binds to
            // Help shares its command and any state later set on it.
            get
            {
                // The single lock shared by all getters makes the check-and-insert below atomic,
                // since Dictionary is not safe for concurrent writes; without it, two threads
                // could each build an item and one would overwrite the other.
                lock (LockObject)
                {
                    // The key literal is written three times, in the test, the store and the
                    // lookup. If the test's spelling drifted, a new item would be built on every
                    // call. If the lookup's spelling drifted, it would throw KeyNotFoundException.
                    if (!DataCollection.ContainsKey("Help"))
                    {
                        // Help has a tooltip title but no Label, and uses a 16x16 image; its
                        // command opens the tips dialog through Commands.ShowTipsDialog.
                        var item = new ButtonData
                        {
                            SmallImage = new System.Uri("pack://application:,,,/Images/Help_16x16.png"),
                            ToolTipTitle = Resources.About,
                            Command = new DelegateCommand(() => Commands.ShowTipsDialog(), CommonData.DefaultCanExecute),
                        };
                        // Indexer assignment rather than Add; the ContainsKey test above already
                        // ensures the key is absent at this point.
                        DataCollection["Help"] = item;
                    }

                    // On later calls this returns the instance stored on the first one; nothing in
                    // this class ever removes or replaces a stored entry.
                    return DataCollection["Help"];
                }
            }
        }
        #endregion

        #region 新規作成

        /// <summary>
        /// 新規作成
        /// </summary>
        public static ControlData New
        {
            // New is a split menu entry with only a label and an image; it sets no Command of its
            // own.
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("New"))
                    {
                        var item = new SplitMenuItemData
                        {
                            Label = Resources.New,
                            SmallImage = new System.Uri("pack://application:,,,/Images/New_32x32.png"),
                        };
                        DataCollection["New"] = item;
                    }

                    return DataCollection["New"];
                }
            }
        }

        #region 新規作成プロジェクト

        /// <summary>
        /// 新規作成プロジェクト
        /// </summary>
        public static ControlData NewProject
        {
            // The key "New Project" contains a space while the property name does not, so keys
            // cannot be derived from property names.
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("New Project"))
                    {
                        // Its command closes the current Project.Instance, the same call that
                        // CloseProject makes.
                        var item = new MenuItemData
                        {
                            Label = Resources.Project,
                            SmallImage = new System.Uri("pack://application:,,,/Images/NewProject_32x32.png"),
                            ToolTipTitle = Resources.NewProjectToolTip,
                            Command = new DelegateCommand(() => Project.Instance.Close(), CommonData.DefaultCanExecute),
                        };
                        DataCollection["New Project"] = item;
                    }

                    return DataCollection["New Project"];
                }
            }
        }
        #endregion

        #region 新規作成サンプル

        /// <summary>
        /// 新規作成サンプル
        /// </summary>
        public static ControlData NewSample
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("New Sample"))
                    {
                        // The command always passes SampleType.Unknown to Commands.CreateSample,
                        // so this entry selects no specific sample type itself.
                        var item = new MenuItemData
                        {
                            Label = Resources.Sample,
                            SmallImage = new System.Uri("pack://application:,,,/Images/NewSample_32x32.png"),
                            ToolTipTitle = Resources.NewSampleToolTip,
                            Command = new DelegateCommand(() => Commands.CreateSample(SampleType.Unknown), CommonData.DefaultCanExecute),
                        };
                        DataCollection["New Sample"] = item;
                    }

                    return DataCollection["New Sample"];
                }
            }
        }
        #endregion

        #region 新規作成実験プラン

        /// <summary>
        /// 新規作成実験プラン
        /// </summary>
        public static ControlData NewPlan
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("New Plan"))
                    {
                        var item = new MenuItemData
                        {
                            Label = Resources.PlanExperiment,
                            SmallImage = new System.Uri("pack://application:,,,/Images/NewPlan_32x32.png"),
                            ToolTipTitle = Resources.NewPlanExperimentToolTip,
                        };
                        DataCollection["New Plan"] = item;
                    }

                    return DataCollection["New Plan"];
                }
            }
        }
        #endregion

        #region 新規作成分布

        /// <summary>
        /// 新規作成分布
        /// </summary>
        public static ControlData NewDistribution
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("New Distribution"))
                    {
                        // The lambda reads Project.Instance.OtherItems each time the command runs,
                        // not when the item is built, so it follows whichever project is current
                        // at that moment.
                        var item = new MenuItemData
                        {
                            Label = Resources.Distribution,
                            SmallImage = new System.Uri("pack://application:,,,/Images/NewDistribution_32x32.png"),
                            ToolTipTitle = Resources.NewDistributionToolTip,
                            Command = new DelegateCommand(() => Commands.CreateDistribution(Project.Instance.OtherItems),
                                CommonData.DefaultCanExecute),
                        };
                        DataCollection["New Distribution"] = item;
                    }

                    return DataCollection["New Distribution"];
                }
            }
        }
        #endregion

        #region 新規作成モデル

        /// <summary>
        /// 新規作成モデル
        /// </summary>
        public static ControlData NewModel
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("New Model"))
                    {
                        // Unlike the distribution entry, this command hands nothing from the
                        // project to Commands.CreateModel.
                        var item = new MenuItemData
                        {
                            Label = Resources.Model,
                            SmallImage = new System.Uri("pack://application:,,,/Images/NewModel_32x32.png"),
                            ToolTipTitle = Resources.NewModelToolTip,
                            Command = new DelegateCommand(() => Commands.CreateModel(), CommonData.DefaultCanExecute),
                        };
                        DataCollection["New Model"] = item;
                    }

                    return DataCollection["New Model"];
                }
            }
        }
        #endregion

        #endregion

        #region 開く

        /// <summary>
        /// 開く
        /// </summary>
        public static ControlData Open
        {
            get
            {
                lock (LockObject)
                {
                    // Like New, this split entry carries only a label and an image and no Command.
                    if (!DataCollection.ContainsKey("Open"))
                    {
                        var item = new SplitMenuItemData
                        {
                            Label = Resources.Open,
                            SmallImage = new System.Uri("pack://application:,,,/Images/Open_32x32.png"),
                        };
                        DataCollection["Open"] = item;
                    }

                    return DataCollection["Open"];
                }
            }
        }

        #region プロジェクトを開く

        /// <summary>
        /// プロジェクトを開く
        /// </summary>
        public static ControlData OpenProject
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Open Project"))
                    {
                        // Reuses the NewProject image; the command runs Project.Instance.Open with
                        // no window type, unlike the sample, distribution and model Open entries.
                        var item = new MenuItemData
                        {
                            Label = Resources.Project,
                            SmallImage = new System.Uri("pack://application:,,,/Images/NewProject_32x32.png"),
                            ToolTipTitle = Resources.OpenProjectToolTip,
                            Command = new DelegateCommand(() => Project.Instance.Open(), CommonData.DefaultCanExecute),
                        };
                        DataCollection["Open Project"] = item;
                    }

                    return DataCollection["Open Project"];
                }
            }
        }
        #endregion

        #region サンプルを開く

        /// <summary>
        /// サンプルを開く
        /// </summary>
        public static ControlData OpenSample
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Open Sample"))
                    {
                        // The sample, distribution and model Open entries all pass
                        // WindowType.Dockable to their Commands method.
                        var item = new MenuItemData
                        {
                            Label = Resources.Sample,
                            SmallImage = new System.Uri("pack://application:,,,/Images/NewSample_32x32.png"),
                            ToolTipTitle = Resources.OpenSampleToolTip,
                            Command = new DelegateCommand(() => Commands.OpenSample(WindowType.Dockable),
                                CommonData.DefaultCanExecute),
                        };
                        DataCollection["Open Sample"] = item;
                    }

                    return DataCollection["Open Sample"];
                }
            }
        }
        #endregion

        #region 実験プランを開く

        /// <summary>
        /// 実験プランを開く
        /// </summary>
        public static ControlData OpenPlan
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Open Plan"))
                    {
                        var item = new MenuItemData
                        {
                            Label = Resources.PlanExperiment,
                            SmallImage = new System.Uri("pack://application:,,,/Images/NewPlan_32x32.png"),
                            ToolTipTitle = Resources.OpenPlanExperimentToolTip,
                        };
                        DataCollection["Open Plan"] = item;
                    }

                    return DataCollection["Open Plan"];
                }
            }
        }
        #endregion

        #region 分布を開く

        /// <summary>
        /// 分布を開く
        /// </summary>
        public static ControlData OpenDistribution
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Open Distribution"))
                    {
                        // As with NewDistribution, OtherItems is fetched from Project.Instance
                        // when the command executes, then passed along with the Dockable window
                        // type.
                        var item = new MenuItemData
                        {
                            Label = Resources.Distribution,
                            SmallImage = new System.Uri("pack://application:,,,/Images/NewDistribution_32x32.png"),
                            ToolTipTitle = Resources.OpenDistributionToolTip,
                            Command = new DelegateCommand(() => Commands.OpenDistribution(Project.Instance.OtherItems, WindowType.Dockable),
                                CommonData.DefaultCanExecute),
                        };
                        DataCollection["Open Distribution"] = item;
                    }

                    return DataCollection["Open Distribution"];
                }
            }
        }
        #endregion

        #region モデルを開く

        /// <summary>
        /// モデルを開く
        /// </summary>
        public static ControlData OpenModel
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Open Model"))
                    {
                        var item = new MenuItemData
                        {
                            Label = Resources.Model,
                            SmallImage = new System.Uri("pack://application:,,,/Images/NewModel_32x32.png"),
                            ToolTipTitle = Resources.OpenModelToolTip,
                            Command = new DelegateCommand(() => Commands.OpenModel(null, WindowType.Dockable),
                                CommonData.DefaultCanExecute),
                        };
                        DataCollection["Open Model"] = item;
                    }

                    return DataCollection["Open Model"];
                }
            }
        }
        #endregion

        #endregion

        #region ウィザード

        /// <summary>
        /// ウィザード
        /// </summary>
        public static ControlData Wizard
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Wizard"))
                    {
                        // Sets SmallImage and LargeImage to the same 32x32 file, and is the only
                        // entry here that sets a LargeImage.
                        var item = new MenuItemData
                        {
                            Label = Resources.Wizard,
                            SmallImage = new System.Uri("pack://application:,,,/Images/Wizard_32x32.png"),
                            LargeImage = new System.Uri("pack://application:,,,/Images/Wizard_32x32.png"),
                            ToolTipTitle = Resources.WizardToolTip,
                            Command =
                                new DelegateCommand(
                                    () =>
                                    {
                                        // CommonData.MainWindow is read when the command runs; if
                                        // it is null the command returns without doing anything,
                                        // while CanExecute stays CommonData.DefaultCanExecute.
                                        var mainWindow = CommonData.MainWindow;
                                        if (mainWindow != null)
                                        {
                                            mainWindow.ShowWizard();
                                        }
                                    }, CommonData.DefaultCanExecute),
                        };
                        // The command lambda captures no locals of the getter, only static
                        // members, so the cached item stays usable for as long as the dictionary
                        // holds it.
                        DataCollection["Wizard"] = item;
                    }

                    return DataCollection["Wizard"];
                }
            }
        }
        #endregion

        #region 上書き保存

        /// <summary>
        /// 上書き保存
        /// </summary>
        public static ControlData Save
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Save"))
                    {
                        var item = new MenuItemData
                        {
                            Label = Resources.Save,
                            SmallImage = new System.Uri("pack://application:,,,/Images/Save_32x32.png"),
                            ToolTipTitle = Resources.SaveToolTip,
                            Command =
                                new DelegateCommand(
                                    () =>
                                    {
                                        // Execute re-fetches and null-checks the current
                                        // WindowControl itself instead of relying on the
                                        // CanExecute result, so it does nothing when no such
                                        // control is active.
                                        var control = CommonData.CurrentControl<WindowControl>();
                                        if (control != null)
                                        {
                                            control.Save();
                                        }
                                    }, () =>
                                    {
                                        // Enabled only when a WindowControl is current and reports
                                        // CanSave; the short-circuit && keeps CanSave from being
                                        // read on null.
                                        var control = CommonData.CurrentControl<WindowControl>();
                                        return (control != null) && control.CanSave;
                                    }),
                        };
                        DataCollection["Save"] = item;
                    }

                    return DataCollection["Save"];
                }
            }
        }
        #endregion

        #region 名前を付けて保存

        /// <summary>
        /// 名前を付けて保存
        /// </summary>
        public static ControlData SaveAs
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Save As"))
                    {
                        var item = new MenuItemData
                        {
                            Label = Resources.SaveAs,
                            SmallImage = new System.Uri("pack://application:,,,/Images/SaveAs_32x32.png"),
                            ToolTipTitle = Resources.SaveToolTip,
                            Command =
                                new DelegateCommand(
                                    () =>
                                    {
                                        var control = CommonData.CurrentControl<WindowControl>();
                                        if (control != null)
                                        {
                                            control.SaveAs();
                                        }
                                    }, () =>
                                    {
                                        // Same gate as Save, so both entries are enabled or
                                        // disabled together; only the action differs, calling
                                        // SaveAs on the current WindowControl.
                                        var control = CommonData.CurrentControl<WindowControl>();
                                        return (control != null) && control.CanSave;
                                    }),
                        };
                        DataCollection["Save As"] = item;
                    }

                    return DataCollection["Save As"];
                }
            }
        }
        #endregion

        #region プロジェクトを保存

        /// <summary>
        /// プロジェクトを保存
        /// </summary>
        public static ControlData SaveProject
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Save Project"))
                    {
                        // Saves the whole Project.Instance regardless of which control is active;
                        // enablement uses the default check rather than a per-control one.
                        var item = new MenuItemData
                        {
                            Label = Resources.SaveProject,
                            SmallImage = new System.Uri("pack://application:,,,/Images/SaveAll_32x32.png"),
                            ToolTipTitle = Resources.SaveProjectToolTip,
                            Command = new DelegateCommand(() => Project.Instance.Save(), CommonData.DefaultCanExecute),
                        };
                        DataCollection["Save Project"] = item;
                    }

                    return DataCollection["Save Project"];
                }
            }
        }
        #endregion

        #region 印刷

        /// <summary>
        /// 印刷
        /// </summary>
        public static ControlData Print
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Print"))
                    {
                        // Enablement comes from CommonData.CanExecute<GraphControl>, passed as a
                        // method group; the action looks up the current GraphControl only when run
                        // and calls its Print.
                        var item = new MenuItemData
                        {
                            Label = Resources.Print,
                            SmallImage = new System.Uri("pack://application:,,,/Images/Print_32x32.png"),
                            ToolTipTitle = Resources.PrintToolTip,
                            Command = new DelegateCommand(() => CommonData.CurrentControl<Controls.GraphControl>().Print(), CommonData.CanExecute<Controls.GraphControl>),
                        };
                        DataCollection["Print"] = item;
                    }

                    return DataCollection["Print"];
                }
            }
        }
        #endregion

        #region 閉じる

        /// <summary>
        /// 閉じる
        /// </summary>
        public static ControlData Close
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Close"))
                    {
                        var item = new MenuItemData
                        {
                            Label = Resources.Close,
                            SmallImage = new System.Uri("pack://application:,,,/Images/Close_32x32.png"),
                            ToolTipTitle = Resources.CloseToolTip,
                        };
                        // Targets the current AvalonDock DocumentContent, null-checked at run
                        // time, and is enabled through CommonData.CanExecute<DocumentContent>. The
                        // command is set after the initializer but before the item is stored, so
                        // no caller ever receives the item without it.
                        item.Command = new DelegateCommand(() => { var content = CommonData.CurrentControl<DocumentContent>(); if (content != null) { content.Close(); } }, CommonData.CanExecute<DocumentContent>);
                        DataCollection["Close"] = item;
                    }

                    return DataCollection["Close"];
                }
            }
        }
        #endregion

        #region プロジェクトを閉じる

        /// <summary>
        /// プロジェクトを閉じる
        /// </summary>
        public static ControlData CloseProject
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Close Project"))
                    {
                        // Has no ToolTipTitle, unlike every other MenuItemData in this class.
                        var item = new MenuItemData
                        {
                            Label = Resources.CloseProject,
                            SmallImage = new System.Uri("pack://application:,,,/Images/CloseProject_32x32.png"),
                            Command = new DelegateCommand(() => Project.Instance.Close(), CommonData.DefaultCanExecute),
                        };
                        DataCollection["Close Project"] = item;
                    }

                    return DataCollection["Close Project"];
                }
            }
        }
        #endregion

        #region 設定

        /// <summary>
        /// 設定
        /// </summary>
        public static ControlData Settings
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Settings"))
                    {
                        // A ButtonData with a 16x16 image; like Exit it has a Label and no tooltip
                        // title, the reverse of Help.
                        var item = new ButtonData
                        {
                            Label = Resources.Settings,
                            SmallImage = new System.Uri("pack://application:,,,/Images/Settings_16x16.png"),
                            Command =
                                new DelegateCommand(
                                    () =>
                                    {
                                        // As in Wizard, the main window is looked up at click time
                                        // and the click is ignored if there is none.
                                        var mainWindow = CommonData.MainWindow;
                                        if (mainWindow != null)
                                        {
                                            mainWindow.Settings();
                                        }
                                    }, CommonData.DefaultCanExecute),
                        };
                        DataCollection["Settings"] = item;
                    }

                    return DataCollection["Settings"];
                }
            }
        }
        #endregion

        #region 終了

        /// <summary>
        /// 終了
        /// </summary>
        public static ControlData Exit
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Exit"))
                    {
                        // Uses WPF's routed ApplicationCommands.Close instead of a
                        // DelegateCommand, so it is enabled and acts only where a CommandBinding
                        // for that command is found along the route from the command target.
                        var item = new ButtonData
                        {
                            Label = Resources.Exit,
                            SmallImage = new System.Uri("pack://application:,,,/Images/Exit_16x16.png"),
                            Command = ApplicationCommands.Close,
                        };
                        // The entry is cached like the rest, though the routed command it holds is
                        // itself a single static instance shared application-wide.
                        DataCollection["Exit"] = item;
                    }

                    return DataCollection["Exit"];
                }
            }
        }
        #endregion
    }
}
