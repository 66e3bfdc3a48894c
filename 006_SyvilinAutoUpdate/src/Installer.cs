/*
 * Installs, updates and removes a self-extracting updater package by combining a downloader, a
 * Windows Task Scheduler wrapper and a registry store that holds the current ETag. Install and
 * Update download the setup into a Temp folder under the LocalService profile and extract it into
 * a folder named after the updater and the ETag. They then record the ETag in the registry and
 * register the extracted executable as a scheduled task. The stored ETag is the shared state:
 * Update does nothing without one, and Unistall uses it to find the folder to delete. On failure,
 * the catch blocks undo the scheduler, registry and folder steps and then rethrow.
 */
using NLog;
using System;
using System.Diagnostics;
using System.IO;
using System.Security.AccessControl;
using System.Security.Permissions;
using System.Security.Principal;
using Syvilin.AutoUpdate.Schema;

namespace Syvilin.AutoUpdate
{
    /// <summary>
    /// Each instance works with one updater name, one task and one registry store, all fixed at
    /// construction.
    /// </summary>
    public sealed class Installer : IDisposable
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private const string CompanyName = "Syvilin";

        private readonly string updateFileName;

        /// <summary>
        /// Cached so that each UpdateFolder call builds its name from the updater name without its
        /// extension.
        /// </summary>
        private readonly string updateNameWithoutExtension;

        private readonly string updateSetupFileName;

        private readonly string updateOfflineSetupFileName;

        private readonly IScheduler scheduler;

        private readonly IUpdateRegistry registry;

        private readonly IUpdateDownloader downloader;

        /// <summary>
        /// When false, the caller keeps ownership of the downloader and must dispose it.
        /// </summary>
        private readonly bool disposeDownloader;

        /// <summary>
        /// Setup: Installer constructor.
        /// Downloader must be disposed explicitly!
        /// </summary>
        /// <param name="updateFileName">Update executable file name</param>
        /// <param name="updateSetupFileName">Update self extracting executable file name</param>
        /// <param name="updateOfflineSetupFileName">Update self extracting executable file name for offline start</param>
        public Installer(string updateFileName, string updateSetupFileName, string updateOfflineSetupFileName)
            : this(new Scheduler(updateFileName, description: "This task keeps your Syvilin applications up to date with the latest enhancements and security fixes"), new UpdateDownloader(), new UpdateRegistry(Path.Combine("Software", "Syvilin", updateFileName)), updateFileName, updateSetupFileName, updateOfflineSetupFileName)
        {
            // Set after the chained constructor runs, so Dispose releases the downloader created
            // here; the chained call also names the task and the registry subkey after
            // updateFileName.
            this.disposeDownloader = true;
        }

        /// <summary>
        /// Integration: Installer constructor.
        /// </summary>
        /// <param name="updateFileName">Update executable file name</param>
        /// <param name="updateSetupFileName">Update self extracting executable file name</param>
        /// <param name="updateOfflineSetupFileName">Update self extracting executable file name for offline start</param>
        public Installer(IScheduler scheduler, IUpdateDownloader downloader, IUpdateRegistry registry, string updateFileName, string updateSetupFileName, string updateOfflineSetupFileName)
        {
            // Every dependency and file name is required, and a null stops construction with
            // ArgumentNullException.
            this.scheduler = scheduler ?? throw new ArgumentNullException("scheduler cannot be null");
            this.downloader = downloader ?? throw new ArgumentNullException("downloader cannot be null");
            this.registry = registry ?? throw new ArgumentNullException("registry cannot be null");
            this.updateFileName = updateFileName ?? throw new ArgumentNullException("updateFileName cannot be null"); ;
            this.updateSetupFileName = updateSetupFileName ?? throw new ArgumentNullException("updateSetupFileName cannot be null"); ;
            this.updateOfflineSetupFileName = updateOfflineSetupFileName ?? throw new ArgumentNullException("updateOfflineSetupFileName cannot be null");
            // For updateFileName "Updater.exe" this yields "Updater", the middle part of each
            // update folder name.
            this.updateNameWithoutExtension = Path.GetFileNameWithoutExtension(updateFileName);
        }

