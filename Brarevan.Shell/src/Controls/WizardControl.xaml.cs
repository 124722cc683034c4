/*
 * Document tab showing the analysis wizard for one sample project item. The constructor picks the
 * page set by the kind of control the item holds: plain sample or sample with covariate. The last
 * two pages are enabled only when the item already has models. A CollectionChanged handler on the
 * model list applies that rule again as models are added or removed. The control is its own
 * DataContext, so the XAML binds to Pages directly.
 */
using System.Windows;
using Brarevan.Shell.WizardForSample;
using AvalonDock;
using System.Windows.Controls;
using Brarevan.Shell.WizardForSampleWithCovariate;
using System.Collections.ObjectModel;
using Brarevan.Shell.Interfaces;
using System.Collections.Specialized;

namespace Brarevan.Shell.Controls
{
    /// <summary>
    /// Interaction logic for WizardControl.xaml
    /// </summary>
    public partial class WizardControl : DocumentContent
    {
        /// <summary>
        /// Assigned only by the two Initialize methods; if the item's control is of neither known
        /// type, it stays null.
        /// </summary>
        public ObservableCollection<IWizardPage> Pages { get; private set; }

        public WizardControl(SampleProjectItem projectItem)
        {
            // initialize opened pages
            SampleControl sampleControl = projectItem.Control as SampleControl;
            if (sampleControl != null)
                InitializeWizardForSample(sampleControl, (projectItem.Models.Items.Count != 0));
            else
            {
                SampleWithCovariateControl sampleWithCovariateControl = projectItem.Control as SampleWithCovariateControl;
                if (sampleWithCovariateControl != null)
                    InitializeWizardForSampleWithCovariate(sampleWithCovariateControl, (projectItem.Models.Items.Count != 0));
            }
            InitializeComponent();
            // Title comes from the item's control, which must be a ManagedContent or the cast
            // throws.
            Title = ((ManagedContent)projectItem.Control).Title;
            DataContext = this;

            // Any change to the model collection applies the rule again: the first two pages stay
            // enabled, hypothesis testing and prognosis only while the sample has a model.
            projectItem.Models.Items.CollectionChanged += delegate(object sender, NotifyCollectionChangedEventArgs e)
            {
                foreach (IWizardPage page in Pages)
                {
                    page.IsEnabled = Pages.IndexOf(page) < 2 || projectItem.Models.Items.Count != 0;
                }
            };
        }

        /// <summary>
        /// Builds four pages in a fixed order; the first two are always enabled. The flag, true
        /// when the item has models, enables hypothesis testing and prognosis. The constructor's
        /// handler relies on this order through IndexOf.
        /// </summary>
        private void InitializeWizardForSample(SampleControl sampleControl, bool enableHypothesisPage)
        {
            Pages = new ObservableCollection<IWizardPage>()
            {
                new WizardForSample.NonparametricMethodsPage(sampleControl) { IsEnabled = true },
                new WizardForSample.ModelPage(sampleControl) { IsEnabled = true },
                new WizardForSample.HypothesisTestingPage(sampleControl) { IsEnabled = enableHypothesisPage },
                new WizardForSample.PrognosisPage(sampleControl) { IsEnabled = enableHypothesisPage }
            };
        }

        /// <summary>
        /// Same order and enabling rule as InitializeWizardForSample, built from the covariate page
        /// types.
        /// </summary>
        private void InitializeWizardForSampleWithCovariate(SampleWithCovariateControl sampleControl, bool enableHypothesisPage)
        {
            Pages = new ObservableCollection<IWizardPage>()
            {
                new WizardForSampleWithCovariate.NonparametricMethodsPage(sampleControl) { IsEnabled = true },
                new WizardForSampleWithCovariate.ModelPage(sampleControl) { IsEnabled = true },
                new WizardForSampleWithCovariate.HypothesisTestingPage(sampleControl) { IsEnabled = enableHypothesisPage },
                new WizardForSampleWithCovariate.PrognosisPage(sampleControl) { IsEnabled = enableHypothesisPage }
            };
        }
    }
}
