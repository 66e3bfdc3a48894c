/*
 * Downloads an update file over HTTP, sending the caller's ETag in If-None-Match, and runs the
 * downloaded file as a process to unpack it into a folder. Download holds a static lock, prepares
 * the target path, starts an asynchronous download and blocks on a semaphore until the completion
 * handler releases it or the caller's timeout passes. It then reads the status code through
 * reflection for logging and returns the response ETag for the next request. Extract waits up to
 * extractTimeout for the started process before killing it.
 */
using NLog;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using Syvilin.AutoUpdate.Process;
using Syvilin.AutoUpdate.Schema;

namespace Syvilin.AutoUpdate
{
    public sealed class UpdateDownloader : IUpdateDownloader
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Static, so downloads are serialized across every instance, while each instance has its
        /// own semaphore.
        /// </summary>
        private static readonly object lockObj = new object();

        /// <summary>
        /// Starts at zero so Wait blocks until the completion handler calls Release.
        /// </summary>
        private readonly SemaphoreSlim semaphore = new SemaphoreSlim(0);

        /// <summary>
        /// Milliseconds passed to WaitForExit in Extract.
        /// </summary>
        private const int extractTimeout = 120_000;

        public string Download(string address, string filePath, string etag, int timeout)
        {
            try
            {
                lock (lockObj)
                {
                    logger.Debug("Download auto-update application");

                    // Runs before the download so the target folder exists and an earlier copy of
                    // the file is gone.
                    this.CleanFile(filePath);

                    using (var client = new WebClient())
                    {
                        var uri = new Uri(address);

                        client.Headers.Add(HttpRequestHeader.IfNoneMatch, etag);
                        // Set by the completion handler and read after Wait returns; null means
                        // the download succeeded.
                        Exception error = null;
                        client.DownloadFileCompleted += new AsyncCompletedEventHandler((object sender, AsyncCompletedEventArgs args) =>
                        {
                            error = args.Error;
                            logger.Debug("Downloader - file: '" + filePath + "' was " + (error == null ? "downloaded." : "not downloaded: " + error.Message));
                            semaphore.Release();
                        });

                        client.DownloadFileAsync(uri, filePath);
                        // The timeout is in milliseconds; false means the handler did not release
                        // the semaphore in time.
                        if (!this.semaphore.Wait(timeout))
                        {
                            client.CancelAsync();
                            throw new TimeoutException("Download of '" + address + "' did not finish in " + timeout + " ms.");
                        }

                        var statusCode = GetStatusCode(client);

                        logger.Info("Download auto-update response status code: "
                          + statusCode.ToString("D") + " - "
                          + statusCode.ToString("F"));

                        // A failed download (also 304, not modified) gives no ETag, as an answer without one.
                        return error == null ? client.ResponseHeaders?.Get("ETag") : null;
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs and rethrows, so a timeout or file error still reaches the caller.
                logger.Warn(ex, "AutoUpdate download exception");
                throw;
            }
        }

        private void CleanFile(string filePath)
        {
            string folder = Path.GetDirectoryName(filePath);
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
                logger.Debug("Downloader - directory: '" + folder + "' was created.");
            }

            if (File.Exists(filePath))
            {
                // The file name, extension included, is used as the process name, because Windows
                // does not delete an executable while it is running.
                TryToStopProcess(Path.GetFileName(filePath));
                File.Delete(filePath);
                logger.Debug("Downloader - clean file: '" + filePath + "'");
            }
        }

        private static void TryToStopProcess(string processName)
        {
            var process = ProcessUtility.GetSingleProcess(processName);
            if (process != null)
            {
                logger.Debug(" '" + processName + "'");
                // A failed stop is only logged, so the File.Delete that follows may then throw.
                if (ProcessUtility.StopProcess(processName))
                {
                    logger.Debug("Stop process: '" + processName + "' was successful.");
                }
                else
                {
                    logger.Error("Cannot stop process: '" + processName + "'.");
                }
            }
        }

        public void Extract(string filePath, string updateFolder)
        {
            if (!File.Exists(filePath))
            {
                logger.Error($"Cannot extract update, file: '{filePath}' doesn't exist!");
                return;
            }

            logger.Debug($"Extract auto-update file '{filePath}' to '{updateFolder}'");
            // For updateFolder C:\Up, the arguments become -o"C:\Up" -y.
            using (var process = System.Diagnostics.Process.Start(filePath, $"-o\"{updateFolder}\" -y"))
            {
                // Whether it finishes or is killed, the method returns normally and logs the same
                // closing message.
                if (!process.WaitForExit(extractTimeout))
                {
                    logger.Debug("Extracting was not finished. It will be killed immediately.");
                    process.Kill();
                }

                logger.Debug("Extracting finish");
            }
        }

        private static HttpStatusCode GetStatusCode(WebClient client)
        {
            // Reads WebClient's private request field; if no field of that name exists, BadRequest
            // is returned.
            FieldInfo responseField = client.GetType().GetField("m_WebRequest", BindingFlags.Instance | BindingFlags.NonPublic);
            if (responseField != null)
            {
                if (responseField.GetValue(client) is HttpWebRequest request)
                {
                    try
                    {
                        // Error statuses arrive as a WebException; a 304 Not Modified, for
                        // example, is returned from ex.Response below.
                        return ((HttpWebResponse)request.GetResponse()).StatusCode;
                    }
                    catch (WebException ex)
                    {
                        if (ex.Response is HttpWebResponse errorResponse)
                        {
                            return errorResponse.StatusCode;
                        }
                        logger.Warn(ex, "Response status code is not available!");
                        // With no HTTP response at all, such as a failed connection,
                        // InternalServerError is reported.
                        return HttpStatusCode.InternalServerError;
                    }
                }
            }
            return HttpStatusCode.BadRequest;
        }

        public void Dispose()
        {
            // Only the per-instance semaphore is released; the static lock and logger are shared
            // and left alone.
            this.semaphore.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
