/*
 * Publishes changes of the cloud connection as a boolean event argument.
 */
using System;

namespace Syvilin.Bat.Collector.Models.Watcher
{
    public interface IConnectionWatcher
    {
        event EventHandler<bool> CloudConnectionChanged;
    }
}
