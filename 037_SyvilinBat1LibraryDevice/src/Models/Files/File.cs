namespace Syvilin.Bat1.Library.Device.Models.Files
{
    /// <summary>
    /// A file on the scale: its name and note and the weighing settings it carries.
    /// </summary>
    public class File : NameNote
    {
        public FileConfig FileConfig { get; set; }

        public File(string name, string note, FileConfig fileConfig) : base(name, note)
        {
            FileConfig = fileConfig ?? throw new ArgumentNullException(nameof(fileConfig));
        }

        /// <summary>
        /// A copy with its own settings. The name is copied as it is, even one set by RenameUnicode.
        /// </summary>
        public File(File source) : this(source.Name, source.Note, new FileConfig(source.FileConfig.WeighingConfig))
        {
            RenameUnicode(source.Name);
        }
    }
}
