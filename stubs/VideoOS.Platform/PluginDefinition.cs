// Stand-in for the video-management SDK's plug-in contract (the SDK is not served): what the host
// program creates, initialises and closes, and the background work it starts for a plug-in.
using System;
using System.Collections.Generic;

namespace VideoOS.Platform
{
    public abstract class PluginDefinition
    {
        public abstract Guid Id { get; }

        /// <summary>Called by the host once the definition is created.</summary>
        public virtual void Init()
        {
        }

        /// <summary>Called by the host when it stops.</summary>
        public virtual void Close()
        {
        }

        /// <summary>The background work that the host starts after Init.</summary>
        public virtual List<BackgroundPlugin> BackgroundPlugins => new List<BackgroundPlugin>();
    }

    public abstract class BackgroundPlugin
    {
        /// <summary>Starts the work; returns at once, the work going on in its own thread.</summary>
        public abstract void Init();

        public abstract void Close();
    }
}
