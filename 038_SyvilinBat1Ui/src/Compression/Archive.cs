using System.IO;
using System.IO.Compression;

namespace Syvilin.Bat1.Ui.Compression
{
    /// <summary>
    /// Zip archives holding files by their names only.
    /// </summary>
    public class Archive
    {
        /// <summary>
        /// Writes a new archive holding the one file; an existing archive is replaced.
        /// </summary>
        public void Save(string archiveFileName, string fileName)
        {
            using (var stream = new FileStream(archiveFileName, FileMode.Create))
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Create))
            {
                zip.CreateEntryFromFile(fileName, Path.GetFileName(fileName), CompressionLevel.Optimal);
            }
        }

        /// <summary>
        /// Extracts every file of the archive into the folder, overwriting files of the same name.
        /// </summary>
        public void ExtractAll(string archiveFileName, string folder)
        {
            using (ZipArchive zip = ZipFile.OpenRead(archiveFileName))
            {
                foreach (ZipArchiveEntry entry in zip.Entries)
                {
                    if (string.IsNullOrEmpty(entry.Name))
                    {
                        continue;
                    }

                    entry.ExtractToFile(Path.Combine(folder, entry.Name), true);
                }
            }
        }
    }
}
