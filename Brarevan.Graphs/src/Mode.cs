namespace Brarevan.Graphs
{
	/// <summary>
	/// How a graph is drawn. Numbering starts at 1: the Graph.Mode setter builds the drawing state
	/// only when the value changes, so a member equal to default(Mode) would leave it unset.
	/// </summary>
	public enum Mode
	{
		/// <summary>
		/// Straight lines between the points
		/// </summary>
		Smooth = 1,
		/// <summary>
		/// Vertical then horizontal lines between the points
		/// </summary>
		Stepped,
		/// <summary>
		/// Only the points, each drawn with the graph's dot style
		/// </summary>
		Dotted,
		/// <summary>
		/// Lines without dots; drawn as Smooth
		/// </summary>
		NoDots
	}
}
