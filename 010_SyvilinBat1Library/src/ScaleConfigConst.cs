/*
 * Collects upper limits for scale settings, including name and password lengths, volume,
 * backlight, contrast, paper width, power-off timeout and saving parameters.
 */
namespace Syvilin.Bat1.Library
{
    public class ScaleConfigConst
    {
        /// <summary>
        /// Matches the 15-character limit for category and fleshing score names in
        /// WeightSortingConfig.
        /// </summary>
        public const int SCALE_NAME_LENGTH              = 15;
        public const int PASSWORD_LENGTH                = 4;
        public const int VOLUME_MAX                     = 10;
        public const int BACKLIGHT_MAX                  = 20;
        public const int CONTRAST_MAX                   = 64;
        public const int BACKLIGHT_DURATION_MAX         = 300;
        public const int PAPER_WIDTH_MAX                = 99;
        public const int POWER_OFF_TIMEOUT_MAX          = 5940;
        public const int NUMBER_OF_BIRDS_MAX            = 99;
        public const int FILTER_MAX                     = 50;
        public const int STABILISATION_TIME_MAX         = 50;
    }
}
