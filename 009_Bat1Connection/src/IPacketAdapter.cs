/*
 * Defines a disposable device transport that exchanges short command packets and raw data buffers.
 */
namespace Bat1.Connection
{
    public interface IPacketAdapter : System.IDisposable
    {
        string Device { get; }

        int MaxReadDataSize { get; }

        int MaxWriteDataSize { get; }

        bool Connect();

        void Disconnect();

        bool GetIsOpen();

        /// <summary>
        /// The nullable out parameters let an implementation leave command or short data unset.
        /// </summary>
        CommunicationState Receive(out int? command, out uint? shortData, out byte[] data);

        bool Send(int command, uint data);

        bool SendData(System.ReadOnlySpan<byte> data);
    }
}
