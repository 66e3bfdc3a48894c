/*
 * Resolves the machine-wide data folder under the common application data directory, creating it
 * on first use. Every read of DataPath rebuilds the path and checks that it exists. Only when the
 * folder is created here, and only on Windows, is a Modify rule for the Everyone group added. That
 * rule is inherited by the files and subfolders created inside it.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Syvilin.Bat.Drop.Core;

public static class DataHelper
{
    public const string AppName = "BatDrop";
    public const string CompanyName = "Syvilin";

    /// <summary>
    /// Computed on every access, so each read repeats the existence check rather than caching the
    /// path.
    /// </summary>
    public static string DataPath => PrepareDirectory(AppName);

    private static string PrepareDirectory(string applicationName)
    {
        var directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), CompanyName, applicationName);

        // An existing folder is returned untouched, so its rights are never reapplied or repaired
        // here.
        if (Directory.Exists(directory) == false)
        {
            Directory.CreateDirectory(directory);

            // Folder ACLs exist only on Windows; elsewhere the folder keeps the file system's rights.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                GrantAccess(directory);
            }
        }

        return directory;
    }

    private static void GrantAccess(string directory)
    {
        var info = new DirectoryInfo(directory);
        var security = info.GetAccessControl();

        // InheritOnly with container and object inheritance makes the rule apply to items created
        // beneath the folder but not to the folder entry itself.
        security.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), FileSystemRights.Modify, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.InheritOnly, AccessControlType.Allow));

        info.SetAccessControl(security);
    }
}
