// Stand-in for msiexec.exe run by hand (Windows Installer is absent here): `msiexec.exe /i <package> [TARGETDIR=<folder>]`
// and `msiexec.exe /x <ProductCode or package>` run the Windows Installer stand-in (stubs/WindowsInstaller), and when the
// product's folder holds InstallUtil.dll (the BAT1 setup's custom action, 016) they also do Windows Installer's part for it:
// create its installer classes with the context the installer gives (targetdir, assemblypath) and call Install then Commit
// once the files are in place, or Uninstall before they are removed. The updater (006) calls the stand-in library itself,
// so during an auto-update no custom action runs here. Exits with msiexec's code.
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using Msiexec = WindowsInstaller.Msiexec;

namespace MsiexecHost
{
    public static class Program
    {
        private const string CustomAction = "InstallUtil.dll";

        public static int Main(string[] args)
        {
            var commandLine = string.Join(" ", args.Select(a => a.Contains(" ") ? "\"" + a + "\"" : a));
            var uninstall = args.FirstOrDefault()?.StartsWith("/x", StringComparison.OrdinalIgnoreCase) == true;
            if (uninstall)
            {
                var product = args[0].Length > 2 ? args[0].Substring(2) : args.ElementAtOrDefault(1) ?? "";
                var code = File.Exists(product) ? Msiexec.ReadProperties(product)["ProductCode"] : product;
                using (var key = Registry.LocalMachine.OpenSubKey(Msiexec.UninstallKey + "\\" + code))
                {
                    RunCustomAction(key?.GetValue("InstallLocation") as string, install: false);
                }
            }

            var result = Msiexec.Run(commandLine);
            Console.WriteLine($"msiexec {commandLine} -> {result}");
            var target = args.FirstOrDefault(a => a.StartsWith("TARGETDIR=", StringComparison.OrdinalIgnoreCase))?.Substring(10);
            if (!uninstall && result == 0 && target != null)
            {
                RunCustomAction(target, install: true);
            }

            return result;
        }

        private static void RunCustomAction(string folder, bool install)
        {
            var assemblyPath = folder == null ? null : Path.Combine(folder, CustomAction);
            if (!File.Exists(assemblyPath))
            {
                return;
            }

            foreach (var type in Assembly.LoadFrom(assemblyPath).GetTypes()
                .Where(t => typeof(System.Configuration.Install.Installer).IsAssignableFrom(t) && t.GetCustomAttribute<RunInstallerAttribute>()?.RunInstaller == true))
            {
                Console.WriteLine($"custom action {type.FullName}: " + (install ? "Install, Commit" : "Uninstall"));
                using (var installer = (System.Configuration.Install.Installer)Activator.CreateInstance(type))
                {
                    installer.Context = new InstallContext();
                    installer.Context.Parameters["targetdir"] = folder.TrimEnd('/') + "/";
                    installer.Context.Parameters["assemblypath"] = assemblyPath;
                    var state = new Hashtable();
                    if (install)
                    {
                        installer.Install(state);
                        installer.Commit(state);
                    }
                    else
                    {
                        installer.Uninstall(state);
                    }
                }
            }
        }
    }
}
