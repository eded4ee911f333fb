// Stand-in for QLicense's LicenseHandler (the licence library is not served): only GenerateUID, the
// id a machine-bound licence is issued for. It creates no licence and no key.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace QLicense
{
    public static class LicenseHandler
    {
        /// <summary>
        /// Id of this copy of the application on this machine: a SHA-256 hash of the application
        /// name, the machine id, the host name and the hardware addresses of the network interfaces.
        /// </summary>
        public static string GenerateUID(string appName)
        {
            var parts = new List<string> { appName, MachineId(), Environment.MachineName };
            parts.AddRange(NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.NetworkInterfaceType != NetworkInterfaceType.Tunnel)
                .Select(n => n.GetPhysicalAddress().ToString())
                .Where(mac => mac.Trim('0').Length > 0)
                .Distinct()
                .OrderBy(mac => mac, StringComparer.Ordinal));
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(string.Join("|", parts)));
                return BitConverter.ToString(hash).Replace("-", "");
            }
        }

        // The operating system's id of this installation: machine-id on Linux, MachineGuid on Windows.
        private static string MachineId()
        {
            foreach (string path in new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" })
            {
                if (File.Exists(path))
                {
                    return File.ReadAllText(path).Trim();
                }
            }
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography"))
            {
                return key?.GetValue("MachineGuid") as string ?? string.Empty;
            }
        }
    }
}
