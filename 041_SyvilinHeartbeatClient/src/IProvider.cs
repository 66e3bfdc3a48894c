/*
 * Abstracts downloading an update file and sending a heartbeat that yields Settings.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Heartbeat;
using HA = Sensors.Api.Models;

namespace Syvilin.Heartbeat.Client
{
    public interface IProvider
    {
        Task<FileInfo> FetchUpdateAsync(string address, string fileName);
        Task<Settings> SendAsync(Uri heartbeatUrl, HA.UserInfo userInfo);
    }
}
