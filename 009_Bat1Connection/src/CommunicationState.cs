/*
 * Outcomes of a communication attempt; Success, NotConnected and InvalidPacket are aliases sharing
 * the values of Ok, NotConnect and IncorrectData.
 */
namespace Bat1.Connection
{
    public enum CommunicationState
    {
        Ok,
        NotConnect,
        IncorrectData,
        Error,
        Timeout,
        Success = Ok,
        NotConnected = NotConnect,
        InvalidPacket = IncorrectData
    }
}
