/*
 * Looks for a database file left by an earlier major software version, and compares a stored
 * database version with the running software version. The data folder path is expected to contain
 * a "V" before the major number. Sibling folders are probed from the current major minus one down
 * to 7. The first match is cached in PreviousVersion, so later calls skip the disk probe.
 */
using System;
using System.IO;
using Syvilin.Bat1.Library.Device.Models.Version;

namespace Syvilin.Bat1.Database
{
    public class PreviousVersionChecker
    {
        private const int MinimumSupportedMajorVersion = 7;

        private readonly string dataFolder;
        private readonly string databaseFileName;

        public PreviousVersionChecker(string dataFolder, string databaseFileName)
        {
            this.dataFolder = dataFolder;
            this.databaseFileName = databaseFileName;
        }

        public DatabaseFile PreviousVersion { get; private set; }

        /// <summary>
        /// Compares major, minor and subminor as System.Version values. For example, database 9.1.0
        /// against software 9.0.5 returns true. Throws on null.
        /// </summary>
        public static bool IsDatabaseNewerThanSoftware(DatabaseVersion databaseVersion)
        {
            if (databaseVersion == null)
            {
                throw new ArgumentNullException(nameof(databaseVersion));
            }

            var databaseVersionNumber = new Version(databaseVersion.Major, databaseVersion.Minor, databaseVersion.SubMinor);
            var versionNumber = new Version(SwVersion.Major, SwVersion.Minor, SwVersion.SubMinor);

            return databaseVersionNumber > versionNumber;
        }

        public bool FindPreviousDatabaseVersion()
        {
            if (PreviousVersion != null)
            {
                return true;
            }

            var fileName = "";
            var version = 0;

            if (!FindPreviousDatabaseVersion(ref fileName, ref version))
            {
                return false;
            }

            PreviousVersion = new DatabaseFile(version, fileName);
            return true;
        }

        /// <summary>
        /// Cuts the folder path just after its last "V" and appends each candidate number. With
        /// folder ...\V10 and software major 10, it tries ...\V9\file, then ...\V8\file, then
        /// ...\V7\file. If the path has no "V", LastIndexOf gives -1 and the prefix is empty. On
        /// failure, path still holds the last path tried.
        /// </summary>
        private bool FindPreviousDatabaseVersion(ref string path, ref int version)
        {
            var index = dataFolder.LastIndexOf("V", StringComparison.Ordinal);

            var prefix = dataFolder.Substring(0, index + 1);

            for (var i = SwVersion.Major - 1; i >= MinimumSupportedMajorVersion; i--)
            {
                path = Path.Combine(prefix + i, databaseFileName);

                if (File.Exists(path))
                {
                    version = i;
                    return true;
                }
            }

            return false;
        }
    }
}
