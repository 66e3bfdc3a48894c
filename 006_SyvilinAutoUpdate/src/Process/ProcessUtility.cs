using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using NLog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Syvilin.AutoUpdate.Process
{
    /// <summary>
    /// Finds, stops and starts processes, runs msiexec and reads installed applications from the Uninstall key.
    /// Off Windows, msiexec is the Windows Installer stand-in (stubs/WindowsInstaller), a program is found by the
    /// .exe on its command line (Mono runs it as "mono") and RunAsUser starts the program directly.
    /// </summary>
    public static class ProcessUtility
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        /// <summary>
        /// 64-bit Windows lists 32-bit installers under WOW6432Node, so both keys are searched.
        /// </summary>
        private const string UninstallKeyWow64 = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall";

        /// <summary>
        /// Each killed process gets this long to end: 30,000 ms, which is 30 s.
        /// </summary>
        private const int StopTimeout = 30_000;

        /// <summary>
        /// 10 minutes (600,000 ms) for one msiexec run; on timeout the exit code is taken as -1 and
        /// the run fails.
        /// </summary>
        private const int MsiTimeout = 10 * 60 * 1000;

        /// <summary>
        /// True only on NT-based Windows; on any other platform the /proc paths below are used.
        /// </summary>
        private static bool IsWindows => Environment.OSVersion.Platform == PlatformID.Win32NT;

        public static System.Diagnostics.Process GetSingleProcess(string name)
        {
            // Null when no process has the name; with several, which one comes first is not
            // defined.
            return GetProcesses(name).FirstOrDefault();
        }

        public static bool StopProcess(string name)
        {
            // True only when every matching process ended in time; when no process matches, the
            // result is true.
            var stopped = true;
            foreach (var process in GetProcesses(name))
            {
                using (process)
                {
                    try
                    {
                        logger.Debug($"Kill process {process.Id} '{name}'.");
                        // Kill does not wait; the wait afterwards confirms the end, through /proc
                        // off Windows.
                        process.Kill();
                        stopped &= IsWindows ? process.WaitForExit(StopTimeout) : WaitUntilEnded(process.Id);
                    }
                    catch (InvalidOperationException)
                    {
                        // It has exited already.
                    }
                    catch (Exception ex)
                    {
                        // One failure makes the result false, but the remaining processes are
                        // still stopped.
                        logger.Warn(ex, $"Cannot stop process {process.Id} '{name}'.");
                        stopped = false;
                    }
                }
            }

            return stopped;
        }

        /// <summary>
        /// Removes a product by its UninstallString ("MsiExec.exe /I{code}" or "/X{code}") quietly.
        /// </summary>
        public static void UninstallMsi(string uninstallString)
        {
            // Drops everything up to and including "msiexec", an optional ".exe" and a closing
            // quote, keeping the options: "MsiExec.exe /I{code}" gives "/I{code}".
            var arguments = Regex.Replace(uninstallString, @"^.*?msiexec(\.exe)?""?\s*", "", RegexOptions.IgnoreCase);
            // A leading /I becomes /X, so the command always asks for removal: "/I{code}" turns
            // into "/X{code} /qn /norestart".
            RunMsiexec(Regex.Replace(arguments, @"^/I", "/X", RegexOptions.IgnoreCase) + " /qn /norestart");
        }

        public static void InstallMsi(string file, string installLocation)
        {
            var arguments = $"/i \"{file}\" /qn /norestart";
            if (!String.IsNullOrEmpty(installLocation))
            {
                // A trailing backslash is trimmed because before the closing quote it would escape
                // the quote: C:\App\ gives TARGETDIR="C:\App".
                arguments += $" TARGETDIR=\"{installLocation.TrimEnd('\\')}\"";
            }

            RunMsiexec(arguments);
        }

        /// <summary>
        /// Starts a program in the session of the logged-on user (the updater runs as SYSTEM).
        /// </summary>
        public static void RunAsUser(string path)
        {
            if (!IsWindows)
            {
                // Off Windows the program starts directly as the current user, with no session
                // switch.
                LaunchApp(path, string.Empty, ProcessWindowStyle.Normal);
                return;
            }

            // Fails when no user is logged on at the console.
            if (!WTSQueryUserToken(WTSGetActiveConsoleSessionId(), out var userToken))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error(), "No user is logged on.");
            }

            using (userToken)
            {
                // CreateProcessAsUser is given the primary-token duplicate (TokenPrimary).
                if (!DuplicateTokenEx(userToken, MaximumAllowed, IntPtr.Zero, SecurityImpersonation, TokenPrimary, out var primaryToken))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                using (primaryToken)
                {
                    // The program gets the user's environment variables, not SYSTEM's;
                    // CreateUnicodeEnvironment below matches the Unicode block made here.
                    CreateEnvironmentBlock(out var environment, primaryToken, false);
                    try
                    {
                        CreateProcess(new ProcessArguments
                        {
                            HToken = primaryToken,
                            LpApplicationName = path,
                            LpCommandLine = $"\"{path}\"",
                            DwCreationFlags = CreateUnicodeEnvironment,
                            LpEnvironment = environment,
                            LpCurrentDirectory = Path.GetDirectoryName(path)
                        });
                    }
                    finally
                    {
                        // The block is freed even when CreateProcessAsUser throws.
                        DestroyEnvironmentBlock(environment);
                    }
                }
            }
        }

        public static void LaunchApp(string path, string arguments, ProcessWindowStyle windowStyle)
        {
            // A relative path resolves against this process's current directory; the program's own
            // folder becomes its working directory.
            var fullPath = Path.GetFullPath(path);
            logger.Debug($"Launch '{fullPath}' {arguments}");
            var info = new ProcessStartInfo(fullPath, arguments ?? string.Empty)
            {
                WindowStyle = windowStyle,
                WorkingDirectory = Path.GetDirectoryName(fullPath)
            };
            // Only the Process object is disposed; the program keeps running. Start can return
            // null, hence the ?.
            System.Diagnostics.Process.Start(info)?.Dispose();
        }

        /// <summary>
        /// Reads an installed application by its DisplayName from the Uninstall key; null when it is not installed.
        /// </summary>
        public static InstallApplicationProperties GetInstallApplicationProperties(string name)
        {
            // The native key is searched before the WOW6432Node key; the first DisplayName match
            // wins.
            foreach (var uninstallKey in new[] { UninstallKey, UninstallKeyWow64 })
            {
                using (var uninstall = Registry.LocalMachine.OpenSubKey(uninstallKey))
                {
                    // A missing Uninstall key yields no subkeys instead of an exception.
                    foreach (var productKey in uninstall?.GetSubKeyNames() ?? new string[0])
                    {
                        using (var product = uninstall.OpenSubKey(productKey))
                        {
                            // The DisplayName must match exactly, case included.
                            if (product != null && name == product.GetValue("DisplayName") as string)
                            {
                                return new InstallApplicationProperties
                                {
                                    DisplayName = name,
                                    DisplayVersion = product.GetValue("DisplayVersion") as string,
                                    InstallLocation = product.GetValue("InstallLocation") as string,
                                    UninstallString = product.GetValue("UninstallString") as string
                                };
                            }
                        }
                    }
                }
            }

            logger.Info($"Application '{name}' is not installed.");
            return null;
        }

        private static IEnumerable<System.Diagnostics.Process> GetProcesses(string name)
        {
            // ".exe" is stripped in any case, since process names carry no extension: "App.EXE"
            // looks for "App".
            var processName = name.EndsWith(".exe", StringComparison.OrdinalIgnoreCase) ? name.Substring(0, name.Length - 4) : name;
            if (IsWindows)
            {
                return System.Diagnostics.Process.GetProcessesByName(processName);
            }

            // Off Windows a program run by Mono reports "mono" as its name, so each process's
            // program is read from /proc instead.
            return System.Diagnostics.Process.GetProcesses().Where(p => ProgramName(p.Id) == processName).ToList();
        }

        private static string ProgramName(int processId)
        {
            try
            {
                // cmdline holds the arguments separated by NUL; for "mono /opt/app/App.exe" the
                // .exe argument is taken, which gives "App".
                var arguments = File.ReadAllText($"/proc/{processId}/cmdline").Split('\0');
                // Without an .exe argument, the first one, the executable, is used.
                var program = arguments.FirstOrDefault(a => a.EndsWith(".exe", StringComparison.OrdinalIgnoreCase)) ?? arguments[0];
                program = Path.GetFileName(program);
                return program.EndsWith(".exe", StringComparison.OrdinalIgnoreCase) ? program.Substring(0, program.Length - 4) : program;
            }
            catch (Exception)
            {
                // A process that has ended or cannot be read matches no name.
                return null;
            }
        }

        /// <summary>
        /// Mono's WaitForExit answers false at once for a process it did not start; /proc shows when it has ended.
        /// </summary>
        private static bool WaitUntilEnded(int processId)
        {
            // Polls every 100 ms up to StopTimeout, at most 300 checks over 30 s.
            for (var waited = 0; waited < StopTimeout; waited += 100)
            {
                try
                {
                    var stat = File.ReadAllText($"/proc/{processId}/stat");
                    // The state letter follows ") " after the command name, which may itself
                    // contain ')', hence LastIndexOf. "Z" (zombie) means the process has exited
                    // but not yet been reaped.
                    if (stat.Substring(stat.LastIndexOf(')') + 2, 1) == "Z")
                    {
                        return true;
                    }
                }
                catch (IOException)
                {
                    // A stat file that cannot be read means the process is gone.
                    return true;
                }

                System.Threading.Thread.Sleep(100);
            }

            return false;
        }

        private static void RunMsiexec(string arguments)
        {
            logger.Debug("msiexec " + arguments);
            int exitCode;
            if (IsWindows)
            {
                // UseShellExecute = false starts msiexec directly.
                using (var process = System.Diagnostics.Process.Start(new ProcessStartInfo("msiexec.exe", arguments) { UseShellExecute = false }))
                {
                    exitCode = process.WaitForExit(MsiTimeout) ? process.ExitCode : -1;
                }
            }
            else
            {
                exitCode = WindowsInstaller.Msiexec.Run(arguments);
            }

            // 3010: done, a restart is required.
            if (exitCode != 0 && exitCode != 3010)
            {
                // Any other code, including -1 for a timeout, throws.
                throw new InvalidOperationException($"msiexec {arguments} failed with exit code {exitCode}.");
            }
        }

        private static void CreateProcess(ProcessArguments arguments)
        {
            // SECURITY_ATTRIBUTES and STARTUPINFO must carry their own size in their first field.
            var security = new SecurityAttributes { Length = Marshal.SizeOf(typeof(SecurityAttributes)) };
            // winsta0\default is the interactive desktop, so the program's windows show to the
            // user.
            var startupInfo = new StartupInfo { Cb = Marshal.SizeOf(typeof(StartupInfo)), LpDesktop = @"winsta0\default" };
            if (!CreateProcessAsUser(arguments.HToken, arguments.LpApplicationName, arguments.LpCommandLine, ref security, ref security,
                arguments.BInheritHandles, arguments.DwCreationFlags, arguments.LpEnvironment, arguments.LpCurrentDirectory,
                ref startupInfo, out var processInformation))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }

            // Both handles are closed at once; the started program is not waited for.
            CloseHandle(processInformation.HThread);
            CloseHandle(processInformation.HProcess);
        }

        /// <summary>
        /// Values of the Win32 constants of the same names.
        /// </summary>
        private const uint MaximumAllowed = 0x02000000;

        private const int SecurityImpersonation = 2;

        private const int TokenPrimary = 1;

        private const uint CreateUnicodeEnvironment = 0x00000400;

        [DllImport("kernel32.dll")]
        private static extern uint WTSGetActiveConsoleSessionId();

        /// <summary>
        /// SetLastError = true keeps the error code that Marshal.GetLastWin32Error puts into the
        /// thrown Win32Exception.
        /// </summary>
        [DllImport("wtsapi32.dll", SetLastError = true)]
        private static extern bool WTSQueryUserToken(uint sessionId, out SafeAccessTokenHandle token);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool DuplicateTokenEx(SafeAccessTokenHandle token, uint access, IntPtr tokenAttributes, int impersonationLevel,
            int tokenType, out SafeAccessTokenHandle newToken);

        [DllImport("userenv.dll", SetLastError = true)]
        private static extern bool CreateEnvironmentBlock(out IntPtr environment, SafeAccessTokenHandle token, bool inherit);

        [DllImport("userenv.dll", SetLastError = true)]
        private static extern bool DestroyEnvironmentBlock(IntPtr environment);

        /// <summary>
        /// CharSet.Ansi binds CreateProcessAsUserA, so the path, command line and directory go out
        /// as ANSI strings.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Ansi)]
        private static extern bool CreateProcessAsUser(SafeHandle token, string applicationName, string commandLine,
            ref SecurityAttributes processAttributes, ref SecurityAttributes threadAttributes, bool inheritHandles, uint creationFlags,
            IntPtr environment, string currentDirectory, ref StartupInfo startupInfo, out ProcessInformation processInformation);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);
    }
}
