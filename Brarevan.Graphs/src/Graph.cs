/*
 * Graph wraps a Func<double, double> in a CacheFunction and turns it into WPF geometry in one of
 * three drawing modes: a smooth polyline, a stepped line or separate dots. The Mode setter swaps a
 * private GraphMode strategy object, and sampling, resizing, drawing, pen choice and thumbnail all
 * delegate to it. The mode objects read plotting area, pixel area, point count and color/style
 * mode from the GraphContainer given to AddToContainer, so that call must come before any drawing.
 * The usual cycle is CalculatePoints, then PathTransform on resize, then Draw. Changes reach
 * listeners through the Update, Redraw and Delete events and INotifyPropertyChanged, which the
 * lazily built context menu binds to.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using Brarevan.Graphs.Properties;
using Microsoft.Samples.CustomControls;

namespace Brarevan.Graphs
{
	/// <summary>
	/// Represents a single graph of a function
	/// </summary>
	[Serializable]
	public sealed class Graph : INotifyPropertyChanged
	{
		#region Fields
		/// <summary>
		/// A delegate for Update, Redraw and Delete events
		/// </summary>
		public delegate void GraphEventHandler(object sender, EventArgs e);

		/// <summary>
		/// Shared by reference with any copy made by the copy constructor, so copies reuse one
		/// cache.
		/// </summary>
		[NonSerialized]
		private readonly CacheFunction _function;
		private bool _selected;
		private bool _visible;

		/// <summary>
		/// The strategy in _modeState is created only in the Mode setter; every drawing call goes
		/// through it.
		/// </summary>
		[NonSerialized]
		private Mode _mode;
		[NonSerialized]
		private GraphMode _modeState;

		/// <summary>
		/// Set only by AddToContainer; the mode objects dereference it for Area, LocalArea,
		/// PointsNumber and IsColorMode.
		/// </summary>
		private GraphContainer _container;

		/// <summary>
		/// Pen used while the container is not in color mode; ColorPen is used in color mode.
		/// </summary>
		[NonSerialized]
		private Pen _stylePen;
		[NonSerialized]
		private Pen _colorPen;
		/// <summary>
		/// Dot shapes for Dotted mode: _colorDot applies in color mode, _styleDot otherwise.
		/// </summary>
		[NonSerialized]
		private IDotStyle _colorDot;
		[NonSerialized]
		private IDotStyle _styleDot;
		#endregion
		#region Properties

		/// <summary>
		/// Function name
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Function name editability
		/// </summary>
		public bool NameReadOnly
		{
			get { return _nameReadOnly; }
			set
			{
				// Notification is raised only on a real change, so setting the same value again is
				// silent.
				if (_nameReadOnly != value)
				{
					_nameReadOnly = value;
					OnPropertyChanged("NameReadOnly");
				}
			}
		}

		/// <summary>
		/// Whether this function is selected or not
		/// </summary>
		public bool Selected
		{
			get { return _selected; }
			set
			{
				if (_selected != value)
				{
					_selected = value;
					// Raises "Pen" rather than "Selected", because selection only changes the
					// thickness computed in the Pen getter.
					OnPropertyChanged("Pen");
				}
			}
		}

		/// <summary>
		/// Whether this function is visible or not
		/// </summary>
		public bool Visible
		{
			get { return _visible; }
			set
			{
				if (_visible != value)
				{
					_visible = value;
					// Redraw is raised before the notifications, so listeners repaint before bound
					// UI reads the new Pen.
					OnRedraw(); //Redraws all graphs and axes
					OnPropertyChanged("Pen"); 
					OnPropertyChanged("Visible");
				}
			}
		}

		/// <summary>
		/// Returns current pen for the function
		/// </summary>
		public Pen Pen
		{
			get
			{
				Pen ret;
				if (Visible)
				{
					// In Smooth and Stepped modes GetPen returns the stored ColorPen or _stylePen
					// object, so the next line changes that shared pen's thickness in place.
					// Dotted mode returns a new pen each time.
					ret = _modeState.GetPen();
					ret.Thickness = Selected ? 3 : 1.5;
				}
				else
				{
					// A hidden graph is still drawn, only with the transparent pen.
					ret = Palette.TransparentPen;
				}
				return ret;
			}
		}

		/// <summary>
		/// Current function drawing mode
		/// </summary>
		public Mode Mode
		{
			get { return _mode; }
			set
			{
				if (_mode != value)
				{
					// Any value other than Dotted or Stepped falls back to SmoothMode.
					switch(value)
					{
						case Mode.Dotted:
							_modeState = new DottedMode(this);
							break;
						case Mode.Stepped:
							_modeState = new SteppedMode(this);
							break;
						default:
							_modeState = new SmoothMode(this);
							break;
					}
					_mode = value;
					// Pen and Thumbnail are announced as well, because both are computed by the
					// new mode object.
					OnUpdate();
					OnPropertyChanged("Mode");
					OnPropertyChanged("Pen");
					OnPropertyChanged("Thumbnail");
				}
			}
		}

		/// <summary>
		/// Returns a geometry for current drawing mode
		/// </summary>
		public Geometry Thumbnail
		{
			get
			{
				return _modeState.GetThumbnail();
			}
		}

		private Pen ColorPen
		{
			get { return _colorPen; }
			set
			{
				// Compares references, so assigning a different pen with identical settings still
				// raises the notification.
				if (!ReferenceEquals(_colorPen, value))
				{
					_colorPen = value;
					OnPropertyChanged("Pen");
				}
			}
		}

		private IDotStyle ColorDot
		{
			get { return _colorDot; }
			set
			{
				// Dot changes raise Update because Dotted geometry embeds the dot shape, and
				// Thumbnail because the Dotted preview draws it.
				if (!ReferenceEquals(_colorDot, value))
				{
					_colorDot = value;
					OnUpdate();
					OnPropertyChanged("Thumbnail");
				}
			}
		}

		private IDotStyle StyleDot
		{
			get { return _styleDot; }
			set
			{
				if (!ReferenceEquals(_styleDot, value))
				{
					_styleDot = value;
					OnUpdate();
					OnPropertyChanged("Thumbnail");
				}
			}
		}

		#endregion
		#region Events

		/// <summary>
		/// Fires when graph is recalculated, but not redrawn
		/// </summary>
		public event GraphEventHandler Update;
		/// <summary>
		/// Fires when recalculation is needed
		/// </summary>
		public event GraphEventHandler Redraw;
		/// <summary>
		/// Fires when Graph class need to be deleted from the list
		/// </summary>
		public event GraphEventHandler Delete;

		/// <summary>
		/// Only raises Delete; removing the graph from a list is left to the subscribers.
		/// </summary>
		private void DeleteGraph()
		{
			// Copying the delegate to a local keeps the null check and the call on the same
			// instance.
			var ev = Delete;
			if (ev != null)
				ev(this, EventArgs.Empty);
		}

		private void OnUpdate()
		{
			var ev = Update;
			if (ev != null)
				ev(this, EventArgs.Empty);
		}

		private void OnRedraw()
		{
			var ev = Redraw;
			if (ev != null)
				ev(this, EventArgs.Empty);
		}
		#endregion
		#region Costructors/Copy constructor

		/// <summary>
		/// Names start locked; the Rename menu item clears this flag.
		/// </summary>
		private bool _nameReadOnly = true;

		/// <summary>
		/// Constructs a new Graph class which holds a function, convert it, saves style of drawing
		/// </summary>
		/// <param name="function">Function</param>
		/// <param name="name">Function name</param>
		/// <param name="mode">Drawing</param>
		/// <param name="brush">Color brush</param>
		public Graph(Func<double, double> function, string name, Mode mode, Brush brush)
		{
			_function = new CacheFunction(function);
			// Mode is assigned before any container exists; the setter only raises events at this
			// point.
			Mode = mode;
			Name = name;
			Selected = false;
			Visible = true;
			// With no brush, ColorPen stays null until AddToContainer takes a brush from the
			// container palette.
			if (brush != null)
				ColorPen = new Pen(brush, 1);
			// Color-mode dots always start with the first palette style, while StyleDot is chosen
			// by the container.
			ColorDot = Palette.DotStyles[0];
		}

		/// <summary>
		/// Constructs a new Graph class which holds a function, convert it, saves style of drawing
		/// </summary>
		/// <param name="function">Function</param>
		/// <param name="name">Function name</param>
		/// <param name="mode">Drawing</param>
		public Graph(Func<double, double> function, string name, Mode mode) : this(function, name, mode, null) {}

		/// <summary>
		/// Constructs a new Graph class which holds a function, convert it, saves style of drawing
		/// </summary>
		/// <param name="function">Function</param>
		/// <param name="name">Function name</param>
		public Graph(Func<double, double> function, string name) : this(function, name, Mode.Smooth) { }

		/// <summary>
		/// The copy shares the function cache and mode but no pens or dots; those are filled in
		/// when it joins a container. Selection and visibility are reset.
		/// </summary>
		internal Graph(Graph source)
		{
			_function = source._function;
			Mode = source.Mode;
			Name = source.Name;
			Selected = false;
			Visible = true;
			ColorDot = Palette.DotStyles[0];
		}

		#endregion
		#region Graph functions
		internal void AddToContainer(GraphContainer container)
		{
			_container = container;
			// The ?? operators keep any pen or dot already set, such as the constructor's brush,
			// and only fill empty slots.
			ColorPen = ColorPen ?? new Pen(_container.Palette.GetColorBrush(), 1);
			StyleDot = StyleDot ?? _container.Palette.GetDotStyle();
			_stylePen = _stylePen ?? _container.Palette.GetStylePen();
		}

		internal void CalculatePoints()
		{
			_modeState.CalculatePoints();
		}

		internal void PathTransform(Size newSize)
		{
			_modeState.PathTransform(newSize);
		}

		internal void Draw(DrawingContext dc)
		{
			_modeState.Draw(dc);
		}

		internal string GetPoints()
		{
			return _modeState.GetPath();
		}

		/// <summary>
		/// Returns relative error between x and y.
		/// If abs(x) and abs(y) are both close to zero, or one of them is NaN or infinite, returns 0.
		/// Returns Abs(x-y)/Max(x, y) otherwise.
		/// </summary>
		private static double RelativeError(double x, double y)
		{
			// Example: x = 2 and y = 2.1 give 0.1 / 2.1 ≈ 0.048, and x = 0.005 with y = -0.008
			// gives 0.
			x = Math.Abs(x);
			y = Math.Abs(y);
			if ((x < 0.01 && y < 0.01) || double.IsNaN(x) || double.IsNaN(y) || 
				double.IsInfinity(x) || double.IsInfinity(y))
				return 0;
			return Math.Abs(x - y) / Math.Max(x, y);
		}

		/// <summary>
		/// Estimates current interval on X axis in ascendant order.
		/// </summary>
		/// <returns>Estimated lx, rx</returns>
		internal Tuple<double, double> FindIntervalX()
		{
			// lx moves toward zero by a factor of 0.8 per step: -625, -500, -400 and so on. It
			// stops when consecutive samples differ by at least 1%, or after 50 steps, which
			// leaves lx near -0.0089. For f(x) = x the first step already differs by 20%, so lx
			// ends at -500.
			double lx = -625;
			double rx = 625;
			double x, y = _function.Value(lx), error;
			int steps = 0;
			do
			{
				x = y;
				lx += 0.2 * Math.Abs(lx);
				y = _function.Value(lx);
				error = RelativeError(x, y);
				steps++;
			} while ((error < 0.01) && (lx < rx && steps < 50));

			Console.WriteLine("xmin {0} {1} {2} {3} {4}", x, y, error, lx, steps);

			// lx never reaches rx, so a search that found no change on the left half is noted
			// here; with none on the right half either, the function is flat and both bounds
			// fall back below.
			bool flatLeft = error < 0.01;
			if (lx >= rx)
			{
				lx = -50;
			}

			// repeating for right X
			y = _function.Value(rx);
			steps = 0;
			do
			{
				x = y;
				rx -= 0.2 * Math.Abs(rx);
				y = _function.Value(rx);
				error = RelativeError(x, y);
				steps++;
			} while ((error < 0.01) && (rx > lx && steps < 50));

			Console.WriteLine("xmax {0} {1} {2} {3} {4}", x, y, error, rx, steps);

			// A flat function on both sides, such as a constant, falls back to (-50, 50); for f(x)
			// = x the result is (-500, 500).
			if (rx <= lx || (flatLeft && error < 0.01))
			{
				lx = -50;
				rx = 50;
			}

			return new Tuple<double, double>(lx, rx);
		}

		/// <summary>
		/// Samples about 20 evenly spaced x values from xMin up to but not including xMax. NaN
		/// samples never win a comparison and are ignored. If xMax &lt;= xMin or every sample is
		/// NaN, the result stays (double.MaxValue, double.MinValue).
		/// </summary>
		internal Tuple<double, double> FindIntervalY(double xMin, double xMax)
		{
			double min = double.MaxValue;
			double max = double.MinValue;

			double step = (xMax - xMin) / 20;
			double x = xMin;

			while (x < xMax)
			{
				double y = _function.Value(x);
				if (y < min)
					min = y;
				if (y > max)
					max = y;
				x += step;
			}
			return new Tuple<double, double>(min, max);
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
		#endregion
		#region Context Menu

		[NonSerialized]
		private ContextMenu _contextMenu;
		/// <summary>
		/// Provides with a context menu for this graph
		/// </summary>
		public ContextMenu ContextMenu
		{
			get
			{
				// Built once on first access and cached, so its bindings and handlers capture the
				// state at that moment.
				if (_contextMenu == null)
					CreateContextMenu();
				return _contextMenu;
			}
		}

		private void CreateContextMenu()
		{
			_contextMenu = new ContextMenu();
			//Show/Hide
			var bind = new Binding("Visible") { Source = this };
			var menuitem = new MenuItem { Header = Resources.ShowHide, Tag = this };
			menuitem.SetBinding(MenuItem.IsCheckedProperty, bind);
			// IsChecked is bound to Visible, so the check mark follows the toggle.
			menuitem.Click += (sender, e) => Visible = !Visible;
			_contextMenu.Items.Add(menuitem);
			//graph type
			menuitem = new MenuItem { Header = Resources.GraphType };
			//Smooth
			var modeItem = new MenuItem {Header = Resources.Smooth};
			// Mode items set their check state whenever they load instead of through a binding, so
			// they reflect Mode when the submenu opens.
			modeItem.Loaded += (sender, e) => ((MenuItem) sender).IsChecked = Mode == Mode.Smooth;
			modeItem.Click += (sender, e) => Mode = Mode.Smooth;
			menuitem.Items.Add(modeItem);
			//Stepped
			modeItem = new MenuItem { Header = Resources.Stepped };
			modeItem.Loaded += (sender, e) => ((MenuItem)sender).IsChecked = Mode == Mode.Stepped;
			modeItem.Click += (sender, e) => Mode = Mode.Stepped;
			menuitem.Items.Add(modeItem);
			//Dotted
			modeItem = new MenuItem { Header = Resources.Dotted };
			modeItem.Loaded += (sender, e) => ((MenuItem)sender).IsChecked = Mode == Mode.Dotted;
			modeItem.Click += (sender, e) => Mode = Mode.Dotted;
			menuitem.Items.Add(modeItem);

			_contextMenu.Items.Add(menuitem);
			//Color
			menuitem = new MenuItem { Header = Resources.Color };
			// Source is the container present when the menu is first built.
			bind = new Binding("IsColorMode") { Source = _container, Converter = Converters.BoolToVisibilityConverter };
			menuitem.SetBinding(MenuItem.VisibilityProperty, bind);
			menuitem.Click += (sender, e) =>
			{
				// Assumes ColorPen holds a SolidColorBrush; the dialog starts at the pen's current
				// color.
				var dialog = new ColorPickerDialog { StartingColor = ((SolidColorBrush)ColorPen.Brush).Color };
				if (dialog.ShowDialog() == true)
				{
					// The brush is replaced on the existing pen, so the ColorPen setter is not
					// involved and Update and "Pen" are raised by hand.
					ColorPen.Brush = new SolidColorBrush(dialog.SelectedColor);
					OnUpdate();
					OnPropertyChanged("Pen");
				}
			};
			_contextMenu.Items.Add(menuitem);
			//Rename
			menuitem = new MenuItem { Header = Resources.Rename, Tag = this };
			// Only clears NameReadOnly, which raises its change notification.
			menuitem.Click += (sender, e) => NameReadOnly = false; 
			_contextMenu.Items.Add(menuitem);
			//Delete action
			menuitem = new MenuItem { Header = Resources.Delete, Tag = this };
			menuitem.Click += (sender, e) => DeleteGraph();
			_contextMenu.Items.Add(menuitem);

			menuitem = new MenuItem {Header = Resources.LineType};
			bind = new Binding("Mode") {Source = this, Converter = Converters.LineTypeVisibilityConverter};
			menuitem.SetBinding(MenuItem.VisibilityProperty, bind);
			// One preview item per palette dash style: a 100-unit line drawn with that dash array
			// and stroked with the graph's current brush.
			foreach (var dashstyle in Palette.Styles)
			{
				var path = new Path
					{
						Data = new LineGeometry(new Point(10, 0), new Point(110, 0)),
						StrokeDashArray = dashstyle.Dashes,
						StrokeThickness = 2,
						VerticalAlignment = VerticalAlignment.Center
					};
				bind = new Binding("Pen.Brush") {Source = this};
				path.SetBinding(Shape.StrokeProperty, bind);

				var item = new MenuItem {Header = path};
				// Checked when the active pen holds this exact DashStyle instance.
				item.Loaded += (sender, e) => ((MenuItem) sender).IsChecked = Pen.DashStyle == dashstyle;
				item.Click += (sender, e) =>
				{
					// The dash style goes to whichever pen the current color mode uses and is
					// changed in place, so only Update is raised.
					if (_container.IsColorMode)
						ColorPen.DashStyle = dashstyle;
					else
						_stylePen.DashStyle = dashstyle;
					OnUpdate();
				};
				menuitem.Items.Add(item);
			}
			_contextMenu.Items.Add(menuitem);

			menuitem = new MenuItem { Header = Resources.PointsType };
			bind = new Binding("Mode") { Source = this, Converter = Converters.DotTypeVisibilityConverter };
			menuitem.SetBinding(MenuItem.VisibilityProperty, bind);
			foreach (var dotStyle in Palette.DotStyles)
			{
				var geometry = new PathGeometry();
				// Five preview dots at x = 10, 35, 60, 85 and 110.
				for (int i = 10; i <= 110; i += 25)
				{
					geometry.AddGeometry(dotStyle.GetGeometry(new Point(i, 0)));
				}
				var path = new Path
				               	{
				               		Data = geometry,
				               		StrokeThickness = 2,
				               		VerticalAlignment = VerticalAlignment.Center,
				               	};
				bind = new Binding("Pen.Brush") { Source = this };
				path.SetBinding(Shape.StrokeProperty, bind);
				path.SetBinding(Shape.FillProperty, bind);

				var item = new MenuItem { Header = path };
				// Compares against the dot slot that matches the container's current color mode.
				item.Loaded += (sender, e) => ((MenuItem)sender).IsChecked = (_container.IsColorMode && ColorDot == dotStyle) || 
					(!_container.IsColorMode && StyleDot == dotStyle);
				item.Click += (sender, e) =>
				{
					if (_container.IsColorMode)
						ColorDot = dotStyle;
					else
						StyleDot = dotStyle;
				};
				menuitem.Items.Add(item);
			}
			_contextMenu.Items.Add(menuitem);
		}

		#endregion
		#region GraphMode

		[Serializable]
		private abstract class GraphMode
		{
			protected readonly Graph Graph;
			[NonSerialized]
			protected PathGeometry Path;

			protected GraphMode(Graph graph)
			{
				Graph = graph;
			}

			protected abstract void Calculate();

			public string GetPath()
			{
				return Path.ToString();
			}
			
			[NonSerialized]
			private Size _originalSize;
			/// <summary>
			/// Stores the pixel size used for this sampling so PathTransform can scale later.
			/// Sampling sits between the cache's UpdateActuality and RemoveOldValues calls.
			/// </summary>
			public void CalculatePoints()
			{
				_originalSize = Graph._container.LocalArea.Size;
				Graph._function.UpdateActuality();
				Calculate();
				Graph._function.RemoveOldValues();
			}
			
			public virtual void PathTransform(Size newSize)
			{
				// Rescales without resampling. Geometry built at 400×300 and shown at 800×300 gets
				// ScaleTransform(2, 1).
				Path.Transform = new ScaleTransform(newSize.Width / _originalSize.Width,
					newSize.Height / _originalSize.Height);
			}

			public virtual void Draw(DrawingContext dc)
			{
				dc.DrawGeometry(null, Graph.Pen, Path);
			}

			public virtual Geometry GetThumbnail()
			{
				return new LineGeometry(new Point(18, 0), new Point(122, 0));
			}

			public virtual Pen GetPen()
			{
				// Returns the stored pen objects themselves, not copies.
				return Graph._container.IsColorMode ? Graph.ColorPen : Graph._stylePen;
			}

			/// <summary>
			/// Maps function coordinates to pixels and flips Y so that Area.Y is the bottom edge.
			/// With Area X = -10, Width = 20, Y = -5, Height = 10 and a 400×300 local area, the
			/// point (0, 0) maps to (200, 150).
			/// </summary>
			protected Point CreatePoint(double x, double y)
			{
				var area = Graph._container.Area;

				var res = new Point();
				res.X = Graph._container.LocalArea.Width * (x - area.X) / area.Width;
				res.Y = Graph._container.LocalArea.Height - Graph._container.LocalArea.Height * (y - area.Y) / area.Height;
				return res;
			}
		}

		[Serializable]
		private sealed class SmoothMode : GraphMode
		{
			public SmoothMode(Graph graph) : base(graph)
			{}

			protected override void Calculate()
			{
				var area = Graph._container.Area;
				var points = new PointCollection();
				int pointsCount = Graph._container.PointsNumber;
				// PointsNumber intervals give PointsNumber + 1 samples, including both ends of the
				// area.
				double step = area.Width / pointsCount;
				for (int i = 0; i <= pointsCount; i++)
				{
					double x = area.Left + i * step;
					double y = Graph._function.Value(x);
					// Skipped samples leave no gap: their neighbours are joined directly by the
					// polyline.
					if (double.IsNaN(y) || double.IsInfinity(y))
						continue;
					Point point = CreatePoint(x, y);
					points.Add(point);
				}

				Path = new PathGeometry();
				// Leaves an empty geometry when no sample is finite.
				if (points.Count == 0)
					return;
				var figure = new PathFigure {StartPoint = points[0]};
				var segment = new PolyLineSegment(points, true);
				figure.Segments.Add(segment);
				Path.Figures.Add(figure);
			}
		}
		[Serializable]
		private sealed class SteppedMode : GraphMode
		{
			public SteppedMode(Graph graph) : base(graph)
			{ }
			protected override void Calculate()
			{
				var area = Graph._container.Area;
				var points = new PointCollection();
				int pointsCount = Graph._container.PointsNumber;
				double step = area.Width / pointsCount;
				var last = new Point();
				for (int i = 0; i <= pointsCount; i++)
				{
					double x = area.Left + i * step;
					double y = Graph._function.Value(x);
					if (double.IsNaN(y) || double.IsInfinity(y))
						continue;
					Point point = CreatePoint(x, y);
					// When y changes, a corner at (last.X, point.Y) is inserted, giving a vertical
					// jump followed by a horizontal run. Example: last = (10, 50) and point = (20,
					// 80) insert (10, 80). The points.Count check makes sure last is a real
					// earlier point.
					if (i > 0 && points.Count > 0 && last.Y != point.Y)
					{
						points.Add(new Point(last.X, point.Y));
					}
					last = point;
					points.Add(point);
				}

				Path = new PathGeometry();
				if (points.Count == 0)
					return;
				var figure = new PathFigure { StartPoint = points[0] };
				var segment = new PolyLineSegment(points, true);
				figure.Segments.Add(segment);
				Path.Figures.Add(figure);
			}
		}
		[Serializable]
		private sealed class DottedMode : GraphMode
		{
			public DottedMode(Graph graph) : base(graph)
			{ }

			protected override void Calculate()
			{
				var area = Graph._container.Area;
				Path = new PathGeometry();
				int pointsCount = Graph._container.PointsNumber;
				double step = area.Width / pointsCount;
				for (int i = 0; i <= pointsCount; i++)
				{
					double x = area.Left + i * step;
					double y = Graph._function.Value(x);
					if (double.IsNaN(y) || double.IsInfinity(y))
						continue;
					Point point = CreatePoint(x, y);
					// The dot shape is chosen from the slot that matches the container's current
					// color mode.
					var dotStyle = Graph._container.IsColorMode ? Graph.ColorDot : Graph.StyleDot;
					Path.AddGeometry(dotStyle.GetGeometry(point));
				}
			}

			public override void PathTransform(Size newSize)
			{
				// Resampling instead of scaling keeps dot shapes from being stretched by a
				// ScaleTransform.
				CalculatePoints();
			}

			public override void Draw(DrawingContext dc)
			{
				// Dots are filled as well as outlined with the pen's brush.
				dc.DrawGeometry(Graph.Pen.Brush, Graph.Pen, Path);
			}

			public override Geometry GetThumbnail()
			{
				var dotStyle = Graph._container.IsColorMode ? Graph.ColorDot : Graph.StyleDot;

				var geometry = new PathGeometry();
				// The thumbnail shows five dots at x = 20 through 120.
				for (int i = 20; i <= 120; i += 25)
				{
					geometry.AddGeometry(dotStyle.GetGeometry(new Point(i, 0)));
				}
				return geometry;
			}

			public override Pen GetPen()
			{
				// Returns a fresh pen each call, so the thickness set in the Pen getter never
				// changes the stored pens. Outside color mode the dots are always black.
				return Graph._container.IsColorMode ?
					new Pen(Graph.ColorPen.Brush, 1) :
					new Pen(Brushes.Black, 1);
			}
		}
		#endregion
	}
}
