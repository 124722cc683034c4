using System.Windows.Controls;
using Brarevan.Core;
using Brarevan.Shell.Interfaces;
using CoreSettings = Brarevan.Core.Properties.Settings;

namespace Brarevan.Shell.Dialogs
{
    /// <summary>
    /// The settings of the calculations (Core's settings): the decimal digits of printed numbers
    /// and the method of the confidence intervals. The combo's items follow the enum's order.
    /// </summary>
    public partial class CalculationSettingsPage : TabItem, ISettingsPage
    {
        public string PageName
        {
            get { return (string)Header; }
        }

        public CalculationSettingsPage()
        {
            InitializeComponent();
            txtDecimalDigits.Value = CoreSettings.Default.NumberDecimalDigits;
            cbConfidenceIntervalMethod.SelectedIndex = (int)CoreSettings.Default.ConfidenceIntervalMethod;
        }

        public void Save()
        {
            CoreSettings.Default.NumberDecimalDigits = txtDecimalDigits.Value;
            CoreSettings.Default.ConfidenceIntervalMethod = (ConfidenceIntervalMethod)cbConfidenceIntervalMethod.SelectedIndex;
            CoreSettings.Default.Save();
        }
    }
}
