/*
 * Registers the application in IIS through ServerManager. It creates a pool named SiteName plus "
 * AppPool" and an application under the first site that is named Default Web Site or has a port 80
 * binding. Install removes any same-named pool and application first, so repeated runs rebuild
 * them, and Uninstall removes both. SiteName and InstallPath are static and must be set before
 * either call. Nothing reaches IIS until CommitChanges, and any exception is logged and returned
 * as false.
 */
using System;
using System.Linq;
using Microsoft.Web.Administration;
using System.IO;

namespace TORDABEX.Maps.Service.Installer.Steps
{
	internal class CreateIISSite
	{
		public static string SiteName { get; set; }
		public static string InstallPath { get; set; } = @"%SystemDrive%\inetpub\wwwroot";
	

		public static bool Install()
		{
			try
			{
				using (var serverManager = new ServerManager())
				{
					//Application Pool
					var appPool = serverManager.ApplicationPools.FirstOrDefault(x => x.Name == SiteName + " AppPool");
					if (appPool != null)
					{
						try
						{
							// Stopping is best effort, and the pool is removed even if it cannot
							// be stopped.
							if (appPool.State == ObjectState.Started) appPool.Stop();
						}
						catch { }
						serverManager.ApplicationPools.Remove(appPool);
					}

					appPool = serverManager.ApplicationPools.Add(SiteName + " AppPool");
					// An empty ManagedRuntimeVersion means the pool loads no managed code runtime.
					appPool.ManagedRuntimeVersion = "";
					appPool.ProcessModel.IdentityType = ProcessModelIdentityType.NetworkService;
					// AlwaysRunning starts the worker process with IIS instead of on the first
					// request.
					appPool.StartMode = StartMode.AlwaysRunning;
					
					// If no such site exists, only the pool is created and no application is
					// added.
					var site = serverManager.Sites.FirstOrDefault(x => x.Name == "Default Web Site" || x.Bindings.Any(y => y.EndPoint.Port == 80));
					if (site != null)
					{
						//Remove VirtualDirectory
						var virtualDir = site.Applications.FirstOrDefault(x => x.Path == "/" + SiteName);
						if (virtualDir != null)
						{
							site.Applications.Remove(virtualDir);
						}

						//Create Virtual App
						var app = site.Applications.Add("/" + SiteName, InstallPath);
						app.ApplicationPoolName = appPool.Name;
					}
					try
					{
					// Starting or recycling the pool is best effort and does not stop the commit
					// below.
					if (appPool.State == ObjectState.Stopped) appPool.Start(); else appPool.Recycle();
					}
					catch { }

					//To make it permanent on the disk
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
		public static bool Uninstall()
		{
			try
			{
				using (var serverManager = new ServerManager())
				{
					//Application Pool
					var appPool = serverManager.ApplicationPools.FirstOrDefault(x => x.Name == SiteName + " AppPool");
					if (appPool != null)
					{
						serverManager.ApplicationPools.Remove(appPool);
					}

					var site = serverManager.Sites.FirstOrDefault(x => x.Name == "Default Web Site" || x.Bindings.Any(y => y.EndPoint.Port == 80));
					if (site != null)
					{
						//Remove VirtualDirectory
						var virtualDir = site.Applications.FirstOrDefault(x => x.Path == "/" + SiteName);
						if (virtualDir != null)
						{
							site.Applications.Remove(virtualDir);
						}
					}

					//To make it permanent on the disk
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
