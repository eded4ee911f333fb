/*
 * Grants a fixed well-known group SID read, write, append, execute and attribute rights on a
 * directory. The rights are inherited by its subfolders and files. The installer calls this on the
 * site's License folder once the website and views exist.
 */
using System.Security.AccessControl;
using System.Security.Principal;
using System.IO;
using TORDABEX.Dashboard.Installer.Steps;

namespace TORDABEX.Dashboard
{
    public class FileAccessHelper
    {
        public static void AddPermissionsToDirectory(DirectoryInfo directoryInfo)
        {
            // The rule holds no delete or change-permission rights. ContainerInherit plus
            // ObjectInherit with PropagationFlags.None apply it to the folder itself, every child
            // folder and every file below it.
            FileSystemAccessRule rule = new FileSystemAccessRule(new SecurityIdentifier("S-1-5-32-568"),
                FileSystemRights.ReadData |
                FileSystemRights.WriteData |
                FileSystemRights.AppendData |
                FileSystemRights.ReadExtendedAttributes |
                FileSystemRights.WriteExtendedAttributes |
                FileSystemRights.ExecuteFile |
                FileSystemRights.ReadAttributes |
                FileSystemRights.WriteAttributes |
                FileSystemRights.ReadPermissions,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.None,
                AccessControlType.Allow);
            // Reads the current ACL, adds the rule and writes the whole ACL back, so existing
            // entries are kept alongside the new one.
            DirectorySecurity sec = directoryInfo.GetAccessControl();
            sec.AddAccessRule(rule);
            directoryInfo.SetAccessControl(sec);
        }
    }
}
