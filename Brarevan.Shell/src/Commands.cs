/*
 * Opens, creates and shows the application's documents: samples, distributions and models. Public
 * entry points either take a file type and path or ask for a file through an OpenFileDialog. They
 * then route to a private opener for each kind, which logs the request and builds a delegate that
 * turns a path into a window control. Every opener goes through the private OpenFile. It reuses a
 * window already listed in App.OpenedFiles for that path. Otherwise it runs the delegate, docks
 * the result, records it as a recent file and registers it under the path. Open failures of the
 * exception types OpenFile catches are reported through Log.Instance instead of being thrown.
 */
using Brarevan.Core;
using Brarevan.Shell.Controls;
using Brarevan.Shell.Dialogs;
using Microsoft.Win32;
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace Brarevan.Shell
{
    /// <summary>
    /// Basic application commands
    /// </summary>
    public static class Commands
    {
        /// <summary>
        /// Tries to open and show document
        /// </summary>
        /// <returns>True if success otherwise false</returns>
        private static bool OpenFile(
            string fileName,
            Func<string, WindowControl> openDelegate,
            WindowType windowType = WindowType.Dockable)
        {
            // isSuccessful starts false and is set true in two places only: when the path is
            // already open, and in the finally block when the delegate produced a control.
            bool isSuccessful = false;
            // An already-open path brings its existing window forward and refreshes its
            // recent-file entry; the delegate is not run again.
            if (App.OpenedFiles.ContainsKey(fileName))
            {
                WindowControl windowControl = App.OpenedFiles[fileName];
                App.ShowWindow(windowControl);
                App.AddRecentFile(windowControl);
                isSuccessful = true;
            }
            else
            {
                // A missing file is logged as critical and false is returned without calling the
                // delegate.
                if (File.Exists(fileName))
                {
                    // Declared outside the try so the finally block can tell whether the delegate
                    // produced a control.
                    WindowControl windowControl = null;
                    // Only XmlException, InvalidOperationException and NullReferenceException are
                    // swallowed. Any other exception still runs the finally block and then
                    // propagates to the caller.
                    try
                    {
                        windowControl = openDelegate(fileName);
                        App.AddWindow(windowControl, windowControl.Title, windowType);
                        App.AddRecentFile(windowControl);
                        App.OpenedFiles.Add(fileName, windowControl);
                    }
                    catch (XmlException)
                    { }
                    catch (InvalidOperationException)
                    { }
                    catch (NullReferenceException)
                    { }
                    finally
                    {
                        // Success depends only on whether the delegate returned a control. A null
                        // result, or an exception thrown inside the delegate, logs an open error.
                        // A non-null control counts as success even if a later step in the try
                        // threw.
                        if (windowControl == null)
                            Log.Instance.Add(LogLevel.Shell, string.Format(Properties.Resources.Log_OpenFileError, fileName), LogNotification.Critical);
                        else isSuccessful = true;
                    }
                }
                else Log.Instance.Add(LogLevel.Shell, string.Format(Properties.Resources.Log_FileNotFound, fileName), LogNotification.Critical);
            }
            return isSuccessful;
        }

        /// <summary>
        /// Loads the file as XML only to read its root element name, then passes the path to the
        /// matching Sample&lt;T&gt;.Open and wraps the result in the matching control.
        /// </summary>
        private static bool OpenSample(string fileName, WindowType windowType = WindowType.Dockable)
        {
            Log.Instance.Add(LogLevel.Shell, string.Format(Properties.Resources.Log_OpenSample, fileName));

            Func<string, WindowControl> openDelegate = file =>
            {
                XElement root;
                // DTD processing is ignored and no resolver is set, so this probe read fetches no
                // external DTDs or entities.
                XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                using (XmlReader reader = XmlReader.Create(file, settings))
                    root = XElement.Load(reader);

                // Only the root name SampleOfObservation selects a plain sample; every other root
                // is treated as a sample with covariate. A malformed file raises XmlException
                // while loading, which OpenFile catches.
                if (root.Name.LocalName == "SampleOfObservation")
                {
                    var sample = Sample<Observation>.Open(file);
                    return new SampleControl(sample, file);
                }
                else
                {
                    var sample = Sample<ObservationWithCovariate>.Open(file);
                    return new SampleWithCovariateControl(sample, file);
                }
            };
            return OpenFile(fileName, openDelegate, windowType);
        }

        /// <summary>
        /// The distribution control is placed under the given sample project item.
        /// AddToProjectDialog runs inside the delegate, so it happens before OpenFile docks the
        /// window.
        /// </summary>
        private static bool OpenDistribution(string fileName, SampleProjectItem parentProjectItem, WindowType windowType = WindowType.Dockable)
        {
            Log.Instance.Add(LogLevel.Shell, string.Format(Properties.Resources.Log_OpenDistribution, fileName));

            Func<string, WindowControl> openDelegate = file =>
            {
                // The cast requires a continuous variate; any other RVariate kind throws
                // InvalidCastException, which is not among the types OpenFile catches.
                RVContinuous distribution = (RVContinuous)RVariate.Open(file);
                var rvariateControl = new RVariateControl(distribution, parentProjectItem, fileName);
                rvariateControl.AddToProjectDialog();
                return rvariateControl;
            };
            return OpenFile(fileName, openDelegate, windowType);
        }

        private static bool OpenModel(string fileName, SampleProjectItem parentProjectItem = null, WindowType windowType = WindowType.Dockable)
        {
            Log.Instance.Add(LogLevel.Shell, string.Format(Properties.Resources.Log_OpenModel, fileName));

            Func<string, WindowControl> openDelegate = file =>
            {
                // Tries the semiparametric reader first and falls back to ParametricModel.Open
                // when it yields null. If both yield null and no parent was given, reading
                // model.Sample throws NullReferenceException, which OpenFile catches and logs.
                SemiparametricModel model = SemiparametricModel.Open(file) ?? ParametricModel.Open(file);
                // Without a parent, the model's own sample is opened first as a covariate sample
                // window, and its project item becomes the parent. This reassigns the captured
                // parameter. The sample window is added directly through App.AddWindow, so it gets
                // no OpenedFiles entry.
                if (parentProjectItem == null)
                {
                    var sampleControl = new SampleWithCovariateControl(model.Sample, null);
                    App.AddWindow(sampleControl, sampleControl.Title, windowType);
                    parentProjectItem = sampleControl.ProjectItem;
                }
                var modelControl = new ModelControl(model, parentProjectItem, fileName);
                modelControl.AddToProjectDialog();
                return modelControl;
            };
            return OpenFile(fileName, openDelegate, windowType);
        }

        /// <summary>
        /// Tries to open and show document
        /// </summary>
        /// <returns>True if success otherwise false</returns>
        public static bool OpenFile(FileType fileType, string fileName)
        {
            // Distributions opened this way are parented to Project.Instance.OtherItems. Models
            // get no parent, so OpenModel creates their sample window itself.
            switch (fileType)
            {
                case FileType.Sample:
                    return OpenSample(fileName);
                case FileType.Distribution:
                    return OpenDistribution(fileName, Project.Instance.OtherItems);
                case FileType.Model:
                    return OpenModel(fileName);
                default:
                    Log.Instance.Add(LogLevel.Shell, string.Format(Properties.Resources.Log_UnknownFileType, fileName), LogNotification.Critical);
                    return false;
            }
        }

        public static bool OpenSample(WindowType windowType = WindowType.Dockable)
        {
            OpenFileDialog dialog = new OpenFileDialog()
            {
                Filter = Properties.Resources.SampleFileFilter,
                DefaultExt = Constants.SampleExtension,
                FilterIndex = 3
            };
            bool? result = dialog.ShowDialog();
            // ShowDialog returns false or null when the dialog is cancelled; both return false
            // without opening anything.
            return (result == null) || !result.Value ? false : OpenSample(dialog.FileName, windowType);
        }

        public static bool OpenDistribution(SampleProjectItem parentProjectItem, WindowType windowType = WindowType.Dockable)
        {
            OpenFileDialog dialog = new OpenFileDialog()
            {
                Filter = Properties.Resources.DistributionFileFilter,
                DefaultExt = Constants.DistributionExtension
            };
            bool? result = dialog.ShowDialog();
            return (result == null) || !result.Value ? false : OpenDistribution(dialog.FileName, parentProjectItem, windowType);
        }

        public static bool OpenModel(SampleProjectItem parentProjectItem = null, WindowType windowType = WindowType.Dockable)
        {
            OpenFileDialog dialog = new OpenFileDialog()
            {
                Filter = Properties.Resources.ModelFileFilter,
                DefaultExt = Constants.ModelExtension
            };
            bool? result = dialog.ShowDialog();
            return (result == null) || !result.Value ? false : OpenModel(dialog.FileName, parentProjectItem, windowType);
        }

        public static bool OpenFile()
        {
            OpenFileDialog dialog = new OpenFileDialog()
            {
                Filter = Properties.Resources.AllFilesFilter,
                DefaultExt = Constants.SampleExtension,
                FilterIndex = 5
            };
            bool? result = dialog.ShowDialog();
            if ((result != null) && (result.Value))
            {
                string fileName = dialog.FileName;
                // The kind is chosen by the extension, compared as an exact, case-sensitive
                // string. Both sample extensions go to OpenSample, which tells them apart by root
                // element.
                switch (Path.GetExtension(fileName))
                {
                    case Constants.SampleExtension:
                    case Constants.SampleWithCovariateExtension:
                        return OpenSample(fileName);
                    case Constants.DistributionExtension:
                        return OpenDistribution(fileName, Project.Instance.OtherItems);
                    case Constants.ModelExtension:
                        return OpenModel(fileName);
                    default:
                        Log.Instance.Add(LogLevel.Shell, string.Format(Properties.Resources.Log_UnknownFileType, fileName), LogNotification.Critical);
                        return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Shows create document dialog
        /// </summary>
        public static bool CreateSample(SampleType type = SampleType.Unknown)
        {
            CreateSampleDialog dialog = new CreateSampleDialog(type);
            bool? result = dialog.ShowDialog();
            // A null dialog result is treated as false.
            return result == null ? false : result.Value;
        }

        public static void CreateDistribution(SampleProjectItem parentProjectItem)
        {
            // New blank documents are docked directly and are not entered in App.OpenedFiles,
            // since they are created without a path.
            var rvariateControl = new RVariateControl(parentProjectItem);
            App.AddWindow(rvariateControl, rvariateControl.Title, WindowType.Dockable);
        }

        public static void CreateModel()
        {
            var modelControl = new ModelControl();
            App.AddWindow(modelControl, modelControl.Title, WindowType.Dockable);
        }

        /// <summary>
        /// Shows about dialog
        /// </summary>
        public static void ShowAboutDialog()
        {
            AboutDialog dialog = new AboutDialog();
            dialog.ShowDialog();
        }

        public static void ShowTipsDialog()
        {
            TipsDialog dialog = new TipsDialog();
            dialog.ShowDialog();
        }
    }
}
