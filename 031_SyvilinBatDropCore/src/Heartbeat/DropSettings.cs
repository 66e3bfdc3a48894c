/*
 * Adds an UpdateFullName string to the heartbeat client's Settings.
 */
using Syvilin.Heartbeat.Client;

namespace Syvilin.Bat.Drop.Core.Heartbeat;

public class DropSettings : Settings
{
    public string UpdateFullName { get; set; }
}
