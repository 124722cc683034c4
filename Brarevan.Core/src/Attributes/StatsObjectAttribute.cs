using System;

namespace Brarevan.Core.Attributes
{
    /// <summary>
    /// Registers a class with StatsFactory under a display name. Instances sort by that name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class StatsObjectAttribute : Attribute, IComparable<StatsObjectAttribute>
    {
        public String Name { get; private set; }

        public Uri Formula { get; private set; }

        /// <summary>
        /// nameKey is a resource key, replaced here by its resolved text.
        /// </summary>
        public StatsObjectAttribute(String nameKey)
            : this(nameKey, (String)null)
        {
        }

        /// <summary>
        /// nameKey is a resource key, replaced here by its resolved text; formulaPath is the
        /// relative path of the formula picture.
        /// </summary>
        public StatsObjectAttribute(String nameKey, String formulaPath)
        {
            Name = Utilites.GetResource(nameKey);
            if (formulaPath != null)
                Formula = new Uri(formulaPath, UriKind.RelativeOrAbsolute);
        }

        /// <summary>
        /// name is the display text, kept as given.
        /// </summary>
        public StatsObjectAttribute(String name, Uri formula)
        {
            Name = name;
            Formula = formula;
        }

        public int CompareTo(StatsObjectAttribute other)
        {
            return other == null ? 1 : String.CompareOrdinal(Name, other.Name);
        }
    }
}
