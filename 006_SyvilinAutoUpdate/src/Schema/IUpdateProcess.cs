namespace Syvilin.AutoUpdate.Schema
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
