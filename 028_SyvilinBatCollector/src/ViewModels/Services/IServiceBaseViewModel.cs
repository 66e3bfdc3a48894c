/*
 * A service's name, with a settable flag telling whether it is running.
 */
namespace Syvilin.Bat.Collector.ViewModels.Services
{
    public interface IServiceBaseViewModel
    {
        string ServiceName { get; }

        bool IsRunning { get; set; }
    }
}
