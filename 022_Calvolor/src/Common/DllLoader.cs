using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Calvolor.Common
{
    /// <summary>
    /// Copies a native library embedded as a resource into a private folder under the temp folder
    /// and points the process library search path there.
    /// </summary>
    public static class DllLoader
    {
        [DllImport("kernel32.dll", EntryPoint = "SetDllDirectory", CharSet = CharSet.Unicode)]
        static extern void SetDllDirectory(string lpPathName);

        private static readonly string LoadDirectory =
            System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public static void Load(String dll)
        {
            Assembly a = Assembly.GetCallingAssembly();
            // Matches by name suffix, so the first resource ending with the given file name wins.
            var resName = a.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith(dll));
            if (!string.IsNullOrEmpty(resName))
            {
                Stream strmresrc;
                if ((strmresrc = a.GetManifestResourceStream(resName)) != null)
                {
                    byte[] BuffDllBytes = new byte[strmresrc.Length];
                    // A single Read may return fewer bytes than requested; the count is not
                    // checked.
                    strmresrc.Read(BuffDllBytes, 0, (int)strmresrc.Length);
                    // Create dll file in a private folder under windows temp path...
                    Directory.CreateDirectory(LoadDirectory);
                    string DLLPath = System.IO.Path.Combine(LoadDirectory, dll);
                    // Removes any earlier copy first because CreateNew throws if the file already
                    // exists.
                    File.Delete(DLLPath);
                    FileStream _fsDllfile = new FileStream(DLLPath, FileMode.CreateNew);
                    BinaryWriter _bwDllfile = new BinaryWriter(_fsDllfile);
                    _bwDllfile.Write(BuffDllBytes);
                    _bwDllfile.Close();
                    _fsDllfile.Close();
                }
            }

            // Runs even when no resource matched, so an earlier copy from this process can still be found.
            SetDllDirectory(LoadDirectory);
        }
    }
}
