// Stand-in for the outside library Wintellect.PowerCollections, which cannot be had here.
// Only the types the project calls, handing on to the framework's List<T> and SortedSet<T>.
using System.Collections.Generic;
using System.Linq;

namespace Wintellect.PowerCollections
{
    /// <summary>
    /// A list of items in insertion order.
    /// </summary>
    public class BigList<T> : List<T>
    {
        public BigList()
        {
        }

        public BigList(IEnumerable<T> collection)
            : base(collection)
        {
        }
    }

    /// <summary>
    /// A set kept in sort order (by the items' default comparer), also readable by position.
    /// </summary>
    public class OrderedSet<T> : SortedSet<T>
    {
        /// <summary>
        /// The item at the given position in sort order.
        /// </summary>
        public T this[int index]
        {
            get { return this.ElementAt(index); }
        }
    }
}
