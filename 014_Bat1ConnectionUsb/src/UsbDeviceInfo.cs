namespace Bat1.Connection.Usb
{
    /// <summary>
    /// Index is the slot in the CALVOLOR device list, and Connect opens the device by LocId.
    /// </summary>
    public class UsbDeviceInfo {
        public int Index { get; set; }
        public uint LocId { get; set; }
        public string Description { get; set; }
    }
}
