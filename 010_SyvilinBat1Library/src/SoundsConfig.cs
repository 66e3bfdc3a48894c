/*
 * Holds beep tones for the default, light, ok, heavy and keyboard events, a special-sound flag,
 * and the keyboard and saving volumes.
 */
namespace Syvilin.Bat1.Library
{
    using global::Bat1.Config;

    public struct SoundsConfig
    {
        public BeepTone ToneDefault;
        public BeepTone ToneLight;
        public BeepTone ToneOk;
        public BeepTone ToneHeavy;
        public BeepTone ToneKeyboard;
        public bool EnableSpecial;
        public int VolumeKeyboard;
        public int VolumeSaving;
    }
}
