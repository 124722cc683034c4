using System;

namespace Brarevan.Core.Attributes
{
    /// <summary>
    /// Base of the attributes that name a formula picture.
    /// </summary>
    public abstract class FormulaAttribute : Attribute
    {
        /// <summary>
        /// The picture's relative path as a URI, or null when no path was given.
        /// </summary>
        public Uri Formula { get; private set; }

        protected FormulaAttribute(String formulaPath)
        {
            if (formulaPath != null)
                Formula = new Uri(formulaPath, UriKind.RelativeOrAbsolute);
        }
    }
}
