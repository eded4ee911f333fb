/*
 * TaskCommand extended with its target client, queue and resolve times and received output.
 */
using System;

namespace TORDABEX.Core.Entities.Detached
{
    [Serializable]
    public class QeuedCommand : TaskCommand
    {
        public ClientInfo Client;

        public DateTime QeuedDateTime;


        public DateTime ResolvedDateTime;
        public string RecievedOutput;
    }
}
