/*
 * Adds or removes an IIS application together with its own application pool, using
 * Microsoft.Web.Administration. SiteName and InstallPath are static and must be set before either
 * call. Install first deletes any pool or application with the same names, then recreates them
 * under a single ServerManager and commits once. Both methods log any exception and return false
 * instead of throwing.
 */
using Microsoft.Web.Administration;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TORDABEX.Grandstream.Dashboard.Installer.Steps
{
    class CreateIISSite
    {
        /// <summary>
        /// Used as "&lt;SiteName&gt; AppPool" for the pool and "/&lt;SiteName&gt;" for the
        /// application path. If it is null, interpolation yields " AppPool" and "/".
        /// </summary>
        public static string SiteName { get; set; }
        /// <summary>
        /// The physical path used when no installPath parameter was given. The string keeps
        /// %SystemDrive% unexpanded.
        /// </summary>
        public static string InstallPath { get; set; } = "%SystemDrive%\\inetpub\\wwwroot";

        public static bool Install()
        {
            try
            {
                using (ServerManager serverManager = new ServerManager())
                {
                    // Removing an existing pool with the same name before adding a new one makes a
                    // rerun replace the pool rather than collide with it.
                    ApplicationPool currentAppPool = serverManager.ApplicationPools.FirstOrDefault(x => x.Name == $"{SiteName} AppPool");
                    if (currentAppPool != null)
                    {
                        serverManager.ApplicationPools.Remove(currentAppPool);
                    }

                    ApplicationPool newApppool = serverManager.ApplicationPools.Add($"{SiteName} AppPool");
                    // An empty ManagedRuntimeVersion is how IIS marks a pool as "No Managed Code".
                    newApppool.ManagedRuntimeVersion = "";
                    newApppool.ProcessModel.IdentityType = ProcessModelIdentityType.NetworkService;
                    newApppool.StartMode = StartMode.AlwaysRunning;

                    // The host is the first site, in collection order, that is either named
                    // "Default Web Site" or has a binding on port 80. If no site matches, the pool
                    // is still created and committed, no application is added, and the method
                    // returns true.
                    Site defaultSite = serverManager.Sites.FirstOrDefault(x => x.Name == "Default Web Site" || x.Bindings.Any(y => y.EndPoint.Port == 80));
                    if (defaultSite != null)
                    {
                        // An existing application at the same path is removed first, so Add does
                        // not clash with it on a reinstall.
                        Application app = defaultSite.Applications.FirstOrDefault(x => x.Path == $"/{SiteName}");
                        if (app != null)
                        {
                            defaultSite.Applications.Remove(app);
                        }

                        Application newapp = defaultSite.Applications.Add($"/{SiteName}", InstallPath);
                        newapp.ApplicationPoolName = newApppool.Name;
                    }

                    // ServerManager changes exist only in memory until this call. An exception
                    // before it leaves the IIS configuration unchanged.
                    serverManager.CommitChanges();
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
        /// Reverses Install using the same name and site lookup. It returns true even when neither
        /// the pool nor the application is found.
        /// </summary>
        public static bool Uninstall()
        {
            try
            {
                using (ServerManager serverManager = new ServerManager())
                {
                    ApplicationPool currentAppPool = serverManager.ApplicationPools.FirstOrDefault(x => x.Name == $"{SiteName} AppPool");
                    if (currentAppPool != null)
                    {
                        serverManager.ApplicationPools.Remove(currentAppPool);
                    }


                    Site defaultSite = serverManager.Sites.FirstOrDefault(x => x.Name == "Default Web Site" || x.Bindings.Any(y => y.EndPoint.Port == 80));
                    if (defaultSite != null)
                    {
                        Application app = defaultSite.Applications.FirstOrDefault(x => x.Path == $"/{SiteName}");
                        if (app != null)
                        {
                            defaultSite.Applications.Remove(app);
                        }
                    }

                    serverManager.CommitChanges();
                }
            }
            catch (Exception ex)
            {
                Log(ex.Message);
                return false;
            }

            return true;
        }


        protected static void Log(string message)
        {
            SimpleFileLogger.Log(message);
        }
    }
}
