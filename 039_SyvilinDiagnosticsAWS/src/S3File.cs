/*
 * Wraps one S3 client, built from the given credentials and region name, to read text objects
 * conditionally on their ETag, write string content, list keys under a prefix and delete
 * everything under a prefix. Each operation catches exceptions, logs them and returns a fallback
 * value instead of throwing: the previous ETag with null content, null, an empty list, or false.
 * Deletion first collects keys through the listing method, including empty objects, then removes
 * them in batches. Dispose releases the shared client.
 */
using Amazon;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace Syvilin.Diagnostics.AWS {

    public interface IS3File {

        Task<KeyValuePair<string, string>> ReadAsync(string bucketName, string keyName, string lastEtag);

        Task<string> WriteAsync(string bucketName, string keyName, string content);

        Task<IEnumerable<string>> ListObjectsAsync(string bucketName, string prefix, bool excludeEmptyObjects);

        Task<bool> DeleteObjectAsync(string bucketName, string key);

    }

    public sealed class S3File : IS3File, IDisposable {

        #region Private - Variables

        private readonly IAmazonS3 client;
        private readonly Logger logger = LogManager.GetCurrentClassLogger();

        #endregion

        #region Constructors

        /// <summary>
        /// region is a system name such as "eu-central-1".
        /// </summary>
        public S3File(string accessKey, string secretKey, string region) {
            client = new AmazonS3Client(new BasicAWSCredentials(accessKey, secretKey), RegionEndpoint.GetBySystemName(region));
        }

        #endregion

        public void Dispose() {
            client?.Dispose();
        }

        #region IS3File Members

        /// <summary>
        /// Returns (ETag, content). When lastEtag still matches, S3 answers 304, which the SDK
        /// raises as an exception; that case is not logged. Unchanged, failed and non-OK reads all
        /// return (lastEtag, null), so null content means "no new data".
        /// </summary>
        public async Task<KeyValuePair<string, string>> ReadAsync(string bucketName, string keyName, string lastEtag = null) {
            GetObjectResponse response = null;
            Stream responseStream = null;

            try {
                var request = new GetObjectRequest {
                    BucketName = bucketName,
                    Key = keyName,
                    EtagToNotMatch = lastEtag
                };

                response = await client.GetObjectAsync(request);
                responseStream = response.ResponseStream;

                using (var reader = new StreamReader(responseStream)) {
                    if (response.HttpStatusCode == System.Net.HttpStatusCode.OK) {
                        var responseContent = await reader.ReadToEndAsync();

                        return new KeyValuePair<string, string>(response.ETag, responseContent);
                    }
                }
            } catch (AmazonS3Exception ex) {
                if (ex.StatusCode != HttpStatusCode.NotModified) {
                    logger.Error(ex);
                }
            } catch (Exception ex) {
                logger.Error(ex);
            } finally {
                // Also covers the path where the reader was never created because the request
                // threw.
                responseStream?.Dispose();
                response?.Dispose();
            }

            return new KeyValuePair<string, string>(lastEtag, null);
        }

        public async Task<string> WriteAsync(string bucketName, string keyName, string content) {
            logger.Debug($"Update content of {bucketName}/{keyName}.");

            try {
                var putRequest = new PutObjectRequest {
                    BucketName = bucketName,
                    Key = keyName,
                    ContentBody = content
                };

                var response = await client.PutObjectAsync(putRequest);

                // The new ETag lets a caller pass it to ReadAsync later and skip unchanged
                // content.
                return response.HttpStatusCode == HttpStatusCode.OK ? response.ETag : null;
            } catch (Exception ex) {
                logger.Error(ex);
            }

            return null;
        }

        /// <summary>
        /// With excludeEmptyObjects, zero-byte objects are left out. Any exception discards the
        /// keys gathered so far, so the caller sees an empty list.
        /// </summary>
        public async Task<IEnumerable<string>> ListObjectsAsync(string bucketName, string prefix, bool excludeEmptyObjects = true) {
            try {
                var keys = new List<string>();
                var request = new ListObjectsRequest { BucketName = bucketName, Prefix = prefix };
                ListObjectsResponse response;

                do {
                    response = await client.ListObjectsAsync(request);

                    foreach (var item in response.S3Objects) {
                        if (!excludeEmptyObjects || item.Size != 0) {
                            keys.Add(item.Key);
                        }
                    }

                    // Without a delimiter NextMarker is not returned, so the last key of the page is used.
                    request.Marker = string.IsNullOrEmpty(response.NextMarker) && response.S3Objects.Count > 0
                        ? response.S3Objects[response.S3Objects.Count - 1].Key
                        : response.NextMarker;
                } while (response.IsTruncated);

                return keys;
            } catch (Exception ex) {
                logger.Error(ex, "List S3 objects exception");

                return new List<string>();
            }
        }

        /// <summary>
        /// key is treated as a prefix: deleting "logs/a" also removes "logs/ab.txt". With no
        /// matching keys the loop never runs, and the method returns true.
        /// </summary>
        public async Task<bool> DeleteObjectAsync(string bucketName, string key) {
            try {
                var objectKeys = await ListObjectsAsync(bucketName, key, false);
                // Quiet mode returns only per-key errors, so the status code alone decides the
                // result.
                // A batch request accepts at most 1000 keys, so the keys are sent in batches.
                var keyList = new List<string>(objectKeys);
                var success = true;

                // Batches are 1000 keys each. For 2500 keys, three requests cover keys 0–999,
                // 1000–1999 and 2000–2499.
                for (var i = 0; i < keyList.Count; i += 1000) {
                    var deleteRequest = new DeleteObjectsRequest { BucketName = bucketName, Quiet = true };

                    for (var j = i; j < Math.Min(i + 1000, keyList.Count); j++) {
                        deleteRequest.AddKey(keyList[j]);
                    }

                    var response = await client.DeleteObjectsAsync(deleteRequest);

                    // Once any batch returns a non-OK status the result stays false, but the
                    // remaining batches are still sent.
                    success &= response.HttpStatusCode == HttpStatusCode.OK;
                }

                return success;
            } catch (Exception ex) {
                logger.Error(ex, "Delete S3 object exception!");

                return false;
            }
        }

        #endregion

    }

}
