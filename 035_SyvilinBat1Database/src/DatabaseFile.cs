/*
 * Immutable record that pairs a database file path with the major version number of the folder it
 * was found in.
 */
using System.Diagnostics.CodeAnalysis;

namespace Syvilin.Bat1.Database
{
    [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Local")]
    public class DatabaseFile
    {
        public DatabaseFile(int version, string file)
        {
            MajorVersion = version;
            File = file;
        }

        public int MajorVersion { get; private set; }
        public string File { get; private set; }
    }
}
