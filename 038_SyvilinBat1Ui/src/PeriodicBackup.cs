/*
 * Keeps a rolling set of compacted database backups in DataFolder\PeriodicBackup. Execute lists
 * the valid backups. When the newest is at least 7 calendar days old, or none exists, it creates
 * the folder if needed, deletes the oldest once 12 or more exist, and writes a new backup through
 * Backup.BackupWithCompaction. Backup dates come from the file names, not from file timestamps, so
 * names must follow CreateFileName exactly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Syvilin.Bat1.Ui.Compression;

namespace Syvilin.Bat1.Ui
{
    internal static class PeriodicBackup
    {
        private const string DIRECTORY = "PeriodicBackup";
        private const int BACKUP_PERIOD = 7;
        private const int MAX_BACKUP_COUNT = 12;

        private static string BackupDirectory => Program.DataFolder + @"\" + DIRECTORY;
        /// <summary>
        /// The prefix ends with a space that separates it from the timestamp.
        /// </summary>
        private static string Prefix => Path.GetFileNameWithoutExtension(Program.DatabaseFileName) + " ";

        private static string CreateFileName(DateTime dateTime)
        {
            // The timestamp is always 19 characters long, which IsNameValid relies on.
            return Prefix + dateTime.ToString("yyyy-MM-dd HH-mm-ss") + "." + FileExtension.BACKUP;
        }

        private static bool IsNameValid(string fileName)
        {
            if (Path.GetExtension(fileName) != "." + FileExtension.BACKUP)
            {
                return false;
            }

            fileName = Path.GetFileNameWithoutExtension(fileName);

            if (!fileName.StartsWith(Prefix))
            {
                return false;
            }

            // Rejects names that have the prefix but a timestamp of the wrong length.
            if (fileName.Length != Prefix.Length + 19)
            {
                return false;
            }

            // Any parse failure, such as non-digits or an impossible month, makes the name invalid
            // instead of throwing.
            try
            {
                GetFileDate(fileName);
            }
            catch
            {
                return false;
            }

            return true;
        }

        private static DateTime GetFileDate(string fileName)
        {
            fileName = Path.GetFileNameWithoutExtension(fileName);
            // Field offsets follow "yyyy-MM-dd HH-mm-ss": year at 0, month at 5, day at 8, hour at
            // 11, minute at 14 and second at 17; the separators between them are not checked.
            fileName = fileName.Remove(0, Prefix.Length); // Remove file-prefix
            
            var year = int.Parse(fileName.Substring(0, 4));
            var month = int.Parse(fileName.Substring(5, 2));
            var day = int.Parse(fileName.Substring(8, 2));

            var hh = int.Parse(fileName.Substring(11, 2));
            var mm = int.Parse(fileName.Substring(14, 2));
            var ss = int.Parse(fileName.Substring(17, 2));

            return new DateTime(year, month, day, hh, mm, ss);
        }

        public static List<PeriodicBackupFile> GetFileList()
        {
            var list = new List<PeriodicBackupFile>();

            if (!Directory.Exists(BackupDirectory))
            {
                return list;
            }

            var files = Directory.GetFiles(BackupDirectory, Prefix + "*." + FileExtension.BACKUP);
            // Zero-padded timestamps after a shared prefix make this order chronological.
            Array.Sort(files);
            foreach (var file in files)
            {
                if (IsNameValid(file))
                {
                    var periodicBackupFile = new PeriodicBackupFile();
                    periodicBackupFile.Name = Path.GetFullPath(file);
                    periodicBackupFile.Created = GetFileDate(file);
                    list.Add(periodicBackupFile);
                }
            }

            return list;
        }

        private static DateTime GetFirstBackupDate(List<PeriodicBackupFile> list)
        {
            var firstDate = DateTime.MaxValue;

            foreach (var file in list)
            {
                if (file.Created < firstDate)
                {
                    firstDate = file.Created;
                }
            }

            return firstDate;
        }

        private static DateTime GetLastBackupDate(List<PeriodicBackupFile> list)
        {
            var lastDate = DateTime.MinValue;

            foreach (var file in list)
            {
                if (file.Created > lastDate)
                {
                    lastDate = file.Created;
                }
            }

            return lastDate;
        }

        private static void DeleteFirstBackup(List<PeriodicBackupFile> list)
        {
            if (list.Count == 0)
            {
                return;
            }

            // Rebuilds the oldest file's name from its parsed date, which round-trips because
            // valid names have a fixed format.
            File.Delete(BackupDirectory + @"\" + CreateFileName(GetFirstBackupDate(list)));
        }

        private static bool PeriodElapsed(List<PeriodicBackupFile> list, int period)
        {
            // Whole calendar days count, so a backup made late one evening is due seven dates
            // later at any hour. An empty list gives MinValue, which always counts as elapsed.
            var datDiff = DateTime.Now.Date - GetLastBackupDate(list).Date;
            return (int) datDiff.TotalDays >= period;
        }

        public static void Execute()
        {
            var list = GetFileList();

            if (!PeriodElapsed(list, BACKUP_PERIOD))
            {
                return;
            }

            if (!Directory.Exists(BackupDirectory))
            {
                Directory.CreateDirectory(BackupDirectory);
            }

            // Deletes one file per run, so with 12 existing backups the count is 12 again after
            // the new one is written.
            if (list.Count >= MAX_BACKUP_COUNT)
            {
                DeleteFirstBackup(list);
            }

            Backup.BackupWithCompaction(BackupDirectory + @"\" + CreateFileName(DateTime.Now));
        }
    }
}
