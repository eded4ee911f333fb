/*
 * Adds one allow rule for the given security identifier to a folder's access list, so that account
 * can read, write and execute files beneath it.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace TORDABEX.Maps.Service.Installer.Steps
{
	internal class AddPermissionToMapFolder
	{ 
		public static bool Install(DirectoryInfo directoryInfo)
		{
			try
			{
				// ContainerInherit and ObjectInherit with PropagationFlags.None make the rule
				// apply to the folder itself, its subfolders and its files.
				FileSystemAccessRule accessRule = new FileSystemAccessRule(
				new SecurityIdentifier("S-1-5-32-568"),
				FileSystemRights.ReadData | FileSystemRights.WriteData | FileSystemRights.AppendData |
				FileSystemRights.ReadExtendedAttributes | FileSystemRights.WriteExtendedAttributes |
							FileSystemRights.ExecuteFile |
							FileSystemRights.ReadAttributes | FileSystemRights.WriteAttributes |
							FileSystemRights.ReadPermissions,
					InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
					PropagationFlags.None,
					AccessControlType.Allow);
				// The current ACL is read, extended and written back, so existing entries are
				// kept.
				DirectorySecurity directorySecurity = directoryInfo.GetAccessControl();
				directorySecurity.AddAccessRule(accessRule);
				directoryInfo.SetAccessControl(directorySecurity);
			}
			catch (Exception ex)
			{
				Log(ex.Message);
				// Failures are logged and returned as false rather than thrown.
				return false;
			}
			return true;
		}

		public static bool Uninstall()
		{
			return true;
		}

		protected static void Log(string message)
		{
			SimpleFileLogger.Log(message);
		}
	}
}
