using System.Windows;
using System.Windows.Controls;
using Brarevan.Core;
using Brarevan.Core.Attributes;

namespace Brarevan.Shell.Controls
{
	/// <summary>
	/// The censoring of a simulated sample: its type, and the point (type I), the degree (the share
	/// censored: type II, and type I through the law's quantile) or the law of the censoring
	/// variable (random censoring).
	/// </summary>
	public partial class CensoringControl : UserControl
	{
		private RVContinuous _rvariate;

		/// <summary>
		/// Gets or sets the law of the simulated lifetimes; the type I point follows the degree
		/// through its quantile.
		/// </summary>
		public RVContinuous RVariate
		{
			get { return _rvariate; }
			set
			{
				_rvariate = value;
				UpdatePoint();
			}
		}

		/// <summary>
		/// Gets the law of the censoring variable (random censoring), or null.
		/// </summary>
		public RVContinuous FailureDistribution
		{
			get
			{
				var info = cbFailure.SelectedItem as StatsObjectAttribute;
				return info == null ? null : StatsFactory.CreateDistribution(info.Name);
			}
		}

		/// <summary>
		/// Gets the chosen censoring type.
		/// </summary>
		public ModellingCensoringType CensoringType
		{
			get { return (ModellingCensoringType)cbType.SelectedIndex; }
		}

		public CensoringControl()
		{
			InitializeComponent();
			cbFailure.ItemsSource = StatsFactory.GetDistributions();
			cbFailure.SelectedIndex = 0;
			UpdateVisibility();
		}

		private void cbType_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			UpdateVisibility();
		}

		private void CensoringDegree_ValueChanged(object sender, ValueEventArgs<double> e)
		{
			UpdatePoint();
		}

		private void UpdatePoint()
		{
			if (_rvariate != null && CensoringPoint != null && CensoringDegree.Value > 0 && CensoringDegree.Value < 1)
				CensoringPoint.Value = _rvariate.FInv(1 - CensoringDegree.Value);
		}

		private void UpdateVisibility()
		{
			// Set while InitializeComponent still builds the panel, before these exist.
			if (pnlFailure == null)
				return;
			var type = CensoringType;
			CensoringPoint.Visibility = type == ModellingCensoringType.RightFirst ? Visibility.Visible : Visibility.Collapsed;
			CensoringDegree.Visibility = type == ModellingCensoringType.RightFirst || type == ModellingCensoringType.RightSecond
				? Visibility.Visible : Visibility.Collapsed;
			pnlFailure.Visibility = type == ModellingCensoringType.RightMulti ? Visibility.Visible : Visibility.Collapsed;
		}
	}
}
