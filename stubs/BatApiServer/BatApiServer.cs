// Stand-in for the cloud "Bat API" (the maker's service, which can't be had here): a small local HTTP server
// for the routes the Bat API client (017) calls. It keeps what is created (the current company, flocks,
// locations, birds, devices) and answers reads, updates, deletes, the bird lists by company and product
// (templates are the public birds), the device list filtered by its query parameters (offset and limit page
// it), device sync, the statistic queries (all of a device or flock, and the last day of each id listed in a
// GET body) from the statistics it holds, and the feedback upload (a zip in the multipart field "zipFile").
// Answers are the API's envelope {code, message, data}: 200, 201 on create, 400, 401 without a bearer token,
// 404, 409 on an id that is taken. With a data folder the store is kept in <folder>/data.json (statistics
// are put there, or added in-process) and uploads in <folder>/feedback/.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using DailyStatistic = Bat.Api.Models.DailyStatistic;
using Bat.Api.Models.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BatApiServer
{
    public sealed class Server : IDisposable
    {
        private static readonly string[] Resources = { "flock", "location", "bird", "device", "statistic" };
        private static readonly Encoding Latin1 = Encoding.GetEncoding("iso-8859-1");
        private readonly HttpListener listener = new HttpListener();
        private readonly string dataFolder;
        private readonly List<byte[]> feedback = new List<byte[]>();
        private JObject store = new JObject();

        public Server(int port, string dataFolder = null)
        {
            this.dataFolder = dataFolder;
            BaseAddress = $"http://127.0.0.1:{port}/v1/";
            listener.Prefixes.Add(BaseAddress);
            if (dataFolder != null && File.Exists(Path.Combine(dataFolder, "data.json")))
            {
                store = JObject.Parse(File.ReadAllText(Path.Combine(dataFolder, "data.json")));
            }

            foreach (var resource in Resources.Where(r => store[r] == null))
            {
                store[resource] = new JArray();
            }
        }

        public string BaseAddress { get; }

        /// <summary>
        /// The feedback zips received, in order.
        /// </summary>
        public IReadOnlyList<byte[]> Feedback => feedback;

        public void Start()
        {
            listener.Start();
            listener.BeginGetContext(OnRequest, null);
        }

        public void Dispose() => listener.Close();

        /// <summary>
        /// Holds a day's statistics, as the devices' uploads would.
        /// </summary>
        public void AddStatistic(DailyStatistic statistic)
        {
            lock (store)
            {
                Items("statistic").Add(JObject.FromObject(statistic));
                Save();
            }
        }

        private JArray Items(string resource) => (JArray)store[resource];

        private JObject Find(string resource, string id) =>
            Items(resource).Cast<JObject>().FirstOrDefault(i => string.Equals((string)i["id"], id, StringComparison.OrdinalIgnoreCase));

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
                var request = context.Request;
                var path = request.Url.AbsolutePath.Substring(new Uri(BaseAddress).AbsolutePath.Length).Trim('/');
                Console.WriteLine($"{request.HttpMethod} /{path}");
                byte[] body;
                using (var data = new MemoryStream())
                {
                    request.InputStream.CopyTo(data);
                    body = data.ToArray();
                }

                var authorization = request.Headers["Authorization"];
                var answer = authorization == null || !authorization.StartsWith("Bearer ", StringComparison.Ordinal) || authorization.Length == 7
                    ? Answer(HttpStatusCode.Unauthorized, "a bearer token is required")
                    : Handle(request, path.Split('/').Select(Uri.UnescapeDataString).ToArray(), body);
                var bytes = Encoding.UTF8.GetBytes(answer.Item2.ToString(Formatting.None));
                response.StatusCode = (int)answer.Item1;
                response.ContentType = "application/json";
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
        }

        private Tuple<HttpStatusCode, JObject> Handle(HttpListenerRequest request, string[] route, byte[] body)
        {
            lock (store)
            {
                try
                {
                    var answer = Route(request.HttpMethod, route, request, body);
                    if (request.HttpMethod != "GET" && (int)answer.Item1 < 300)
                    {
                        Save();
                    }

                    return answer;
                }
                catch (JsonException e)
                {
                    return Answer(HttpStatusCode.BadRequest, e.Message);
                }
            }
        }

        private Tuple<HttpStatusCode, JObject> Route(string method, string[] route, HttpListenerRequest request, byte[] body)
        {
            var resource = route[0];
            var key = method + " " + string.Join("/", route.Take(2));
            if (key == "GET company/current")
            {
                return store["company"] is JObject company ? Answer(HttpStatusCode.OK, "company", company) : Answer(HttpStatusCode.NotFound, "no company");
            }

            if (key == "PUT company/current")
            {
                var company = Body(body);
                company["id"] = store["company"]?["id"] ?? Guid.NewGuid().ToString();
                store["company"] = company;
                return Answer(HttpStatusCode.OK, "company updated", company);
            }

            if (resource == "bird" && method == "GET" && route.Length > 1 && (route[1] == "template" || route[1] == "company" || route[1] == "byProduct"))
            {
                return Birds(route[1] == "template" ? route.Skip(2).ToArray() : route.Skip(1).ToArray(), route[1] == "template");
            }

            if (key == "PUT device/sync" && route.Length == 3)
            {
                var device = Find("device", route[2]);
                if (device == null)
                {
                    return Answer(HttpStatusCode.NotFound, "no device " + route[2]);
                }

                var sync = Body(body);
                device["name"] = sync["name"];
                device["parentId"] = sync["parentId"];
                sync["id"] = device["id"];
                return Answer(HttpStatusCode.OK, "device synchronized", sync);
            }

            if (resource == "statistic" && method == "GET" && route.Length > 1)
            {
                return Statistics(route, body);
            }

            if (key == "POST feedback")
            {
                return ReceiveFeedback(request, body);
            }

            if (!Resources.Contains(resource) || resource == "statistic" || route.Length > 2)
            {
                return Answer(HttpStatusCode.NotFound, "no route /" + string.Join("/", route));
            }

            if (route.Length == 1)
            {
                switch (method)
                {
                    case "GET":
                        return Answer(HttpStatusCode.OK, resource + " list", new JArray(Filter(Items(resource), request.QueryString)));
                    case "POST":
                        var item = Body(body);
                        if (string.IsNullOrEmpty((string)item["id"]))
                        {
                            item["id"] = Guid.NewGuid().ToString();
                        }
                        else if (Find(resource, (string)item["id"]) != null)
                        {
                            return Answer(HttpStatusCode.Conflict, $"{resource} {item["id"]} exists");
                        }

                        Items(resource).Add(item);
                        return Answer(HttpStatusCode.Created, resource + " created", item);
                }
            }
            else
            {
                var item = Find(resource, route[1]);
                if (item == null)
                {
                    return Answer(HttpStatusCode.NotFound, $"no {resource} {route[1]}");
                }

                switch (method)
                {
                    case "GET":
                        return Answer(HttpStatusCode.OK, resource, item);
                    case "PUT":
                        var update = Body(body);
                        update["id"] = item["id"];
                        item.Replace(update);
                        return Answer(HttpStatusCode.OK, resource + " updated", update);
                    case "DELETE":
                        item.Remove();
                        return Answer(HttpStatusCode.OK, resource + " deleted");
                }
            }

            return Answer(HttpStatusCode.MethodNotAllowed, method + " /" + string.Join("/", route));
        }

        /// <summary>
        /// [] all, [company] the companies, [company, name] that company's products, [byProduct, name] the birds of a
        /// product; templates are the public birds.
        /// </summary>
        private Tuple<HttpStatusCode, JObject> Birds(string[] route, bool templates)
        {
            var birds = Items("bird").Cast<JObject>().Where(b => !templates || (int?)b["scope"] == (int)Scope.Public).ToList();
            if (route.Length == 0)
            {
                return Answer(HttpStatusCode.OK, "templates", new JArray(birds));
            }

            if (route[0] == "company")
            {
                var names = route.Length == 1
                    ? birds.Select(b => (string)b["company"])
                    : birds.Where(b => (string)b["company"] == route[1]).Select(b => (string)b["product"]);
                return Answer(HttpStatusCode.OK, "names", new JArray(names.Distinct().OrderBy(n => n)));
            }

            return route[0] == "byProduct" && route.Length == 2
                ? Answer(HttpStatusCode.OK, "birds", new JArray(birds.Where(b => (string)b["product"] == route[1])))
                : Answer(HttpStatusCode.NotFound, "no route");
        }

        private Tuple<HttpStatusCode, JObject> Statistics(string[] route, byte[] body)
        {
            var owner = route[1].EndsWith("ByDevice", StringComparison.Ordinal) ? "device" : "flock";
            var statistics = Items("statistic").Cast<JObject>().OrderBy(s => (int?)s["day"] ?? 0).ToList();
            if (route[1].StartsWith("all", StringComparison.Ordinal) && route.Length == 3)
            {
                return Find(owner, route[2]) == null
                    ? Answer(HttpStatusCode.NotFound, $"no {owner} {route[2]}")
                    : Answer(HttpStatusCode.OK, "statistics", new JArray(statistics.Where(s => Owns(s, owner, route[2]))));
            }

            if (route[1].StartsWith("last", StringComparison.Ordinal) && route.Length == 2)
            {
                if (body.Length == 0)
                {
                    return Answer(HttpStatusCode.BadRequest, "the ids are missing");
                }

                var ids = JArray.Parse(Encoding.UTF8.GetString(body)).Select(i => (string)i);
                return Answer(HttpStatusCode.OK, "statistics",
                    new JArray(ids.Select(id => statistics.LastOrDefault(s => Owns(s, owner, id))).Where(s => s != null)));
            }

            return Answer(HttpStatusCode.NotFound, "no route");
        }

        private static bool Owns(JObject statistic, string owner, string id) =>
            string.Equals((string)statistic[owner + "Id"], id, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Items whose fields equal the query's values (expand aside); offset and limit page the result.
        /// </summary>
        private static IEnumerable<JToken> Filter(JArray items, System.Collections.Specialized.NameValueCollection query)
        {
            var fields = query.AllKeys.Where(k => k != null && k != "expand" && k != "offset" && k != "limit").ToList();
            var found = items.Cast<JObject>().Where(i => fields.All(f => string.Equals(i[f]?.ToString(), query[f], StringComparison.OrdinalIgnoreCase)));
            found = found.Skip(int.TryParse(query["offset"], out var offset) ? offset : 0);
            return int.TryParse(query["limit"], out var limit) ? found.Take(limit) : found;
        }

        private Tuple<HttpStatusCode, JObject> ReceiveFeedback(HttpListenerRequest request, byte[] body)
        {
            var zip = FormFile(request.ContentType, body, "zipFile");
            if (zip == null)
            {
                return Answer(HttpStatusCode.BadRequest, "zipFile is missing");
            }

            try
            {
                using (var archive = new ZipArchive(new MemoryStream(zip)))
                {
                    Console.WriteLine($"feedback: {string.Join(", ", archive.Entries.Select(e => e.FullName))}");
                }
            }
            catch (InvalidDataException)
            {
                return Answer(HttpStatusCode.BadRequest, "zipFile is not a zip");
            }

            feedback.Add(zip);
            if (dataFolder != null)
            {
                Directory.CreateDirectory(Path.Combine(dataFolder, "feedback"));
                File.WriteAllBytes(Path.Combine(dataFolder, "feedback", $"feedback-{DateTime.Now:yyyyMMdd-HHmmss-fff}.zip"), zip);
            }

            return Answer(HttpStatusCode.OK, "feedback received");
        }

        /// <summary>
        /// The content of a multipart/form-data field (Latin-1 keeps the bytes as they are).
        /// </summary>
        private static byte[] FormFile(string contentType, byte[] body, string name)
        {
            var boundary = contentType?.Split(';').Select(p => p.Trim()).FirstOrDefault(p => p.StartsWith("boundary=", StringComparison.Ordinal))?.Substring(9).Trim('"');
            if (string.IsNullOrEmpty(boundary))
            {
                return null;
            }

            foreach (var part in Latin1.GetString(body).Split(new[] { "--" + boundary }, StringSplitOptions.None))
            {
                var headerEnd = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (headerEnd >= 0 && part.Substring(0, headerEnd).Contains($"name=\"{name}\""))
                {
                    var content = part.Substring(headerEnd + 4);
                    return Latin1.GetBytes(content.EndsWith("\r\n", StringComparison.Ordinal) ? content.Substring(0, content.Length - 2) : content);
                }
            }

            return null;
        }

        private static JObject Body(byte[] body) => JObject.Parse(Encoding.UTF8.GetString(body));

        private static Tuple<HttpStatusCode, JObject> Answer(HttpStatusCode status, string message, JToken data = null)
        {
            var envelope = new JObject { ["code"] = (int)status, ["message"] = message };
            if (data != null)
            {
                envelope["data"] = data;
            }

            return Tuple.Create(status, envelope);
        }

        private void Save()
        {
            if (dataFolder != null)
            {
                Directory.CreateDirectory(dataFolder);
                File.WriteAllText(Path.Combine(dataFolder, "data.json"), store.ToString());
            }
        }
    }

    public static class Program
    {
        /// <summary>
        /// BatApiServer.exe [port] [data folder]: serves until Enter is pressed or the process ends.
        /// </summary>
        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 8766;
            var folder = Path.GetFullPath(args.Length > 1 ? args[1] : "bat-api-data");
            using (var server = new Server(port, folder))
            {
                server.Start();
                Console.WriteLine($"Bat API stand-in at {server.BaseAddress}, data in {folder}");
                if (Console.In.ReadLine() == null)
                {
                    System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
                }
            }
        }
    }
}
