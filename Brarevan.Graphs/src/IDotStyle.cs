using System.Windows;
using System.Windows.Media;

namespace Brarevan.Graphs
{
	/// <summary>
	/// A point marker of a dotted graph
	/// </summary>
	internal interface IDotStyle
	{
		/// <summary>
		/// Returns the marker centred on the point
		/// </summary>
		Geometry GetGeometry(Point point);
	}
}
