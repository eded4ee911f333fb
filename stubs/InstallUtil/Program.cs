// Stand-in for installutil.exe's part (Mono's own rejects /key=value parameters and its Installer.Install is
// empty): mono InstallUtil.exe [/u] [/key=value ...] Installer.exe loads the assembly, creates each
// [RunInstaller(true)] installer, gives it an InstallContext with the parameters and raises its events in
// installutil's order: install (BeforeInstall, AfterInstall), then commit (Committing, Committed), or
// rollback (BeforeRollback, AfterRollback) when the install throws; with /u, BeforeUninstall and
// AfterUninstall. An exception is printed with its message and the exit code is 1.
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Reflection;

namespace InstallUtil
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            bool uninstall = false;
            string assemblyPath = null;
            var context = new InstallContext();
            foreach (string arg in args)
            {
                if (arg.Equals("/u", StringComparison.OrdinalIgnoreCase) || arg.Equals("/uninstall", StringComparison.OrdinalIgnoreCase))
                {
                    uninstall = true;
                }
                else if ((arg.StartsWith("/") || arg.StartsWith("-")) && !File.Exists(arg))
                {
                    int equals = arg.IndexOf('=');
                    context.Parameters[equals < 0 ? arg.Substring(1) : arg.Substring(1, equals - 1)] = equals < 0 ? "true" : arg.Substring(equals + 1);
                }
                else
                {
                    assemblyPath = arg;
                }
            }
            if (assemblyPath == null)
            {
                Console.Error.WriteLine("Usage: mono InstallUtil.exe [/u] [/key=value ...] Installer.exe");
                return 1;
            }

            Installer[] installers = Assembly.LoadFrom(Path.GetFullPath(assemblyPath)).GetTypes()
                .Where(t => typeof(Installer).IsAssignableFrom(t) && !t.IsAbstract
                    && t.GetCustomAttributes(typeof(RunInstallerAttribute), false).Cast<RunInstallerAttribute>().Any(a => a.RunInstaller))
                .Select(t => (Installer)Activator.CreateInstance(t)).ToArray();
            string phase = uninstall ? "Uninstall" : "Install";
            try
            {
                foreach (Installer installer in installers)
                {
                    installer.Context = context;
                    Raise(installer, uninstall ? new[] { "OnBeforeUninstall", "OnAfterUninstall" } : new[] { "OnBeforeInstall", "OnAfterInstall" });
                }
                if (!uninstall)
                {
                    phase = "Commit";
                    foreach (Installer installer in installers)
                    {
                        Raise(installer, "OnCommitting", "OnCommitted");
                    }
                }
            }
            catch (Exception error)
            {
                Console.Error.WriteLine("An exception occurred during the " + phase + " phase.");
                Console.Error.WriteLine(error.GetType().FullName + ": " + error.Message);
                if (phase == "Install")
                {
                    foreach (Installer installer in installers)
                    {
                        Raise(installer, "OnBeforeRollback", "OnAfterRollback");
                    }
                }
                return 1;
            }
            Console.WriteLine("The " + (uninstall ? "uninstall" : "install") + " has completed.");
            return 0;
        }

        /// <summary>Calls the installer's protected On... methods, which raise its events, with an empty saved state.</summary>
        private static void Raise(Installer installer, params string[] methods)
        {
            var savedState = new Hashtable();
            foreach (string method in methods)
            {
                try
                {
                    typeof(Installer).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(installer, new object[] { savedState });
                }
                catch (TargetInvocationException error)
                {
                    throw error.InnerException;
                }
            }
        }
    }
}
