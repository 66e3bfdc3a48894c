/*
 * Declares asynchronous calls that download an update file from a URL and send a heartbeat that
 * returns settings.
 */
using Sensors.Api.Models;
using System.IO;
using System.Threading.Tasks;

namespace Syvilin.Bat.Collector.Update
{
    public interface IHeartbeatClient
    {
        Task<FileInfo> FetchUpdateAsync(string url, string fileName);
        Task<HeartbeatSettings> SendHeartbeatAsync(System.Uri heartbeatUrl, UserInfo userInfo);
    }
}
