/*
 * A project-tree node that wraps a window control. It follows the control's Renamed and Removed
 * events to keep its name and its place in its parent group. It also exposes Show, Rename and
 * Remove commands that act on that control. The protected parameterless constructor builds a node
 * with no control and with inert commands.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Brarevan.Shell.Controls;
using Brarevan.Shell.Properties;
using AvalonDock;
using System.ComponentModel;

namespace Brarevan.Shell {
  public class ProjectItem: INotifyPropertyChanged {
    string _name;
    /// <summary>
    /// Must be set before the control raises Removed, because that handler removes this item from
    /// ParentItem.Items.
    /// </summary>
    internal ProjectGroup ParentItem;

    public string Name { get { return _name; }
      protected set {
        // Skips assigning an unchanged name, so no notification is raised for it.
        if (_name == value) return;
        _name = value;
        OnPropertyChanged ("Name");
      }
    }
    public ObservableCollection<ProjectGroup> Groups { get; private set; }
    public WindowControl Control { get; private set; }
    public DelegateCommand Show { get; private set; }
    public DelegateCommand Rename { get; private set; }
    public DelegateCommand Remove { get; protected set; }

    public ProjectItem (WindowControl control) {
      control.Renamed += (sender, e) => Name = e.Name;
      control.Removed += (sender, e) => ParentItem.Items.Remove(this);
      // The starting name is the control's title; later titles arrive through Renamed.
      Name = control.Title;
      Groups = new ObservableCollection<ProjectGroup> ();
      Control = control;
      Show = new DelegateCommand (() => App.ShowWindow (Control));
      Rename = new DelegateCommand(() => Control.RenameDialog ());
      Remove = new DelegateCommand(() => Control.RemoveFromProjectDialog ());
    }

    protected ProjectItem () {
      // Control is left null on this path, so code that reads Control must not be used with such
      // an item.
      Name = Resources.Other;
      Groups = new ObservableCollection<ProjectGroup> ();
      // All three properties share one command built with an empty action and a delegate that
      // always returns false.
      Show = Rename = Remove = new DelegateCommand (() => { }, () => false);
    }

    #region INotifyPropertyChanged
    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged (string name) {
      var handler = PropertyChanged;
      if (handler != null)
        handler (this, new PropertyChangedEventArgs (name));
    }
    #endregion
  }
}
