/*
 * Creates and restores compressed backups of the program database. A backup copies the live
 * database into the temp folder, optionally vacuums and integrity-checks that copy, packs it into
 * an archive and then deletes the copy. A restore takes either such an archive, extracted to the
 * same temp path, or a plain database file. It checks that file and brings it up to date, and only
 * then overwrites the program's database file. Both directions use TempFolder plus
 * DatabaseFileName as their working file, so a backup and a restore must not run at the same time.
 */
using System.IO;

namespace Syvilin.Bat1.Ui
{
    public static class Backup
    {
        private static void ExecuteBackup(string backupFileName, bool compact)
        {
            // The live database is never vacuumed itself; only this copy is.
            var backupDatabaseFileName = Program.TempFolder + "\\" + Program.DatabaseFileName;
            Program.Database.Copy(backupDatabaseFileName);
            try
            {
                var backupDatabase = new Database.Database(backupDatabaseFileName);
                if (compact)
                {
                    backupDatabase.Vacuum();
                    if (!backupDatabase.CheckIntegrity())
                    {
                        throw new System.Exception("Database integrity failure");
                    }
                }

                // Removes any archive already at the target path so that the new archive replaces
                // it.
                if (File.Exists(backupFileName))
                {
                    File.Delete(backupFileName);
                }

                var archive = new Compression.Archive();
                archive.Save(backupFileName, backupDatabaseFileName);
            }
            finally
            {
                // Runs on success and on any failure, so the temp copy never outlives the call.
                File.Delete(backupDatabaseFileName);
            }
        }

        public static void BackupWithCompaction(string backupFileName)
        {
            ExecuteBackup(backupFileName, true);
        }

        public static void BackupWithoutCompaction(string backupFileName)
        {
            ExecuteBackup(backupFileName, false);
        }

        public static bool Restore(string backupFileName)
        {
            if (!File.Exists(backupFileName))
            {
                throw new System.Exception("File doesn't exist");
            }

            var fileType = FileExtension.GetFileType(backupFileName);
            var restoreFileName = backupFileName;

            // Any other file type, including Unknown, is opened directly as a database.
            if (fileType == Filetype.Backup)
            {
                ExtractBackupFileToTemp(backupFileName);
                // Expects the archive to hold a file named DatabaseFileName, as ExecuteBackup
                // produces.
                restoreFileName = Program.TempFolder + "\\" + Program.DatabaseFileName;
            }

            try
            {
                var restoreDatabase = new Database.Database(restoreFileName);
                if (!restoreDatabase.CheckIntegrity())
                {
                    throw new System.Exception("Database integrity failure");
                }

                restoreDatabase.CheckSetup();
                // If the update fails, the method returns false before the copy, leaving the
                // current database untouched.
                if (!restoreDatabase.Update(out _))
                {
                    return false;
                }

                File.Copy(restoreFileName, Program.FullDatabaseFileName, true);
                return true;
            }
            finally
            {
                // Only the extracted temp file is deleted; a database file the user picked is
                // kept.
                if (fileType == Filetype.Backup)
                {
                    File.Delete(restoreFileName);
                }
            }
        }

        private static void ExtractBackupFileToTemp(string backupFileName)
        {
            var archive = new Compression.Archive();
            archive.ExtractAll(backupFileName, Program.TempFolder);
        }
    }
}