        /// <summary>
        /// Falls back to the special Windows folder when the windir variable is unset.
        /// </summary>
        private static string WindowsFolder => Environment.GetEnvironmentVariable("windir") ?? Environment.GetFolderPath(Environment.SpecialFolder.Windows);

        /// <summary>
        /// For windir C:\Windows this gives C:\Windows\ServiceProfiles\LocalService\AppData\Local,
        /// the base for both the temp setup files and the update folders.
        /// </summary>
        private static string SharedFolder => Path.Combine(WindowsFolder, "ServiceProfiles\\LocalService\\AppData\\Local");

        private static string TempFolder => Path.Combine(SharedFolder, "Temp");

        /// <summary>
        /// Download target for the online setup; Install and Update both write here, and
        /// CleanUpdaterSetup deletes the file afterwards.
        /// </summary>
        private string SfxFile => Path.Combine(TempFolder, this.updateSetupFileName);

        /// <summary>
        /// The offline setup is read from the same Temp folder, but CleanUpdaterSetup leaves it in
        /// place.
        /// </summary>
        private string SfxOfflineFile => Path.Combine(TempFolder, this.updateOfflineSetupFileName);

        /// <summary>
        /// An environment variable, when set, overrides the built-in store address.
        /// </summary>
        public static string OnlineStore => Environment.GetEnvironmentVariable("SYVILIN_ONLINE_STORE") ?? @"https://store.example/download/";

        public string UpdateFolder(string eTag)
        {
            // Double quotes are removed because an HTTP ETag such as "abc" arrives quoted; updater
            // "Updater" with that tag gives ...\Local\<company folder>\Update_Updater_abc, and a
            // null tag leaves the name ending in an underscore.
            return Path.Combine(SharedFolder, CompanyName, "Update_" + this.updateNameWithoutExtension + "_" + eTag?.Replace("\"", ""));
        }

        public string UpdateFile(string eTag)
        {
            return Path.Combine(this.UpdateFolder(eTag), this.updateFileName);
        }

        /// <summary>
        /// True while the registry holds any update state other than None; an absent or unparsable
        /// value reads as None.
        /// </summary>
        public bool AutoUpdateInProgress => this.registry.GetUpdateState() != UpdateState.None;

        /// <summary>
        /// Update: Install update from given address
        /// Throw Exceptions.
        /// </summary>
        /// <param name="address"></param>
        public void Install(string address)
        {
            // Declared outside the try so the catch can remove the folder for whatever tag was
            // reached; if Download throws, it is still null and only the task and the registry key
            // are cleared.
            string eTag = null;
            try
            {
                logger.Debug("Autoupdate - Install - start");
                // The stored registry ETag is passed along with the request, and a null or empty
                // result switches to the offline setup.
                eTag = this.downloader.Download(address, this.SfxFile, this.registry.Etag, 300_000);

                var sourceFile = this.SfxFile;
                if (String.IsNullOrEmpty(eTag))
                {
                    logger.Debug("Offline updater will be used.");
                    // The offline path uses the fixed tag "000", so its files extract to
                    // Update_<name>_000 and that tag is what the registry records.
                    eTag = "000";
                    sourceFile = this.SfxOfflineFile;
                }

                // The steps run as extract, record, then register: Update later needs the stored
                // ETag, and the task points at the executable inside the freshly extracted folder.
                this.downloader.Extract(sourceFile, UpdateFolder(eTag));
                this.registry.Update(eTag);
                this.scheduler.Register(UpdateFile(eTag));
                // CleanUpdaterSetup deletes only the downloaded online setup and skips the offline
                // file.
                this.CleanUpdaterSetup(sourceFile);
                logger.Debug("Autoupdate - Install - finish");
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                // Rollback removes the task, the registry key and the folder for eTag, and then
                // the original exception is rethrown; an exception thrown by the rollback itself
                // propagates in its place.
                this.RollbackInstallation(eTag);
                throw;
            }
        }

