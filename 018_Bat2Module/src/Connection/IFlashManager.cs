/*
 * Describes access to a module's flash: presence and version checks, reading the config section,
 * statistics or the whole flash, and writing a config section either directly or from a builder.
 * Long reads take an optional cancellation token and report through ProgressChanged. The manager
 * is disposable.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Bat2.Module.Builders;
using Bat2.Module.Model;

namespace Bat2.Module.Connection
{
    public interface IFlashManager : IDisposable
    {
        byte[] GetRawData();

        int ReadOffset { get; }

        int ReadProgress { get; }

        event ProgressChangedEventHandler ProgressChanged;

        bool IsModulePresent();

        Version ReadVersion();

        ConfigSection ReadConfigSection();

        IEnumerable<Archive> ReadStatistics(CancellationToken cancelToken = default);

        Flash ReadFlash(CancellationToken cancelToken = default);

        byte[] ReadFlashRawData(CancellationToken cancelToken = default);

        bool WriteConfigSection(ConfigSection configSection);

        bool WriteConfigSection(IBuilder<ConfigSection> builder);

        void Close();
    }
}
