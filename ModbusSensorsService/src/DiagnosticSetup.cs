using System;
using System.IO;
using System.IO.Compression;
using ServiceCommon.Logger;
using Settings.Core;
using Syvilin.Diagnostics.AWS;

namespace ModbusSensors.Service
{
    /// <summary>
    /// The service's diagnostics: debug logging through its logger, feedback (the message, with the logs if
    /// asked) zipped and uploaded to the diagnostics bucket.
    /// </summary>
    public class DiagnosticSetup : IDiagnostic
    {
        private readonly ServiceLogger logger;

        public DiagnosticSetup(ServiceLogger logger)
        {
            this.logger = logger;
        }

        public void SetDebugMode(bool enable) => logger.SetDebugMode(enable);

        public void SendFeedback(string feedbackFileName, string message, bool includeDiagnosticFiles)
        {
            // A fresh GUID folder keeps two feedbacks sent at the same time apart.
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "message.txt"), message ?? string.Empty);
            var logs = Path.Combine(AppFolders.Data, logger.Settings.BaseFolderName);
            if (includeDiagnosticFiles && Directory.Exists(logs))
            {
                // Only the top level of the log folder is copied, with the files' names unchanged.
                foreach (var file in Directory.GetFiles(logs))
                    File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            }

            // The zip sits beside the folder rather than inside it, so it does not pack itself.
            var zip = folder + ".zip";
            ZipFile.CreateFromDirectory(folder, zip);
            // feedbackFileName is the name the file gets in the bucket.
            S3.Put(zip, feedbackFileName);
            Directory.Delete(folder, true);
            File.Delete(zip);
        }
    }
}
