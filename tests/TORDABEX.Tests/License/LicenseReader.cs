using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using QLicense;

namespace TORDABEX.Tests.License
{
    /// <summary>
    /// What a licence reader does with a licence's XML: fills the product's entity from it; and what
    /// the licence information shows: the label of each property marked ShowInLicenseInfo.
    /// </summary>
    internal static class LicenseReader
    {
        public static T Read<T>(string type, string uid) where T : LicenseEntity
        {
            string xml = $"<{typeof(T).Name}><UID>{uid}</UID><Type>{type}</Type></{typeof(T).Name}>";
            return (T)new XmlSerializer(typeof(T)).Deserialize(new StringReader(xml));
        }

        public static string[] Labels<T>()
        {
            return typeof(T).GetProperties()
                .Select(p => p.GetCustomAttribute<ShowInLicenseInfoAttribute>())
                .Where(a => a != null && a.ShowInLicenseInfo)
                .Select(a => a.DisplayAs)
                .ToArray();
        }
    }
}
