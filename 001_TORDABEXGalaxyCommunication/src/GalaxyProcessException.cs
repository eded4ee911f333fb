namespace TORDABEX.Galaxy.Communication
{
    using System;

    /// <summary>
    /// Exception trapped by GalaxiesManager
    /// </summary>
    public class GalaxyProcessException : Exception
    {
        /// <summary>
        /// Gets or sets the galaxy ip.
        /// </summary>
        /// <value>
        /// The galaxy ip.
        /// </value>
        public string GalaxyIP { get; internal set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="GalaxyProcessException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="ex">The ex.</param>
        public GalaxyProcessException(string message, Exception ex) : base(message, ex) { }
    }
}
