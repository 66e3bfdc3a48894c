namespace Syvilin.Bat.Common
{
    public enum DeviceType
    {
        /// <summary>
        /// The only kind, with the value 0, so default(DeviceType) is Scale.
        /// </summary>
        Scale
    }
}
