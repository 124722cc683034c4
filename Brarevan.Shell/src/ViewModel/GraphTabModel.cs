/*
 * Builds the data objects behind the graph ribbon tab on demand and keeps each one in a static
 * dictionary for reuse. Each getter takes the shared lock and returns the cached entry if its key
 * is present. Otherwise it builds the control, attaches a command and, at run time, subscribes a
 * handler to the main window's docking manager before storing the control. Commands look up the
 * active GraphControl when they run and pass the user's value to it. The handlers copy that
 * graph's settings back into the control whenever the active document changes. At run time the
 * first read of any syncing control needs CommonData.MainWindow and its DockingManager to exist,
 * because both are dereferenced while the control is built.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

using AvalonDock;

using Brarevan.Shell.Controls;
using Brarevan.Shell.Properties;
using Brarevan.Shell.ViewModel.Ribbon;

namespace Brarevan.Shell.ViewModel
{
    /// <summary>
    /// Static view-model for the graph ribbon tab. Every property lazily creates one ControlData
    /// instance, caches it for the life of the process, and hands the same instance to every
    /// caller. Controls that show per-graph state subscribe once to the docking manager's
    /// ActiveContentChanged and copy the newly active graph's values into themselves. When the
    /// newly active content is not a GraphControl, they keep the values of the last graph shown.
    /// </summary>
    public static class GraphTabModel
    {
        /// <summary>
        /// Created on first read and then reused. The entry is stored as object and cast back with
        /// "as", so anything else stored under "Graph" would make this return null rather than
        /// throw.
        /// </summary>
        public static TabData GraphTab
        {
            // Uses the same lock as every control getter, so building the tab object and building
            // a ribbon control cannot overlap across threads.
            get
            {
                lock (LockObject)
                {
                    // Looks in MiscData, not DataCollection, because TabData is kept there as
                    // object. A second read finds the key and goes straight to the return.
                    if (!MiscData.ContainsKey("Graph"))
                    {
                        // The TabData is created with no properties set in this getter.
                        var tabData = new TabData();
                        MiscData["Graph"] = tabData;
                    }
                    // The indexer cannot miss here, because the key either existed already or was
                    // added just above. GraphTab is the only member that touches MiscData, and it
                    // does so only while holding the lock.
                    return MiscData["Graph"] as TabData;
                }
            }
        }
        /// <summary>
        /// Header of the general-settings group. It is returned typed as ControlData, so a caller
        /// that needs GroupData members has to cast the result.
        /// </summary>
        public static ControlData General
        {
            get
            {
                lock (LockObject)
                {
                    // The first read builds and stores the group. Every later read skips to the
                    // return and gets the same object.
                    if (!DataCollection.ContainsKey("General"))
                    {
                        // Group headers carry no per-graph state, so they need no event wiring and
                        // are only created and cached.
                        var groupData = new GroupData(Resources.General)
                        {
                            LargeImage = new Uri("pack://application:,,,/Images/Settings.png"),
                            KeyTip = "G"
                        };
                        // Stored before the lock is released, so the next caller finds the entry
                        // and does not build a second group.
                        DataCollection["General"] = groupData;
                    }
                    return DataCollection["General"];
                }
            }
        }
        /// <summary>
        /// Combo box that hosts the points-per-plot gallery. It has a label, tooltip and key tip
        /// but no command, so applying a chosen value depends entirely on the command of
        /// PointsNumberGallery.
        /// </summary>
        public static ControlData PointsNumber
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Points Number"))
                    {
                        // The combo box is only a shell. Its items and command live in the
                        // separate gallery entry cached under "Points Number Gallery".
                        var comboBoxData = new ComboBoxData
                        {
                            Label = Resources.PointsNumber,
                            ToolTipTitle = Resources.PointsNumberToolTip,
                            ToolTipDescription = Resources.PointsNumberDescription,
                            KeyTip = "P"
                        };
                        // Stored under its own key, apart from the gallery's key, so the shell and
                        // its gallery are cached and returned as two separate objects.
                        DataCollection["Points Number"] = comboBoxData;
                    }
                    return DataCollection["Points Number"];
                }
            }
        }
        /// <summary>
        /// Items and command for the points-number combo box. Picking a value changes the active
        /// graph. At run time a docking-manager handler highlights the count used by each newly
        /// active graph.
        /// </summary>
        public static ControlData PointsNumberGallery
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Points Number Gallery"))
                    {
                        // Uses a plain DelegateCommand, unlike the segment, column and font
                        // galleries, so this gallery has no preview or cancel-preview actions. The
                        // graph changes only when a value is actually executed.
                        var galleryData = new GalleryData<int?>
                        {
                            Command = new DelegateCommand<int?>(
                                parameter =>
                                {
                                    // Acts on whichever graph is active when the item is chosen,
                                    // not on the graph that was active when this gallery was
                                    // built. The null check covers the case where focus has moved
                                    // to another kind of document.
                                    var graphControl =
                                        CommonData.CurrentControl<GraphControl>();
                                    if (graphControl != null)
                                    {
                                        // The int? is passed on unchanged. How a null value would
                                        // be treated is left to ChangePointsNumber.
                                        graphControl.ChangePointsNumber(parameter);
                                    }
                                }, CanChange)
                        };

                        // One unlabelled category holds every count. With PointsNumbers as shown,
                        // that is eleven items running from 10 up to 1000.
                        var categoryData = new GalleryCategoryData<int?>();
                        // Each int is boxed into the int? item collection in array order, so the
                        // gallery lists the values in the same order as PointsNumbers.
                        foreach (int value in PointsNumbers)
                        {
                            // Reads the public PointsNumbers array only at the moment of first
                            // build. Editing the array afterwards does not change this gallery,
                            // because the int values were already copied into the item collection.
                            categoryData.GalleryItemDataCollection.Add(value);
                        }
                        // The category is attached only after it is filled, so the gallery exposes
                        // one category that already contains every count.
                        galleryData.CategoryDataCollection.Add(categoryData);

                        // The designer has no main window or docking manager to subscribe to, so
                        // this wiring runs only at run time. The gallery then simply has no
                        // selection in the designer.
                        if (!CommonData.IsInDesignMode)
                        {
                            // The docking manager is read once, here, and the handler below stays
                            // attached to that instance. If MainWindow or its DockingManager were
                            // null at this point, the first run-time read of this property would
                            // throw a NullReferenceException, and nothing would be cached.
                            var dockingManager = CommonData.MainWindow.DockingManager;
                            // Attached once, because the surrounding block runs only when the
                            // control is first created. The handler is never detached, so it runs
                            // on every change of active content for the rest of the process.
                            dockingManager.ActiveContentChanged += delegate
                            {
                                // Asks CommonData for the active graph instead of reading the
                                // event's arguments, so the handler uses whatever CurrentControl
                                // reports at the moment the event is raised.
                                var graphControl =
                                    CommonData.CurrentControl<GraphControl>();
                                if (graphControl != null)
                                {
                                    // Sets SelectedItem directly from the graph's current value. A
                                    // value that is not one of the PointsNumbers entries has no
                                    // matching gallery item to highlight.
                                    galleryData.SelectedItem =
                                        graphControl.GraphContainer.PointsNumber;
                                }
                            };
                        }

                        // Stored only once the command, items and handler are all in place, and
                        // still inside the lock, so no reader can get a half-built gallery.
                        DataCollection["Points Number Gallery"] = galleryData;
                    }
                    return DataCollection["Points Number Gallery"];
                }
            }
        }
        /// <summary>
        /// Toggle for the active graph's colour mode. Its command passes the toggle's bool? to the
        /// graph. At run time its checked state is refreshed from each newly active graph.
        /// </summary>
        public static ControlData ColorMode
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Color Mode"))
                    {
                        // Only a small image, tooltips and a key tip are set. The toggle has no
                        // Label.
                        var toggleButtonData = new ToggleButtonData
                        {
                            SmallImage = new Uri("pack://application:,,,/Images/ColorMode_16x16.png"),
                            ToolTipTitle = Resources.ColorModeToolTip,
                            ToolTipDescription = Resources.ColorModeDescription,
                            KeyTip = "С",
                            Command = new DelegateCommand<bool?>(
                                parameter =>
                                {
                                    var graphControl =
                                        CommonData.CurrentControl<GraphControl>();
                                    if (graphControl != null)
                                    {
                                        // The bool? parameter is passed through unchanged, so
                                        // ChangeColorMode alone decides what null, true and false
                                        // mean for the graph.
                                        graphControl.ChangeColorMode(parameter);
                                    }
                                }, CanChange)
                        };

                        // Same design-time guard as for the other controls. At run time the toggle
                        // follows the active graph's colour mode.
                        if (!CommonData.IsInDesignMode)
                        {
                            // Each control reads the docking manager on its own and attaches its
                            // own handler, so one change of active content runs a separate handler
                            // for every syncing control that has been read so far.
                            var dockingManager = CommonData.MainWindow.DockingManager;
                            // The closure holds this toggleButtonData, so the cached toggle is
                            // updated in place on every change of active content rather than being
                            // replaced.
                            dockingManager.ActiveContentChanged += delegate
                            {
                                var graphControl =
                                    CommonData.CurrentControl<GraphControl>();
                                if (graphControl != null)
                                {
                                    // Assigning IsChecked here only refreshes the toggle to match
                                    // the newly active graph. Whether this also runs the command
                                    // depends on ToggleButtonData, which decides if the graph's
                                    // setting is applied again.
                                    toggleButtonData.IsChecked =
                                        graphControl.GraphContainer.IsColorMode;
                                }
                            };
                        }

                        // Cached only after the handler is attached, so a second read cannot
                        // attach another handler to the same toggle.
                        DataCollection["Color Mode"] = toggleButtonData;
                    }
                    return DataCollection["Color Mode"];
                }
            }
        }
        /// <summary>
        /// Toggle for grid lines on the active graph. The command and the refresh follow the
        /// ColorMode pattern, using ChangeShowGrid and GraphContainer.ShowGrid.
        /// </summary>
        public static ControlData ShowGrid
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Show Grid"))
                    {
                        // The command is built inline and reaches a graph only through
                        // CurrentControl at the moment it executes, not at the moment the toggle
                        // is built.
                        var toggleButtonData = new ToggleButtonData
                        {
                            SmallImage = new Uri("pack://application:,,,/Images/Grid_16x16.png"),
                            ToolTipTitle = Resources.ShowGridToolTip,
                            ToolTipDescription = Resources.ShowGridDescription,
                            KeyTip = "R",
                            Command = new DelegateCommand<bool?>(
                                parameter =>
                                {
                                    var graphControl =
                                        CommonData.CurrentControl<GraphControl>();
                                    if (graphControl != null)
                                    {
                                        // Passes the toggle's bool? on unchanged.
                                        graphControl.ChangeShowGrid(parameter);
                                    }
                                }, CanChange)
                        };

                        // Skipped in the designer, so there the toggle never follows any graph and
                        // keeps its default checked state.
                        if (!CommonData.IsInDesignMode)
                        {
                            // The same main-window docking manager that the other controls
                            // subscribe to.
                            var dockingManager = CommonData.MainWindow.DockingManager;
                            // This handler is what keeps the cached toggle in line with
                            // GraphContainer.ShowGrid after each switch of document. Without it,
                            // the toggle would keep whatever state the user last clicked.
                            dockingManager.ActiveContentChanged += delegate
                            {
                                var graphControl =
                                    CommonData.CurrentControl<GraphControl>();
                                if (graphControl != null)
                                {
                                    // Copies the active graph's ShowGrid straight into IsChecked.
                                    // Nothing seeds the toggle when it is built, so a toggle first
                                    // read while a graph is already active shows its default until
                                    // the active content changes again.
                                    toggleButtonData.IsChecked =
                                        graphControl.GraphContainer.ShowGrid;
                                }
                            };
                        }

                        // Cached under "Show Grid". The ContainsKey test above must use the same
                        // text, or each read would build another toggle and attach another
                        // handler.
                        DataCollection["Show Grid"] = toggleButtonData;
                    }
                    return DataCollection["Show Grid"];
                }
            }
        }
        /// <summary>
        /// Toggle for automatic grid spacing on the active graph. It is wired like ShowGrid, but
        /// through ChangeAutoGrid and GraphContainer.AutoGrid.
        /// </summary>
        public static ControlData AutoGrid
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Auto Grid"))
                    {
                        // Built with a bool? command whose can-execute test is the shared
                        // CanChange, so the toggle is enabled only while a graph is the current
                        // control.
                        var toggleButtonData = new ToggleButtonData
                        {
                            SmallImage = new Uri("pack://application:,,,/Images/Wizard_16x16.png"),
                            ToolTipTitle = Resources.AutoGridToolTip,
                            ToolTipDescription = Resources.AutoGridDescription,
                            KeyTip = "A",
                            Command = new DelegateCommand<bool?>(
                                parameter =>
                                {
                                    var graphControl =
                                        CommonData.CurrentControl<GraphControl>();
                                    if (graphControl != null)
                                    {
                                        // Sends the bool? to ChangeAutoGrid as is. Any interaction
                                        // with the manual grid setting is up to the graph.
                                        graphControl.ChangeAutoGrid(parameter);
                                    }
                                }, CanChange)
                        };

                        // Nothing below runs in the designer, so there the toggle shows only its
                        // static data.
                        if (!CommonData.IsInDesignMode)
                        {
                            var dockingManager = CommonData.MainWindow.DockingManager;
                            // One subscription per toggle for the life of the process, because
                            // this block runs only on the first read.
                            dockingManager.ActiveContentChanged += delegate
                            {
                                var graphControl =
                                    CommonData.CurrentControl<GraphControl>();
                                if (graphControl != null)
                                {
                                    // Mirrors GraphContainer.AutoGrid whenever a graph becomes
                                    // active. Content that is not a graph leaves the last value
                                    // showing.
                                    toggleButtonData.IsChecked =
                                        graphControl.GraphContainer.AutoGrid;
                                }
                            };
                        }

                        // Stored last, after the command and the handler exist, and still under
                        // the lock.
                        DataCollection["Auto Grid"] = toggleButtonData;
                    }
                    return DataCollection["Auto Grid"];
                }
            }
        }
        /// <summary>
        /// Toggle for the legend of the active graph. It is wired like the other toggles, using
        /// ChangeShowLegend and GraphContainer.ShowLegend.
        /// </summary>
        public static ControlData ShowLegend
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Show Legend"))
                    {
                        // Carries a small legend image and tooltips but no Label, like the other
                        // toggles in the general group.
                        var toggleButtonData = new ToggleButtonData
                        {
                            SmallImage = new Uri("pack://application:,,,/Images/Legend_16x16.png"),
                            ToolTipTitle = Resources.ShowLegendToolTip,
                            ToolTipDescription = Resources.ShowLegendDescription,
                            KeyTip = "R",
                            Command = new DelegateCommand<bool?>(
                                parameter =>
                                {
                                    var graphControl =
                                        CommonData.CurrentControl<GraphControl>();
                                    if (graphControl != null)
                                    {
                                        // The bool? reaches ChangeShowLegend unchanged.
                                        graphControl.ChangeShowLegend(parameter);
                                    }
                                }, CanChange)
                        };

                        // At design time no handler is attached, so only the static properties
                        // above take effect.
                        if (!CommonData.IsInDesignMode)
                        {
                            var dockingManager = CommonData.MainWindow.DockingManager;
                            // Subscribes once. The closure holds toggleButtonData, so this handler
                            // keeps updating the cached toggle for the rest of the process.
                            dockingManager.ActiveContentChanged += delegate
                            {
                                var graphControl =
                                    CommonData.CurrentControl<GraphControl>();
                                if (graphControl != null)
                                {
                                    // Reads GraphContainer.ShowLegend every time the active
                                    // document switches to a graph and copies it into IsChecked.
                                    toggleButtonData.IsChecked =
                                        graphControl.GraphContainer.ShowLegend;
                                }
                            };
                        }

                        // Stored under "Show Legend", the same text used by the ContainsKey test
                        // and the return.
                        DataCollection["Show Legend"] = toggleButtonData;
                    }
                    return DataCollection["Show Legend"];
                }
            }
        }
        /// <summary>
        /// Header of the area group. Like every group header in this class, it carries no command
        /// and no handler.
        /// </summary>
        public static ControlData Area
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Area"))
                    {
                        // The GroupData takes its caption from Resources.Area through the
                        // constructor and gets its large image by property.
                        var groupData = new GroupData(Resources.Area)
                        {
                            LargeImage = new Uri("pack://application:,,,/Images/Area_32x32.png"),
                            KeyTip = ""
                        };
                        // Cached so every ribbon element that asks for the area group receives the
                        // same instance.
                        DataCollection["Area"] = groupData;
                    }
                    return DataCollection["Area"];
                }
            }
        }
        /// <summary>
        /// Button that asks the active graph to change its area. It passes no value, so it uses a
        /// parameterless DelegateCommand and the CommonData.CanExecute&lt;GraphControl&gt; test
        /// instead of CanChange.
        /// </summary>
        public static ControlData ChangeArea
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Change Area"))
                    {
                        // Sets a tooltip title but no tooltip description, unlike most of the
                        // other controls.
                        var buttonData = new ButtonData
                        {
                            Label = Resources.Сhange,
                            LargeImage = new Uri("pack://application:,,,/Images/ChangeArea_32x32.png"),
                            ToolTipTitle = Resources.ChangeAreaToolTip,
                            KeyTip = "",
                            Command = new DelegateCommand(
                                delegate
                                {
                                    // Resolved at click time, so the button always acts on the
                                    // graph that is current when it is pressed.
                                    var graphControl =
                                        CommonData.CurrentControl<GraphControl>();
                                    if (graphControl != null)
                                    {
                                        // A plain DelegateCommand with the shared
                                        // CommonData.CanExecute<GraphControl> test, so it is
                                        // enabled under the same rule as the parameterised
                                        // commands.
                                        graphControl.ChangeArea();
                                    }
                                }, CommonData.CanExecute<GraphControl>)
                        };

                        // No run-time handler is attached, because the button shows no per-graph
                        // state that would need refreshing.
                        DataCollection["Change Area"] = buttonData;
                    }
                    return DataCollection["Change Area"];
                }
            }
        }
        /// <summary>
        /// Text box for the active graph's area, with the value flowing both ways. Typed text goes
        /// through the command to ChangeTopBorder. The displayed value is written back by a
        /// formatter that is registered on the graph container each time a graph becomes active.
        /// </summary>
        public static ControlData TopBorder
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Top Border"))
                    {
                        // Text is not set here. At run time the box stays empty until a change of
                        // active content reaches a graph, and in the designer it stays empty.
                        var textBoxData = new TextBoxData
                        {
                            ToolTipTitle = Resources.TopBorderToolTip,
                            ToolTipDescription = Resources.TopBorderDescription,
                            KeyTip = "",
                            Command = new DelegateCommand<string>(
                                parameter =>
                                {
                                    // The graph is looked up when the command runs, so text typed
                                    // while one graph is active is applied to that graph.
                                    var graphControl =
                                        CommonData.CurrentControl<GraphControl>();
                                    if (graphControl != null)
                                    {
                                        // Text typed into the box reaches the graph through the
                                        // core library's parser. The string can be anything the
                                        // user typed, including empty text.
                                        graphControl.ChangeTopBorder(Brarevan.Core.Convert.ToDouble(parameter));
                                    }
                                }, CanChange)
                        };

                        // In the designer no formatter is made and nothing is registered, so only
                        // the command is wired there.
                        if (!CommonData.IsInDesignMode)
                        {
                            // One formatter per text box. It is created once and captured both by
                            // the registration below and by the immediate call, so the same
                            // delegate instance is passed to the container each time this graph
                            // becomes active.
                            Action<double> areaChange = value => textBoxData.Text = Brarevan.Core.Convert.ToString(value);

                            // Reads the docking manager inline rather than through a local, but
                            // subscribes exactly once in the same way as the other controls.
                            CommonData.MainWindow.DockingManager.ActiveContentChanged +=
                                delegate
                                {
                                    var graphControl =
                                        CommonData.CurrentControl<GraphControl>();
                                    if (graphControl != null)
                                    {
                                        // Subscribes the text box to further changes of this edge
                                        // on the graph's container, so zooming or panning in the
                                        // graph updates the text. The call repeats every time the
                                        // graph becomes active, and what a repeated registration
                                        // does depends on the container.
                                        graphControl.GraphContainer.RegisterBottomChange(areaChange);
                                        // Pushes the current value right away, because the
                                        // registration above reports only later changes and the
                                        // box would otherwise keep showing the previously active
                                        // graph's edge.
                                        areaChange(graphControl.GraphContainer.Area.Bottom);
                                    }
                                };
                        }

                        // Cached along with its captured formatter. That formatter stays
                        // referenced by this handler, and by every container it was registered
                        // with, for as long as those live.
                        DataCollection["Top Border"] = textBoxData;
                    }
                    return DataCollection["Top Border"];
                }
            }
        }
        /// <summary>
        /// Text box for the left edge of the active graph's area. Its command and display wiring
        /// match TopBorder, using ChangeLeftBorder, RegisterLeftChange and Area.Left.
        /// </summary>
        public static ControlData LeftBorder
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Left Border"))
                    {
                        // No Label is set, so the box is identified by its tooltip. Its Text
                        // starts unset.
                        var textBoxData = new TextBoxData
                        {
                            ToolTipTitle = Resources.LeftBorderToolTip,
                            ToolTipDescription = Resources.LeftBorderDescription,
                            KeyTip = "",
                            Command = new DelegateCommand<string>(
                                parameter =>
                                {
                                    // The current graph is resolved when the user commits text,
                                    // not when the box is built.
                                    var graphControl =
                                        CommonData.CurrentControl<GraphControl>();
                                    if (graphControl != null)
                                    {
                                        graphControl.ChangeLeftBorder(Brarevan.Core.Convert.ToDouble(parameter));
                                    }
                                }, CanChange)
                        };

                        // Design-time guard. Without it the designer would dereference a main
                        // window that does not exist there.
                        if (!CommonData.IsInDesignMode)
                        {
                            // Built once for this box and captured by the handler below, so every
                            // registration on any container receives this same delegate. It
                            // formats the number with Brarevan.Core.Convert.ToString and writes
                            // the result into the cached text box.
                            Action<double> areaChange = value => textBoxData.Text = Brarevan.Core.Convert.ToString(value);

                            // Subscribed once for the process, so the register-then-seed pair
                            // below runs on every change of active content that lands on a graph.
                            CommonData.MainWindow.DockingManager.ActiveContentChanged +=
                                delegate
                                {
                                    // Whenever the active content is not a graph, nothing is
                                    // registered and the box keeps the previous graph's text.
                                    var graphControl =
                                        CommonData.CurrentControl<GraphControl>();
                                    if (graphControl != null)
                                    {
                                        // Registered first and then seeded with the current Left
                                        // value, so the box is correct both now and after later
                                        // changes to the area.
                                        graphControl.GraphContainer.RegisterLeftChange(areaChange);
                                        areaChange(graphControl.GraphContainer.Area.Left);
                                    }
                                };
                        }

                        // Stored under "Left Border" once the formatter and the handler are wired.
                        DataCollection["Left Border"] = textBoxData;
                    }
                    return DataCollection["Left Border"];
                }
            }
        }
        /// <summary>
        /// Text box for the right edge of the active graph's area. It is wired like LeftBorder,
        /// using ChangeRightBorder, RegisterRightChange and Area.Right.
        /// </summary>
        public static ControlData RightBorder
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Right Border"))
                    {
                        // Starts without Text. The first run-time value arrives from the handler
                        // below.
                        var textBoxData = new TextBoxData
                        {
                            ToolTipTitle = Resources.RightBorderToolTip,
                            ToolTipDescription = Resources.RightBorderDescription,
                            KeyTip = "",
                            Command = new DelegateCommand<string>(
                                parameter =>
                                {
                                    var graphControl =
                                        CommonData.CurrentControl<GraphControl>();
                                    if (graphControl != null)
                                    {
                                        graphControl.ChangeRightBorder(Brarevan.Core.Convert.ToDouble(parameter));
                                    }
                                }, CanChange)
                        };

                        if (!CommonData.IsInDesignMode)
                        {
                            // Its own formatter instance, distinct from the other border boxes'
                            // formatters, bound to this box's textBoxData.
                            Action<double> areaChange = value => textBoxData.Text = Brarevan.Core.Convert.ToString(value);

                            // Attached once, when the box is first built, and never removed.
                            CommonData.MainWindow.DockingManager.ActiveContentChanged +=
                                delegate
                                {
                                    var graphControl =
                                        CommonData.CurrentControl<GraphControl>();
                                    if (graphControl != null)
                                    {
                                        // Same two steps as the other border boxes: subscribe for
                                        // later changes of the right edge, then show the present
                                        // one.
                                        graphControl.GraphContainer.RegisterRightChange(areaChange);
                                        areaChange(graphControl.GraphContainer.Area.Right);
                                    }
                                };
                        }

                        // Cached under "Right Border" with its formatter and handler in place.
                        DataCollection["Right Border"] = textBoxData;
                    }
                    return DataCollection["Right Border"];
                }
            }
        }
        /// <summary>
        /// Text box for the bottom border. Typed text goes to ChangeBottomBorder, while the
        /// displayed value follows the container calls made in the handler below.
        /// </summary>
        public static ControlData BottomBorder
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Bottom Border"))
                    {
                        // Same shape as the other border boxes: tooltips, an empty key tip, and a
                        // string command guarded by CanChange.
                        var textBoxData = new TextBoxData
                        {
                            ToolTipTitle = Resources.BottomBorderToolTip,
                            ToolTipDescription = Resources.BottomBorderDescription,
                            KeyTip = "",
                            Command = new DelegateCommand<string>(
                                parameter =>
                                {
                                    var graphControl =
                                        CommonData.CurrentControl<GraphControl>();
                                    if (graphControl != null)
                                    {
                                        graphControl.ChangeBottomBorder(Brarevan.Core.Convert.ToDouble(parameter));
                                    }
                                }, CanChange)
                        };

                        // At design time the box gets no formatter and no registration.
                        if (!CommonData.IsInDesignMode)
                        {
                            // A fresh formatter per box, captured by this box's handler only.
                            Action<double> areaChange = value => textBoxData.Text = Brarevan.Core.Convert.ToString(value);

                            // One subscription for the life of the process, because this code runs
                            // only while the box is first built.
                            CommonData.MainWindow.DockingManager.ActiveContentChanged +=
                                delegate
                                {
                                    var graphControl =
                                        CommonData.CurrentControl<GraphControl>();
                                    if (graphControl != null)
                                    {
                                        // This box is bound through RegisterTopChange and
                                        // Area.Top. Changing either of the two calls means
                                        // changing the other as well, or the box will show one
                                        // edge and follow another.
                                        graphControl.GraphContainer.RegisterTopChange(areaChange);
                                        // Seeds the box with the current value, so it does not
                                        // wait for the next change of the area.
                                        areaChange(graphControl.GraphContainer.Area.Top);
                                    }
                                };
                        }

                        // Stored with its formatter and handler under "Bottom Border".
                        DataCollection["Bottom Border"] = textBoxData;
                    }
                    return DataCollection["Bottom Border"];
                }
            }
        }
        /// <summary>
        /// Button that asks the active graph to find its own area. No KeyTip is set here, unlike
        /// the Change Area button.
        /// </summary>
        public static ControlData FindArea
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Find Area"))
                    {
                        // Plain click command. There is no value to pass, so it uses
                        // CommonData.CanExecute<GraphControl> for enabling.
                        var buttonData = new ButtonData
                        {
                            Label = Resources.FindArea,
                            LargeImage = new Uri("pack://application:,,,/Images/FindArea_32x32.png"),
                            ToolTipTitle = Resources.FindAreaToolTip,
                            Command = new DelegateCommand(
                                delegate
                                {
                                    // Looked up when clicked. If focus has already moved to
                                    // another kind of document, the click does nothing.
                                    var graphControl =
                                        CommonData.CurrentControl<GraphControl>();
                                    if (graphControl != null)
                                    {
                                        // Leaves the choice of area to the graph control. The
                                        // ribbon only forwards the click to whichever graph is
                                        // active at that moment.
                                        graphControl.FindArea();
                                    }
                                }, CommonData.CanExecute<GraphControl>)
                        };

                        // No handler is attached, because the button holds no per-graph state.
                        DataCollection["Find Area"] = buttonData;
                    }
                    return DataCollection["Find Area"];
                }
            }
        }
        /// <summary>
        /// Button that prints the active graph. Its enabled state follows the shared
        /// CommonData.CanExecute&lt;GraphControl&gt; test.
        /// </summary>
        public static ControlData Print
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Print"))
                    {
                        // Large image and tooltip title only. It has no tooltip description and no
                        // key tip.
                        var buttonData = new ButtonData
                        {
                            Label = Resources.Print,
                            LargeImage = new Uri("pack://application:,,,/Images/Print_32x32.png"),
                            ToolTipTitle = Resources.PrintToolTip,
                            Command = new DelegateCommand(
                                delegate
                                {
                                    var graphControl =
                                        CommonData.CurrentControl<GraphControl>();
                                    if (graphControl != null)
                                    {
                                        // Prints whatever graph is active when the button is
                                        // clicked.
                                        graphControl.Print();
                                    }
                                }, CommonData.CanExecute<GraphControl>)
                        };

                        // Cached like every other control, so all ribbon parts bound to Print
                        // share one command instance.
                        DataCollection["Print"] = buttonData;
                    }
                    return DataCollection["Print"];
                }
            }
        }
        /// <summary>
        /// Header of the axes group. It is created and cached, with no command and no handler.
        /// </summary>
        public static ControlData Axes
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Axes"))
                    {
                        // Caption from Resources.Axes, large axes image, key tip "A".
                        var groupData = new GroupData(Resources.Axes)
                        {
                            LargeImage = new Uri("pack://application:,,,/Images/Axes_32x32.png"),
                            KeyTip = "A"
                        };
                        // Cached under "Axes", a key distinct from the "Axes Font Family" and
                        // "Axes Font Size" keys used later.
                        DataCollection["Axes"] = groupData;
                    }
                    return DataCollection["Axes"];
                }
            }
        }
        /// <summary>
        /// Combo box that hosts the X-axis segment gallery.
        /// </summary>
        public static ControlData SegmentX
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Segment X"))
                    {
                        // Shell combo box for the X divisions. Its choices and the command that
                        // applies them come from SegmentXGallery.
                        var comboBoxData = new ComboBoxData
                        {
                            Label = Resources.AxisX,
                            ToolTipTitle = Resources.SegmentXToolTip,
                            ToolTipDescription = Resources.SegmentDescription,
                            KeyTip = "X"
                        };
                        // Cached apart from SegmentXGallery, so the shell and its gallery are two
                        // separate objects that callers must pair.
                        DataCollection["Segment X"] = comboBoxData;
                    }
                    return DataCollection["Segment X"];
                }
            }
        }
        /// <summary>
        /// Division counts for the X axis, with live preview. A preview request calls
        /// PreviewSegmentX, a cancel request calls CancelPreviewSegmentX, and executing a value
        /// calls ChangeSegmentX, in each case on whichever graph is active at that moment.
        /// </summary>
        public static ControlData SegmentXGallery
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Segment X Gallery"))
                    {
                        // Each of the three actions looks up the active graph separately. A cancel
                        // that arrives after the user has switched documents therefore goes to the
                        // newly active graph, not to the one that was previewed.
                        var galleryData = new GalleryData<int?>
                        {
                            Command = new PreviewDelegateCommand<int?>(
                                parameter =>
                                {
                                    var graphControl =
                                        CommonData.CurrentControl<GraphControl>();
                                    if (graphControl != null)
                                    {
                                        // Forwards the chosen int? unchanged to ChangeSegmentX.
                                        graphControl.ChangeSegmentX(parameter);
                                    }
                                }, CanChange,
                                parameter =>
                                {
                                    var graphControl =
                                        CommonData.CurrentControl<GraphControl>();
                                    if (graphControl != null)
                                    {
                                        // Preview receives the same int? that execute would, but
                                        // calls the preview method, not the change method.
                                        graphControl.PreviewSegmentX(parameter);
                                    }
                                },
                                () =>
                                {
                                    var graphControl =
                                        CommonData.CurrentControl<GraphControl>();
                                    if (graphControl != null)
                                    {
                                        // The cancel action takes no argument and passes none on.
                                        graphControl.CancelPreviewSegmentX();
                                    }
                                })
                        };

                        // These fixed division counts appear in the gallery in the order added.
                        // The same list is repeated for the Y axis, so the two galleries match
                        // only as long as both lists are edited together.
                        var categoryData = new GalleryCategoryData<int?>();
                        // Eighteen counts in all: every value from 1 to 10, then even steps from
                        // 12 to 20, then tens from 30 to 50. For example, a graph with 15
                        // divisions has no matching item.
                        categoryData.GalleryItemDataCollection.Add(1);
                        categoryData.GalleryItemDataCollection.Add(2);
                        categoryData.GalleryItemDataCollection.Add(3);
                        categoryData.GalleryItemDataCollection.Add(4);
                        categoryData.GalleryItemDataCollection.Add(5);
                        categoryData.GalleryItemDataCollection.Add(6);
                        categoryData.GalleryItemDataCollection.Add(7);
                        categoryData.GalleryItemDataCollection.Add(8);
                        categoryData.GalleryItemDataCollection.Add(9);
                        categoryData.GalleryItemDataCollection.Add(10);
                        categoryData.GalleryItemDataCollection.Add(12);
                        categoryData.GalleryItemDataCollection.Add(14);
                        categoryData.GalleryItemDataCollection.Add(16);
                        categoryData.GalleryItemDataCollection.Add(18);
                        categoryData.GalleryItemDataCollection.Add(20);
                        categoryData.GalleryItemDataCollection.Add(30);
                        categoryData.GalleryItemDataCollection.Add(40);
                        categoryData.GalleryItemDataCollection.Add(50);
                        // The single category is attached only after all eighteen counts are in
                        // it.
                        galleryData.CategoryDataCollection.Add(categoryData);

                        if (!CommonData.IsInDesignMode)
                        {
                            // Read at first build. The handler below stays tied to this docking
                            // manager.
                            var dockingManager = CommonData.MainWindow.DockingManager;
                            // Attached once. It moves the highlight to each newly active graph's
                            // SegmentX and leaves the highlight alone for other content.
                            dockingManager.ActiveContentChanged += delegate
                            {
                                var graphControl =
                                    CommonData.CurrentControl<GraphControl>();
                                if (graphControl != null)
                                {
                                    // Highlights the active graph's current X division count. A
                                    // count outside the listed values leaves nothing highlighted.
                                    galleryData.SelectedItem = graphControl.GraphContainer.SegmentX;
                                }
                            };
                        }

                        // Stored last, under the lock, under "Segment X Gallery".
                        DataCollection["Segment X Gallery"] = galleryData;
                    }
                    return DataCollection["Segment X Gallery"];
                }
            }
        }
        /// <summary>
        /// Combo box that hosts the Y-axis segment gallery. It shares SegmentDescription with the X
        /// box but has its own label and key tip.
        /// </summary>
        public static ControlData SegmentY
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Segment Y"))
                    {
                        // Label from Resources.AxisY and key tip "Y". No command is set, because
                        // the gallery carries it.
                        var comboBoxData = new ComboBoxData
                        {
                            Label = Resources.AxisY,
                            ToolTipTitle = Resources.SegmentYToolTip,
                            ToolTipDescription = Resources.SegmentDescription,
                            KeyTip = "Y"
                        };
                        // Cached separately from SegmentYGallery.
                        DataCollection["Segment Y"] = comboBoxData;
                    }
                    return DataCollection["Segment Y"];
                }
            }
        }
        /// <summary>
        /// Y-axis counterpart of SegmentXGallery, calling ChangeSegmentY, PreviewSegmentY and
        /// CancelPreviewSegmentY on the graph that is active at each call.
        /// </summary>
        public static ControlData SegmentYGallery
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Segment Y Gallery"))
                    {
                        // The three actions resolve the active graph independently, exactly as in
                        // the X gallery.
                        var galleryData = new GalleryData<int?>
                        {
                            Command = new PreviewDelegateCommand<int?>(
                                parameter =>
                                {
                                    var graphControl =
                                        CommonData.CurrentControl<GraphControl>();
                                    if (graphControl != null)
                                    {
                                        // The int? goes unchanged to ChangeSegmentY.
                                        graphControl.ChangeSegmentY(parameter);
                                    }
                                }, CanChange,
                                parameter =>
                                {
                                    var graphControl =
                                        CommonData.CurrentControl<GraphControl>();
                                    if (graphControl != null)
                                    {
                                        // Preview passes the same int? as execute, but to
                                        // PreviewSegmentY.
                                        graphControl.PreviewSegmentY(parameter);
                                    }
                                },
                                () =>
                                {
                                    var graphControl =
                                        CommonData.CurrentControl<GraphControl>();
                                    if (graphControl != null)
                                    {
                                        // The cancel action has no argument and forwards none.
                                        graphControl.CancelPreviewSegmentY();
                                    }
                                })
                        };

                        var categoryData = new GalleryCategoryData<int?>();
                        // The same eighteen counts as the X gallery, added one by one in the same
                        // order.
                        categoryData.GalleryItemDataCollection.Add(1);
                        categoryData.GalleryItemDataCollection.Add(2);
                        categoryData.GalleryItemDataCollection.Add(3);
                        categoryData.GalleryItemDataCollection.Add(4);
                        categoryData.GalleryItemDataCollection.Add(5);
                        categoryData.GalleryItemDataCollection.Add(6);
                        categoryData.GalleryItemDataCollection.Add(7);
                        categoryData.GalleryItemDataCollection.Add(8);
                        categoryData.GalleryItemDataCollection.Add(9);
                        categoryData.GalleryItemDataCollection.Add(10);
                        categoryData.GalleryItemDataCollection.Add(12);
                        categoryData.GalleryItemDataCollection.Add(14);
                        categoryData.GalleryItemDataCollection.Add(16);
                        categoryData.GalleryItemDataCollection.Add(18);
                        categoryData.GalleryItemDataCollection.Add(20);
                        categoryData.GalleryItemDataCollection.Add(30);
                        categoryData.GalleryItemDataCollection.Add(40);
                        categoryData.GalleryItemDataCollection.Add(50);
                        // Single category, attached once it is full.
                        galleryData.CategoryDataCollection.Add(categoryData);

                        // Skipped in the designer, so the Y gallery there never shows a selection.
                        if (!CommonData.IsInDesignMode)
                        {
                            var dockingManager = CommonData.MainWindow.DockingManager;
                            // One handler for the process. Like the X handler, it runs only when
                            // this gallery is first built.
                            dockingManager.ActiveContentChanged += delegate
                            {
                                var graphControl =
                                    CommonData.CurrentControl<GraphControl>();
                                if (graphControl != null)
                                {
                                    // Keeps the Y gallery in step with the active graph, just as
                                    // the X gallery is.
                                    galleryData.SelectedItem = graphControl.GraphContainer.SegmentY;
                                }
                            };
                        }

                        // Cached under "Segment Y Gallery".
                        DataCollection["Segment Y Gallery"] = galleryData;
                    }
                    return DataCollection["Segment Y Gallery"];
                }
            }
        }
        /// <summary>
        /// Text box for the X-axis caption. Unlike the border boxes, it passes the raw string to
        /// the graph and refreshes by reading GraphContainer.TextX directly, with no registration
        /// on the container.
        /// </summary>
        public static ControlData TextX
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Text X"))
                    {
                        // Has a Label from Resources.AxisX, unlike the border boxes, which have
                        // none.
                        var textBoxData = new TextBoxData
                        {
                            Label = Resources.AxisX,
                            ToolTipTitle = Resources.TextXToolTip,
                            ToolTipDescription = Resources.TextAxisDescription,
                            KeyTip = "",
                            Command = new DelegateCommand<string>(
                                parameter =>
                                {
                                    // The graph is resolved when the text is committed.
                                    var graphControl =
                                        CommonData.CurrentControl<GraphControl>();
                                    if (graphControl != null)
                                    {
                                        // The raw string is passed unchanged, so an empty box
                                        // gives the graph an empty axis label.
                                        graphControl.ChangeTextX(parameter);
                                    }
                                }, CanChange)
                        };

                        // At design time the box keeps its initial empty text.
                        if (!CommonData.IsInDesignMode)
                        {
                            var dockingManager = CommonData.MainWindow.DockingManager;
                            // Subscribed once. After each switch to a graph, the box shows that
                            // graph's stored caption, so changes made to the caption elsewhere
                            // appear only on the next switch.
                            dockingManager.ActiveContentChanged += delegate
                            {
                                var graphControl =
                                    CommonData.CurrentControl<GraphControl>();
                                if (graphControl != null)
                                {
                                    // Replaces the typed text with the active graph's X label
                                    // whenever another graph becomes active.
                                    textBoxData.Text = graphControl.GraphContainer.TextX;
                                }
                            };
                        }

                        // Cached under "Text X".
                        DataCollection["Text X"] = textBoxData;
                    }
                    return DataCollection["Text X"];
                }
            }
        }
        /// <summary>
        /// Text box for the Y-axis caption, wired exactly like TextX but using ChangeTextY and
        /// GraphContainer.TextY.
        /// </summary>
        public static ControlData TextY
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Text Y"))
                    {
                        // Label from Resources.AxisY. The tooltip description is shared with
                        // TextX.
                        var textBoxData = new TextBoxData
                        {
                            Label = Resources.AxisY,
                            ToolTipTitle = Resources.TextYToolTip,
                            ToolTipDescription = Resources.TextAxisDescription,
                            KeyTip = "",
                            Command = new DelegateCommand<string>(
                                parameter =>
                                {
                                    var graphControl =
                                        CommonData.CurrentControl<GraphControl>();
                                    if (graphControl != null)
                                    {
                                        // The raw string goes through as typed, so an empty box
                                        // clears the Y caption just as it does for X.
                                        graphControl.ChangeTextY(parameter);
                                    }
                                }, CanChange)
                        };

                        // Design-time guard as for TextX.
                        if (!CommonData.IsInDesignMode)
                        {
                            var dockingManager = CommonData.MainWindow.DockingManager;
                            // Attached once for the process.
                            dockingManager.ActiveContentChanged += delegate
                            {
                                var graphControl =
                                    CommonData.CurrentControl<GraphControl>();
                                if (graphControl != null)
                                {
                                    // Same refresh for the Y label.
                                    textBoxData.Text = graphControl.GraphContainer.TextY;
                                }
                            };
                        }

                        // Cached under "Text Y".
                        DataCollection["Text Y"] = textBoxData;
                    }
                    return DataCollection["Text Y"];
                }
            }
        }
        /// <summary>
        /// Header of the fonts group. It is created and cached with no command or handler.
        /// </summary>
        public static ControlData Fonts
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Fonts"))
                    {
                        // Caption from Resources.Fonts, large font image, key tip "F".
                        var groupData = new GroupData(Resources.Fonts)
                        {
                            LargeImage = new Uri("pack://application:,,,/Images/Font_32x32.png"),
                            KeyTip = "F"
                        };
                        // Cached under "Fonts", separate from the per-control font keys.
                        DataCollection["Fonts"] = groupData;
                    }
                    return DataCollection["Fonts"];
                }
            }
        }
        /// <summary>
        /// Combo box that hosts the axis font family gallery.
        /// </summary>
        public static ControlData AxesFontFamily
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Axes Font Family"))
                    {
                        // Shell combo box. Its font list and the command that applies it come from
                        // AxesFontFamilyGallery.
                        var comboBoxData = new ComboBoxData
                        {
                            Label = Resources.Axes,
                            ToolTipTitle = Resources.AxesFontToolTip,
                            ToolTipDescription = Resources.FontDescription,
                            KeyTip = "A"
                        };
                        // Cached apart from its gallery under "Axes Font Family".
                        DataCollection["Axes Font Family"] = comboBoxData;
                    }
                    return DataCollection["Axes Font Family"];
                }
            }
        }
        /// <summary>
        /// Font families for the axis text, split into a recently-used category and a full list of
        /// system fonts. Executing a family applies it to the active graph and adds it to the
        /// recent list. Previews and cancels are only forwarded to the graph.
        /// </summary>
        public static ControlData AxesFontFamilyGallery
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Axes Font Family Gallery"))
                    {
                        // Created without a command. The command is assigned further down once its
                        // three actions exist.
                        var galleryData = new GalleryData<FontFamily>();

                        // Recently Used Fonts

                        var recentlyUsedCategoryData = new GalleryCategoryData<FontFamily>
                        {
                            Label = "Recently Used Fonts"
                        };
                        // The recently-used category is added before "All Fonts", so it is listed
                        // first. It starts empty and fills only through the execute action below.
                        galleryData.CategoryDataCollection.Add(recentlyUsedCategoryData);

                        // All Fonts

                        var categoryData = new GalleryCategoryData<FontFamily>
                        {
                            Label = "All Fonts"
                        };
                        // Fills the gallery from the installed system font families once, when the
                        // control is first built. Fonts installed later do not appear until the
                        // process restarts.
                        foreach (FontFamily fontFamily in System.Windows.Media.Fonts.SystemFontFamilies)
                        {
                            // Adds the families in the order
                            // System.Windows.Media.Fonts.SystemFontFamilies yields them. No
                            // sorting happens here.
                            categoryData.GalleryItemDataCollection.Add(fontFamily);
                        }
                        // "All Fonts" is the second and last category, after the recently-used
                        // one.
                        galleryData.CategoryDataCollection.Add(categoryData);

                        // Runs when a family is executed from either category, including one
                        // picked from the recent list itself.
                        Action<FontFamily> execute = parameter =>
                        {
                            var graphControl =
                                CommonData.CurrentControl<GraphControl>();
                            if (graphControl != null)
                            {
                                // The font is applied to the graph before it is recorded, and both
                                // happen only when a graph is active. A choice made with no graph
                                // open is therefore not added to the recent list.
                                graphControl.ChangeAxesFontFamily(parameter);
                                // Contains stops the same family from being listed twice. Nothing
                                // in this class removes entries, so the list grows with each
                                // distinct font chosen for the axes.
                                if (!recentlyUsedCategoryData.GalleryItemDataCollection.Contains(parameter))
                                {
                                    // New entries go to the end, so the recent list is ordered by
                                    // first use, oldest first. For example, picking A, then B,
                                    // then A again leaves the list as A, B.
                                    recentlyUsedCategoryData.GalleryItemDataCollection.Add(parameter);
                                }
                            }
                        };

                        // Preview only forwards to the graph and never touches the recent list, so
                        // fonts that were only previewed are not recorded.
                        Action<FontFamily> preview = parameter =>
                        {
                            var graphControl =
                                CommonData.CurrentControl<GraphControl>();
                            if (graphControl != null)
                            {
                                graphControl.PreviewAxesFontFamily(parameter);
                            }
                        };

                        // Cancel goes to whichever graph is current when it runs. It takes no font
                        // and passes none.
                        Action cancelPreview = () =>
                        {
                            var graphControl =
                                CommonData.CurrentControl<GraphControl>();
                            if (graphControl != null)
                            {
                                graphControl.CancelPreviewAxesFontFamily();
                            }
                        };

                        // The command is assigned after the three lambdas exist, because the
                        // execute lambda captures recentlyUsedCategoryData, which is built above.
                        galleryData.Command = new PreviewDelegateCommand<FontFamily>(
                            execute, CanChange, preview, cancelPreview);

                        // In the designer the gallery has no selection handler, but it still lists
                        // all system fonts.
                        if (!CommonData.IsInDesignMode)
                        {
                            var dockingManager = CommonData.MainWindow.DockingManager;
                            // One handler for the process. It moves the selection to the newly
                            // active graph's AxesFontFamily.
                            dockingManager.ActiveContentChanged += delegate
                            {
                                var graphControl =
                                    CommonData.CurrentControl<GraphControl>();
                                if (graphControl != null)
                                {
                                    // The selection can be any family held by the graph. If it is
                                    // not one of the gallery's items, nothing is highlighted.
                                    galleryData.SelectedItem = graphControl.GraphContainer.AxesFontFamily;
                                }
                            };
                        }

                        // Cached with its recent list. That list lives in this cached object, so
                        // it lasts as long as the process and is shared by every view of the
                        // gallery.
                        DataCollection["Axes Font Family Gallery"] = galleryData;
                    }
                    return DataCollection["Axes Font Family Gallery"];
                }
            }
        }
        /// <summary>
        /// Combo box for the axis font size. It has no Label, only tooltips and a key tip.
        /// </summary>
        public static ControlData AxesFontSize
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Axes Font Size"))
                    {
                        // The tooltip title and description are shared with the legend font-size
                        // box.
                        var comboBoxData = new ComboBoxData
                        {
                            ToolTipTitle = Resources.FontSizeToolTip,
                            ToolTipDescription = Resources.FontSizeDescription,
                            KeyTip = "S"
                        };
                        // Cached under "Axes Font Size".
                        DataCollection["Axes Font Size"] = comboBoxData;
                    }
                    return DataCollection["Axes Font Size"];
                }
            }
        }
        /// <summary>
        /// Axis font sizes with preview. Execute, preview and cancel each resolve the active graph
        /// and call ChangeAxesFontSize, PreviewAxesFontSize or CancelPreviewAxesFontSize on it.
        /// </summary>
        public static ControlData AxesFontSizeGallery
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Axes Font Size Gallery"))
                    {
                        // The command's type is double?, to match the gallery items converted from
                        // FontSizes.
                        var galleryData = new GalleryData<double?>
                        {
                            Command =
                                new PreviewDelegateCommand<double?>(
                                    parameter =>
                                    {
                                 var graphControl = CommonData.CurrentControl<GraphControl>();
                                 if (graphControl != null)
                                 {
                                     // The double? goes unchanged to ChangeAxesFontSize.
                                     graphControl.ChangeAxesFontSize(parameter);
                                 }
                             }, CanChange,
                                    parameter =>
                                    {
                                 var graphControl = CommonData.CurrentControl<GraphControl>();
                                 if (graphControl != null)
                                 {
                                     // Preview hands the same double? to PreviewAxesFontSize.
                                     graphControl.PreviewAxesFontSize(parameter);
                                 }
                             }, () =>
                             {
                                 var graphControl = CommonData.CurrentControl<GraphControl>();
                                 if (graphControl != null)
                                 {
                                     // Cancel takes no size.
                                     graphControl.CancelPreviewAxesFontSize();
                                 }
                             })
                        };

                        var categoryData = new GalleryCategoryData<double?>();
                        // FontSizes holds ints while the gallery holds double?, so each size is
                        // converted on Add; for example 12 becomes 12.0. Highlighting the graph's
                        // AxesFontSize relies on it being equal to one of these converted values.
                        foreach (int value in FontSizes)
                        {
                            // With FontSizes as shown, this adds fifteen items, from 8.0 through
                            // 72.0.
                            categoryData.GalleryItemDataCollection.Add(value);
                        }

                        // A single unlabelled category.
                        galleryData.CategoryDataCollection.Add(categoryData);

                        // Design-time guard. The gallery there has items but no selection.
                        if (!CommonData.IsInDesignMode)
                        {
                            var dockingManager = CommonData.MainWindow.DockingManager;
                            // Subscribed once. It updates SelectedItem from the newly active
                            // graph's AxesFontSize.
                            dockingManager.ActiveContentChanged += delegate
                            {
                                var graphControl =
                                    CommonData.CurrentControl<GraphControl>();
                                if (graphControl != null)
                                {
                                    // Shows the active graph's axis font size in the gallery.
                                    galleryData.SelectedItem = graphControl.GraphContainer.AxesFontSize;
                                }
                            };
                        }

                        // Cached under "Axes Font Size Gallery".
                        DataCollection["Axes Font Size Gallery"] = galleryData;
                    }
                    return DataCollection["Axes Font Size Gallery"];
                }
            }
        }
        /// <summary>
        /// Toggle for bold axis text.
        /// </summary>
        public static ControlData AxesFontBold
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Axes Font Bold"))
                    {
                        // Bold image and shared bold tooltips. The KeyTip is empty here, while the
                        // legend's bold toggle uses "1".
                        var toggleButtonData = new ToggleButtonData
                        {
                            SmallImage = new Uri("pack://application:,,,/Images/Bold_16x16.png"),
                            ToolTipTitle = Resources.BoldFontToolTip,
                            ToolTipDescription = Resources.BoldFontDescription,
                            KeyTip = "",
                            Command = new DelegateCommand<bool?>(
                                parameter =>
                                {
                                    var graphControl =
                                        CommonData.CurrentControl<GraphControl>();
                                    if (graphControl != null)
                                    {
                                        // No FontWeight is computed here. The bool? goes to
                                        // ChangeAxesFontBold as is.
                                        graphControl.ChangeAxesFontBold(parameter);
                                    }
                                }, CanChange)
                        };

                        // No handler in the designer.
                        if (!CommonData.IsInDesignMode)
                        {
                            var dockingManager = CommonData.MainWindow.DockingManager;
                            // Attached once. It derives the checked state from the newly active
                            // graph's AxesFontWeight.
                            dockingManager.ActiveContentChanged += delegate
                            {
                                var graphControl =
                                    CommonData.CurrentControl<GraphControl>();
                                if (graphControl != null)
                                {
                                    // The toggle is checked only when the weight equals
                                    // FontWeights.Bold exactly. Any other weight, even a heavier
                                    // one, shows as not bold.
                                    toggleButtonData.IsChecked =
                                        graphControl.GraphContainer.AxesFontWeight == FontWeights.Bold;
                                }
                            };
                        }

                        // Cached under "Axes Font Bold".
                        DataCollection["Axes Font Bold"] = toggleButtonData;
                    }
                    return DataCollection["Axes Font Bold"];
                }
            }
        }
        /// <summary>
        /// Toggle for italic axis text.
        /// </summary>
        public static ControlData AxesFontItalic
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Axes Font Italic"))
                    {
                        // Italic image and shared italic tooltips. The key tip "2" matches the one
                        // on the legend's italic toggle.
                        var toggleButtonData = new ToggleButtonData
                        {
                            SmallImage = new Uri("pack://application:,,,/Images/Italic_16x16.png"),
                            ToolTipTitle = Resources.ItalicFontToolTip,
                            ToolTipDescription = Resources.ItalicFontDescription,
                            KeyTip = "2",
                            Command = new DelegateCommand<bool?>(
                                parameter =>
                                {
                                    var graphControl =
                                        CommonData.CurrentControl<GraphControl>();
                                    if (graphControl != null)
                                    {
                                        // The bool? goes unchanged to ChangeAxesFontItalic. No
                                        // FontStyle is built here.
                                        graphControl.ChangeAxesFontItalic(parameter);
                                    }
                                }, CanChange)
                        };

                        // Design-time guard as for the other toggles.
                        if (!CommonData.IsInDesignMode)
                        {
                            var dockingManager = CommonData.MainWindow.DockingManager;
                            // One subscription. It reads AxesFontStyle from each newly active
                            // graph.
                            dockingManager.ActiveContentChanged += delegate
                            {
                                var graphControl =
                                    CommonData.CurrentControl<GraphControl>();
                                if (graphControl != null)
                                {
                                    // Checked only for FontStyles.Italic. Oblique and Normal both
                                    // show as unchecked.
                                    toggleButtonData.IsChecked =
                                        graphControl.GraphContainer.AxesFontStyle == FontStyles.Italic;
                                }
                            };
                        }

                        // Cached under "Axes Font Italic".
                        DataCollection["Axes Font Italic"] = toggleButtonData;
                    }
                    return DataCollection["Axes Font Italic"];
                }
            }
        }
        /// <summary>
        /// Combo box that hosts the legend font family gallery. Its Label comes from
        /// Resources.Legend.
        /// </summary>
        public static ControlData LegendFontFamily
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Legend Font Family"))
                    {
                        // The FontDescription tooltip text is shared with the axes font box.
                        var comboBoxData = new ComboBoxData
                        {
                            ToolTipTitle = Resources.LegendFontToolTip,
                            ToolTipDescription = Resources.FontDescription,
                            Label = Resources.Legend,
                            KeyTip = "FF"
                        };
                        // Cached apart from its gallery.
                        DataCollection["Legend Font Family"] = comboBoxData;
                    }
                    return DataCollection["Legend Font Family"];
                }
            }
        }
        /// <summary>
        /// Legend counterpart of AxesFontFamilyGallery, with its own recent list and full font
        /// list. It forwards to ChangeLegendFontFamily, PreviewLegendFontFamily and
        /// CancelPreviewLegendFontFamily.
        /// </summary>
        public static ControlData LegendFontFamilyGallery
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Legend Font Family Gallery"))
                    {
                        // Created without a command. The command is set once its three actions
                        // exist.
                        var galleryData = new GalleryData<FontFamily>();

                        // Recently Used Fonts

                        var recentlyUsedCategoryData = new GalleryCategoryData<FontFamily>
                        {
                            Label = "Recently Used Fonts"
                        };
                        // The recent category is listed first, as in the axes gallery, and starts
                        // empty.
                        galleryData.CategoryDataCollection.Add(recentlyUsedCategoryData);

                        // All Fonts

                        var categoryData = new GalleryCategoryData<FontFamily>
                        {
                            Label = "All Fonts"
                        };
                        // The legend has its own copy of the system font list and its own recent
                        // list. Picks made for the axes do not appear here, and picks made here do
                        // not appear there.
                        foreach (FontFamily fontFamily in System.Windows.Media.Fonts.SystemFontFamilies)
                        {
                            // A second, independent enumeration of the system families, built when
                            // this gallery is first read.
                            categoryData.GalleryItemDataCollection.Add(fontFamily);
                        }
                        // "All Fonts" follows the recent category.
                        galleryData.CategoryDataCollection.Add(categoryData);

                        // Runs for any family executed from either category of this gallery.
                        Action<FontFamily> execute = parameter =>
                        {
                            var graphControl =
                                CommonData.CurrentControl<GraphControl>();
                            if (graphControl != null)
                            {
                                // Applies the family to the active graph's legend before recording
                                // it.
                                graphControl.ChangeLegendFontFamily(parameter);
                                // Duplicate check as for the axes. Only fonts actually applied to
                                // an active graph are recorded.
                                if (!recentlyUsedCategoryData.GalleryItemDataCollection.Contains(parameter))
                                {
                                    // Appended at the end, so this list runs from the earliest
                                    // distinct legend font pick to the latest.
                                    recentlyUsedCategoryData.GalleryItemDataCollection.Add(parameter);
                                }
                            }
                        };

                        // Preview only forwards to the graph and leaves the recent list untouched.
                        Action<FontFamily> preview = parameter =>
                        {
                            var graphControl =
                                CommonData.CurrentControl<GraphControl>();
                            if (graphControl != null)
                            {
                                graphControl.PreviewLegendFontFamily(parameter);
                            }
                        };

                        // Cancel resolves the current graph when it runs and takes no argument.
                        Action cancelPreview = () =>
                        {
                            var graphControl =
                                CommonData.CurrentControl<GraphControl>();
                            if (graphControl != null)
                            {
                                graphControl.CancelPreviewLegendFontFamily();
                            }
                        };

                        // Built after the lambdas for the same reason as the axes gallery: execute
                        // closes over the recent-fonts category.
                        galleryData.Command = new PreviewDelegateCommand<FontFamily>(
                            execute, CanChange, preview, cancelPreview);

                        // At design time the gallery lists fonts but never follows a graph.
                        if (!CommonData.IsInDesignMode)
                        {
                            var dockingManager = CommonData.MainWindow.DockingManager;
                            // One handler for the process. It copies the active graph's
                            // LegendFontFamily into SelectedItem.
                            dockingManager.ActiveContentChanged += delegate
                            {
                                var graphControl =
                                    CommonData.CurrentControl<GraphControl>();
                                if (graphControl != null)
                                {
                                    // Mirrors the active graph's legend font family.
                                    galleryData.SelectedItem = graphControl.GraphContainer.LegendFontFamily;
                                }
                            };
                        }

                        // Cached with its own recent list under "Legend Font Family Gallery".
                        DataCollection["Legend Font Family Gallery"] = galleryData;
                    }
                    return DataCollection["Legend Font Family Gallery"];
                }
            }
        }
        /// <summary>
        /// Combo box for the legend font size. It has no Label, just like the axes size box.
        /// </summary>
        public static ControlData LegendFontSize
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Legend Font Size"))
                    {
                        // The tooltips are shared with the axes font-size box. Only the key tip
                        // differs.
                        var comboBoxData = new ComboBoxData
                        {
                            ToolTipTitle = Resources.FontSizeToolTip,
                            ToolTipDescription = Resources.FontSizeDescription,
                            KeyTip = "FS"
                        };
                        // Cached under "Legend Font Size".
                        DataCollection["Legend Font Size"] = comboBoxData;
                    }
                    return DataCollection["Legend Font Size"];
                }
            }
        }
        /// <summary>
        /// Legend font sizes with preview. It is wired like AxesFontSizeGallery but calls the
        /// legend methods on the graph.
        /// </summary>
        public static ControlData LegendFontSizeGallery
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Legend Font Size Gallery"))
                    {
                        // Command typed double? to match the items converted from FontSizes.
                        var galleryData = new GalleryData<double?>
                        {
                            Command =
                                new PreviewDelegateCommand<double?>(
                                    parameter =>
                                    {
                                 var graphControl = CommonData.CurrentControl<GraphControl>();
                                 if (graphControl != null)
                                 {
                                     // The double? goes unchanged to ChangeLegendFontSize.
                                     graphControl.ChangeLegendFontSize(parameter);
                                 }
                             }, CanChange,
                                    parameter =>
                                    {
                                 var graphControl = CommonData.CurrentControl<GraphControl>();
                                 if (graphControl != null)
                                 {
                                     // Preview passes the same double? to PreviewLegendFontSize.
                                     graphControl.PreviewLegendFontSize(parameter);
                                 }
                             }, () =>
                             {
                                 var graphControl = CommonData.CurrentControl<GraphControl>();
                                 if (graphControl != null)
                                 {
                                     // Cancel passes nothing on.
                                     graphControl.CancelPreviewLegendFontSize();
                                 }
                             })
                        };

                        // A category of its own. It is not shared with the axes gallery, even
                        // though both read FontSizes.
                        var categoryData = new GalleryCategoryData<double?>();
                        // Each int size is converted to double? here too, so the graph's
                        // LegendFontSize must equal one of these values for it to be highlighted.
                        foreach (int value in FontSizes)
                        {
                            // Fifteen items with FontSizes as shown, converted from int on Add.
                            // For example, 72 becomes 72.0.
                            categoryData.GalleryItemDataCollection.Add(value);
                        }

                        // The category is attached once it is filled.
                        galleryData.CategoryDataCollection.Add(categoryData);

                        // Design-time guard.
                        if (!CommonData.IsInDesignMode)
                        {
                            var dockingManager = CommonData.MainWindow.DockingManager;
                            // Subscribed once. It selects the active graph's LegendFontSize on
                            // each switch to a graph.
                            dockingManager.ActiveContentChanged += delegate
                            {
                                var graphControl =
                                    CommonData.CurrentControl<GraphControl>();
                                if (graphControl != null)
                                {
                                    // Mirrors the active graph's legend font size.
                                    galleryData.SelectedItem = graphControl.GraphContainer.LegendFontSize;
                                }
                            };
                        }

                        // Cached under "Legend Font Size Gallery".
                        DataCollection["Legend Font Size Gallery"] = galleryData;
                    }
                    return DataCollection["Legend Font Size Gallery"];
                }
            }
        }
        /// <summary>
        /// Toggle for bold legend text. It is wired like AxesFontBold, using ChangeLegendFontBold
        /// and LegendFontWeight.
        /// </summary>
        public static ControlData LegendFontBold
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Legend Font Bold"))
                    {
                        // Same image and tooltips as the axes bold toggle, with key tip "1".
                        var toggleButtonData = new ToggleButtonData
                        {
                            SmallImage = new Uri("pack://application:,,,/Images/Bold_16x16.png"),
                            ToolTipTitle = Resources.BoldFontToolTip,
                            ToolTipDescription = Resources.BoldFontDescription,
                            KeyTip = "1",
                            Command = new DelegateCommand<bool?>(
                                parameter =>
                                {
                                    var graphControl =
                                        CommonData.CurrentControl<GraphControl>();
                                    if (graphControl != null)
                                    {
                                        // The bool? goes to ChangeLegendFontBold unchanged.
                                        graphControl.ChangeLegendFontBold(parameter);
                                    }
                                }, CanChange)
                        };

                        // No handler in the designer.
                        if (!CommonData.IsInDesignMode)
                        {
                            var dockingManager = CommonData.MainWindow.DockingManager;
                            // Attached once. It sets IsChecked from the newly active graph's
                            // LegendFontWeight.
                            dockingManager.ActiveContentChanged += delegate
                            {
                                var graphControl =
                                    CommonData.CurrentControl<GraphControl>();
                                if (graphControl != null)
                                {
                                    // Checked only for an exact Bold weight, matching the rule for
                                    // the axes.
                                    toggleButtonData.IsChecked =
                                        graphControl.GraphContainer.LegendFontWeight == FontWeights.Bold;
                                }
                            };
                        }

                        // Cached under "Legend Font Bold".
                        DataCollection["Legend Font Bold"] = toggleButtonData;
                    }
                    return DataCollection["Legend Font Bold"];
                }
            }
        }
        /// <summary>
        /// Toggle for italic legend text. It is wired like AxesFontItalic, using
        /// ChangeLegendFontItalic and LegendFontStyle.
        /// </summary>
        public static ControlData LegendFontItalic
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Legend Font Italic"))
                    {
                        // Same image, tooltips and key tip "2" as the axes italic toggle.
                        var toggleButtonData = new ToggleButtonData
                        {
                            SmallImage = new Uri("pack://application:,,,/Images/Italic_16x16.png"),
                            ToolTipTitle = Resources.ItalicFontToolTip,
                            ToolTipDescription = Resources.ItalicFontDescription,
                            KeyTip = "2",
                            Command = new DelegateCommand<bool?>(
                                parameter =>
                                {
                                    var graphControl =
                                        CommonData.CurrentControl<GraphControl>();
                                    if (graphControl != null)
                                    {
                                        // The bool? goes through unchanged.
                                        graphControl.ChangeLegendFontItalic(parameter);
                                    }
                                }, CanChange)
                        };

                        // Design-time guard.
                        if (!CommonData.IsInDesignMode)
                        {
                            var dockingManager = CommonData.MainWindow.DockingManager;
                            // One subscription for the process.
                            dockingManager.ActiveContentChanged += delegate
                            {
                                var graphControl =
                                    CommonData.CurrentControl<GraphControl>();
                                if (graphControl != null)
                                {
                                    // Checked only for FontStyles.Italic, matching the rule for
                                    // the axes.
                                    toggleButtonData.IsChecked =
                                        graphControl.GraphContainer.LegendFontStyle == FontStyles.Italic;
                                }
                            };
                        }

                        // Cached under "Legend Font Italic".
                        DataCollection["Legend Font Italic"] = toggleButtonData;
                    }
                    return DataCollection["Legend Font Italic"];
                }
            }
        }
        /// <summary>
        /// Header of the legend group. It is created and cached with no command or handler.
        /// </summary>
        public static ControlData Legend
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Legend"))
                    {
                        // Caption from Resources.Legend, large legend image, key tip "L".
                        var groupData = new GroupData(Resources.Legend)
                        {
                            LargeImage = new Uri("pack://application:,,,/Images/Legend_32x32.png"),
                            KeyTip = "L"
                        };
                        // Cached under "Legend". This key is distinct from the "Show Legend"
                        // toggle and the legend font keys.
                        DataCollection["Legend"] = groupData;
                    }
                    return DataCollection["Legend"];
                }
            }
        }
        /// <summary>
        /// Combo box for the number of legend columns.
        /// </summary>
        public static ControlData ColumnsNumber
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Columns Number"))
                    {
                        // Shell combo box. Its items and command come from ColumnsNumberGallery.
                        var comboBoxData = new ComboBoxData
                        {
                            Label = Resources.ColumnsNumber,
                            ToolTipTitle = Resources.ColumnsNumberToolTip,
                            ToolTipDescription = Resources.ColumnsNumberDescription,
                            KeyTip = "С"
                        };
                        // Cached separately from ColumnsNumberGallery.
                        DataCollection["Columns Number"] = comboBoxData;
                    }
                    return DataCollection["Columns Number"];
                }
            }
        }
        /// <summary>
        /// Legend column counts with preview. Execute, preview and cancel forward to
        /// ChangeLegendColumns, PreviewLegendColumns and CancelPreviewLegendColumns on the graph
        /// that is current at each call.
        /// </summary>
        public static ControlData ColumnsNumberGallery
        {
            get
            {
                lock (LockObject)
                {
                    if (!DataCollection.ContainsKey("Columns Number Gallery"))
                    {
                        // Like the segment galleries, each action resolves the active graph on its
                        // own, so a late cancel reaches whatever graph is active at that moment.
                        var galleryData = new GalleryData<int?>
                        {
                            Command = new PreviewDelegateCommand<int?>(
                                parameter =>
                                {
                                    var graphControl =
                                        CommonData.CurrentControl<GraphControl>();
                                    if (graphControl != null)
                                    {
                                        // The int? goes unchanged to ChangeLegendColumns.
                                        graphControl.ChangeLegendColumns(parameter);
                                    }
                                }, CanChange,
                                parameter =>
                                {
                                    var graphControl =
                                        CommonData.CurrentControl<GraphControl>();
                                    if (graphControl != null)
                                    {
                                        // Preview passes the same int? to PreviewLegendColumns.
                                        graphControl.PreviewLegendColumns(parameter);
                                    }
                                },
                                () =>
                                {
                                    var graphControl =
                                        CommonData.CurrentControl<GraphControl>();
                                    if (graphControl != null)
                                    {
                                        // Cancel carries no count.
                                        graphControl.CancelPreviewLegendColumns();
                                    }
                                })
                        };

                        // A single unlabelled category for the column counts.
                        var categoryData = new GalleryCategoryData<int?>();
                        // Only the counts in LegendColumnsNumbers are offered. Larger counts can
                        // be set on a graph elsewhere but cannot be picked here.
                        foreach (int value in LegendColumnsNumbers)
                        {
                            // With LegendColumnsNumbers as shown, this adds three items: 1, 2 and
                            // 3.
                            categoryData.GalleryItemDataCollection.Add(value);
                        }
                        // The category is attached once it is filled.
                        galleryData.CategoryDataCollection.Add(categoryData);

                        // Skipped in the designer, so the gallery there has items but no
                        // selection.
                        if (!CommonData.IsInDesignMode)
                        {
                            var dockingManager = CommonData.MainWindow.DockingManager;
                            // Subscribed once. It selects the active graph's LegendColumnsNumber
                            // on each switch to a graph.
                            dockingManager.ActiveContentChanged += delegate
                            {
                                var graphControl =
                                    CommonData.CurrentControl<GraphControl>();
                                if (graphControl != null)
                                {
                                    // A column count outside the offered values leaves the gallery
                                    // with no highlighted item.
                                    galleryData.SelectedItem = graphControl.GraphContainer.LegendColumnsNumber;
                                }
                            };
                        }

                        // Cached under "Columns Number Gallery".
                        DataCollection["Columns Number Gallery"] = galleryData;
                    }
                    return DataCollection["Columns Number Gallery"];
                }
            }
        }

        /// <summary>
        /// Shared can-execute test for every parameterised command on this tab. The parameter is
        /// ignored, so a command is enabled exactly when the active document is a GraphControl,
        /// whatever value the gallery, toggle or text box would pass. Being generic lets one method
        /// serve the int?, double?, bool?, string and FontFamily commands alike.
        /// </summary>
        static bool CanChange<T>(T parameter)
        {
            // Makes the same lookup as the command bodies, so CanChange and the action agree on
            // the active graph unless focus moves between the check and the execution. That case
            // is why the bodies still test for null.
            GraphControl graphControl =
                CommonData.CurrentControl<GraphControl>();
            // True only when CurrentControl returned a GraphControl. When no document is open, or
            // another kind is active, every command that uses this test reports that it cannot
            // execute.
            return graphControl != null;
        }

        /// <summary>
        /// Guards every lazy getter in this class. A getter checks the dictionary, builds the
        /// control, subscribes its handlers and stores it inside one lock, so two callers racing on
        /// first access cannot both build a control. If both did, each would attach its own
        /// ActiveContentChanged handler and only one instance would end up cached.
        /// </summary>
        static readonly object LockObject = new object();
        /// <summary>
        /// Cache of ribbon control data keyed by a display-style string. Each getter uses the same
        /// literal in its ContainsKey test, its store and its return, and the three must stay
        /// identical. If the test key differed from the stored key, a new control and a new set of
        /// event subscriptions would be created on every read.
        /// </summary>
        static readonly Dictionary<string, ControlData> DataCollection = new Dictionary<string, ControlData>();
        /// <summary>
        /// Holds non-control objects such as the tab itself. It is kept apart from DataCollection
        /// because that dictionary is typed to ControlData.
        /// </summary>
        static readonly Dictionary<string, object> MiscData = new Dictionary<string, object>();

        /// <summary>
        /// Point sizes offered by both font-size galleries, in display order. Both galleries read
        /// this array, so editing it changes both.
        /// </summary>
        public static readonly int[] FontSizes = new[]
        {
            8, 9, 10, 11, 12, 14, 16, 18, 20, 22, 24, 28, 36, 48, 72
        };
        /// <summary>
        /// Choices for how many points are drawn per plot, listed in ascending order in the
        /// gallery.
        /// </summary>
        public static readonly int[] PointsNumbers = new[]
        {
            10, 20, 30, 40, 50, 100, 200, 300, 400, 500, 1000
        };
        /// <summary>
        /// Legend column counts offered in the gallery.
        /// </summary>
        public static readonly int[] LegendColumnsNumbers = new[]
        {
            1, 2, 3
        };
    }
}
