using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Brarevan.Graphs
{
	/// <summary>
	/// Holds graphs and draws them in a plot area framed by axes with ticks, grid and titles, above a
	/// legend. Area is in function coordinates with Y up: Area.Top is the lower edge and Area.Bottom
	/// the upper one.
	/// </summary>
	public class GraphContainer : DockPanel, INotifyPropertyChanged
	{
		#region Fields
		private const double Spacing = 4;
		private const double TickLength = 4;
		private static readonly Pen AxisPen = new Pen(Brushes.Black, 1);
		private static readonly Pen GridPen = new Pen(Brushes.LightGray, 0.5);

		private readonly List<Graph> _graphs = new List<Graph>();
		private readonly Plot _plot;
		private readonly UniformGrid _legend = new UniformGrid { Columns = 1, Margin = new Thickness(Spacing) };
		private readonly List<Action<double>> _topChange = new List<Action<double>>();
		private readonly List<Action<double>> _bottomChange = new List<Action<double>>();
		private readonly List<Action<double>> _leftChange = new List<Action<double>>();
		private readonly List<Action<double>> _rightChange = new List<Action<double>>();

		// True when the paths must be computed again; otherwise a new size only scales them.
		private bool _dirty = true;
		private Size _calculatedSize;

		private Rect _area = new Rect(0, 0, 1, 1);
		private int _pointsNumber = 100;
		private bool _isColorMode = true;
		private bool _showGrid = true;
		private bool _autoGrid = true;
		private bool _showLegend = true;
		private int _segmentX = 10;
		private int _segmentY = 10;
		private int _legendColumnsNumber = 1;
		private string _textX = "";
		private string _textY = "";
		private FontFamily _axesFontFamily = SystemFonts.MessageFontFamily;
		private double _axesFontSize = 12;
		private FontWeight _axesFontWeight = FontWeights.Normal;
		private FontStyle _axesFontStyle = FontStyles.Normal;
		#endregion
		#region Constructors

		public GraphContainer()
		{
			Palette = new Palette();
			Background = Brushes.White;
			_plot = new Plot(this);
			SetDock(_legend, Dock.Bottom);
			Children.Add(_legend);
			Children.Add(_plot);
			LegendFontFamily = SystemFonts.MessageFontFamily;
			LegendFontSize = 12;
			LegendFontWeight = FontWeights.Normal;
			LegendFontStyle = FontStyles.Normal;
		}

		/// <summary>
		/// Holds the graphs and fits the area to them
		/// </summary>
		public GraphContainer(IEnumerable<Graph> graphs) : this()
		{
			foreach (var graph in graphs)
				AddGraph(graph);
			FindArea();
		}

		#endregion
		#region Properties

		/// <summary>
		/// Styles for graphs that have none
		/// </summary>
		internal Palette Palette { get; private set; }

		/// <summary>
		/// The graphs, in legend order
		/// </summary>
		public ReadOnlyCollection<Graph> Graphs
		{
			get { return _graphs.AsReadOnly(); }
		}

		/// <summary>
		/// The plot area in pixels, inside the axes
		/// </summary>
		public Rect LocalArea { get; private set; }

		/// <summary>
		/// The shown part of the plane (X from Left to Right, Y from Top up to Bottom)
		/// </summary>
		public Rect Area
		{
			get { return _area; }
			set
			{
				if (_area == value)
					return;
				_area = value;
				Recalculate("Area");
				foreach (var change in _topChange) change(value.Top);
				foreach (var change in _bottomChange) change(value.Bottom);
				foreach (var change in _leftChange) change(value.Left);
				foreach (var change in _rightChange) change(value.Right);
			}
		}

		/// <summary>
		/// Number of steps each graph is computed in
		/// </summary>
		public int PointsNumber
		{
			get { return _pointsNumber; }
			set { if (Set(ref _pointsNumber, Math.Max(1, value), "PointsNumber")) Recalculate(null); }
		}

		/// <summary>
		/// Colour pens and dots, or the monochrome dash styles
		/// </summary>
		public bool IsColorMode
		{
			get { return _isColorMode; }
			set
			{
				if (Set(ref _isColorMode, value, "IsColorMode"))
				{
					Recalculate(null);
					UpdateLegend();
				}
			}
		}

		public bool ShowGrid
		{
			get { return _showGrid; }
			set { if (Set(ref _showGrid, value, "ShowGrid")) _plot.InvalidateVisual(); }
		}

		/// <summary>
		/// Ticks at round values about SegmentX (SegmentY) apart, instead of exactly that many
		/// equal segments
		/// </summary>
		public bool AutoGrid
		{
			get { return _autoGrid; }
			set { if (Set(ref _autoGrid, value, "AutoGrid")) _plot.InvalidateVisual(); }
		}

		public bool ShowLegend
		{
			get { return _showLegend; }
			set
			{
				if (Set(ref _showLegend, value, "ShowLegend"))
					_legend.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
			}
		}

		/// <summary>
		/// Number of segments of the X axis
		/// </summary>
		public int SegmentX
		{
			get { return _segmentX; }
			set { if (Set(ref _segmentX, Math.Max(1, value), "SegmentX")) _plot.InvalidateVisual(); }
		}

		/// <summary>
		/// Number of segments of the Y axis
		/// </summary>
		public int SegmentY
		{
			get { return _segmentY; }
			set { if (Set(ref _segmentY, Math.Max(1, value), "SegmentY")) _plot.InvalidateVisual(); }
		}

		public int LegendColumnsNumber
		{
			get { return _legendColumnsNumber; }
			set
			{
				if (Set(ref _legendColumnsNumber, Math.Max(1, value), "LegendColumnsNumber"))
					_legend.Columns = _legendColumnsNumber;
			}
		}

		/// <summary>
		/// Title of the X axis
		/// </summary>
		public string TextX
		{
			get { return _textX; }
			set { if (Set(ref _textX, value ?? "", "TextX")) _plot.InvalidateVisual(); }
		}

		/// <summary>
		/// Title of the Y axis
		/// </summary>
		public string TextY
		{
			get { return _textY; }
			set { if (Set(ref _textY, value ?? "", "TextY")) _plot.InvalidateVisual(); }
		}

		public FontFamily AxesFontFamily
		{
			get { return _axesFontFamily; }
			set { if (Set(ref _axesFontFamily, value, "AxesFontFamily")) _plot.InvalidateVisual(); }
		}

		public double AxesFontSize
		{
			get { return _axesFontSize; }
			set { if (Set(ref _axesFontSize, value, "AxesFontSize")) _plot.InvalidateVisual(); }
		}

		public FontWeight AxesFontWeight
		{
			get { return _axesFontWeight; }
			set { if (Set(ref _axesFontWeight, value, "AxesFontWeight")) _plot.InvalidateVisual(); }
		}

		public FontStyle AxesFontStyle
		{
			get { return _axesFontStyle; }
			set { if (Set(ref _axesFontStyle, value, "AxesFontStyle")) _plot.InvalidateVisual(); }
		}

		// The legend fonts are inherited by the legend's text boxes.
		public FontFamily LegendFontFamily
		{
			get { return (FontFamily) _legend.GetValue(TextElement.FontFamilyProperty); }
			set { _legend.SetValue(TextElement.FontFamilyProperty, value); OnPropertyChanged("LegendFontFamily"); }
		}

		public double LegendFontSize
		{
			get { return (double) _legend.GetValue(TextElement.FontSizeProperty); }
			set { _legend.SetValue(TextElement.FontSizeProperty, value); OnPropertyChanged("LegendFontSize"); }
		}

		public FontWeight LegendFontWeight
		{
			get { return (FontWeight) _legend.GetValue(TextElement.FontWeightProperty); }
			set { _legend.SetValue(TextElement.FontWeightProperty, value); OnPropertyChanged("LegendFontWeight"); }
		}

		public FontStyle LegendFontStyle
		{
			get { return (FontStyle) _legend.GetValue(TextElement.FontStyleProperty); }
			set { _legend.SetValue(TextElement.FontStyleProperty, value); OnPropertyChanged("LegendFontStyle"); }
		}

		#endregion
		#region Area edge notifications

		// Each action is called with the new edge whenever Area changes; registering the same
		// action again has no effect.
		public void RegisterTopChange(Action<double> change) { Register(_topChange, change); }
		public void RegisterBottomChange(Action<double> change) { Register(_bottomChange, change); }
		public void RegisterLeftChange(Action<double> change) { Register(_leftChange, change); }
		public void RegisterRightChange(Action<double> change) { Register(_rightChange, change); }

		private static void Register(List<Action<double>> list, Action<double> change)
		{
			if (!list.Contains(change))
				list.Add(change);
		}

		#endregion
		#region Graphs

		public void AddGraph(Graph graph)
		{
			_graphs.Add(graph);
			graph.AddToContainer(this);
			graph.Update += OnGraphChanged;
			graph.Redraw += OnGraphChanged;
			graph.Delete += OnGraphDelete;
			graph.PropertyChanged += OnGraphPropertyChanged;
			UpdateLegend();
			Recalculate(null);
		}

		public void RemoveGraph(Graph graph)
		{
			if (!_graphs.Remove(graph))
				return;
			graph.Update -= OnGraphChanged;
			graph.Redraw -= OnGraphChanged;
			graph.Delete -= OnGraphDelete;
			graph.PropertyChanged -= OnGraphPropertyChanged;
			// With no graphs left, the next one again gets the first colour and styles.
			if (_graphs.Count == 0)
				Palette.Reset();
			UpdateLegend();
			Recalculate(null);
		}

		/// <summary>
		/// Fits the area to the visible graphs
		/// </summary>
		public void FindArea()
		{
			var graphs = _graphs.Where(g => g.Visible).ToList();
			if (graphs.Count == 0)
				return;
			double left = double.MaxValue, right = double.MinValue;
			foreach (var graph in graphs)
			{
				var x = graph.FindIntervalX();
				left = Math.Min(left, x.Item1);
				right = Math.Max(right, x.Item2);
			}
			double bottom = double.MaxValue, top = double.MinValue;
			foreach (var graph in graphs)
			{
				var y = graph.FindIntervalY(left, right);
				if (IsFinite(y.Item1)) bottom = Math.Min(bottom, y.Item1);
				if (IsFinite(y.Item2)) top = Math.Max(top, y.Item2);
			}
			if (bottom > top)
			{
				bottom = 0;
				top = 1;
			}
			// A flat graph gets a unit band around it; otherwise 5% is left above and below.
			double margin = top - bottom > 1e-12 ? 0.05 * (top - bottom) : 0.5;
			Area = new Rect(left, bottom - margin, right - left, top - bottom + 2 * margin);
		}

		private static bool IsFinite(double value)
		{
			return !double.IsNaN(value) && !double.IsInfinity(value);
		}

		private void OnGraphChanged(object sender, EventArgs e)
		{
			Recalculate(null);
		}

		private void OnGraphDelete(object sender, EventArgs e)
		{
			RemoveGraph((Graph) sender);
		}

		private void OnGraphPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			_plot.InvalidateVisual();
		}

		/// <summary>
		/// Rebuilds the legend: a thumbnail in the graph's pen and its editable name, both with the
		/// graph's context menu
		/// </summary>
		private void UpdateLegend()
		{
			_legend.Children.Clear();
			foreach (var graph in _graphs)
			{
				var thumbnail = new Path { Width = 140, Height = 10, VerticalAlignment = VerticalAlignment.Center, Stretch = Stretch.None };
				thumbnail.SetBinding(Path.DataProperty, new Binding("Thumbnail") { Source = graph });
				thumbnail.SetBinding(Shape.StrokeProperty, new Binding("Pen.Brush") { Source = graph });
				thumbnail.SetBinding(Shape.FillProperty, new Binding("Pen.Brush") { Source = graph });
				thumbnail.SetBinding(Shape.StrokeThicknessProperty, new Binding("Pen.Thickness") { Source = graph });
				thumbnail.SetBinding(Shape.StrokeDashArrayProperty, new Binding("Pen.DashStyle.Dashes") { Source = graph });
				// Thumbnails are drawn along y = 0, so they are moved to the middle of the row.
				thumbnail.RenderTransform = new TranslateTransform(0, 5);

				var name = new TextBox { BorderThickness = new Thickness(0), Background = Brushes.Transparent,
					VerticalAlignment = VerticalAlignment.Center, ContextMenu = graph.ContextMenu };
				name.SetBinding(TextBox.TextProperty, new Binding("Name") { Source = graph });
				name.SetBinding(TextBoxBase.IsReadOnlyProperty, new Binding("NameReadOnly") { Source = graph });
				var g = graph;
				// Renaming ends when the name loses focus.
				name.LostFocus += (sender, e) => g.NameReadOnly = true;

				var item = new StackPanel { Orientation = Orientation.Horizontal, Background = Brushes.Transparent,
					ContextMenu = graph.ContextMenu };
				item.Children.Add(thumbnail);
				item.Children.Add(name);
				item.MouseEnter += (sender, e) => g.Selected = true;
				item.MouseLeave += (sender, e) => g.Selected = false;
				_legend.Children.Add(item);
			}
		}

		#endregion
		#region Drawing

		private void Recalculate(string propertyName)
		{
			_dirty = true;
			_plot.InvalidateVisual();
			if (propertyName != null)
				OnPropertyChanged(propertyName);
		}

		/// <summary>
		/// Draws the axes, grid, titles and graphs into a plot of the given size
		/// </summary>
		private void Render(DrawingContext dc, Size size)
		{
			var typeface = new Typeface(AxesFontFamily, AxesFontStyle, AxesFontWeight, FontStretches.Normal);
			double pixelsPerDip = VisualTreeHelper.GetDpi(_plot).PixelsPerDip;
			Func<string, FormattedText> text = s => new FormattedText(s, CultureInfo.CurrentCulture,
				FlowDirection.LeftToRight, typeface, AxesFontSize, Brushes.Black, pixelsPerDip);

			var ticksX = Ticks(Area.Left, Area.Right, SegmentX);
			var ticksY = Ticks(Area.Top, Area.Bottom, SegmentY);
			var labelsX = ticksX.Select(t => text(Format(t.Item2))).ToList();
			var labelsY = ticksY.Select(t => text(Format(t.Item2))).ToList();
			var titleX = text(TextX);
			var titleY = text(TextY);
			double lineHeight = text("0").Height;

			double left = labelsY.Select(l => l.Width).DefaultIfEmpty(0).Max() + TickLength + 2 * Spacing +
				(TextY.Length > 0 ? lineHeight + Spacing : 0);
			double bottom = lineHeight + TickLength + 2 * Spacing + (TextX.Length > 0 ? lineHeight + Spacing : 0);
			double top = lineHeight / 2 + Spacing;
			double right = labelsX.Select(l => l.Width / 2).DefaultIfEmpty(0).LastOrDefault() + Spacing;
			var local = new Rect(left, top, Math.Max(1, size.Width - left - right), Math.Max(1, size.Height - top - bottom));
			LocalArea = local;

			if (_dirty)
			{
				foreach (var graph in _graphs)
					graph.CalculatePoints();
				_dirty = false;
				_calculatedSize = local.Size;
			}
			else if (local.Size != _calculatedSize)
			{
				foreach (var graph in _graphs)
					graph.PathTransform(local.Size);
			}

			// Grid, ticks and tick labels
			for (int i = 0; i < ticksX.Count; i++)
			{
				double x = local.Left + local.Width * ticksX[i].Item1;
				if (ShowGrid)
					dc.DrawLine(GridPen, new Point(x, local.Top), new Point(x, local.Bottom));
				dc.DrawLine(AxisPen, new Point(x, local.Bottom), new Point(x, local.Bottom + TickLength));
				dc.DrawText(labelsX[i], new Point(x - labelsX[i].Width / 2, local.Bottom + TickLength + Spacing));
			}
			for (int i = 0; i < ticksY.Count; i++)
			{
				double y = local.Bottom - local.Height * ticksY[i].Item1;
				if (ShowGrid)
					dc.DrawLine(GridPen, new Point(local.Left, y), new Point(local.Right, y));
				dc.DrawLine(AxisPen, new Point(local.Left - TickLength, y), new Point(local.Left, y));
				dc.DrawText(labelsY[i], new Point(local.Left - TickLength - Spacing - labelsY[i].Width, y - lineHeight / 2));
			}
			dc.DrawRectangle(null, AxisPen, local);

			// Axis titles: X centred below the labels, Y turned upwards left of them
			if (TextX.Length > 0)
				dc.DrawText(titleX, new Point(local.Left + (local.Width - titleX.Width) / 2, size.Height - Spacing - lineHeight));
			if (TextY.Length > 0)
			{
				dc.PushTransform(new RotateTransform(-90, Spacing, local.Top + (local.Height + titleY.Width) / 2));
				dc.DrawText(titleY, new Point(Spacing, local.Top + (local.Height + titleY.Width) / 2));
				dc.Pop();
			}

			// Graphs, clipped to the plot area, in coordinates relative to it
			dc.PushClip(new RectangleGeometry(local));
			dc.PushTransform(new TranslateTransform(local.Left, local.Top));
			foreach (var graph in _graphs)
				graph.Draw(dc);
			dc.Pop();
			dc.Pop();
		}

		/// <summary>
		/// Ticks between min and max as (fraction of the axis, value). AutoGrid puts them at round
		/// multiples of a step near (max - min) / segments; otherwise the axis is cut into exactly
		/// that many equal segments.
		/// </summary>
		private List<Tuple<double, double>> Ticks(double min, double max, int segments)
		{
			var ticks = new List<Tuple<double, double>>();
			double range = max - min;
			if (!(range > 0) || double.IsInfinity(range))
				return ticks;
			if (!AutoGrid)
			{
				for (int i = 0; i <= segments; i++)
					ticks.Add(Tuple.Create((double) i / segments, min + range * i / segments));
				return ticks;
			}
			double rough = range / segments;
			double power = Math.Pow(10, Math.Floor(Math.Log10(rough)));
			double step = new[] { 1.0, 2.0, 5.0, 10.0 }.Select(m => m * power).First(s => s >= rough * 0.999);
			// The count bound stops the loop where k is too large for k + 1 to differ from k.
			for (double k = Math.Ceiling(min / step - 1e-9); k * step <= max + step * 1e-9 && ticks.Count <= 2 * segments + 1; k++)
			{
				double value = Math.Abs(k) < 0.5 ? 0 : k * step;
				ticks.Add(Tuple.Create((value - min) / range, value));
			}
			return ticks;
		}

		private static string Format(double value)
		{
			return value.ToString("G4", CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// The drawing surface; everything is drawn by the container
		/// </summary>
		private sealed class Plot : FrameworkElement
		{
			private readonly GraphContainer _container;

			public Plot(GraphContainer container)
			{
				_container = container;
			}

			protected override void OnRender(DrawingContext dc)
			{
				dc.DrawRectangle(Brushes.White, null, new Rect(RenderSize));
				_container.Render(dc, RenderSize);
			}
		}

		#endregion
		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string name)
		{
			var ev = PropertyChanged;
			if (ev != null)
				ev(this, new PropertyChangedEventArgs(name));
		}

		private bool Set<T>(ref T field, T value, string name)
		{
			if (EqualityComparer<T>.Default.Equals(field, value))
				return false;
			field = value;
			OnPropertyChanged(name);
			return true;
		}

		#endregion
	}
}
