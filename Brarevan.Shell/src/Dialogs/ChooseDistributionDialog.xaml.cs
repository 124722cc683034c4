using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Brarevan.Core.Attributes;

namespace Brarevan.Shell.Dialogs
{
    /// <summary>
    /// Lets the user tick the laws (by their registered names) a task tries.
    /// </summary>
    public partial class ChooseDistributionDialog : Window
    {
        /// <summary>
        /// One line of the list.
        /// </summary>
        public class Item
        {
            public string Name { get; set; }
            public bool IsChecked { get; set; }
        }

        private readonly List<Item> _items;

        /// <summary>
        /// Gets the names ticked, in the order listed.
        /// </summary>
        public List<string> Distributions
        {
            get { return _items.Where(i => i.IsChecked).Select(i => i.Name).ToList(); }
        }

        /// <param name="distributions">The laws listed</param>
        /// <param name="isChecked">Whether every law starts ticked</param>
        public ChooseDistributionDialog(IEnumerable<StatsObjectAttribute> distributions, bool isChecked)
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            _items = distributions.Select(d => new Item { Name = d.Name, IsChecked = isChecked }).ToList();
            lstDistributions.ItemsSource = _items;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            if (Distributions.Count != 0)
                DialogResult = true;
        }
    }
}
