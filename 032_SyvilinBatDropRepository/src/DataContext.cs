/*
 * Builds JSON-file repositories in a "Repository" folder under the application data path, creating
 * the folder if it is missing. Each repository's file is named after its member plus ".json".
 * After the repositories are built, the stored repository version is compared with the built-in
 * one. A 1.0 store is migrated before its version is raised, and the info record is written back
 * every time. Disposal releases the info repository and each public repository that is a
 * BaseFileRepository.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NLog;
using Syvilin.Bat.Drop.Repository.Models;
using Syvilin.Bat.Drop.Repository.Models.Bat2;
using Syvilin.Bat.Repository;
using Syvilin.Bat.Repository.Json;

namespace Syvilin.Bat.Drop.Repository
{
    /// <summary>
    /// Provides an object to access and manage application data.
    /// </summary>
    public class DataContext : IDisposable
    {
        private readonly string rootPath;
        private readonly JsonRepository<Info> info;
        /// <summary>
        /// Version the store is brought up to; any store with a lower recorded version is updated
        /// in CheckCompatibility.
        /// </summary>
        private readonly Version currentRepositoryVersion = new Version(2, 1, 0);
        private readonly Logger logger = LogManager.GetCurrentClassLogger();
        private const string RepositoryFolder = "Repository";

        /// <summary>
        /// Creates a new intance of the DataContext.
        /// </summary>
        public DataContext()
        {
            rootPath = Path.Combine(Core.DataHelper.DataPath, RepositoryFolder);

            if (!Directory.Exists(rootPath))
            {
                Directory.CreateDirectory(rootPath);
            }

            // GetFileFullPath depends on rootPath, so rootPath must be set first; here it gives a
            // path ending in Repository/Info.json.
            info = new JsonRepository<Info>(GetFileFullPath(nameof(Info)));
            GeneralSettings = new JsonRepository<GeneralSettings>(GetFileFullPath(nameof(GeneralSettings)));
            Templates = new JsonRepository<Template>(GetFileFullPath(nameof(Templates)));
            Bat2ConnectTemplates = new JsonRepository<Models.Bat2Connect.Template>(GetFileFullPath(nameof(Bat2ConnectTemplates)));
            Devices = new JsonRepository<Device>(GetFileFullPath(nameof(Devices)));

            // Runs after all repositories are built because it reads info and may migrate the
            // Devices and Templates files.
            CheckCompatibility();
        }

        private void CheckCompatibility()
        {
            Info repositoryInfo = GetRepositoryInfo();

            if (repositoryInfo.RepositoryVersion < currentRepositoryVersion)
            {
                logger.Warn($"Repository needs to update: {repositoryInfo.RepositoryVersion} -TO- {currentRepositoryVersion}");

                // Only a 1.0.x store is migrated; other older versions, such as 2.0.0, only have
                // their version raised.
                if (repositoryInfo.RepositoryVersion.Major == 1 && repositoryInfo.RepositoryVersion.Minor == 0)
                {
                    MigrateFromV100();
                }

                // For example, a stored 2.0.0 becomes 2.1.0 with no change to the data files.
                repositoryInfo.RepositoryVersion = currentRepositoryVersion;
            }

            // Saved even when no update happened, so a new store gets its Info file written with
            // the current version.
            info.Save(new List<Info> { repositoryInfo });
        }

        /// <summary>
        /// Gets the repository of general settings.
        /// </summary>
        public IFileRepository<GeneralSettings> GeneralSettings { get; set; }

        /// <summary>
        /// Gets the repository of templates.
        /// </summary>
        public IFileRepository<Template> Templates { get; set; }

        /// <summary>
        /// Gets the repository of Bat2Connect templates.
        /// </summary>
        public IFileRepository<Models.Bat2Connect.Template> Bat2ConnectTemplates { get; set; }

        /// <summary>
        /// Gets the repository of devices.
        /// </summary>
        public IFileRepository<Device> Devices { get; set; }

        private void MigrateFromV100()
        {
            // Migration works on the file paths directly; a false result throws, so construction
            // fails before the version is raised or saved.
            if (Migration.Migration100To200.Migrate(GetFileFullPath(nameof(Devices)), GetFileFullPath(nameof(Templates))))
            {
                logger.Info("Repository migration from 1.0.0 was successful.");
            }
            else
            {
                throw new InvalidDataException($"Repository migration from 1.0.0 failed!");
            }
        }

        private string GetFileFullPath(string name)
        {
            return Path.Combine(rootPath, name + ".json");
        }

        private Info GetRepositoryInfo()
        {
            var infos = info.Load();

            // A missing or empty info file is treated as the current version, so a new store is
            // never migrated.
            if (infos is null || !infos.Any())
            {
                return new Info()
                {
                    RepositoryVersion = currentRepositoryVersion
                };
            }
            else
            {
                return infos.FirstOrDefault();
            }
        }

        /// <summary>
        /// Releases or resets unmanaged resources.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // The public repositories are typed as IFileRepository, so they are cast to
            // BaseFileRepository to reach Dispose; a repository of another type is skipped.
            info?.Dispose();
            (GeneralSettings as BaseFileRepository<GeneralSettings>)?.Dispose();
            (Templates as BaseFileRepository<Template>)?.Dispose();
            (Bat2ConnectTemplates as BaseFileRepository<Models.Bat2Connect.Template>)?.Dispose();
            (Devices as BaseFileRepository<Device>)?.Dispose();
        }

        /// <summary>
        /// Releases all ressources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
