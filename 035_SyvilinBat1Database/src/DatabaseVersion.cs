namespace Syvilin.Bat1.Database
{
    /// <summary>
    /// The software version stored in a database's Setup row; SubMinor is kept in the column named
    /// DatabaseVersion.
    /// </summary>
    public class DatabaseVersion
    {
        public short Major { get; set; }
        public short Minor { get; set; }
        public short SubMinor { get; set; }
        public short Build { get; set; }

        public override string ToString()
        {
            return $"{Major}.{Minor}.{SubMinor}.{Build}";
        }
    }
}
