using System;

namespace Syvilin.Bat.Collector.Service_References
{
    /// <summary>
    /// Notes the errors a WCF client reports, so a request can tell whether it went through.
    /// </summary>
    internal sealed class ServiceClientErrors
    {
        private readonly Action<string> errorAction;

        public ServiceClientErrors(Action<string> errorAction)
        {
            this.errorAction = errorAction;
        }

        public bool Failed { get; set; }

        public void Report(string message)
        {
            Failed = true;
            errorAction?.Invoke(message);
        }
    }
}
