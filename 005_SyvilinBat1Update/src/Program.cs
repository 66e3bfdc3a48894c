/*
 * Runs a console update routine that prepares a versioned data folder and logging, parses the
 * arguments, and then drives an Agent. With the force flag it installs the cached update right
 * away. Otherwise it removes a leftover self-update folder named by an ETag argument. Next it
 * checks whether the updater itself has a newer setup; if so, it starts that copy and ends.
 * Failing that, it asks the agent for an application update and installs it silently only when the
 * GUI process is absent.
 */
using Mono.Options;
using NLog;
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Syvilin.AutoUpdate;
using Syvilin.AutoUpdate.Process;
using Syvilin.AutoUpdate.Schema;
using Syvilin.Bat1.Heartbeat;
using Syvilin.Bat1.Library.Device.Models;
using Syvilin.Logging;
using Version = Syvilin.Bat1.Library.Device.Models.Version;

namespace Syvilin.Bat1.Update {
	class Program {
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();
		private static readonly Installer autoUpdate = InstallUtil.Settings.GetAutoUpdate();

		private static readonly string Company = ConfigurationManager.AppSettings["CompanyDirectory"];

		private static readonly string ApplicationName =
			ConfigurationManager.AppSettings["ApplicationName"];

		private static readonly string ApplicationSmallName =
			ConfigurationManager.AppSettings["ApplicationNameSmall"];

		private static string commonDataFolder;

		private const string GuiProcessName = "Syvilin.Bat1.Ui";

		static void Main(string[] args) {
			// Must run before InitLogger, which hands this folder to the logging configuration;
			// the subpath is Company\ApplicationNameSmall\V plus the major version, e.g. major 2
			// gives "...\V2".
			commonDataFolder =  new Desktop.WinForms.SpecialFolders(Company + @"\" + ApplicationSmallName + @"\V" + Version.SwVersion.Major).CommonDataFolder;

			InitLogger();
			AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
			logger.Info("Start Bat1 update application");

			StartupParameters parameters = ParseParameters(args);
			using (Agent agent = new Agent(ApplicationName,
				new System.Version(Version.SwVersion.Major, Version.SwVersion.Minor, Version.SwVersion.SubMinor, Version.SwVersion.Build),
				commonDataFolder)) {
				agent.Init();
				// Blocks until the async routine completes so the agent is not disposed while it
				// is still in use.
				UpdateRoutineAsync(parameters, agent).GetAwaiter().GetResult();
			}

			logger.Info("Stop Bat1 update application");
		}

		private static async Task UpdateRoutineAsync(StartupParameters parameters, Agent agent) {
			// Forcing skips the ETag cleanup, the self-update check and the GUI-running check.
			if (parameters.ForceUpdate) {
				logger.Debug("Force update");
				RunUpdate(agent);
				return;
			}

			await RemovePreviousAutoUpdate(parameters.ETag).ConfigureAwait(false);

			// A true result means a newer updater exists; it is started with parametersForRestart
			// and this process stops without checking for application updates.
			if (autoUpdate.Update(out var eTag, out var parametersForRestart, Path.Combine(Installer.OnlineStore, "Syvilin.Bat1.Update.Setup.exe"))) {
				logger.Info("Start new process with updated version of auto-update application.");
				Process.Start(autoUpdate.UpdateFile(eTag), parametersForRestart);
				return;
			}

			logger.Debug("Check if update exist");
			await agent.CheckUpdate().ConfigureAwait(false);
			bool updateIsAvailable = agent.UpdateIsReady;
			logger.Debug($"Is update ready: {updateIsAvailable}");
			// A null result from GetSingleProcess is taken to mean the GUI is not running, so a
			// silent install happens only when the update is ready and no GUI instance is found.
			bool guiIsNotRunning = ProcessUtility.GetSingleProcess(GuiProcessName) == null;
			logger.Debug($"GUI is NOT running: {guiIsNotRunning}");
			if (updateIsAvailable && guiIsNotRunning) {
				logger.Debug("Run silent update");
				RunUpdate(agent);
			}
		}

		private static void RunUpdate(Agent agent) {
			// Any exception is logged and swallowed, so Main still reaches its stop log;
			// ClearUpdateCache runs only when RunUpdate returned without throwing.
			try {
				InstallApplicationProperties properties = ProcessUtility.GetInstallApplicationProperties(ApplicationName);
				UpdateProcess updateProcess = new UpdateProcess(new UpdateRegistry(Path.Combine("Software", "Syvilin", "Syvilin.Bat1.Update.exe")), properties, GuiProcessName);
				logger.Debug($"Run update file: '{agent.Settings.UpdateFullName}'");
				updateProcess.RunUpdate(agent.Settings.UpdateFullName);
				agent.ClearUpdateCache();
				logger.Debug("Bat1 update finished");
			}
			catch (Exception e) {
				logger.Error(e, "Update failed!");
			}
		}

		private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e) {
			logger.Error((Exception)e.ExceptionObject, "Bat1 update application");
		}

		private static void InitLogger() {
			SyvilinLoggerConfiguration config = new SyvilinLoggerConfiguration(commonDataFolder,
				"https://SENTRY_PUBLIC_KEY@sentry.io/SENTRY_PROJECT_ID",
				"Syvilin.Bat1.Update",
				new System.Version(Version.SwVersion.Major, Version.SwVersion.Minor, Version.SwVersion.SubMinor, Version.SwVersion.Build));

			LogManager.Configuration = config.InitConfiguration();
			config.SetDebugMode(true);
		}

		private static StartupParameters ParseParameters(string[] args) {
			StartupParameters parameters = new StartupParameters();
			try {
				bool hasArgument = false;
				// The "<>" handler receives each argument that is not an option; only the first
				// non-null one is kept, so "abc def" yields ETag "abc".
				OptionSet opt = new OptionSet {
					{
						"f|force",
						v => {
							parameters.ForceUpdate = true;
						}
					},
					{
						"<>",
						v => {
							if (v != null && !hasArgument) {
								hasArgument = true;
								parameters.ETag = v;
							}
						}
					}
				};
				opt.Parse(args);
				logger.Debug($"Parameters: force update: '{parameters.ForceUpdate}'; ETAG: '{parameters.ETag}'");
				return parameters;
			}
			catch (OptionException e) {
				logger.Debug(e, "Error during parsing ETag from arguments");
				return parameters;
			}
		}

		private static async Task RemovePreviousAutoUpdate(string eTag) {
			if (string.IsNullOrEmpty(eTag)) {
				return;
			}

			string updateFolder = autoUpdate.UpdateFolder(eTag);
			if (Directory.Exists(updateFolder)) {
				// The two-second wait happens only when the folder exists, before the recursive
				// delete of it and its contents.
				await Task.Delay(2000).ConfigureAwait(false);
				logger.Info($"Remove previous version of auto-update application with ETAG: '{eTag}'.");
				Directory.Delete(updateFolder, true);
			}
		}

		private class StartupParameters {
			public string ETag { get; set; }
			public bool ForceUpdate { get; set; }
		}
	}
}
