using System;
using System.Runtime.InteropServices;

namespace Syvilin.AutoUpdate.Process
{
    /// <summary>
    /// Arguments for a native process-creation call. Property names follow that call's parameter
    /// names.
    /// </summary>
    public class ProcessArguments
    {
        #region Constructors

        /// <summary>
        /// Constructs a new ProcessArguments.
        /// </summary>
        public ProcessArguments()
        {
            // The command line defaults to empty rather than null. IntPtr.Zero passes a null
            // environment pointer.
            this.LpCommandLine = string.Empty;
            this.LpEnvironment = IntPtr.Zero;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Token of the account the new process runs under.
        /// </summary>
        public SafeHandle HToken { get; set; }

        /// <summary>
        /// Gets or sets the name of the l application.
        /// </summary>
        /// <value>
        /// The name of the l application.
        /// </value>
        public string LpApplicationName { get; set; }

        /// <summary>
        /// Gets or sets the l command line.
        /// </summary>
        /// <value>
        /// The l command line.
        /// </value>
        public string LpCommandLine { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [b inherit handles].
        /// </summary>
        /// <value>
        /// <c>true</c> if [b inherit handles]; otherwise, <c>false</c>.
        /// </value>
        public bool BInheritHandles { get; set; }

        /// <summary>
        /// Gets or sets the dw creation flags.
        /// </summary>
        /// <value>
        /// The dw creation flags.
        /// </value>
        public uint DwCreationFlags { get; set; }

        /// <summary>
        /// Gets or sets the l environment.
        /// </summary>
        /// <value>
        /// The l environment.
        /// </value>
        public IntPtr LpEnvironment { get; set; }

        /// <summary>
        /// Gets or sets the dl current directory.
        /// </summary>
        /// <value>
        /// The dl current directory.
        /// </value>
        public string LpCurrentDirectory { get; set; }
        #endregion
    }
}
