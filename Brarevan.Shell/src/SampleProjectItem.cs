using Brarevan.Shell.Properties;

namespace Brarevan.Shell
{
    /// <summary>
    /// Project tree node of one sample (or the "Other" node), holding the sample's models and plans.
    /// </summary>
    public class SampleProjectItem : ProjectItem
    {
        public ProjectGroup Models { get; private set; }
        public ProjectGroup Plans { get; private set; }

        /// <summary>
        /// The "Other" node, which has no window.
        /// </summary>
        public SampleProjectItem()
        {
            InitializeGroups();
        }

        public SampleProjectItem(WindowControl control)
            : base(control)
        {
            InitializeGroups();
        }

        /// <summary>
        /// Puts the item (a distribution or model window) under Models; its Removed handler takes it
        /// out of there again.
        /// </summary>
        public void AddItem(ProjectItem item)
        {
            Models.Items.Add(item);
            item.ParentItem = Models;
        }

        private void InitializeGroups()
        {
            Models = new ProjectGroup(Resources.Model);
            Plans = new ProjectGroup(Resources.PlanExperiment);
            Groups.Add(Models);
            Groups.Add(Plans);
        }
    }
}
