using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Brarevan.Core;
using Brarevan.Core.Properties;
using Brarevan.Shell.Controls;

namespace Brarevan.Shell.Dialogs
{
	/// <summary>
	/// Interaction logic for ModellingHomogeneityDistribution.xaml
	/// </summary>
	public partial class ModellingHomogeneityDistribution : Window, INotifyPropertyChanged {
		
		#region Constructor
		public ModellingHomogeneityDistribution()
		{
			this.InitializeComponent();
            // CenterOwner needs an owner to centre on.
            this.Owner = Application.Current.MainWindow;
			this.DataContext = this;

            // The registered laws, by their names, which CreateDistribution takes; choosing the
            // first one seeds RVariate through the selection handler.
            this.lstDistributions.ItemsSource = StatsFactory.GetDistributions().Select(d => d.Name).ToList();
            this.lstDistributions.SelectedIndex = 0;

            // Both censoring controls get the same instance, so both samples use one lifetime
            // distribution. This repeats the setter's push in case it ran before these controls
            // existed.
            this.CensoringControl1.RVariate = this._rvariate;
            this.CensoringControl2.RVariate = this._rvariate;
		} 
		#endregion

        #region Change Notification

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (this.PropertyChanged != null)
                PropertyChanged(this, e);
        }

        #endregion

		#region Properties

        /// <summary>
        /// Gets the failure distribution 1.
        /// </summary>
        /// <value>The failure distribution 1.</value>
        public RVContinuous FailureDistribution1 {
            get { return this.CensoringControl1.FailureDistribution; }
        }

        /// <summary>
        /// Random variate.
        /// </summary>
        private RVContinuous _rvariate;

        /// <summary>
        /// Gets or sets the random variate.
        /// </summary>
        /// <value>The random variate.</value>
        public RVContinuous RVariate {
            get { return this._rvariate;}
            set {
                // Each selection builds a new instance in Distribution_OnSelectionChanged, so in
                // practice only a repeated null or the same object is skipped.
                if (this._rvariate != value) {
                    this._rvariate = value;
                    this.OnPropertyChanged(new PropertyChangedEventArgs("RVariate"));
                    // The setter can run from the selection handler while InitializeComponent is
                    // still building the tree, before these fields are assigned.
                    if (this.CensoringControl1 != null)
                        this.CensoringControl1.RVariate = this._rvariate;
                    if (this.CensoringControl2 != null)
                        this.CensoringControl2.RVariate = this._rvariate;
                }
            }
        }

        /// <summary>
        /// Gets the type of the censoring.
        /// </summary>
        /// <value>The type of the censoring.</value>
        public ModellingCensoringType CensoringType1
        {
            get { return this.CensoringControl1.CensoringType; }
        }

        /// <summary>
        /// Gets the censoring point.
        /// </summary>
        /// <value>The censoring point.</value>
        public double CensoringPoint1 {
            get { return this.CensoringControl1.CensoringPoint.Value; }
        }

        /// <summary>
        /// Gets the censoring degree.
        /// </summary>
        /// <value>The censoring degree.</value>
        public double CensoringDegree1 {
            get { return this.CensoringControl1.CensoringDegree.Value; }
        }


        /// <summary>
        /// Gets the failure distribution 2.
        /// </summary>
        /// <value>The failure distribution 2.</value>
        public RVContinuous FailureDistribution2 {
            get { return this.CensoringControl2.FailureDistribution; }
        }

        /// <summary>
        /// Gets the type of the censoring.
        /// </summary>
        /// <value>The type of the censoring.</value>
        public ModellingCensoringType CensoringType2
        {
            get { return this.CensoringControl2.CensoringType; }
        }

        /// <summary>
        /// Gets the censoring point.
        /// </summary>
        /// <value>The censoring point.</value>
        public double CensoringPoint2 {
            get { return this.CensoringControl2.CensoringPoint.Value; }
        }

        /// <summary>
        /// Gets the censoring degree.
        /// </summary>
        /// <value>The censoring degree.</value>
        public double CensoringDegree2 {
            get { return this.CensoringControl2.CensoringDegree.Value; }
        }


        /// <summary>
        /// Gets the statistics.
        /// </summary>
        /// <value>The statistics.</value>
        public List<string> Statistics {
            // A new list on every read, in the fixed order Gehan, Log-rank, Cox-Mantel. It is
            // empty when nothing is checked, and an indeterminate box counts as unchecked.
            get {
                var statistics = new List<string>();
                if (this.chbGehan.IsChecked.GetValueOrDefault() == true)
                    statistics.Add(Brarevan.Core.Properties.Resources.NameGehan);
                if (this.chbLogRank.IsChecked.GetValueOrDefault() == true)
                    statistics.Add(Brarevan.Core.Properties.Resources.NameLogRank);
                if (this.chbCoxMantel.IsChecked.GetValueOrDefault() == true)
                    statistics.Add(Brarevan.Core.Properties.Resources.NameCoxMantel);
                return statistics;
            }
        }

		#endregion

		#region Methods

		private void BtnOk_OnClick(object sender, RoutedEventArgs e)
		{
			// ShowDialog returns this value to the caller.
			this.DialogResult = true;
			this.Close();
		}

		private void BtnCancel_OnClick(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
			this.Close();
		}

        private void Distribution_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Passes an empty parameter array, so the distribution's parameters come from
            // StatsFactory.CreateDistribution. The items are plain strings, so ToString yields the
            // name shown.
            this.RVariate = StatsFactory.CreateDistribution(this.lstDistributions.SelectedItem.ToString(), new double[0]);
        }

		#endregion
	}
}
