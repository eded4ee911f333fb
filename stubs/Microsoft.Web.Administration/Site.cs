// Stand-in for IIS's configuration API (Microsoft.Web.Administration): sites, their bindings and their
// applications, kept in the stand-in's XML file (see ServerManager).
using System.Net;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// Sites are the site elements under sites; a site's bindings wrap its bindings child, its
    /// applications are its own application children, and EndPoint parses bindingInformation again
    /// on every read.
    /// </summary>
    public sealed class SiteCollection : ConfigurationElementCollection<Site>
    {
        internal SiteCollection(XElement sites) : base(sites, "site", e => new Site(e))
        {
        }
    }

    public sealed class Site : ConfigurationElement
    {
        internal Site(XElement element) : base(element)
        {
            Bindings = new BindingCollection(element.Element("bindings") ?? new XElement("bindings"));
            Applications = new ApplicationCollection(element);
        }

        public string Name => Get("name");

        public BindingCollection Bindings { get; }

        public ApplicationCollection Applications { get; }
    }

    public sealed class BindingCollection : ConfigurationElementCollection<Binding>
    {
        internal BindingCollection(XElement bindings) : base(bindings, "binding", e => new Binding(e))
        {
        }
    }

    public sealed class Binding : ConfigurationElement
    {
        internal Binding(XElement element) : base(element)
        {
        }

        /// <summary>From bindingInformation "address:port:host", where "*" is any address.</summary>
        public IPEndPoint EndPoint
        {
            get
            {
                string[] parts = Get("bindingInformation").Split(':');
                return new IPEndPoint(parts[0] == "*" ? IPAddress.Any : IPAddress.Parse(parts[0]), int.Parse(parts[1]));
            }
        }
    }

    public sealed class ApplicationCollection : ConfigurationElementCollection<Application>
    {
        internal ApplicationCollection(XElement site) : base(site, "application", e => new Application(e))
        {
        }

        /// <summary>Adds the application at path whose root virtual directory is physicalPath.</summary>
        public Application Add(string path, string physicalPath)
        {
            return Add(new XElement("application", new XAttribute("path", path),
                new XElement("virtualDirectory", new XAttribute("path", "/"), new XAttribute("physicalPath", physicalPath))));
        }
    }

    public sealed class Application : ConfigurationElement
    {
        internal Application(XElement element) : base(element)
        {
        }

        public string Path => Get("path");

        public string ApplicationPoolName
        {
            get { return Get("applicationPool"); }
            set { Set("applicationPool", value); }
        }
    }
}
