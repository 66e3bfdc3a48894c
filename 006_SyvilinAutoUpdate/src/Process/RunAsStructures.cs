/*
 * Sequential-layout counterparts of the Win32 SECURITY_ATTRIBUTES, STARTUPINFO and
 * PROCESS_INFORMATION structures used when starting a process. Member order follows the native
 * layout, so reordering these auto-properties would change what native code reads at each offset.
 */
using System;
using System.Runtime.InteropServices;

namespace Syvilin.AutoUpdate.Process
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct SecurityAttributes
    {
        public int Length { get; set; }

        public IntPtr LpSecurityDescriptor { get; set; }

        public bool BInheritHandle { get; set; }
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct StartupInfo
    {
        /// <summary>
        /// By Win32 convention, Cb must hold the structure's own size before a native call reads
        /// it.
        /// </summary>
        public int Cb { get; set; }

        public string LpReserved { get; set; }

        public string LpDesktop { get; set; }

        public string LpTitle { get; set; }

        public int DwX { get; set; }

        public int DwY { get; set; }

        public int DwXSize { get; set; }

        public int DwYSize { get; set; }

        public int DwXCountChars { get; set; }

        public int DwYCountChars { get; set; }

        public int DwFillAttribute { get; set; }

        public int DwFlags { get; set; }

        public short WShowWindow { get; set; }

        public short CbReserved2 { get; set; }

        public IntPtr LpReserved2 { get; set; }

        public IntPtr HStdInput { get; set; }

        public IntPtr HStdOutput { get; set; }

        public IntPtr HStdError { get; set; }
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct ProcessInformation
    {
        public IntPtr HProcess { get; set; }

        public IntPtr HThread { get; set; }

        public int DwProcessID { get; set; }

        public int DwThreadID { get; set; }
    }
}
