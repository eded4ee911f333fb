/*
 * Adds or removes the dashboard as an IIS application with its own application pool, through
 * Microsoft.Web.Administration. Both methods read the static SiteName and InstallPath, which the
 * caller must set first. Each method stages all its changes on one ServerManager and writes them
 * together with CommitChanges. Errors are logged and turned into a false result.
 */
using Microsoft.Web.Administration;
using System;
using System.Linq;

namespace TORDABEX.LPRExtended.Dashboard.Installer.Steps
{
    class CreateIISSite
    {
        /// <summary>
        /// Gets or sets the name of the site.
        /// </summary>
        /// <value>
        /// The name of the site.
        /// </value>
        public static string SiteName { get; set; }
        /// <summary>
        /// Gets or sets the install path.
        /// </summary>
        /// <value>
        /// The install path.
        /// </value>
        public static string InstallPath { get; set; } = "%SystemDrive%\\inetpub\\wwwroot";

        public static bool Install()
        {
            try
            {
                using (var manager = new ServerManager())
                {
                    // A pool left from an earlier install is dropped and added again, so its
                    // settings are reset on every run.
                    var siteAppPool = manager.ApplicationPools.FirstOrDefault(x => x.Name == SiteName + " AppPool");
                    if (siteAppPool != null)
                    {
                        manager.ApplicationPools.Remove(siteAppPool);
                    }

                    var appPool = manager.ApplicationPools.Add(SiteName + " AppPool");
                    // An empty runtime version is the IIS setting for no managed code.
                    appPool.ManagedRuntimeVersion = "";
                    appPool.ProcessModel.IdentityType = ProcessModelIdentityType.NetworkService;
                    appPool.StartMode = StartMode.AlwaysRunning;

                    // Takes the first site that is named Default Web Site or has any binding on
                    // port 80; if none matches, only the pool is created and no application is
                    // added.
                    var defaultSite = manager.Sites.FirstOrDefault(x => x.Name == "Default Web Site" || x.Bindings.Any(y => y.EndPoint.Port == 80));
                    if (defaultSite != null)
                    {
                        var existingApp = defaultSite.Applications.FirstOrDefault(x => x.Path == "/" + SiteName);
                        if (existingApp != null)
                        {
                            defaultSite.Applications.Remove(existingApp);
                        }

                        // The application path is the site name under the matched site, e.g.
                        // /ExtendedLPRDashboard, mapped to InstallPath and run in the new pool.
                        var app = defaultSite.Applications.Add("/" + SiteName, InstallPath);
                        app.ApplicationPoolName = appPool.Name;
                    }

                    // None of the changes above reach the IIS configuration until this call, so an
                    // exception earlier leaves it unchanged.
                    manager.CommitChanges();
                }

            }
            catch (Exception ex)
            {
                Log(ex.Message);
                return false;
            }
            return true;
        }

        public static bool Uninstall()
        {
            try
            {
                using (var manager = new ServerManager())
                {
                    var siteAppPool = manager.ApplicationPools.FirstOrDefault(x => x.Name == SiteName + " AppPool");
                    // Each removal happens only if the item is found, so uninstalling when nothing
                    // was installed still returns true.
                    if (siteAppPool != null)
                    {
                        manager.ApplicationPools.Remove(siteAppPool);
                    }

                    var defaultSite = manager.Sites.FirstOrDefault(x => x.Name == "Default Web Site" || x.Bindings.Any(y => y.EndPoint.Port == 80));
                    if (defaultSite != null)
                    {
                        var existingApp = defaultSite.Applications.FirstOrDefault(x => x.Path == "/" + SiteName);
                        if (existingApp != null)
                        {
                            defaultSite.Applications.Remove(existingApp);
                        }
                    }

                    manager.CommitChanges();
                }

            }
            catch (Exception ex)
            {
                Log(ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Logs the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        protected static void Log(string message)
        {
            SimpleFileLogger.Log(message);
        }
    }
}
