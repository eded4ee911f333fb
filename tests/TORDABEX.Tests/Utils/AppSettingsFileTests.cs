/*
 * Tests for AppSettingsFile, which reads settings from the config file of a given type's assembly
 * and falls back to defaults for missing or unparsable keys. The second test runs the read inside
 * a separate application domain whose name and configuration file imitate a hosted site, and
 * checks that the host's file is the one that is read.
 */
using System;
using System.IO;
using TORDABEX.Utils.Configuration;
using TORDABEX.Utils.Log;
using Xunit;

namespace TORDABEX.Tests.Utils
{
    public class AppSettingsFileTests
    {
        [Fact]
        public void ReadsValuesFromTheAssemblyConfigFileAndFallsBackToDefaults()
        {
            // The test assembly's own config file is expected to set 2500 ms here.
            AppSettingsFile settings = AppSettingsFile.FromAssembly<AppSettingsFileTests>();

            Assert.Equal(2500, settings.MillisecondsToCheckConnection);
            Assert.Equal(5, settings.MaxAttemptsToCheckConnection);   // missing key
            Assert.False(settings.ShowMessagePanel);                   // "yes" is no bool

            AppSettingsFile other = AppSettingsFile.FromAssembly<SimpleLogger>();   // an assembly with no file
            Assert.Equal(5000, other.MillisecondsToCheckConnection);
            // Reading another assembly's settings leaves the first instance unchanged, at 2500.
            Assert.Equal(2500, settings.MillisecondsToCheckConnection);
        }

        [Fact]
        public void UnderIISReadsTheHostsConfigurationFile()
        {
            string bin = Path.GetDirectoryName(new Uri(GetType().Assembly.CodeBase).LocalPath);
            // The new domain's configuration file is UtilsExample.exe.config, which is where the
            // expected 3000 comes from.
            var setup = new AppDomainSetup { ApplicationBase = bin, ConfigurationFile = Path.Combine(bin, "UtilsExample.exe.config") };
            AppDomain site = AppDomain.CreateDomain("/LM/W3SVC/1/ROOT/Site", null, setup);   // as IIS names a site's domain
            try
            {
                // DoCallBack runs ReadInSite inside the new domain, and the value comes back
                // through the domain's data slot "read".
                site.DoCallBack(ReadInSite);
                Assert.Equal(3000, site.GetData("read"));
            }
            finally
            {
                // The domain is unloaded in the finally block even when the assertion fails.
                AppDomain.Unload(site);
            }
        }

        private static void ReadInSite()
        {
            AppDomain.CurrentDomain.SetData("read", AppSettingsFile.FromAssembly<AppSettingsFileTests>().MillisecondsToCheckConnection);
        }
    }
}
