// Stand-in for the heartbeat and update server, which can't be had here: a small local HTTP server.
// POST <base>/heartbeat answers with this server's own endpoint (as the Heartbeat endpoint the BAT1 agent reads and
// the Settings endpoint the BAT2 program's agent reads) and the newest update found
// in the folder it is given (the file whose name carries the highest version, e.g. bat1_8.2.0.msi);
// GET <base>/updates/<file> serves a file of that folder, with an ETag (304 on If-None-Match).
// It also stands for the sensors API's statistics upload: POST <base>/stats with a bearer token keeps the JSON
// body (Statistics, and a line of StatisticsFile when set) and answers 201; without a token 401.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace HeartbeatServer
{
    public sealed class Server : IDisposable
    {
        private static readonly Regex VersionInName = new Regex(@"(\d+(?:\.\d+){1,3})(?=\.[^.]+$|$)");
        private readonly HttpListener listener = new HttpListener();
        private readonly string updatesFolder;

        public Server(int port, string updatesFolder)
        {
            this.updatesFolder = updatesFolder;
            BaseAddress = $"http://127.0.0.1:{port}/v1/";
            listener.Prefixes.Add(BaseAddress);
        }

        public string BaseAddress { get; }

        public int Heartbeats { get; private set; }

        private readonly System.Collections.Generic.List<string> statistics = new System.Collections.Generic.List<string>();

        /// <summary>
        /// The statistics uploads received (JSON bodies), in order.
        /// </summary>
        public System.Collections.Generic.IReadOnlyList<string> Statistics
        {
            get
            {
                lock (statistics)
                    return statistics.ToList();
            }
        }

        /// <summary>
        /// A file each statistics upload is appended to as one line.
        /// </summary>
        public string StatisticsFile { get; set; }

        public void Start()
        {
            listener.Start();
            listener.BeginGetContext(OnRequest, null);
        }

        public void Dispose() => listener.Close();

        private void OnRequest(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
                listener.BeginGetContext(OnRequest, null);
            }
            catch (Exception e) when (e is ObjectDisposedException || e is HttpListenerException)
            {
                return;
            }

            using (var response = context.Response)
            {
                var path = context.Request.Url.AbsolutePath.Substring(new Uri(BaseAddress).AbsolutePath.Length);
                Console.WriteLine($"{context.Request.HttpMethod} /{path}");
                if (context.Request.HttpMethod == "POST" && path == "heartbeat")
                {
                    Heartbeats++;
                    var body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(HeartbeatAnswer()));
                    response.ContentType = "application/json";
                    response.AddHeader("ETag", ETag(body));
                    response.OutputStream.Write(body, 0, body.Length);
                }
                else if (context.Request.HttpMethod == "POST" && path == "stats")
                {
                    var authorization = context.Request.Headers["Authorization"] ?? string.Empty;
                    if (!authorization.StartsWith("Bearer ", StringComparison.Ordinal) || authorization.Length == 7)
                    {
                        response.StatusCode = (int)HttpStatusCode.Unauthorized;
                        return;
                    }

                    string body;
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                        body = reader.ReadToEnd();
                    lock (statistics)
                    {
                        statistics.Add(body);
                        if (StatisticsFile != null)
                            File.AppendAllText(StatisticsFile, body.Replace("\n", " ") + Environment.NewLine);
                    }

                    response.StatusCode = (int)HttpStatusCode.Created;
                }
                else if (context.Request.HttpMethod == "GET" && path.StartsWith("updates/", StringComparison.Ordinal)
                    && File.Exists(Path.Combine(updatesFolder, Path.GetFileName(path))))
                {
                    var data = File.ReadAllBytes(Path.Combine(updatesFolder, Path.GetFileName(path)));
                    var eTag = ETag(data);
                    response.AddHeader("ETag", eTag);
                    if (context.Request.Headers["If-None-Match"] == eTag)
                    {
                        response.StatusCode = (int)HttpStatusCode.NotModified;
                        return;
                    }
                    response.ContentType = "application/octet-stream";
                    response.OutputStream.Write(data, 0, data.Length);
                }
                else
                {
                    response.StatusCode = (int)HttpStatusCode.NotFound;
                }
            }
        }

        private object HeartbeatAnswer()
        {
            var newest = Directory.Exists(updatesFolder)
                ? Directory.GetFiles(updatesFolder)
                    .Select(f => new { File = Path.GetFileName(f), Match = VersionInName.Match(Path.GetFileName(f)) })
                    .Where(u => u.Match.Success)
                    .OrderByDescending(u => new Version(u.Match.Value))
                    .FirstOrDefault()
                : null;
            return new
            {
                endpoints = new[] { new { type = "Heartbeat", address = BaseAddress.TrimEnd('/') }, new { type = "Settings", address = BaseAddress.TrimEnd('/') } },
                updateInfo = newest == null ? null : new { version = newest.Match.Value, address = BaseAddress + "updates/" + newest.File }
            };
        }

        private static string ETag(byte[] data)
        {
            using (var md5 = MD5.Create())
            {
                return "\"" + BitConverter.ToString(md5.ComputeHash(data)).Replace("-", string.Empty) + "\"";
            }
        }
    }

    public static class Program
    {
        /// <summary>
        /// HeartbeatServer.exe [port] [updates folder] [statistics file]: serves until Enter is pressed or the process ends.
        /// </summary>
        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 8765;
            var folder = Path.GetFullPath(args.Length > 1 ? args[1] : "updates");
            using (var server = new Server(port, folder) { StatisticsFile = Path.GetFullPath(args.Length > 2 ? args[2] : "statistics.jsonl") })
            {
                server.Start();
                Console.WriteLine($"Heartbeat server at {server.BaseAddress} serving updates from {folder}");
                if (Console.In.ReadLine() == null)
                {
                    System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
                }
            }
        }
    }
}
