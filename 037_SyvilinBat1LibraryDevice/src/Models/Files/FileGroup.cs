namespace Syvilin.Bat1.Library.Device.Models.Files
{
    /// <summary>
    /// A named group of files, held as indexes into the scale's file list.
    /// </summary>
    public class FileGroup : NameNote
    {
        public List<int> FileIndexList { get; } = new List<int>();

        public FileGroup(string name) : this(name, string.Empty)
        {
        }

        public FileGroup(string name, string note) : base(name, note)
        {
        }

        /// <summary>
        /// A copy with its own index list. The name is copied as it is, even one set by
        /// RenameUnicode.
        /// </summary>
        public FileGroup(FileGroup source) : this(source.Name, source.Note)
        {
            RenameUnicode(source.Name);
            FileIndexList.AddRange(source.FileIndexList);
        }

        public void AddFile(int fileIndex)
        {
            FileIndexList.Add(fileIndex);
        }
    }
}
