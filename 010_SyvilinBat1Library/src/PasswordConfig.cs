/*
 * Pairs an enable flag with a password stored as raw bytes.
 */
namespace Syvilin.Bat1.Library
{
    public class PasswordConfig
    {
        public bool Enable { get; set; }
        public byte[] Password { get; set; }
    }

}
