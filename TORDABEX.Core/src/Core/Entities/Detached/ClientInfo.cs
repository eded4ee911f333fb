/*
 * Serializable description of a connected client: its id, last-seen time, current user, app
 * domain, machine name, tags, a data filter and a keepalive value defaulting to 120.
 */
using System;
using TORDABEX.Core.Entities.DataLogic;
using TORDABEX.Core.Entities.Users;
using TORDABEX.Utils;

namespace TORDABEX.Core.Entities.Detached
{
    [Serializable]
    public class ClientInfo
    {

        public Guid ClientId;
        public DateTime Lastseen;
        public string CurrentUser;
        public string AppDomain;
        public string MachineName;
        public string Tags;
        public object[] DataFilter { get; set; }
        public int Keepalive = 120;

    }
}
