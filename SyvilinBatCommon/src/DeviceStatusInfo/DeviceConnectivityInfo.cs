namespace Syvilin.Bat.Common.DeviceStatusInfo
{
    /// <summary>
    /// Connected is the state after the change; SensorUid names the scale.
    /// </summary>
    public class DeviceConnectivityInfo
    {
        public string SensorUid { get; set; }

        public bool Connected { get; set; }
    }
}
