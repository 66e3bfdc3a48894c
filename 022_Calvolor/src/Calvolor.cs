using FTD2XX_NET;

namespace Calvolor
{
    /// <summary>
    /// The converter's driver wrapper, with lookup of a device by its description, serial number or
    /// location before it is opened by index.
    /// </summary>
    public class Calvolor : CALVOLOR
    {
        public FT_STATUS Locate(string name, ref int identifier) => Locate(node => node.Description == name, ref identifier);

        public FT_STATUS Locate(string name, string serialNumber, ref int identifier) =>
            Locate(node => node.Description == name && node.SerialNumber == serialNumber, ref identifier);

        public FT_STATUS Locate(uint locId, ref int identifier) => Locate(node => node.LocId == locId, ref identifier);

        /// <summary>
        /// Opens and closes the device to check that it is not held by another program.
        /// </summary>
        public FT_STATUS Access(int identifier)
        {
            var status = OpenByIndex((uint)identifier);
            if (status == FT_STATUS.FT_OK)
            {
                Close();
            }
            return status;
        }

        public FT_STATUS Open(int identifier) => OpenByIndex((uint)identifier);

        private FT_STATUS Locate(System.Func<FT_DEVICE_INFO_NODE, bool> match, ref int identifier)
        {
            uint count = 0;
            var status = GetNumberOfDevices(ref count);
            if (status != FT_STATUS.FT_OK)
            {
                return status;
            }
            var list = new FT_DEVICE_INFO_NODE[count];
            status = GetDeviceList(list);
            if (status != FT_STATUS.FT_OK)
            {
                return status;
            }
            for (var i = 0; i < list.Length; i++)
            {
                if (list[i] != null && match(list[i]))
                {
                    identifier = i;
                    return FT_STATUS.FT_OK;
                }
            }
            return FT_STATUS.FT_DEVICE_NOT_FOUND;
        }
    }
}
