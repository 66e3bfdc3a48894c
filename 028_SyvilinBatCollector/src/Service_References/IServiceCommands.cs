/*
 * Connect and Disconnect each take an address and return a boolean result.
 */
namespace Syvilin.Bat.Collector.Service_References
{
    public interface IServiceCommands
    {
        bool Connect(string address);

        bool Disconnect(string address);
    }
}
