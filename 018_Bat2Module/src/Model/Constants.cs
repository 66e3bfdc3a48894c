/*
 * Shared indexes and layout values. Gender slots 0 and 1 index per-gender arrays such as the
 * margins, and ArchiveBase equals ConfigBase plus ConfigSize, 4096, so the archive begins right
 * after the config area.
 */
namespace Bat2.Module.Model
{
    public static class Constants
    {
        public const int GenderCount = 2;
        public const int FemaleIndex = 0;
        public const int MaleIndex = 1;

        public const byte ArchiveEmpty = 0xFE;
        public const byte ArchiveFull = 0xFF;
        public const byte EmptyValue = 0xFF;
        
        public const int ConfigBase = 0x00000;
        public const int ConfigSize = 0x01000;

        public const int ArchiveBase = 4 * 1024;
    }
}
