namespace Syvilin.Bat.Common.DeviceStatusInfo
{
    /// <summary>
    /// A change of the connection state of a source and its device.
    /// </summary>
    public class SourceConnectivityInfo
    {
        public DeviceConnectivityInfo Device { get; set; }
    }
}
