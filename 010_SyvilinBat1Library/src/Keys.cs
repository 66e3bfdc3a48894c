/*
 * Maps keypad keys to fixed byte codes, with zero meaning no key.
 */
namespace Syvilin.Bat1.Library
{
    public enum Keys
    {
        K_NULL = 0x00,
        K_ENTER = 0x01,
        K_LEFT = 0x02,
        K_ESC = 0x03,
        K_UP = 0x04,
        K_RIGHT = 0x05,
        K_DOWN = 0x06
    }
}
