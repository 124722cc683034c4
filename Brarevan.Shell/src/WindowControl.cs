using System;
using System.Windows;
using AvalonDock;
using Brarevan.Shell.Dialogs;
using Microsoft.Win32;
using System.Text.RegularExpressions;
using Brarevan.Core;
using Properties = Brarevan.Shell.Properties;

namespace Brarevan.Shell
{
    /// <summary>
    /// Represents the control which can fit as a document in DockingManager.
    /// </summary>
    public class WindowControl : DocumentContent
    {
        #region FileName Property
        /// <summary>
        /// Gets the file name.
        /// </summary>
        public string FileName
        {
            get;
            private set;
        } // FileName
        #endregion

        #region FileType Property
        /// <summary>
        /// Gets the file type for this window control.
        /// </summary>
        public FileType FileType
        {
            get;
            private set;
        } // FileType
        #endregion

        #region ParentProjectItem Property
        /// <summary>
        /// Gets the parent project item. If there is no parent, then null will be returned.
        /// </summary>
        public SampleProjectItem ParentProjectItem
        {
            get;
            protected set;
        } // ParentProjectItem
        #endregion

        #region CanAddToProject Property
        /// <summary>
        /// Gets a value indicating whether this instance can be added to the project.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance can be added to project; otherwise, <c>false</c>.
        /// </value>
        public virtual bool CanAddToProject
        {
            get { return _parentProjectItem == null; }
        } // CanAddToProject
        #endregion

        #region CanRemoveFromProject Property
        /// <summary>
        /// Gets a value indicating whether this instance can remove from project.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance can remove from project; otherwise, <c>false</c>.
        /// </value>
        public virtual bool CanRemoveFromProject
        {
            get { return _parentProjectItem != null; }
        } // CanRemoveFromProject
        #endregion

        #region CanSave Property
        /// <summary>
        /// Gets a value indicating whether this instance can save.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can save; otherwise, <c>false</c>.
        /// </value>
        public bool CanSave
        {
            get { return SaveAction != null; }
        } // CanSave
        #endregion

        #region Fields
        /// <summary>
        /// Receives the target path and writes the content there. While it is null, Save and SaveAs
        /// do nothing and CanSave is false.
        /// </summary>
        protected Action<string> SaveAction;
        /// <summary>
        /// the save dialog
        /// </summary>
        private readonly SaveFileDialog _saveDialog = null;
        /// <summary>
        /// The parent project item.
        /// </summary>
        private SampleProjectItem _parentProjectItem = null;
        #endregion

        #region Ctor
        protected WindowControl(string filter, string defaultExt, FileType fileType, string fileName = null)
        {
            FileName = fileName;
            // find the index for the filter.
            int index = 1;
            // Takes the filter entry by entry ("description|pattern"), the last one included, and
            // picks the entry whose pattern is "*" + defaultExt. For "Text|*.txt|All|*.*" and
            // ".txt" that is the first entry.
            MatchCollection entries = Regex.Matches(filter, @"(?:^|\|)[^|]*\|([^|]*)");
            for (int i = 0; i < entries.Count; i++)
                if (entries[i].Groups[1].Value == "*" + defaultExt)
                {
                    // FilterIndex is 1-based, so the first match gives 1.
                    index = i + 1;
                    break;
                }

            // create the save file dialog
            _saveDialog = new SaveFileDialog
            {
                Filter = filter,
                DefaultExt = defaultExt,
                FilterIndex = index
            };
            FileType = fileType;
        } // WindowControl(filter, defaultExt, fileType, fileName)

        /// <summary>
        /// This constructor leaves the save dialog, FileName and FileType unset.
        /// </summary>
        public WindowControl() { }

        #endregion

        #region Events
        /// <summary>
        /// Occurs when the window control is renamed.
        /// </summary>
        public event EventHandler<RenameEventArgs> Renamed;
        /// <summary>
        /// Occurs when the window control has been removed from the project.
        /// </summary>
        public event EventHandler Removed;
        #endregion

        #region Methods
        /// <summary>
        /// Called when this instance is renamed.
        /// </summary>
        /// <param name="e">The <see cref="RenameEventArgs"/> instance containing the event data.</param>
        private void OnRenamed(RenameEventArgs e)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot cause a null reference.
            var renamed = Renamed;
            if (renamed != null)
                renamed(this, e);
        } // OnRenamed(e)

        /// <summary>
        /// Called when this instance has been removed from the project.
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnRemoved(EventArgs e)
        {
            var removed = Removed;
            if (removed != null)
                removed(this, e);
        } // OnRemoved(e)

        /// <summary>
        /// Shows the rename dialog and proceeds the rename, if user clicked OK. Otherwise does nothing.
        /// </summary>
        /// <returns>Returns true, if the user renamed the window control from dialog; otherwise false.</returns>
        public bool RenameDialog()
        {
            var windowRename = new RenameDialog(this);
            // Keeping the same name counts as no rename, so the method returns false and Renamed
            // is not raised.
            if (windowRename.ShowDialog() == true && Title != windowRename.NewName)
            {
                // Title changes before Renamed is raised, so handlers see the new name.
                Rename(windowRename.NewName);
                OnRenamed(new RenameEventArgs(windowRename.NewName));
                return true;
            }
            return false;
        } // RenameDialog()

