// Stand-in for IIS's configuration API (Microsoft.Web.Administration): application pools, kept in the
// stand-in's XML file (see ServerManager). No worker process runs: a pool's state is an attribute that
// Start and Stop set.
using System;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// Each pool wraps its add element and a processModel child created on first read; properties
    /// read or write attributes, absent ones giving a default, saved only by
    /// ServerManager.CommitChanges.
    /// </summary>
    public enum ObjectState
    {
        Starting,
        Started,
        Stopping,
        Stopped,
        Unknown
    }

    public enum StartMode
    {
        OnDemand,
        AlwaysRunning
    }

    public enum ProcessModelIdentityType
    {
        LocalSystem,
        LocalService,
        NetworkService,
        SpecificUser,
        ApplicationPoolIdentity
    }

    public sealed class ApplicationPoolCollection : ConfigurationElementCollection<ApplicationPool>
    {
        internal ApplicationPoolCollection(XElement pools) : base(pools, "add", e => new ApplicationPool(e))
        {
        }

        public ApplicationPool Add(string name)
        {
            return Add(new XElement("add", new XAttribute("name", name)));
        }
    }

    public sealed class ApplicationPool : ConfigurationElement
    {
        internal ApplicationPool(XElement element) : base(element)
        {
        }

        public string Name => Get("name");

        public string ManagedRuntimeVersion
        {
            get { return Get("managedRuntimeVersion"); }
            set { Set("managedRuntimeVersion", value); }
        }

        public StartMode StartMode
        {
            get { return (StartMode)Enum.Parse(typeof(StartMode), Get("startMode") ?? "OnDemand"); }
            set { Set("startMode", value); }
        }

        public ApplicationPoolProcessModel ProcessModel => new ApplicationPoolProcessModel(Element);

        public ObjectState State => (ObjectState)Enum.Parse(typeof(ObjectState), Get("state") ?? "Stopped");

        public ObjectState Start()
        {
            Set("state", ObjectState.Started);
            return State;
        }

        public ObjectState Stop()
        {
            Set("state", ObjectState.Stopped);
            return State;
        }

        /// <summary>
        /// Recycle only checks the stored state and restarts nothing, unlike IIS, which recycles
        /// the pool's worker processes.
        /// </summary>
        public ObjectState Recycle()
        {
            if (State != ObjectState.Started)
            {
                throw new InvalidOperationException("The application pool '" + Name + "' is not started.");
            }
            return State;
        }
    }

    public sealed class ApplicationPoolProcessModel : ConfigurationElement
    {
        internal ApplicationPoolProcessModel(XElement pool) : base(pool.Element("processModel") ?? AddTo(pool))
        {
        }

        private static XElement AddTo(XElement pool)
        {
            var processModel = new XElement("processModel");
            pool.Add(processModel);
            return processModel;
        }

        public ProcessModelIdentityType IdentityType
        {
            get { return (ProcessModelIdentityType)Enum.Parse(typeof(ProcessModelIdentityType), Get("identityType") ?? "ApplicationPoolIdentity"); }
            set { Set("identityType", value); }
        }
    }
}
