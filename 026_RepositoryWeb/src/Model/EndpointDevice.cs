/*
 * Adds a serialized "uid" string to the device creation model; that UID is the key of the web
 * API's device map.
 */
using System.Runtime.Serialization;
using Bat.Api.Models;

namespace Repository.Web.Model
{
    [DataContract]
    public class EndpointDevice : DeviceCreate
    {
        [DataMember(Name = "uid")]
        public string Uid { get; set; }
    }
}
