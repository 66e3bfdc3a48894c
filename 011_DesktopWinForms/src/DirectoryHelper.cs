using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Desktop.WinForms
{
    public static class DirectoryHelper
    {
        /// <summary>
        /// Gives all users full control of the folder and what it will contain. Folder rights are
        /// Windows ACLs; on other systems this does nothing.
        /// </summary>
        public static void GrantAccess(string directory)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return;
            }

            var info = new DirectoryInfo(directory);
            DirectorySecurity security = info.GetAccessControl();
            security.AddAccessRule(new FileSystemAccessRule(
                new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null),
                FileSystemRights.FullControl,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.NoPropagateInherit,
                AccessControlType.Allow));
            info.SetAccessControl(security);
        }
    }
}
