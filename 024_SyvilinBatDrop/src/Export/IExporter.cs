using Syvilin.Bat.Drop.ViewModels.Home;

namespace Syvilin.Bat.Drop.Export;

/// <summary>
/// Writes the statistics of one scale to a file; true when the file was written.
/// </summary>
public interface IExporter
{
    bool Export(string fileName, Bat2DeviceViewModel device);
}
