using Brarevan.LinearAlgebra;

namespace Brarevan.Core.OptimalDesignes
{
    public class ODDeterminant : OptimalDesign
    {
        /// <summary>
        /// Construction is delegated entirely to the base class.
        /// </summary>
        public ODDeterminant(Model model) : base(model)
        {
        }
    }
}
