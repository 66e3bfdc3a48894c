/*
 * Downloads collector update packages over HTTP to a local file and sends periodic heartbeats
 * whose reply becomes HeartbeatSettings. FetchUpdateAsync first prepares the target folder,
 * deleting any .msi files already there or creating the folder, then streams the response body to
 * disk. SendHeartbeatAsync delegates to SendAsync, which posts the user info through HeartbeatApi
 * and turns a 200 reply into settings. Every failure is logged and reaches the caller only as a
 * null result.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Api.Common;
using Newtonsoft.Json;
using NLog;
using Sensors.Api.Client;
using Sensors.Api.Models;
using HeartbeatInfo = Syvilin.Bat.Collector.Update.Heartbeat.HeartbeatInfo;

namespace Syvilin.Bat.Collector.Update
{
    public class HeartbeatClient : IHeartbeatClient
    {
        private const int HeartbeatTimeout = 120_000; //120s

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public async Task<FileInfo> FetchUpdateAsync(string url, string fileName)
        {
            try
            {
                // This must run before the download: it clears old .msi files from the folder and
                // may rename the target.
                string filename = ValidateTargetFile(fileName);
                logger.Debug($"Download update from {url} to {filename}.");

                using (var httpClient = new HttpClient())
                using (var request = new HttpRequestMessage(HttpMethod.Get, url))
                {
                    HttpResponseMessage response = await httpClient.SendAsync(request);
                    // A non-success status throws here and is caught below, so no file is opened
                    // and the caller gets null.
                    response.EnsureSuccessStatusCode();
                    // FileMode.Create truncates any existing file, and FileShare.None keeps other
                    // readers out until the copy finishes.
                    using (Stream contentStream = await response.Content.ReadAsStreamAsync())
                    using (var stream = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        await contentStream.CopyToAsync(stream);
                    }

                    response.Dispose();
                }

                return new FileInfo(filename);
            }
            catch (Exception exception)
            {
                logger.Error(exception);
            }

            return null;
        }

        public async Task<HeartbeatSettings> SendHeartbeatAsync(Uri heartbeatUrl, UserInfo userInfo)
        {
            try
            {
                logger.Debug($"Send heartbeat request to {heartbeatUrl.AbsolutePath}");
                // SendAsync catches its own exceptions, so this catch mostly sees failures from
                // the logging line, such as a null heartbeatUrl.
                return await SendAsync(heartbeatUrl, userInfo);
            }
            catch (Exception exception)
            {
                logger.Error(exception, "Failed to send periodic heartbeat request.");
            }

            return null;
        }

        private static async Task<HeartbeatSettings> SendAsync(Uri heartbeatUrl, UserInfo userInfo)
        {
            try
            {
                logger.Debug("Try to send heartbeat");
                var api = new HeartbeatApi(heartbeatUrl.ToString()) {Configuration = {Timeout = HeartbeatTimeout}};
                ApiResponse<object> response = await api.HeartbeatPostAsyncWithHttpInfo(userInfo);
                // Only 200 counts as success; any other status, including other 2xx codes, is
                // logged and gives null.
                if (response.StatusCode == 200)
                {
                    logger.Debug("Heartbeat OK");
                    var heartbeatSettings = new HeartbeatSettings
                    {
                        ETag = response.Headers.FirstOrDefault(f => f.Key == "ETag").Value,
                        Heartbeat = JsonConvert.DeserializeObject<HeartbeatInfo>(response.Data.ToString())
                    };

                    return heartbeatSettings;
                }

                logger.Debug($"Heartbeat error, response: {response.StatusCode}/{response.StatusMessage}");
            }
            catch (Exception exception)
            {
                logger.Info(exception, "Send heartbeat exception");
            }

            return null;
        }

        private static string ValidateTargetFile(string filename)
        {
            ValidateTargetFolder(Path.GetDirectoryName(filename));

            if (File.Exists(filename))
            {
                // For example, if a locked "c.msi" survived the cleanup, the result is
                // "c.msi_<ticks>.msi".
                return $"{filename}_{DateTime.Now.Ticks}.msi";
            }

            return filename;
        }

        private static void ValidateTargetFolder(string directory)
        {
            if (Directory.Exists(directory))
            {
                // The extension is lower-cased first, so ".MSI" files are removed as well.
                string[] msiFiles = Directory.GetFiles(directory)
                    .Where(file => Path.GetExtension(file).ToLowerInvariant() == ".msi")
                    .ToArray();

                foreach (string file in msiFiles)
                {
                    try
                    {
                        // A failed delete is only logged, so the other files and the download
                        // still go ahead.
                        File.Delete(file);
                    }
                    catch (Exception exception)
                    {
                        logger.Error(exception, $"Failed to delete old version of collector update file : {file}.");
                    }
                }
            }
            else
            {
                // A missing folder is created so the FileStream can open the target path.
                Directory.CreateDirectory(directory);
            }
        }
    }
}
