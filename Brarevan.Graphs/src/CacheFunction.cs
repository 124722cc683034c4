using System;
using System.Collections.Generic;
using System.Linq;

namespace Brarevan.Graphs
{
	/// <summary>
	/// Remembers the values of a function. Values not asked for since the last UpdateActuality are
	/// dropped by RemoveOldValues, so the memo holds only the points of the latest drawing.
	/// </summary>
	internal sealed class CacheFunction
	{
		private readonly Func<double, double> _function;
		private readonly Dictionary<double, double> _values = new Dictionary<double, double>();
		private readonly HashSet<double> _actual = new HashSet<double>();

		public CacheFunction(Func<double, double> function)
		{
			_function = function;
		}

		/// <summary>
		/// Returns f(x), computing it only the first time x is asked for
		/// </summary>
		public double Value(double x)
		{
			double y;
			if (!_values.TryGetValue(x, out y))
			{
				y = _function(x);
				_values[x] = y;
			}
			_actual.Add(x);
			return y;
		}

		/// <summary>
		/// Starts a new round: every value becomes old until it is asked for again
		/// </summary>
		public void UpdateActuality()
		{
			_actual.Clear();
		}

		/// <summary>
		/// Drops the values not asked for since the last UpdateActuality
		/// </summary>
		public void RemoveOldValues()
		{
			foreach (double x in _values.Keys.Where(x => !_actual.Contains(x)).ToList())
				_values.Remove(x);
		}
	}
}
