// Stand-in for the 7-Zip self-extracting module (a Windows program) that makes the updater's setup file,
// Syvilin.Bat1.Update.Setup.exe. `Sfx.exe pack <folder> <setup.exe>` writes a copy of this program with the
// folder zipped at its end (then the zip's length, 8 bytes); the setup file run as `<setup.exe> -o"<dir>" -y`
// unpacks that zip into <dir>, overwriting, as the 7-Zip module does. Mono runs the .exe with the data at its end.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;

namespace Sfx
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var self = Assembly.GetEntryAssembly().Location;
            if (args.Length == 3 && args[0] == "pack")
            {
                var zip = new MemoryStream();
                using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, leaveOpen: true))
                {
                    foreach (var file in Directory.GetFiles(args[1], "*", SearchOption.AllDirectories))
                    {
                        archive.CreateEntryFromFile(file, file.Substring(args[1].TrimEnd('/').Length + 1).Replace('\\', '/'));
                    }
                }

                var program = File.ReadAllBytes(self);
                var packed = PackedLength(program);
                program = program.Take(program.Length - (packed > 0 ? packed + 8 : 0)).ToArray();
                File.WriteAllBytes(args[2], program.Concat(zip.ToArray()).Concat(BitConverter.GetBytes(zip.Length)).ToArray());
                return 0;
            }

            var output = args.FirstOrDefault(a => a.StartsWith("-o"))?.Substring(2);
            var data = File.ReadAllBytes(self);
            var length = PackedLength(data);
            if (output == null || length == 0)
            {
                Console.Error.WriteLine("usage: Sfx.exe pack <folder> <setup.exe> | <setup.exe> -o<folder> -y");
                return 2;
            }

            using (var archive = new ZipArchive(new MemoryStream(data, data.Length - 8 - length, length)))
            {
                foreach (var entry in archive.Entries.Where(e => e.Name.Length > 0))
                {
                    var file = Path.Combine(output, entry.FullName);
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    entry.ExtractToFile(file, overwrite: true);
                }
            }

            return 0;
        }

        private static int PackedLength(byte[] program)
        {
            var length = BitConverter.ToInt64(program, program.Length - 8);
            var start = program.Length - 8 - length;
            return length > 0 && start > 0 && program[start] == 'P' && program[start + 1] == 'K' ? (int)length : 0;
        }
    }
}
