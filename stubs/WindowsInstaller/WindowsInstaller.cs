// Stand-in for Windows Installer (absent here): its COM object "WindowsInstaller.Installer", through the
// interfaces of 030's WindowsInstaller/AssemblyInfo.cs (compiled into this assembly), and msiexec.
// A package (.msi) here is a zip file: its entry "Property" holds the Property table as Name=Value lines
// (ProductCode, ProductName, ProductVersion, Manufacturer); every other entry is a file to install.
// Msiexec.Run takes msiexec's command line: /i <package> [TARGETDIR=<folder>] unpacks the files into the folder
// and registers the product under HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\<ProductCode>
// (DisplayName, DisplayVersion, InstallLocation, UninstallString), which is how the installed version is known;
// /x <ProductCode or package> removes those files and that key. Other switches (/qn, /norestart) are ignored,
// and custom actions are not run. Each call is logged to msiexec.log in the folder named by
// SYVILIN_STANDINS_DIR (default: <temp>/syvilin-standins).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace WindowsInstaller
{
    [ProgId("WindowsInstaller.Installer")]
    public sealed class InstallerStandIn : Installer
    {
        /// <summary>
        /// OpenMode is ignored and the properties are read from the zip, whereas Windows Installer
        /// opens the database for reading or writing as the mode says.
        /// </summary>
        public Database OpenDatabase(string DatabasePath, object OpenMode) => new PackageDatabase(Msiexec.ReadProperties(DatabasePath));

        private sealed class PackageDatabase : Database
        {
            private readonly Dictionary<string, string> properties;

            public PackageDatabase(Dictionary<string, string> properties) => this.properties = properties;

            public View OpenView(string Sql)
            {
                // Only this single-property query is understood, and any other SQL throws, whereas
                // Windows Installer accepts any valid query.
                var match = Regex.Match(Sql, @"^SELECT\s+Value\s+FROM\s+Property\s+WHERE\s+Property\s*=\s*'([^']*)'$", RegexOptions.IgnoreCase);
                if (!match.Success)
                {
                    throw new NotSupportedException("The Windows Installer stand-in reads only the Property table: " + Sql);
                }

                return new PropertyView(properties.TryGetValue(match.Groups[1].Value, out var value) ? value : null);
            }
        }

        private sealed class PropertyView : View
        {
            private string value;

            public PropertyView(string value) => this.value = value;

            /// <summary>
            /// Execute does nothing, since the value was looked up in OpenView; Windows Installer
            /// runs the query here.
            /// </summary>
            public void Execute(Record Params = null)
            {
            }

            public Record Fetch()
            {
                var record = value == null ? null : new PropertyRecord(value);
                value = null;
                return record;
            }

            public void Close()
            {
            }
        }

        private sealed class PropertyRecord : Record
        {
            private string value;

            public PropertyRecord(string value) => this.value = value;

            string Record.this[int Field]
            {
                get => Field == 1 ? value : null;
                set => this.value = Field == 1 ? value : this.value;
            }

            public int FieldCount => 1;
        }
    }

    public static class Msiexec
    {
        public const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        private const string PropertyEntry = "Property";

        public static string DataFolder => Environment.GetEnvironmentVariable("SYVILIN_STANDINS_DIR")
            ?? Path.Combine(Path.GetTempPath(), "syvilin-standins");

        /// <summary>
        /// Runs an msiexec command line; returns msiexec's exit code (0, 1605 unknown product,
        /// 1619 package not found, 1638 product already installed, 1639 bad command line).
        /// </summary>
        public static int Run(string commandLine)
        {
            var args = Split(commandLine);
            int result = 1639;
            for (int i = 0; i < args.Count; i++)
            {
                var option = args[i].ToLowerInvariant();
                if ((option.StartsWith("/i") || option.StartsWith("/x")) && (option.Length > 2 || i + 1 < args.Count))
                {
                    var target = option.Length > 2 ? args[i].Substring(2) : args[++i];
                    var properties = args.Skip(i + 1).Where(a => a.Contains("="))
                        .ToDictionary(a => a.Substring(0, a.IndexOf('=')), a => a.Substring(a.IndexOf('=') + 1), StringComparer.OrdinalIgnoreCase);
                    result = option.StartsWith("/i") ? Install(target, properties) : Uninstall(target);
                    break;
                }
            }

            Directory.CreateDirectory(DataFolder);
            File.AppendAllText(Path.Combine(DataFolder, "msiexec.log"), $"{DateTime.Now:s} msiexec {commandLine} -> {result}\n");
            return result;
        }

        public static Dictionary<string, string> ReadProperties(string package)
        {
            using (var zip = ZipFile.OpenRead(package))
            using (var reader = new StreamReader(zip.GetEntry(PropertyEntry)?.Open() ?? throw new InvalidDataException("No Property table in " + package)))
            {
                return reader.ReadToEnd().Split('\n').Where(l => l.Contains("="))
                    .ToDictionary(l => l.Substring(0, l.IndexOf('=')).Trim(), l => l.Substring(l.IndexOf('=') + 1).Trim());
            }
        }

        private static int Install(string package, Dictionary<string, string> properties)
        {
            if (!File.Exists(package))
            {
                return 1619;
            }

            var table = ReadProperties(package);
            var code = table["ProductCode"];
            using (var installed = Registry.LocalMachine.OpenSubKey(UninstallKey + "\\" + code))
            {
                if (installed != null)
                {
                    return 1638;
                }
            }

            var folder = properties.TryGetValue("TARGETDIR", out var dir) && dir.Length > 0
                ? dir
                : Path.Combine(DataFolder, "Program Files", table["ProductName"]);
            var files = new List<string>();
            using (var zip = ZipFile.OpenRead(package))
            {
                foreach (var entry in zip.Entries.Where(e => e.FullName != PropertyEntry && e.Name.Length > 0))
                {
                    var file = Path.Combine(folder, entry.FullName);
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    entry.ExtractToFile(file, overwrite: true);
                    files.Add(file);
                }
            }

            using (var key = Registry.LocalMachine.CreateSubKey(UninstallKey + "\\" + code))
            {
                key.SetValue("DisplayName", table["ProductName"]);
                key.SetValue("DisplayVersion", table["ProductVersion"]);
                key.SetValue("Publisher", table.TryGetValue("Manufacturer", out var maker) ? maker : "");
                key.SetValue("InstallLocation", folder);
                key.SetValue("UninstallString", "MsiExec.exe /X" + code);
                key.SetValue("StandInFiles", files.ToArray(), RegistryValueKind.MultiString);
            }

            return 0;
        }

        private static int Uninstall(string product)
        {
            var code = File.Exists(product) ? ReadProperties(product)["ProductCode"] : product;
            using (var key = Registry.LocalMachine.OpenSubKey(UninstallKey + "\\" + code))
            {
                if (key == null)
                {
                    return 1605;
                }

                foreach (var file in key.GetValue("StandInFiles") as string[] ?? new string[0])
                {
                    File.Delete(file);
                }
            }

            Registry.LocalMachine.DeleteSubKeyTree(UninstallKey + "\\" + code);
            return 0;
        }

        private static List<string> Split(string commandLine)
        {
            var args = new List<string>();
            var current = new StringBuilder();
            bool quoted = false, any = false;
            foreach (var c in commandLine ?? "")
            {
                if (c == '"')
                {
                    quoted = !quoted;
                    any = true;
                }
                else if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (any)
                    {
                        args.Add(current.ToString());
                    }

                    current.Clear();
                    any = false;
                }
                else
                {
                    current.Append(c);
                    any = true;
                }
            }

            if (any)
            {
                args.Add(current.ToString());
            }

            return args;
        }
    }
}
