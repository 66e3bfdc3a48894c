/*
 * Declares the parameterless start and stop operations that UpdateService implements.
 */
namespace Syvilin.Bat.Collector.Update.Update
{
    public interface IUpdateService
    {
        void Start();
        void Stop();
    }
}
