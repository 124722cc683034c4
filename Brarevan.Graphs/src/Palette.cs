/*
 * Hands out drawing styles for successive graph series by cycling through three fixed tables: ten
 * brushes, ten dash patterns and ten point-marker shapes. The tables are static and shared, while
 * each Palette instance keeps its own three cursors, so a new instance or a Reset call starts
 * every sequence from its first entry. The three getters advance independently, so a caller
 * wanting one color, dash and marker per series must call each getter once per series. Each marker
 * style builds a new Geometry around the point it is given.
 */
using System.Windows;
using System.Windows.Media;

namespace Brarevan.Graphs
{
	internal sealed class Palette
	{
		/// <summary>
		/// GetColorBrush wraps its index by this array's length, so the eleventh call returns Black
		/// again.
		/// </summary>
		private static readonly Brush[] Colors = new[] { Brushes.Black, Brushes.Blue, Brushes.Green, Brushes.Brown, 
			Brushes.Fuchsia, Brushes.Gold, Brushes.BlueViolet, Brushes.GreenYellow, Brushes.Orange, Brushes.Red };

		/// <summary>
		/// Dash arrays list alternating on and off lengths in units of pen thickness; with the
		/// 1.0-thick pen from GetStylePen, {5, 3} draws 5 units then skips 3, and offset 0 starts
		/// each pattern on its first dash.
		/// </summary>
		internal static readonly DashStyle[] Styles =
			new[] { 
								DashStyles.Solid,
								new DashStyle(new double[] { 5, 3 }, 0), // Dash
								new DashStyle(new double[] { 1, 3 }, 0), // Dot
								new DashStyle(new double[] { 5, 3, 1, 3 }, 0), // DashDot
								new DashStyle(new double[] { 5, 3, 1, 3, 1, 3 }, 0), // DashDotDot
								new DashStyle(new double[] { 5, 3, 5, 3, 1, 3 }, 0), // DashDashDot
								new DashStyle(new double[] { 5, 3, 5, 3, 1, 3, 1, 3 }, 0), // DashDashDotDot
								new DashStyle(new double[] { 10, 3 }, 0), // Long Dash
								new DashStyle(new double[] { 10, 3, 1, 3 }, 0), // Long Dash Dot
								new DashStyle(new double[] { 10, 3, 1, 3, 1, 3 }, 0), // Long Dash Dot Dot
							};

		/// <summary>
		/// The marker classes hold no fields, so one shared instance serves every series that
		/// receives it.
		/// </summary>
		internal static readonly IDotStyle[] DotStyles = new IDotStyle[]
		{
			new CircleGeometry(),
			new TriangleGeometry(),
			new SquareGeometry(),
			new BowGeometry(),
			new RhombGeometry(),
			new StarGeometry(),
			new CrossGeometry(),
			new TurnedCrossGeometry(),
			new HorizontalLineGeometry(),
			new VerticalLineGeometry()
		};

		/// <summary>
		/// A Pen from the default constructor has no brush, so anything stroked with it shows no
		/// outline.
		/// </summary>
		public static readonly Pen TransparentPen = new Pen();

		private sealed class CircleGeometry : IDotStyle
		{
			public Geometry GetGeometry(Point point)
			{
				// A radius of 1 on both axes gives a circle 2 units across, smaller than the
				// 4-unit boxes of the polygon markers.
				return new EllipseGeometry(point, 1, 1);
			}
		}

		private sealed class TriangleGeometry : IDotStyle
		{
			public Geometry GetGeometry(Point point)
			{
				PathGeometry pg = new PathGeometry();
				PathFigure pf = new PathFigure();
				pf.IsClosed = true;
				// WPF's Y axis grows downward, so the two base corners sit at Y+2 and the apex at
				// Y-2, giving an upward triangle; IsClosed supplies the edge back to the start.
				pf.StartPoint = new Point(point.X - 2, point.Y + 2);
				pf.Segments.Add(new PolyLineSegment(new Point[]{new Point(point.X, 			point.Y - 2), 
					new Point(point.X + 2, 	point.Y + 2)}, true));
				pg.Figures.Add(pf);
				return pg;
			}
		}

		private sealed class SquareGeometry : IDotStyle
		{
			public Geometry GetGeometry(Point point)
			{
				PathGeometry pg = new PathGeometry();
				PathFigure pf = new PathFigure();
				pf.IsClosed = true;
				pf.StartPoint = new Point(point.X - 2, point.Y - 2);
				// The corners at ±2 are visited in order around the square, and IsClosed draws the
				// last edge back to the start.
				pf.Segments.Add(new PolyLineSegment(new Point[]{new Point(point.X - 2, 		point.Y + 2),
					new Point(point.X + 2, 	point.Y + 2), new Point(point.X + 2, 	point.Y - 2)}, true));
				pg.Figures.Add(pf);
				return pg;
			}
		}

		private sealed class BowGeometry : IDotStyle
		{
			public Geometry GetGeometry(Point point)
			{
				PathGeometry pg = new PathGeometry();
				PathFigure pf = new PathFigure();
				pf.IsClosed = true;
				pf.StartPoint = new Point(point.X - 2, point.Y - 2);
				// Visiting (-2,-2), (-2,+2), (+2,-2), (+2,+2) makes the two diagonals cross at the
				// point, so the outline is two triangles meeting there like a bow tie.
				pf.Segments.Add(new PolyLineSegment(new Point[]{new Point(point.X - 2, 		point.Y + 2),
					new Point(point.X + 2, 	point.Y - 2), new Point(point.X + 2, 	point.Y + 2)}, true));
				pg.Figures.Add(pf);
				return pg;
			}
		}

