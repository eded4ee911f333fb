/*
 * A plain exception type that carries only a message.
 */
namespace TORDABEX.Galaxy.Communication
{
    using System;

    public class InvalidConfigurationException : Exception
    {
        public InvalidConfigurationException(string message) : base(message) { }
    }
}
