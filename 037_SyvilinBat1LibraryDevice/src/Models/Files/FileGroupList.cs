namespace Syvilin.Bat1.Library.Device.Models.Files
{
    /// <summary>
    /// Named groups of files, kept in the order they were added.
    /// </summary>
    public class FileGroupList
    {
        public List<FileGroup> List { get; } = new List<FileGroup>();

        public FileGroupList()
        {
        }

        /// <summary>
        /// Copies every group with its file indexes.
        /// </summary>
        public FileGroupList(FileGroupList source)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));

            foreach (FileGroup group in source.List)
            {
                // Each group is copied, so the copy's index lists can change without touching the
                // source's.
                List.Add(new FileGroup(group));
            }
        }

        public void Add(FileGroup group)
        {
            if (group == null) throw new ArgumentNullException(nameof(group));

            // Appended as given; names are not checked for repeats.
            List.Add(group);
        }

        public void Add(string name, string note)
        {
            Add(new FileGroup(name, note));
        }
    }
}