		private sealed class RhombGeometry : IDotStyle
		{
			public Geometry GetGeometry(Point point)
			{
				PathGeometry pg = new PathGeometry();
				PathFigure pf = new PathFigure();
				pf.IsClosed = true;
				pf.StartPoint = new Point(point.X - 2, point.Y);
				pf.Segments.Add(new PolyLineSegment(new Point[]{new Point(point.X, 			point.Y + 2),
					new Point(point.X + 2, 	point.Y), new Point(point.X, 			point.Y - 2)}, true));
				pg.Figures.Add(pf);
				return pg;
			}
		}

		private sealed class StarGeometry : IDotStyle
		{
			public Geometry GetGeometry(Point point)
			{
				PathGeometry pg = new PathGeometry();
				PathFigure pf = new PathFigure();
				pf.IsClosed = true;
				// The five vertices are joined in star order: across, down-left, up to the apex,
				// down-right, then closed back to the start, which traces a five-pointed star.
				pf.StartPoint = new Point(point.X - 2, point.Y - 0.5);
				pf.Segments.Add(new PolyLineSegment(new Point[]{new Point(point.X + 2, 		point.Y - 0.5),
					new Point(point.X - 1, point.Y + 2), new Point(point.X, 		point.Y - 2),
					new Point(point.X + 1, point.Y + 2)}, true));
				pg.Figures.Add(pf);
				return pg;
			}
		}

		private sealed class CrossGeometry : IDotStyle
		{
			public Geometry GetGeometry(Point point)
			{
				PathGeometry pg = new PathGeometry();
				PathFigure pf = new PathFigure();
				// Two separate open figures keep the arms unjoined; each arm reaches 4 units,
				// twice the reach of the filled markers.
				pf.IsClosed = false;
				pf.StartPoint = new Point(point.X - 4, point.Y);
				pf.Segments.Add(new LineSegment(new Point(point.X + 4, point.Y), true));
				pg.Figures.Add(pf);
				pf = new PathFigure();
				pf.IsClosed = false;
				pf.StartPoint = new Point(point.X, point.Y - 4);
				pf.Segments.Add(new LineSegment(new Point(point.X, point.Y + 4), true));
				pg.Figures.Add(pf);
				return pg;
			}
		}

		private sealed class TurnedCrossGeometry : IDotStyle
		{
			public Geometry GetGeometry(Point point)
			{
				PathGeometry pg = new PathGeometry();
				PathFigure pf = new PathFigure();
				pf.IsClosed = false;
				// The arms run along both diagonals, 3 units each way, forming an X.
				pf.StartPoint = new Point(point.X - 3, point.Y - 3);
				pf.Segments.Add(new LineSegment(new Point(point.X + 3, point.Y + 3), true));
				pg.Figures.Add(pf);
				pf = new PathFigure();
				pf.IsClosed = false;
				pf.StartPoint = new Point(point.X - 3, point.Y + 3);
				pf.Segments.Add(new LineSegment(new Point(point.X + 3, point.Y - 3), true));
				pg.Figures.Add(pf);
				return pg;
			}
		}

		private sealed class HorizontalLineGeometry : IDotStyle
		{
			public Geometry GetGeometry(Point point)
			{
				PathGeometry pg = new PathGeometry();
				PathFigure pf = new PathFigure();
				// A single open segment has no area, so only the pen stroke is visible.
				pf.IsClosed = false;
				pf.StartPoint = new Point(point.X - 3, point.Y);
				pf.Segments.Add(new LineSegment(new Point(point.X + 3, point.Y), true));
				pg.Figures.Add(pf);
				return pg;
			}
		}

		private sealed class VerticalLineGeometry : IDotStyle
		{
			public Geometry GetGeometry(Point point)
			{
				PathGeometry pg = new PathGeometry();
				PathFigure pf = new PathFigure();
				pf.IsClosed = false;
				pf.StartPoint = new Point(point.X, point.Y - 3);
				pf.Segments.Add(new LineSegment(new Point(point.X, point.Y + 3), true));
				pg.Figures.Add(pf);
				return pg;
			}
		}

		/// <summary>
		/// uint cursors advanced with modulo stay within 0 to Length-1 of their table.
		/// </summary>
		private uint _colorIndex;
		private uint _styleIndex;
		private uint _dotStyleIndex;

		public Brush GetColorBrush()
		{
			Brush brush = Colors[_colorIndex];
			// Example: after Red at index 9, (9 + 1) % 10 gives 0, wrapping back to Black.
			_colorIndex = (_colorIndex + 1) % (uint) Palette.Colors.Length;
			return brush;
		}

		public Pen GetStylePen()
		{
			// A new Pen is created on each call, so the caller can change its brush or thickness
			// without affecting pens handed out earlier.
			Pen pen = new Pen(Brushes.Black, 1.0){DashStyle = Palette.Styles[_styleIndex]};
			_styleIndex = (_styleIndex + 1) % (uint) Palette.Styles.Length;
			return pen;
		}

		public IDotStyle GetDotStyle()
		{
			IDotStyle dotStyle = Palette.DotStyles[_dotStyleIndex];
			_dotStyleIndex = (_dotStyleIndex + 1) % (uint) Palette.DotStyles.Length;
			return dotStyle;
		}

		/// <summary>
		/// Rewinds all three sequences at once, so the next series gets Black, the solid line and
		/// the circle again.
		/// </summary>
		public void Reset()
		{
			_colorIndex = 0;
			_styleIndex = 0;
			_dotStyleIndex = 0;
		}
	}
}
