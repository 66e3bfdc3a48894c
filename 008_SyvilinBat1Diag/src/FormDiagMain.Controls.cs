using System;
using System.Windows.Forms;
using Syvilin.Bat1.Library.Device;
using Syvilin.Bat1.Library.Device.Models;
using Version = System.Version;

namespace Syvilin.Bat1.Diag
{
    partial class FormDiagMain
    {
        /// <summary>
        /// Number of files WriteManyFiles creates, named HOUSE 001 to HOUSE 045.
        /// </summary>
        private const int MaximumFileCount = 45;

        private readonly DemoData.TestDemoData demo;
        private DemoData.FlagType demoDataFlagType;

        private Version firmwareVersion;

        /// <summary>
        /// Shared by all demo writes, so files within one write get different samples.
        /// </summary>
        private readonly Random randomNumber = new Random(DateTime.Now.Millisecond);

        /// <summary>
        /// Scale fails to write sometimes. If there are 3 fails, we will ask user to use format FS button.
        /// </summary>
        private int failAttempt;
        /// <summary>
        /// failAttempt is counted across all write attempts made while the form is open.
        /// </summary>
        private const int FailAttemptsToGiveAdvice = 3;
    }
}
