/*
 * Helpers that edit access control lists. AddDirectorySecurity and AddFileSecurity read the
 * current security descriptor of a directory or file. They add a rule that allows or denies the
 * given rights to an account, and write the descriptor back.
 */
using System.IO;
using System.Security.AccessControl;

namespace Launcher.Scripts.Tools
{
    public static class PodFileUtils
    {
        public static void GrantAccess(string fullPath)
        {
        }

        public static void AddDirectorySecurity(string fileName, string account, FileSystemRights rights,
            AccessControlType controlType)
        {
            var dInfo = new DirectoryInfo(fileName);
            var dSecurity = dInfo.GetAccessControl();
            // AddAccessRule merges the new rule into the existing rules instead of replacing them.
            // Nothing changes on disk until SetAccessControl below.
            dSecurity.AddAccessRule(new FileSystemAccessRule(account, rights, controlType));
            dInfo.SetAccessControl(dSecurity);
        }

        public static void AddFileSecurity(string fileName, string account, FileSystemRights rights,
            AccessControlType controlType)
        {
            var fSecurity = new FileInfo(fileName).GetAccessControl();
            fSecurity.AddAccessRule(new FileSystemAccessRule(account, rights, controlType
                )
            );

            // A new FileInfo is used for writing. The rule takes effect only once SetAccessControl
            // applies the modified descriptor.
            new FileInfo(fileName).SetAccessControl(fSecurity);
        }
    }
}
