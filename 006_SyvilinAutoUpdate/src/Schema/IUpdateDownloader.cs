using System;

namespace Syvilin.AutoUpdate.Schema
{
    public interface IUpdateDownloader : IDisposable
    {
        string Download(string address, string filePath, string etag, int timeout);

        void Extract(string filePath, string updateFolder);
    }
}
