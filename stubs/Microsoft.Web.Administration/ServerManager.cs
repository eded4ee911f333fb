// Stand-in for IIS's configuration API (Microsoft.Web.Administration, not served here; no IIS runs here).
// It keeps sites, applications and application pools in an XML file shaped like applicationHost.config, at
// the path in the IIS_STATE_FILE environment variable (else applicationHost.xml in the current folder).
// A new file starts with "Default Web Site" bound to port 80. CommitChanges writes the file, so what one
// run commits the next one sees.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public sealed class ServerManager : IDisposable
    {
        private readonly string _path = Environment.GetEnvironmentVariable("IIS_STATE_FILE") ?? "applicationHost.xml";
        private readonly XDocument _document;

        public ServerManager()
        {
            _document = File.Exists(_path) ? XDocument.Load(_path) : new XDocument(new XElement("configuration",
                new XElement("applicationPools"),
                new XElement("sites", new XElement("site", new XAttribute("name", "Default Web Site"),
                    new XElement("bindings", new XElement("binding", new XAttribute("protocol", "http"), new XAttribute("bindingInformation", "*:80:")))))));
            ApplicationPools = new ApplicationPoolCollection(_document.Root.Element("applicationPools"));
            Sites = new SiteCollection(_document.Root.Element("sites"));
        }

        public ApplicationPoolCollection ApplicationPools { get; }

        public SiteCollection Sites { get; }

        public void CommitChanges()
        {
            _document.Save(_path);
        }

        public void Dispose()
        {
        }
    }

    /// <summary>An element of the configuration file; its properties read and write the element's attributes.</summary>
    public abstract class ConfigurationElement
    {
        internal readonly XElement Element;

        protected ConfigurationElement(XElement element)
        {
            Element = element;
        }

        protected string Get(string name)
        {
            return (string)Element.Attribute(name);
        }

        protected void Set(string name, object value)
        {
            Element.SetAttributeValue(name, value);
        }
    }

    /// <summary>The child elements of one name under a parent, each wrapped as T.</summary>
    public abstract class ConfigurationElementCollection<T> : IEnumerable<T> where T : ConfigurationElement
    {
        protected readonly XElement Parent;
        private readonly string _name;
        private readonly Func<XElement, T> _wrap;

        protected ConfigurationElementCollection(XElement parent, string name, Func<XElement, T> wrap)
        {
            Parent = parent;
            _name = name;
            _wrap = wrap;
        }

        protected T Add(XElement element)
        {
            Parent.Add(element);
            return _wrap(element);
        }

        public void Remove(T element)
        {
            element.Element.Remove();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return Parent.Elements(_name).Select(_wrap).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
