/*
 * A modal window where the user picks a continuous distribution by name from StatsFactory and sets
 * its censoring through an embedded control. Each selection builds a new distribution and passes
 * it to that control through RVariate. After the dialog closes with true, callers read the failure
 * distribution, censoring type, point and degree back from the control.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Brarevan.Core;

namespace Brarevan.Shell.Dialogs
{
   /// <summary>
   /// Interaction logic for ModellingSampleDialog.xaml
   /// </summary>
   public partial class ModellingSampleDialog : Window, System.ComponentModel.INotifyPropertyChanged
   {
      RVContinuous _rvariate = null;

      public RVContinuous RVariate
      {
         get { return _rvariate; }
         set
         {
            // Only a new reference raises the notification and reaches the control.
            if (_rvariate != value)
            {
               _rvariate = value;
               OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("RVariate"));
               // The setter can run before the named control exists, so it is checked first.
               if (CensoringControl != null)
                  CensoringControl.RVariate = _rvariate;
            }
         }
      }

      // Values
      public RVContinuous FailureDistribution { get { return CensoringControl.FailureDistribution; } }
      public ModellingCensoringType CensoringType { get { return CensoringControl.CensoringType; } }
      public double CensoringPoint { get { return CensoringControl.CensoringPoint.Value; } }
      public double CensoringDegree { get { return CensoringControl.CensoringDegree.Value; } }

      public ModellingSampleDialog()
      {
         InitializeComponent();

         Owner = Application.Current.MainWindow;

         this.DataContext = this;         
         // The registered laws, by their names, which CreateDistribution takes.
         lstDistributions.ItemsSource = StatsFactory.GetDistributions().Select(d => d.Name).ToList();
         // Setting the index raises SelectionChanged, which builds the first distribution through
         // RVariate.
         lstDistributions.SelectedIndex = 0;
         CensoringControl.RVariate = _rvariate;
      }

      private void btnOk_Click(object sender, RoutedEventArgs e)
      {
         // In a window shown with ShowDialog, this value becomes ShowDialog's return value.
         DialogResult = true;
         this.Close();
      }

      private void btnCancel_Click(object sender, RoutedEventArgs e)
      {
         DialogResult = false;
         this.Close();
      }

      private void Distribution_SelectionChanged(object sender, SelectionChangedEventArgs e)
      {
         // Each selection makes a fresh instance with an empty parameter array.
         RVariate = StatsFactory.CreateDistribution(lstDistributions.SelectedItem.ToString(), new double[0]);
      }

      public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
      protected void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
      {
         if (PropertyChanged != null)
            PropertyChanged(this, e);
      }
   }
}
