/*
 * Modal dialog, owned by the main window, where the user picks a kernel function, a
 * smoothing-parameter method and, for the nearest-neighbour method, a neighbour count; callers
 * read the three properties after ShowDialog returns true.
 */
using System.Windows;
using System.Windows.Controls;

using Brarevan.Core;
using Brarevan.Core.NonparametricMethods;

namespace Brarevan.Shell.Dialogs
{
	public partial class KernelFunctionDialog
	{
		#region **** Properties ****

		public IKernelFunction Function
		{
			// A new kernel function is built from the selected item's text on each read, and an
			// item must be selected because SelectedItem is dereferenced.
			get { return StatsFactory.CreateKernelFunction(cbFunction.SelectedItem.ToString()); }
		}

		/// <summary>
		/// Set only by cbMethod_SelectionChanged, so it keeps the enum's default value until a
		/// method is chosen.
		/// </summary>
		public SmoothingParameterMethod Method { get; private set; }

		public int NeighboursNumber
		{
			get { return txtNeighboursNumber.Value; }
		}

		#endregion

		#region **** Constructor ****

		public KernelFunctionDialog()
		{
			InitializeComponent();

			cbFunction.ItemsSource = StatsFactory.KernelFunctionsInfo;
			cbMethod.ItemsSource = EnumExtensions.GetDescriptions(typeof (SmoothingParameterMethod));

			Owner = Application.Current.MainWindow;
		}

		#endregion

		#region **** Events handlers ****

		private void OkButton_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
			Close();
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
			Close();
		}

		private void cbMethod_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// The combo box lists enum descriptions, so the selected text is mapped back to its
			// enum value.
			Method = (SmoothingParameterMethod) EnumExtensions.ParseDescription(typeof (SmoothingParameterMethod),
			                                                                    cbMethod.SelectedItem.ToString());

			// The neighbour count is used only by the nearest-neighbour method, so its box is
			// hidden for every other method.
			txtNeighboursNumber.Visibility = Method == SmoothingParameterMethod.NearestNeighbour
			                                 	? Visibility.Visible
			                                 	: Visibility.Collapsed;

		}

		#endregion
	}
}
