using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using QLicense;
using TORDABEX.License.IntrusionDashboard;
using TORDABEX.License.PBX;

namespace LicenseExample
{
    /// <summary>
    /// Fills the licence entities of 009 and 010 from their XML as a licence reader does, then prints
    /// each entity's validation status and its licence information under the labels from the resources.
    /// Usage: LicenseExample.exe uid APP_NAME (this machine's UID for that app) | LicenseExample.exe entity.xml...
    /// </summary>
    internal class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length == 2 && args[0] == "uid")
            {
                Console.WriteLine(LicenseHandler.GenerateUID(args[1]));
                return 0;
            }
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: LicenseExample.exe uid APP_NAME | LicenseExample.exe entity.xml...");
                return 2;
            }

            foreach (string file in args)
            {
                var xml = new XmlDocument();
                xml.Load(file);
                Type type = xml.DocumentElement.Name == nameof(PBXLicenseEntity) ? typeof(PBXLicenseEntity) : typeof(IntrusionDashboardLicenseEntity);
                LicenseEntity entity;
                using (var reader = new XmlNodeReader(xml))
                {
                    entity = (LicenseEntity)new XmlSerializer(type).Deserialize(reader);
                }

                LicenseStatus status = entity.DoExtraValidation(out string message);
                string statusText = status == LicenseStatus.VALID ? "VALID" : status == LicenseStatus.INVALID ? "INVALID" : "UNDEFINED";
                Console.WriteLine($"{Path.GetFileName(file)}: {entity.AppName} {entity.Type} licence {statusText} {message}".TrimEnd());
                foreach (PropertyInfo property in type.GetProperties())
                {
                    var info = property.GetCustomAttribute<ShowInLicenseInfoAttribute>();
                    if (info != null && info.ShowInLicenseInfo)
                    {
                        Console.WriteLine($"  {info.DisplayAs}: {property.GetValue(entity)}");
                    }
                }
            }
            return 0;
        }
    }
}
