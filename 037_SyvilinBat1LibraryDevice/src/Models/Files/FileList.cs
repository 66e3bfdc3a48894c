using System.Collections;

namespace Syvilin.Bat1.Library.Device.Models.Files
{
    /// <summary>
    /// The files of a scale in the scale's order, so a file's position is its index on the scale.
    /// </summary>
    public class FileList : IEnumerable<File>
    {
        public List<File> List { get; } = new List<File>();

        public FileList()
        {
        }

        /// <summary>
        /// Copies every file with its settings.
        /// </summary>
        public FileList(FileList source)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));

            foreach (File file in source.List)
            {
                List.Add(new File(file));
            }
        }

        public void Add(File file)
        {
            if (file == null) throw new ArgumentNullException(nameof(file));

            List.Add(file);
        }

        /// <summary>
        /// Index of the first file with exactly this name, or -1.
        /// </summary>
        public int GetIndex(string name)
        {
            return List.FindIndex(file => file.Name == name);
        }

        public IEnumerator<File> GetEnumerator() => List.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
