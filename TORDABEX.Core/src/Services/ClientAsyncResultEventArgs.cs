/*
 * Event arguments carrying one RawData result, exposed as a read-only field set in the
 * constructor.
 */
using System;
using System.Security;
using TORDABEX.Core.Entities.DataLogic;

namespace TORDABEX.Services
{
    public class ClientAsyncResultEventArgs : EventArgs
    {
        public readonly RawData Result;
        public ClientAsyncResultEventArgs(RawData result)
        {
            Result = result;
        }
    }
}
