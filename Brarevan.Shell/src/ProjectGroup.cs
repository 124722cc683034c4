using System.Collections.ObjectModel;

namespace Brarevan.Shell
{
    /// <summary>
    /// Named group of project items (the project root, or a sample's models and plans) in the project tree.
    /// </summary>
    public class ProjectGroup
    {
        public string Name { get; private set; }
        public ObservableCollection<ProjectItem> Items { get; private set; }

        public ProjectGroup(string name)
        {
            Name = name;
            Items = new ObservableCollection<ProjectItem>();
        }
    }
}
