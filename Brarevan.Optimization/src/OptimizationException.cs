using System;
using Brarevan.LinearAlgebra;

namespace Brarevan.Optimization
{
    /// <summary>
    /// Represents a optimization's exception, that is throwed when exception is inside the optimizator.
    /// </summary>
    public class OptimizationException : Exception
    {
        /// <summary>
        /// Message is overridden to return this field because the base constructor is never given
        /// the message.
        /// </summary>
        private readonly String _message;
        /// <summary>
        /// The Current properties read through this reference on each call, so they show the
        /// optimizator's state at the time they are read. A null optimizator makes them throw
        /// NullReferenceException.
        /// </summary>
        private readonly Optimizator _optimizator;

        /// <summary>
        /// Gets an exception's message.
        /// </summary>
        public override String Message { get { return _message; } }
        /// <summary>
        /// Gets a cuttent (lastest) sequence's element.
        /// </summary>
        public Vector CurrentX { get { return _optimizator.CurrentX; } }
        /// <summary>
        /// Gets a cuttent (lastest) epsilon (criterion breaking).
        /// </summary>
        public Double CurrentEps { get { return _optimizator.CurrentEps; } }
        /// <summary>
        /// Gets a cuttent iteration's (the lastest) number.
        /// </summary>
        public Int32 IterationNumber { get { return _optimizator.IterationNumber; } }
        /// <summary>
        /// Initializes a new instance of the OptimizationException class.
        /// </summary>
        /// <param name="message">An exception's message.</param>
        /// <param name="optimizator">An optimizator that throwed the exception.</param>
        public OptimizationException(String message, Optimizator optimizator)
        {
            _message = message;
            _optimizator = optimizator;
        }
    };
}
