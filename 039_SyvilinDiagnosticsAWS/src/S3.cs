/*
 * Uploads a local file or a stream to one fixed bucket, under a key built from a root folder, a
 * caller-given name, the current local time and the source's file extension. Each of the four Put
 * methods creates its own transfer utility and disposes it once the upload has finished, so no
 * client is shared between calls. The client targets a fixed region unless an environment variable
 * supplies a service URL.
 */
using Amazon;
using Amazon.Runtime;
using Amazon.S3;
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

namespace Syvilin.Diagnostics.AWS {

    public static class S3 {

        #region Private - Constants

        private const string BUCKET_NAME = "diagdata.example";
        private const string UpAccessKey = "YOUR_ACCESS_KEY";
        private const string UpSecretKey = "YOUR_SECRET_KEY";
        private const string RootFolder = "upload";

        #endregion

        #region Public - Static Method

        /// <summary>
        /// Blocks until the upload completes; filePath is both the data source and where the key's
        /// extension comes from.
        /// </summary>
        public static void Put(string filePath, string subKey) {
            using (var fileTransferUtility = CreateTransferUtility()) {
                fileTransferUtility.Upload(filePath, BUCKET_NAME, FormatKeyName(filePath, subKey));
            }
        }

        /// <summary>
        /// sourceName is used only to supply the key's extension, so a name without an extension
        /// gives a key without one.
        /// </summary>
        public static void Put(Stream stream, string sourceName, string subKey) {
            using (var fileTransferUtility = CreateTransferUtility()) {
                fileTransferUtility.Upload(stream, BUCKET_NAME, FormatKeyName(sourceName, subKey));
            }
        }

        /// <summary>
        /// The using block disposes the utility only after the awaited upload has finished.
        /// </summary>
        public static async Task PutAsync(string filePath, string subKey) {
            using (var fileTransferUtility = CreateTransferUtility()) {
                await fileTransferUtility.UploadAsync(filePath, BUCKET_NAME, FormatKeyName(filePath, subKey));
            }
        }

        public static async Task PutAsync(Stream stream, string sourceName, string subKey) {
            using (var fileTransferUtility = CreateTransferUtility()) {
                await fileTransferUtility.UploadAsync(stream, BUCKET_NAME, FormatKeyName(sourceName, subKey));
            }
        }

        #endregion

        #region Private - Static Methods

        /// <summary>
        /// An unset or empty variable both fall through to the fixed region. Path-style addressing
        /// puts the bucket in the URL path instead of the host name, which an endpoint given as a
        /// bare address needs.
        /// </summary>
        private static Amazon.S3.Transfer.TransferUtility CreateTransferUtility() {
            // SYVILIN_S3_SERVICE_URL (e.g. http://127.0.0.1:9000) points the uploads at another S3 server.
            var serviceUrl = Environment.GetEnvironmentVariable("SYVILIN_S3_SERVICE_URL");
            if (!string.IsNullOrEmpty(serviceUrl)) {
                return new Amazon.S3.Transfer.TransferUtility(new AmazonS3Client(
                    new BasicAWSCredentials(UpAccessKey, UpSecretKey),
                    new AmazonS3Config { ServiceURL = serviceUrl, ForcePathStyle = true }));
            }

            return new Amazon.S3.Transfer.TransferUtility(new AmazonS3Client(
                new BasicAWSCredentials(UpAccessKey, UpSecretKey),
                RegionEndpoint.EUCentral1));
        }

        private static string FormatKeyName(string file, string name) {
            // The round-trip "O" format keeps fractional seconds and, for local time, the UTC
            // offset, so two uploads with the same name rarely collide.
            string time = DateTime.Now.ToString("O", CultureInfo.InvariantCulture);
            // For name "crash" and file "dump.zip" this gives "upload/crash_<timestamp>.zip";
            // GetExtension returns an empty string when there is no extension.
            return $"{RootFolder}/{name}_{time}{Path.GetExtension(file) ?? string.Empty}";
        }

        #endregion

    }

}
