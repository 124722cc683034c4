// Stand-in for AvalonDock, the outside docking library the Shell was written against, which cannot
// be had here. It holds only what Brarevan calls: ManagedContent (Title as a dependency property,
// bool Close()), DocumentContent, DockableContent and a DockingManager that shows documents as
// tabs, floating ones in windows of their own and keeps hidden ones until they are shown.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace AvalonDock
{
    /// <summary>
    /// Content the docking manager can show, under its Title.
    /// </summary>
    public class ManagedContent : ContentControl
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(ManagedContent));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        internal DockingManager Manager;

        /// <summary>
        /// Takes the content out of its manager (tab, floating window or hidden list).
        /// </summary>
        /// <returns>True once the content is closed.</returns>
        public bool Close()
        {
            if (Manager != null)
                Manager.Remove(this);
            return true;
        }
    }

    /// <summary>
    /// A document: shown as a tab of the manager's document area.
    /// </summary>
    public class DocumentContent : ManagedContent
    {
    }

    /// <summary>
    /// A pane placed by the layout (docked inside the manager's panel).
    /// </summary>
    public class DockableContent : ManagedContent
    {
    }

    /// <summary>
    /// A dock panel whose children (dockable panes) are docked as DockPanel.Dock says, the
    /// remaining space holding the documents as tabs.
    /// </summary>
    public class DockingManager : DockPanel
    {
        readonly TabControl _documents = new TabControl();
        readonly List<ManagedContent> _contents = new List<ManagedContent>();
        readonly Dictionary<ManagedContent, Window> _floating = new Dictionary<ManagedContent, Window>();

        public DockingManager()
        {
            _documents.SelectionChanged += (sender, e) =>
            {
                if (e.OriginalSource == _documents)
                {
                    var handler = ActiveContentChanged;
                    if (handler != null)
                        handler(this, EventArgs.Empty);
                }
            };
        }

        /// <summary>
        /// Raised when another document becomes the active one.
        /// </summary>
        public event EventHandler ActiveContentChanged;

        /// <summary>
        /// Gets the document of the selected tab, or null.
        /// </summary>
        public ManagedContent ActiveContent
        {
            get
            {
                var tab = _documents.SelectedItem as TabItem;
                return tab == null ? null : tab.Content as ManagedContent;
            }
        }

        /// <summary>
        /// Gets every content shown, floating or hidden in this manager.
        /// </summary>
        public IEnumerable<ManagedContent> Contents
        {
            get { return _contents.ToArray(); }
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Added after the panes of the layout, so the documents fill the space they leave.
            Children.Add(_documents);
        }

        /// <summary>
        /// Shows the content as the active document (or brings its floating window to front).
        /// </summary>
        public void Show(ManagedContent content)
        {
            Window window;
            if (_floating.TryGetValue(content, out window))
            {
                window.Activate();
                return;
            }
            Attach(content);
            var tab = FindTab(content);
            if (tab == null)
            {
                tab = new TabItem { Content = content };
                tab.SetBinding(HeaderedContentControl.HeaderProperty, new Binding("Title") { Source = content });
                _documents.Items.Add(tab);
            }
            _documents.SelectedItem = tab;
        }

        /// <summary>
        /// Shows the content in a window of its own.
        /// </summary>
        public void ShowAsFloatingWindow(ManagedContent content)
        {
            Detach(content);
            Attach(content);
            var window = new Window { Content = content, Owner = Window.GetWindow(this), Width = 640, Height = 480 };
            window.SetBinding(Window.TitleProperty, new Binding("Title") { Source = content });
            window.Closed += (sender, e) =>
            {
                if (_floating.Remove(content))
                    Remove(content);
            };
            _floating[content] = window;
            window.Show();
        }

        /// <summary>
        /// Keeps the content in the manager without showing it, until Show is called.
        /// </summary>
        public void Hide(ManagedContent content)
        {
            Detach(content);
            Attach(content);
        }

        internal void Remove(ManagedContent content)
        {
            Detach(content);
            _contents.Remove(content);
            content.Manager = null;
        }

        void Attach(ManagedContent content)
        {
            if (!_contents.Contains(content))
                _contents.Add(content);
            content.Manager = this;
        }

        void Detach(ManagedContent content)
        {
            var tab = FindTab(content);
            if (tab != null)
            {
                tab.Content = null;
                _documents.Items.Remove(tab);
            }
            Window window;
            if (_floating.TryGetValue(content, out window))
            {
                _floating.Remove(content);
                window.Content = null;
                window.Close();
            }
        }

        TabItem FindTab(ManagedContent content)
        {
            return _documents.Items.OfType<TabItem>().FirstOrDefault(tab => tab.Content == content);
        }
    }
}
