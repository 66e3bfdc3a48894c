/*
 * Holds the printer paper width and the serial format and speed.
 */
namespace Syvilin.Bat1.Library
{
    using global::Bat1.Config;

    public struct PrintConfig
    {
        public int PaperWidth;
        public ComPortSettings CommunicationFormat;
        public int CommunicationSpeed;
    }
}
