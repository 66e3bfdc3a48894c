/*
 * Groups display mode and contrast with a nested backlight mode, intensity and duration into one
 * value-type setting.
 */
using Bat1.Config;

namespace Syvilin.Bat1.Library
{
    public struct BacklightConfig
    {
        public BacklightMode Mode;
        public int Intensity;
        public int Duration;
    }

    public struct DisplayConfig
    {
        public DisplayMode Mode;
        public int Contrast;
        public BacklightConfig Backlight;
    }
}
