// Stand-in for the Amazon S3 bucket the diagnostics are uploaded to (a cloud service, not to be had here): a small
// local HTTP server taking the requests the AWS SDK's TransferUtility sends in path style (http://host:port/bucket/key):
// PUT of a whole object, and the multipart upload of a large file (POST ?uploads, PUT ?partNumber&uploadId,
// POST ?uploadId to complete, DELETE ?uploadId to abort). Each object is stored as the file <folder>/<bucket>/<key>;
// a body the SDK sends "aws-chunked" (streaming signature) is decoded first. Signatures are not checked.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace S3Server
{
    public sealed class Server : IDisposable
    {
        private static readonly XNamespace S3Xml = "http://s3.amazonaws.com/doc/2006-03-01/";
        private readonly HttpListener listener = new HttpListener();

        public Server(int port, string folder)
        {
            Folder = folder;
            BaseAddress = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(BaseAddress);
        }

        public string BaseAddress { get; }

        public string Folder { get; }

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
                var request = context.Request;
                var rawPath = request.RawUrl.Split('?')[0];
                var path = Uri.UnescapeDataString(rawPath.TrimStart('/'));
                var slash = path.IndexOf('/');
                var query = request.QueryString;
                Console.WriteLine($"{request.HttpMethod} {request.RawUrl}");
                try
                {
                    if (slash <= 0 || path.Split('/').Contains(".."))
                    {
                        Error(response, HttpStatusCode.BadRequest, "InvalidRequest");
                        return;
                    }

                    var bucket = path.Substring(0, slash);
                    var key = path.Substring(slash + 1);
                    var uploadId = query["uploadId"];
                    if (request.HttpMethod == "PUT" && uploadId == null)
                    {
                        var data = ReadBody(request);
                        // A bucket that does not exist is created here, whereas S3 answers
                        // NoSuchBucket.
                        var file = Path.Combine(Folder, bucket, key);
                        Directory.CreateDirectory(Path.GetDirectoryName(file));
                        File.WriteAllBytes(file, data);
                        response.AddHeader("ETag", ETag(data));
                    }
                    else if (request.HttpMethod == "PUT")
                    {
                        var data = ReadBody(request);
                        var part = int.Parse(query["partNumber"], CultureInfo.InvariantCulture);
                        File.WriteAllBytes(Path.Combine(UploadFolder(uploadId, true), part.ToString(CultureInfo.InvariantCulture)), data);
                        response.AddHeader("ETag", ETag(data));
                    }
                    else if (request.HttpMethod == "POST" && request.Url.Query.TrimStart('?').Split('&').Any(p => p.Split('=')[0] == "uploads"))
                    {
                        var id = Guid.NewGuid().ToString("N");
                        Directory.CreateDirectory(UploadFolder(id, false));
                        Xml(response, new XElement(S3Xml + "InitiateMultipartUploadResult",
                            new XElement(S3Xml + "Bucket", bucket), new XElement(S3Xml + "Key", key), new XElement(S3Xml + "UploadId", id)));
                    }
                    else if (request.HttpMethod == "POST" && uploadId != null)
                    {
                        var folder = UploadFolder(uploadId, true);
                        // Only the part numbers are read. The listed ETags are not compared,
                        // whereas S3 rejects a part whose ETag does not match (InvalidPart).
                        var parts = XDocument.Load(request.InputStream).Root.Elements(S3Xml + "Part")
                            .Select(p => int.Parse(p.Element(S3Xml + "PartNumber").Value, CultureInfo.InvariantCulture))
                            .OrderBy(n => n);
                        var file = Path.Combine(Folder, bucket, key);
                        Directory.CreateDirectory(Path.GetDirectoryName(file));
                        using (var output = File.Create(file))
                        {
                            foreach (var part in parts)
                            {
                                var bytes = File.ReadAllBytes(Path.Combine(folder, part.ToString(CultureInfo.InvariantCulture)));
                                output.Write(bytes, 0, bytes.Length);
                            }
                        }

                        Directory.Delete(folder, true);
                        // This ETag is the MD5 of the whole object. S3 gives an object completed
                        // from parts an ETag ending in "-" and the part count, not a plain MD5.
                        Xml(response, new XElement(S3Xml + "CompleteMultipartUploadResult",
                            new XElement(S3Xml + "Location", BaseAddress + rawPath.TrimStart('/')), new XElement(S3Xml + "Bucket", bucket),
                            new XElement(S3Xml + "Key", key), new XElement(S3Xml + "ETag", ETag(File.ReadAllBytes(file)))));
                    }
                    else if (request.HttpMethod == "DELETE" && uploadId != null)
                    {
                        Directory.Delete(UploadFolder(uploadId, true), true);
                        response.StatusCode = (int)HttpStatusCode.NoContent;
                    }
                    else
                    {
                        // GET, HEAD and DELETE of an object answer 501 here, where S3 serves or
                        // deletes the object.
                        Error(response, HttpStatusCode.NotImplemented, "NotImplemented");
                    }
                }
                catch (DirectoryNotFoundException)
                {
                    Error(response, HttpStatusCode.NotFound, "NoSuchUpload");
                }
            }
        }

        private string UploadFolder(string uploadId, bool mustExist)
        {
            var folder = Path.Combine(Folder, ".uploads", Path.GetFileName(uploadId));
            if (mustExist && !Directory.Exists(folder))
            {
                throw new DirectoryNotFoundException(uploadId);
            }

            return folder;
        }

        /// <summary>
        /// The body as sent, or decoded from "aws-chunked": chunks of "hex-size;chunk-signature=...\r\n" + data + "\r\n",
        /// ending with a chunk of size 0.
        /// </summary>
        private static byte[] ReadBody(HttpListenerRequest request)
        {
            var body = new MemoryStream();
            request.InputStream.CopyTo(body);
            var data = body.ToArray();
            var chunked = (request.Headers["x-amz-content-sha256"] ?? string.Empty).StartsWith("STREAMING-", StringComparison.Ordinal)
                || (request.Headers["Content-Encoding"] ?? string.Empty).Contains("aws-chunked");
            if (!chunked)
            {
                return data;
            }

            var decoded = new MemoryStream();
            var position = 0;
            while (true)
            {
                var lineEnd = IndexOfCrLf(data, position);
                var header = Encoding.ASCII.GetString(data, position, lineEnd - position);
                var size = int.Parse(header.Split(';')[0], NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                position = lineEnd + 2;
                if (size == 0)
                {
                    return decoded.ToArray();
                }

                decoded.Write(data, position, size);
                position += size + 2;
            }
        }

        private static int IndexOfCrLf(byte[] data, int start)
        {
            for (var i = start; i < data.Length - 1; i++)
            {
                if (data[i] == '\r' && data[i + 1] == '\n')
                {
                    return i;
                }
            }

            throw new InvalidDataException("aws-chunked body ends early.");
        }

        private static void Xml(HttpListenerResponse response, XElement element)
        {
            var bytes = Encoding.UTF8.GetBytes(new XDocument(new XDeclaration("1.0", "UTF-8", null), element).ToString());
            response.ContentType = "application/xml";
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        private static void Error(HttpListenerResponse response, HttpStatusCode status, string code)
        {
            response.StatusCode = (int)status;
            Xml(response, new XElement("Error", new XElement("Code", code), new XElement("Message", code)));
        }

        private static string ETag(byte[] data)
        {
            using (var md5 = MD5.Create())
            {
                return "\"" + BitConverter.ToString(md5.ComputeHash(data)).Replace("-", string.Empty).ToLowerInvariant() + "\"";
            }
        }
    }

    public static class Program
    {
        /// <summary>
        /// S3Server.exe [port] [folder]: serves until Enter is pressed or the process ends.
        /// </summary>
        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 9000;
            var folder = Path.GetFullPath(args.Length > 1 ? args[1] : "s3");
            using (var server = new Server(port, folder))
            {
                server.Start();
                Console.WriteLine($"S3 stand-in at {server.BaseAddress} storing objects in {folder}");
                if (Console.In.ReadLine() == null)
                {
                    System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
                }
            }
        }
    }
}
