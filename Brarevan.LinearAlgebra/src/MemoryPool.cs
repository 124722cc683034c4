namespace Brarevan.LinearAlgebra
{
    /// <summary>
    /// Пул memory.
    /// </summary>
    internal sealed class MemoryPool
    {
        /// <summary>
        /// Ссылки .
        /// </summary>
        int links;

        /// <summary>
        /// Данные .
        /// </summary>
        double[] data;

        /// <summary>
        /// Gets or sets the links.
        /// </summary>
        /// <value>
        /// The links.
        /// </value>
        public int Links
        { 
            get { return this.links; }
            set { this.links = value; }
        }

        /// <summary>
        /// Gets or sets the data.
        /// </summary>
        /// <value>
        /// The data.
        /// </value>
        public double[] Data
        {
            get { return this.data; }
            set { this.data = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Brarevan.LinearAlgebra.MemoryPool"/> class.
        /// </summary>
        /// <param name='size'>
        /// Size.
        /// </param>
        public MemoryPool(int size)
        {
            // A new pool starts with one owner. Matrix(Matrix) raises Links when it shares the
            // pool and Deallocate lowers it, so Links > 1 means another matrix still reads this
            // array.
            Links = 1;
            Data = new double[size];
        }
    }
}