        /// <summary>
        /// Shows the dialog and adds the window control to project, if user clicked OK. Otherwise does nothing.
        /// </summary>
        /// <returns>Returns true, if the user added the window control to project; otherwise false.</returns>
        public bool AddToProjectDialog()
        {
            // A window that is already in a project returns false without showing the dialog.
            if (_parentProjectItem == null)
            {
                var dialog = new AddToProjectDialog(this);
                if (dialog.ShowDialog() == true)
                {
                    Rename(dialog.NewName);
                    AddToProject(dialog.ParentProjectItem);
                    return true;
                }
            }
            return false;
        } // AddToProjectDialog()

        /// <summary>
        /// Shows the dialog and removes the window control from project, if user clicked OK and the window is properly closed. Otherwise does nothing.
        /// </summary>
        /// <returns>Returns true, if the user removed the window control from project; otherwise false.</returns>
        public bool RemoveFromProjectDialog()
        {
            var dialog = new MessageDialog(Properties.Resources.RemoveFromProjectTitle, Properties.Resources.RemoveFromProjectMessage, Properties.Resources.Remove, Properties.Resources.Cancel);
            if (dialog.ShowDialog() == true)
            {
                // If closing is cancelled, the window stays in the project and nothing else
                // changes.
                if (this.Close())
                {
                    // Only windows that have a file name are registered in OpenedFiles, so unsaved
                    // windows have nothing to remove.
                    if (FileName != null) 
                        App.OpenedFiles.Remove(FileName);

                    // Removed is raised while the parent field is still set.
                    OnRemoved(EventArgs.Empty);
                    // Only the field is cleared here. This makes CanAddToProject true and
                    // CanRemoveFromProject false again.
                    _parentProjectItem = null;
                   
                    Log.Instance.Add(LogLevel.Project,  string.Format(Properties.Resources.Log_RemoveFromProject, Title));
                    return true;
                }
            }
            return false;
        } // RemoveFromProjectDialog()

        /// <summary>
        /// Saves the current window control to the file FileName. In case FileName is null, calls SaveAs method. Requires that SaveAction is set.
        /// </summary>
        public void Save()
        {
            if (SaveAction == null) 
                return;

            if (FileName == null)
            {
                // SaveAs does its own recent-file update and logging, so returning here stops them
                // from running twice.
                SaveAs();
                return;
            }

            // The recent list and the log are updated only after SaveAction returns.
            SaveAction(FileName);
            App.AddRecentFile(this);
            Log.Instance.Add(LogLevel.Shell,  string.Format(Properties.Resources.SaveToFile, Title, FileName));
        } // Save()

        /// <summary>
        /// Saves the current window control to a new file. Shows SaveFileDialog where user must select the file name. Requires that SaveAction is set.
        /// </summary>
        public void SaveAs()
        {
            if (SaveAction == null) 
                return;

            // The dialog suggests the window title as the file name.
            _saveDialog.FileName = Title;
            if (_saveDialog.ShowDialog() == true)
            {
                // The entry under the old path must be removed before FileName is replaced, or the
                // old path would remain registered to this window.
                if (FileName != null) 
                    App.OpenedFiles.Remove(FileName);

                FileName = _saveDialog.FileName;
                SaveAction(FileName);
                App.AddRecentFile(this);
                // OpenedFiles is keyed by the new path and maps it to this window.
                App.OpenedFiles.Add(FileName, this);
                Log.Instance.Add(LogLevel.Shell, string.Format(Properties.Resources.SaveToFile, Title, FileName));
            }
        } // SaveAs()

        /// <summary>
        /// Renames the window control to the specified name.
        /// </summary>
        /// <param name="name">The new name.</param>
        protected virtual void Rename(string name)
        {
            Title = name;
        } // Rename(name)

        /// <summary>
        /// Adds the window control instance to project.
        /// </summary>
        /// <param name="parentProjectItem">The parent project item.</param>
        internal virtual void AddToProject(SampleProjectItem parentProjectItem)
        {
            // Both must be set. The field drives CanAddToProject and CanRemoveFromProject, and the
            // property exposes the parent.
            ParentProjectItem = _parentProjectItem = parentProjectItem;
            // The project holds a ProjectItem wrapper around this window, not the window itself.
            ParentProjectItem.AddItem(new ProjectItem(this));
        } // AddToProject(parentProjectItem)

        /// <summary>
        /// Returns the friendly name for the window control, which is the Title.
        /// </summary>
        /// <returns>A string that represents the window control instance.</returns>
        public override string ToString()
        {
            return Title;
        } // ToString()
        #endregion

        #region RenameEventArgs
        /// <summary>
        /// Carries the new name that was just applied to Title.
        /// </summary>
        public class RenameEventArgs : EventArgs
        {
            #region Name Property
            /// <summary>
            /// Gets the name.
            /// </summary>
            public string Name
            {
                get;
                private set;
            } // Name
            #endregion

            #region Ctor
            public RenameEventArgs(string name)
            {
                Name = name;
            } // RenameEventArgs(name)
            #endregion
        } // RenameEventArgs
        #endregion
    } // WindowControl
}
