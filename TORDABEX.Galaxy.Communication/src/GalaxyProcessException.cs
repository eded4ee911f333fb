namespace TORDABEX.Galaxy.Communication
{
    using System;

    /// <summary>
    /// Exception trapped by GalaxiesManager
    /// </summary>
    public class GalaxyProcessException : Exception
    {
        /// <summary>
        /// Gets or sets the galaxy id.
        /// </summary>
        /// <value>
        /// The galaxy id.
        /// </value>
        public string GalaxyId { get; internal set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="GalaxyProcessException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="ex">The ex.</param>
        public GalaxyProcessException(string message, Exception ex) : base(message, ex) { }
    }
}
