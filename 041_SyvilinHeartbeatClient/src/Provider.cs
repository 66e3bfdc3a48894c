/*
 * Downloads update files over HTTP and posts heartbeats whose successful replies become Settings.
 * Before a download, the target folder is created or has its .msi files deleted, and a timestamped
 * name is picked if the target still exists. Failures are logged and rethrown. A bad download
 * status is only logged, and a non-200 heartbeat returns null.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Heartbeat;
using Newtonsoft.Json;
using NLog;
using Sensors.Api.Client;
using HA = Sensors.Api.Models;

namespace Syvilin.Heartbeat.Client
{
    public class Provider : IProvider
    {
        private const int HeartbeatTimeout = 120000;

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public async Task<FileInfo> FetchUpdateAsync(string address, string fileName)
        {
            try
            {
                // Runs before any network call, so old .msi files are deleted even if the download
                // then fails.
                var filename = ValidateTargetFile(fileName);

                logger.Debug($"Download update from {address} to {filename}.");

                using (var httpClient = new HttpClient())
                using (var request = new HttpRequestMessage(HttpMethod.Get, address))
                {
                    var response = await httpClient.SendAsync(request)
                        .ConfigureAwait(false);

                    // Only a 200 reply is written to disk. Any other status is logged, and the
                    // returned FileInfo names a path this call did not write.
                    if (response.StatusCode == HttpStatusCode.OK)
                        using (var contentStream = await response.Content.ReadAsStreamAsync()
                            .ConfigureAwait(false))
                        using (var stream =
                            new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.None))
                            await contentStream.CopyToAsync(stream)
                                .ConfigureAwait(false);
                    else
                        logger.Error($"Cannot fetch update from address: {address}. Status code: {response.StatusCode}");

                    response.Dispose();
                }

                return new FileInfo(filename);
            }
            catch (Exception e)
            {
                logger.Error(e);
                throw;
            }
        }

        /// <summary>
        /// Not async, so a null URL throws straight to the caller instead of inside the returned
        /// task; userInfo is not checked here.
        /// </summary>
        public Task<Settings> SendAsync(Uri heartbeatUrl, HA.UserInfo userInfo)
        {
            if (heartbeatUrl == null)
                throw new ArgumentNullException(nameof(heartbeatUrl));

            return SendInternalAsync(heartbeatUrl, userInfo);
        }

        private static string ValidateTargetFile(string filename)
        {
            // Needs a path with a directory part: for a bare name like "setup.msi" the directory
            // is empty and CreateDirectory throws.
            ValidateTargetFolder(Path.GetDirectoryName(filename));

            // The file can still exist here only if it lacks an .msi extension or its deletion
            // failed; "C:\Updates\a.msi" would then become "C:\Updates\a.msi_<ticks>.msi".
            if (!File.Exists(filename))
                return filename;

            filename = $"{filename}_{DateTime.Now.Ticks}.msi";

            return filename;
        }

        private static void ValidateTargetFolder(string directory)
        {
            if (Directory.Exists(directory))
            {
                // The extension match ignores case, so both "Setup.MSI" and "setup.msi" are
                // removed; files in subfolders are left alone.
                foreach (var file in Directory.GetFiles(directory).Where(x => Path.GetExtension(x).ToUpperInvariant() == ".MSI"))
                    try
                    {
                        File.Delete(file);
                    }
                    catch (Exception e) when (e is ArgumentException || e is ArgumentNullException || e is DirectoryNotFoundException || e is IOException || e is NotSupportedException || e is PathTooLongException || e is UnauthorizedAccessException)
                    {
                        // The filter catches only the listed I/O and argument errors and moves on
                        // to the next file; any other exception leaves the loop and reaches
                        // FetchUpdateAsync's catch.
                        logger.Error(e, "Failed to delete old version of update file : " + file + ".");
                    }
            }
            else
            {
                Directory.CreateDirectory(directory);
            }
        }

        private async Task<Settings> SendInternalAsync(Uri heartbeatUrl, HA.UserInfo userInfo)
        {
            try
            {
                logger.Debug("Try to send heartbeat");

                var heartbeatApi = new HeartbeatApi(heartbeatUrl.ToString())
                {
                    Configuration =
                    {
                        Timeout = HeartbeatTimeout
                    }
                };

                var response = await heartbeatApi.HeartbeatPostAsyncWithHttpInfo(userInfo).ConfigureAwait(false);

                if (response.StatusCode == 200)
                {
                    logger.Debug("Heartbeat OK");

                    // ETag comes from the first header whose key is exactly "ETag" (a
                    // case-sensitive match), and the body is turned back into text and
                    // deserialized into HeartbeatInfo.
                    return new Settings
                    {
                        ETag = response.Headers.FirstOrDefault(f => f.Key == "ETag").Value,
                        Heartbeat = JsonConvert.DeserializeObject<HeartbeatInfo>(response.Data.ToString())
                    };
                }

                logger.Debug($"Heartbeat error, response: {response.StatusCode}/{response.StatusMessage}");

                return null;
            }
            catch (Exception e)
            {
                // Logged at Info rather than Error, unlike download failures, then rethrown
                // unchanged.
                logger.Info(e, "Send heartbeat exception");
                throw;
            }
        }
    }
}