        /// <summary>
        /// Install update from given address
        /// Throw Exceptions.
        /// </summary>
        /// <param name="address"></param>
        public bool Update(out string eTag, out string oldETag, string address)
        {
            // Both out values start as null, so rollback sees null for any tag not yet reached.
            oldETag = null;
            eTag = null;
            try
            {
                logger.Debug("Autoupdate - Update - start");
                oldETag = this.registry.Etag;
                // Without a stored ETag there was no prior Install, so nothing is downloaded and
                // false is returned.
                if (!String.IsNullOrEmpty(oldETag))
                {
                    eTag = this.downloader.Download(address, this.SfxFile, this.registry.Etag, 300_000);
                    // A null, empty or unchanged tag means there is nothing new. For example,
                    // stored "a1" with server "a1" deletes the download and returns false, while
                    // server "b2" installs into Update_<name>_b2.
                    if (!String.IsNullOrEmpty(eTag) && eTag != this.registry.Etag)
                    {
                        this.downloader.Extract(this.SfxFile, this.UpdateFolder(eTag));
                        // Unregister must come first because Register does nothing when a task
                        // with this name already exists, which would leave the task pointing at
                        // the old folder.
                        this.scheduler.Unregister();
                        this.scheduler.Register(UpdateFile(eTag));
                        // The new tag is stored only after the task points at the new executable.
                        this.registry.Update(eTag);
                        this.CleanUpdaterSetup(this.SfxFile);
                        return true;
                    }

                    this.CleanUpdaterSetup(this.SfxFile);
                }
                else
                {
                    logger.Info("No ETAG found for previous version - update was not activated");
                }

                logger.Debug("Autoupdate - Update - finish");
                return false;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                // Rollback deletes the new tag's folder, then re-registers the old executable and
                // writes the old tag back.
                this.RollbackUpdate(eTag, oldETag);
                throw;
            }
        }

        private void CleanUpdaterSetup(string name)
        {
            // The offline setup is kept for later offline installs; any other existing file is
            // deleted.
            if (name == this.SfxOfflineFile)
            {
                return;
            }

            if (File.Exists(name))
            {
                File.Delete(name);
                logger.Debug("Updater setup file: " + name + " was deleted.");
            }
        }

        /// <summary>
        /// Update: Unistall all autoupdate files and registry settings.
        /// Throw Exceptions.
        /// </summary>
        public void Unistall()
        {
            logger.Debug("Autoupdate - Uninstall - start");
            // The stored ETag locates the folder; if none is stored, only the task and the
            // registry key are removed.
            this.RollbackInstallation(this.registry.Etag);
            logger.Debug("Autoupdate - Uninstall - finish");
        }

        /// <summary>
        /// Update: Run updater task in Windows Task Scheduler by its name.
        /// Task must be installed first by Install().
        /// </summary>
        public void RunScheduledTask()
        {
            try
            {
                logger.Debug("Autoupdate - Run scheduled task - start");
                // Scheduler.RunTask throws InvalidOperationException when the task was never
                // registered.
                this.scheduler.RunTask();
                logger.Debug("Autoupdate - Run scheduled task - finish");
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to start registered task.");
                throw;
            }
        }

        private void RollbackUpdate(string eTag, string oldETag)
        {
            // This removes the whole registry key, so the old tag has to be written back
            // afterwards.
            this.RollbackInstallation(eTag);

            // With no old tag there is no earlier version to restore.
            if (String.IsNullOrEmpty(oldETag))
            {
                return;
            }

            try
            {
                // RollbackInstallation has already unregistered the task, so this Register takes
                // effect with the old executable path.
                this.scheduler.Register(this.UpdateFile(oldETag));
                this.registry.Update(oldETag);
            }
            catch (Exception e)
            {
                logger.Error(e, "Failed to rollback update of auto-update application. ETag: " + oldETag);
                throw;
            }
        }

        private void RollbackInstallation(string eTag)
        {
            try
            {
                // Unregister and Remove do nothing when the task or key is absent, so rollback
                // also works after a partial install.
                this.scheduler.Unregister();
                this.registry.Remove();
                var folder = this.UpdateFolder(eTag);
                // A null or empty tag skips deletion, so no folder is removed when no tag was
                // reached.
                if (!String.IsNullOrEmpty(eTag) && Directory.Exists(folder))
                {
                    Directory.Delete(folder, recursive: true);
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "Failed to rollback installation of auto-update application. ETag: " + eTag);
                throw;
            }
        }

        public void Dispose()
        {
            // Only a downloader created by the setup constructor is disposed here.
            if (disposeDownloader)
            {
                downloader.Dispose();
            }
        }
    }
}
