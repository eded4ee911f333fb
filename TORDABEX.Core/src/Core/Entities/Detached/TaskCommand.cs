/*
 * Serializable request to run a named snippet, carrying operation id, precondition, tags, Generic
 * input, request date and a Timeout defaulting to 10.
 */
using System;
using TORDABEX.Core.Entities.Detached;
using TORDABEX.Common.Entities;

namespace TORDABEX.Core.Entities.Detached
{
    [Serializable]
    public class TaskCommand
    {
        public Guid OperationId;
        public string SnippetName;
        public string Precondition; 
        public string Tags;
        public Generic Input;
        public DateTime RequestedDate;

        public int Timeout = 10;
    }
}
