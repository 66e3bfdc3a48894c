/*
 * Declares an application's name, version and auto-update state, version checks against an
 * application or MSI file, and running an update file.
 */
namespace Syvilin.Bat.Collector.Update
{
    public interface IUpdateProcess
    {
        string ApplicationName { get; }
        string ApplicationVersion { get; }
        bool AutoUpdateInProgress { get; }
        bool ApplicationIsLatestVersion(string newVersion);
        bool UpdateFileIsLatestVersion(string newVersion, string msiFile);
        void RunUpdate(string file);
    }
}
