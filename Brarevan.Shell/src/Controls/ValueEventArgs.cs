/*
 * Event arguments carrying a value before and after a change, both set once at construction and
 * read-only afterwards.
 */
using System;

namespace Brarevan.Shell.Controls
{
	public class ValueEventArgs<T> : EventArgs
	{
		#region **** Properties ****

		public T OldValue { get; private set; }

		public T NewValue { get; private set; }

		#endregion

		#region **** Constructor ****

		public ValueEventArgs(T oldValue, T newValue)
		{
			OldValue = oldValue;
			NewValue = newValue;
		}

		#endregion
	}
}
