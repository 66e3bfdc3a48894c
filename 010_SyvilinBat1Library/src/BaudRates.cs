/*
 * Holds the serial line speeds a user can pick from, with 9600 as the default entry.
 */
using Syvilin.Bat1.Models;

namespace Syvilin.Bat1.Library
{
    public static class BaudRates
    {
        public static readonly int[] Speeds = { 2400, 4800, 9600, 19200, 38400 };
        public const int DefaultBaudRate      = 9600;

    }
}
