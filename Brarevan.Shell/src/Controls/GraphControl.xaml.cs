/*
 * Wraps a GraphContainer made from the given graphs and forwards each ribbon action to one of its
 * properties. A null number or font leaves the property as it is, and a null check state counts as
 * false. Previewable properties share one slot, _previewValue. The first Preview of a run saves
 * the container's current value and later previews keep it. CancelPreview writes it back and
 * empties the slot, and Change empties it so the committed value stays. The slot is shared and
 * cast to the property's type on cancel, so a run on one property must end before a preview of
 * another begins.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Brarevan.Graphs;
using Brarevan.Graphs.Dialogs;
using Brarevan.Shell.Dialogs;

namespace Brarevan.Shell.Controls
{
	/// <summary>
	/// A document with the graphs of a sample or a law; the graph tab of the ribbon changes its
	/// container through the Change methods, and a gallery previews a choice through Preview until
	/// CancelPreview puts the kept value back.
	/// </summary>
	public partial class GraphControl : WindowControl
	{
		/// <summary>
		/// Gets the container that draws the graphs
		/// </summary>
		public GraphContainer GraphContainer { get; private set; }

		/// <summary>
		/// The value a gallery preview replaced, put back by the matching CancelPreview
		/// </summary>
		private object _previewValue;

		public GraphControl(List<Graph> graphs, SampleProjectItem parent)
		{
			InitializeComponent();
			ParentProjectItem = parent;
			GraphContainer = new GraphContainer(graphs);
			// Replaces whatever content InitializeComponent set, so this must come after it.
			Content = GraphContainer;
		}

		#region General

		public void ChangePointsNumber(int? value)
		{
			// A null value means nothing was entered, so the current count stays.
			if (value.HasValue) GraphContainer.PointsNumber = value.Value;
		}

		public void ChangeColorMode(bool? value)
		{
			// An indeterminate (null) check state turns the option off.
			GraphContainer.IsColorMode = value == true;
		}

		public void ChangeShowGrid(bool? value)
		{
			GraphContainer.ShowGrid = value == true;
		}

		public void ChangeAutoGrid(bool? value)
		{
			GraphContainer.AutoGrid = value == true;
		}

		public void ChangeShowLegend(bool? value)
		{
			GraphContainer.ShowLegend = value == true;
		}

		public void Print()
		{
			new GraphPrintDialog(GraphContainer).ShowDialog();
		}

		#endregion
		#region Area

		public void ChangeArea()
		{
			// Rect is a struct, so the dialog gets a copy, and the container changes only when the
			// user confirms.
			var dialog = new AreaDialog(GraphContainer.Area);
			if (dialog.ShowDialog() == true)
				GraphContainer.Area = dialog.Area;
		}

		public void FindArea()
		{
			GraphContainer.FindArea();
		}

		// The area is Y-up: its Top is the lower edge and its Bottom the upper one, as the ribbon's
		// border boxes read them. An edge that would cross the opposite one is refused.
		public void ChangeTopBorder(double value)
		{
			var area = GraphContainer.Area;
			// The ribbon's top border is the upper edge, Rect.Bottom; Top stays. With Top 0 and
			// Bottom 10, the value 4 gives Rect(Left, 0, Width, 4). The value 0 or below is
			// refused because the height would not be positive.
			if (value > area.Top) GraphContainer.Area = new Rect(area.Left, area.Top, area.Width, value - area.Top);
		}

		public void ChangeBottomBorder(double value)
		{
			var area = GraphContainer.Area;
			// The bottom border moves Rect.Top and keeps Bottom. With Top 0 and Bottom 10, the
			// value 3 gives Rect(Left, 3, Width, 7).
			if (value < area.Bottom) GraphContainer.Area = new Rect(area.Left, value, area.Width, area.Bottom - value);
		}

		public void ChangeLeftBorder(double value)
		{
			var area = GraphContainer.Area;
			// Keeps the right edge. With Left 2 and Right 8, the value 5 gives Rect(5, Top, 3,
			// Height); the value 8 is refused as a zero width.
			if (value < area.Right) GraphContainer.Area = new Rect(value, area.Top, area.Right - value, area.Height);
		}

		public void ChangeRightBorder(double value)
		{
			var area = GraphContainer.Area;
			if (value > area.Left) GraphContainer.Area = new Rect(area.Left, area.Top, value - area.Left, area.Height);
		}

		#endregion
		#region Axes

		public void ChangeSegmentX(int? value)
		{
			// Committing ends the preview run, so a later CancelPreviewSegmentX cannot revert this
			// choice.
			_previewValue = null;
			if (value.HasValue) GraphContainer.SegmentX = value.Value;
		}

		public void PreviewSegmentX(int? value)
		{
			// Saved before the assignment, so the slot holds the value shown before the run began.
			Preview(GraphContainer.SegmentX);
			if (value.HasValue) GraphContainer.SegmentX = value.Value;
		}

		public void CancelPreviewSegmentX()
		{
			// Without a running preview there is nothing to restore; the cast expects the boxed
			// int put there by PreviewSegmentX.
			if (_previewValue != null) GraphContainer.SegmentX = (int)TakePreview();
		}

		public void ChangeSegmentY(int? value)
		{
			_previewValue = null;
			if (value.HasValue) GraphContainer.SegmentY = value.Value;
		}

		public void PreviewSegmentY(int? value)
		{
			Preview(GraphContainer.SegmentY);
			if (value.HasValue) GraphContainer.SegmentY = value.Value;
		}

		public void CancelPreviewSegmentY()
		{
			if (_previewValue != null) GraphContainer.SegmentY = (int)TakePreview();
		}

		public void ChangeTextX(string value)
		{
			GraphContainer.TextX = value;
		}

		public void ChangeTextY(string value)
		{
			GraphContainer.TextY = value;
		}

		#endregion
		#region Fonts

		public void ChangeAxesFontFamily(FontFamily value)
		{
			_previewValue = null;
			// A null family means no font was picked; the current one stays.
			if (value != null) GraphContainer.AxesFontFamily = value;
		}

		public void PreviewAxesFontFamily(FontFamily value)
		{
			Preview(GraphContainer.AxesFontFamily);
			if (value != null) GraphContainer.AxesFontFamily = value;
		}

		public void CancelPreviewAxesFontFamily()
		{
			if (_previewValue != null) GraphContainer.AxesFontFamily = (FontFamily)TakePreview();
		}

		public void ChangeAxesFontSize(double? value)
		{
			_previewValue = null;
			if (value.HasValue) GraphContainer.AxesFontSize = value.Value;
		}

		public void PreviewAxesFontSize(double? value)
		{
			Preview(GraphContainer.AxesFontSize);
			if (value.HasValue) GraphContainer.AxesFontSize = value.Value;
		}

		public void CancelPreviewAxesFontSize()
		{
			if (_previewValue != null) GraphContainer.AxesFontSize = (double)TakePreview();
		}

		public void ChangeAxesFontBold(bool? value)
		{
			// Null and false both give the normal weight.
			GraphContainer.AxesFontWeight = value == true ? FontWeights.Bold : FontWeights.Normal;
		}

		public void ChangeAxesFontItalic(bool? value)
		{
			GraphContainer.AxesFontStyle = value == true ? FontStyles.Italic : FontStyles.Normal;
		}

		public void ChangeLegendFontFamily(FontFamily value)
		{
			_previewValue = null;
			if (value != null) GraphContainer.LegendFontFamily = value;
		}

		public void PreviewLegendFontFamily(FontFamily value)
		{
			Preview(GraphContainer.LegendFontFamily);
			if (value != null) GraphContainer.LegendFontFamily = value;
		}

		public void CancelPreviewLegendFontFamily()
		{
			if (_previewValue != null) GraphContainer.LegendFontFamily = (FontFamily)TakePreview();
		}

		public void ChangeLegendFontSize(double? value)
		{
			_previewValue = null;
			if (value.HasValue) GraphContainer.LegendFontSize = value.Value;
		}

		public void PreviewLegendFontSize(double? value)
		{
			Preview(GraphContainer.LegendFontSize);
			if (value.HasValue) GraphContainer.LegendFontSize = value.Value;
		}

		public void CancelPreviewLegendFontSize()
		{
			if (_previewValue != null) GraphContainer.LegendFontSize = (double)TakePreview();
		}

		public void ChangeLegendFontBold(bool? value)
		{
			GraphContainer.LegendFontWeight = value == true ? FontWeights.Bold : FontWeights.Normal;
		}

		public void ChangeLegendFontItalic(bool? value)
		{
			GraphContainer.LegendFontStyle = value == true ? FontStyles.Italic : FontStyles.Normal;
		}

		#endregion
		#region Legend

		public void ChangeLegendColumns(int? value)
		{
			_previewValue = null;
			if (value.HasValue) GraphContainer.LegendColumnsNumber = value.Value;
		}

		public void PreviewLegendColumns(int? value)
		{
			Preview(GraphContainer.LegendColumnsNumber);
			if (value.HasValue) GraphContainer.LegendColumnsNumber = value.Value;
		}

		public void CancelPreviewLegendColumns()
		{
			if (_previewValue != null) GraphContainer.LegendColumnsNumber = (int)TakePreview();
		}

		#endregion

		/// <summary>
		/// Keeps the value before the first of a run of previews
		/// </summary>
		private void Preview(object current)
		{
			// Only the first value of a run is kept. With SegmentX 5, previews of 8 and then 10
			// followed by a cancel restore 5, not 8.
			if (_previewValue == null) _previewValue = current;
		}

		private object TakePreview()
		{
			var value = _previewValue;
			// Emptied before returning, so the next Preview starts a new run.
			_previewValue = null;
			return value;
		}
	}
}
