/*
 * Maintains a single copy of the database in DataFolder\StartupBackup under the database's own
 * file name, overwritten by each Backup call. Created reports when the copy was taken, and Restore
 * copies it over the program's database file; both throw if the copy is missing.
 */
using System;
using System.IO;

namespace Syvilin.Bat1.Ui
{
    public static class StartupBackup
    {
        private const string DIRECTORY = "StartupBackup";
        
        private static string BackupDirectory => Program.DataFolder + @"\" + DIRECTORY;
        private static string BackupFileName => BackupDirectory + @"\" + Program.DatabaseFileName;

        /// <summary>
        /// integrityChecked lets a caller that already ran CheckIntegrity skip a second check; a
        /// failed check returns silently and keeps the previous copy.
        /// </summary>
        public static void Backup(bool integrityChecked)
        {
            if (!integrityChecked)
            {
                if (!Program.Database.CheckIntegrity())
                {
                    return;
                }
            }

            if (!Directory.Exists(BackupDirectory))
            {
                Directory.CreateDirectory(BackupDirectory);
            }

            Program.Database.Copy(BackupFileName);
            // Stamps the copy with the current time so that Created reports when the backup was
            // taken.
            System.IO.File.SetLastWriteTime(BackupFileName, DateTime.Now);
        }

        public static void Backup()
        {
            Backup(false);
        }

        public static bool Exists()
        {
            if (!Directory.Exists(BackupDirectory))
            {
                return false;
            }

            if (!File.Exists(BackupFileName))
            {
                return false;
            }

            return true;
        }

        public static DateTime Created()
        {
            if (!Exists())
            {
                throw new Exception("Backup doesn't exist");
            }

            return File.GetLastWriteTime(BackupFileName);
        }

        public static void Restore()
        {
            if (!Exists())
            {
                throw new Exception("Backup doesn't exist");
            }

            File.Copy(BackupFileName, Program.FullDatabaseFileName, true);
        }
    }
}
