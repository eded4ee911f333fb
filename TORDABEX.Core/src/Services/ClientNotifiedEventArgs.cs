/*
 * Event arguments carrying a batch of RawData notifications.
 */
using System;
using System.Collections.Generic;
using TORDABEX.Core.Entities.DataLogic;

namespace TORDABEX.Services
{
    public class ClientNotifiedEventArgs : EventArgs
    {
        internal readonly List<RawData> notifications;

        public ClientNotifiedEventArgs(List<RawData> notifications)
        {
            // Copying detaches the args from the caller's list, but the getter hands out this copy
            // itself, which handlers can modify.
            this.notifications = new List<RawData>(notifications);
        }

        public List<RawData> Notifications
        {
            get { return notifications; }
        }
    }
}
