using System;
using System.IO;

namespace Desktop.WinForms
{
    /// <summary>
    /// The per-user and the all-users data folder of one program, both under the same relative path
    /// (e.g. "Company\Program\V8"). Backslashes in the path are taken as folder separators on every
    /// system.
    /// </summary>
    public class SpecialFolders
    {
        public SpecialFolders(string relativePath)
        {
            if (relativePath == null)
            {
                throw new ArgumentNullException(nameof(relativePath));
            }

            relativePath = relativePath.Replace('\\', Path.DirectorySeparatorChar);
            DataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), relativePath);
            CommonDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), relativePath);
        }

        public string DataFolder { get; }

        public string CommonDataFolder { get; private set; }

        /// <summary>
        /// Creates both folders when missing and copies each given file into the user data folder
        /// unless a file of that name is there already. Null copies nothing. When the all-users
        /// folder cannot be created (e.g. /usr/share for a user other than root), the user data
        /// folder serves as it.
        /// </summary>
        public void PrepareData(string[] defaultFiles)
        {
            Directory.CreateDirectory(DataFolder);
            try
            {
                Directory.CreateDirectory(CommonDataFolder);
            }
            catch (UnauthorizedAccessException)
            {
                CommonDataFolder = DataFolder;
            }

            if (defaultFiles == null)
            {
                return;
            }

            foreach (string file in defaultFiles)
            {
                string target = Path.Combine(DataFolder, Path.GetFileName(file));
                if (!File.Exists(target))
                {
                    File.Copy(file, target);
                }
            }
        }
    }
}
