using System.Runtime.Serialization;

namespace Bat.Api.Models
{
    /// <inheritdoc cref="DeviceCreate" />
    /// A stored device
    [DataContract]
    public class Device : DeviceCreate
    {
    }
}
