namespace Settings.Core
{
    /// <summary>
    /// The diagnostics of a program: debug logging on or off, and a feedback sent with the log files.
    /// </summary>
    public interface IDiagnostic
    {
        void SetDebugMode(bool enable);

        void SendFeedback(string feedbackFileName, string message, bool includeDiagnosticFiles);
    }
}
