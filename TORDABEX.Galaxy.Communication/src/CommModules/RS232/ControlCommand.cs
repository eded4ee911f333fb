/*
 * Carries one command block and its handshake record, plus one way of reporting completion. That
 * is either a wait handle that a blocked synchronous requester waits on, or a callback for an
 * asynchronous requester. The constructor chosen decides which one is set, and the three-argument
 * constructor sets neither. End releases the waiter first and then runs the callback, while
 * Continue only releases the waiter.
 */
using TORDABEX.Galaxy.Common;
using TORDABEX.Galaxy.Common.Configurations;
using static TORDABEX.Galaxy.Common.LoggerDefinitions;
using TORDABEX.Galaxy.Communication.ClientCommunication;
using TORDABEX.SIA;
using TORDABEX.SIA.Constants;
using System;
using System.Threading;

namespace TORDABEX.Galaxy.Communication.CommModules.RS232
{
    public class ControlCommand
    {
        private Action<bool, string, Handshake> callback;
        private EventWaitHandle waitHandle;

        public BlockCodes BlockCode { get; private set; }
        public string Data { get; private set; }
        public Handshake HandshakeMessages { get; private set; }

        public ControlCommand(BlockCodes blockCode, string data, Handshake handshakeMessages)
        {
            BlockCode = blockCode;
            Data = data;
            HandshakeMessages = handshakeMessages;
        }

        public ControlCommand(BlockCodes blockCode, string data, Handshake handshakeMessages, EventWaitHandle waitHandle)
            : this(blockCode, data, handshakeMessages)
        {
            this.waitHandle = waitHandle;
        }

        public ControlCommand(BlockCodes blockCode, string data, Handshake handshakeMessages, Action<bool, string, Handshake> callback)
            : this(blockCode, data, handshakeMessages)
        {
            this.callback = callback;
        }

        /// <summary>
        /// Only sets the handle, so it can release a synchronous waiter without ending the command;
        /// it does nothing when no handle was given.
        /// </summary>
        public void Continue()
        {
            if (waitHandle != null)
                waitHandle.Set();
        }

        /// <summary>
        /// The callback receives the same Handshake instance that was passed in at construction,
        /// with whatever steps were added to it since.
        /// </summary>
        public void End(bool ok, string message)
        {
            // Allow waiting process continue administrating synchronous commands
            Continue();

            // Call asynchore requester's callback with answer.
            if (callback != null)
                callback.Invoke(ok, message, HandshakeMessages);
        }
    }
}
