// Stand-in for Windows' driver tool pnputil.exe (drivers are a Windows host's): it installs nothing, appends its
// command line to pnputil.log in the folder named by SYVILIN_STANDINS_DIR (default: <temp>/syvilin-standins)
// and exits 0. The BAT1 installer's custom action (016) looks for it at %windir%\Sysnative\PnPutil.exe.
using System;
using System.IO;

namespace PnPutilStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var folder = Environment.GetEnvironmentVariable("SYVILIN_STANDINS_DIR") ?? Path.Combine(Path.GetTempPath(), "syvilin-standins");
            Directory.CreateDirectory(folder);
            File.AppendAllText(Path.Combine(folder, "pnputil.log"), $"{DateTime.Now:s} pnputil {string.Join(" ", args)}\n");
            Console.WriteLine("Driver package added (stand-in): " + string.Join(" ", args));
            return 0;
        }
    }
}
