/*
 * Init takes a service name; IsRunning reports its state; disposable.
 */
using System;

namespace Syvilin.Bat.Collector.Service_References.Watchers
{
    public interface ISystemServiceController : IDisposable
    {
        bool Init(string serviceName);

        bool IsRunning();
    }
}
