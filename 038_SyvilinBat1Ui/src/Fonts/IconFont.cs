using System;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Linq;

namespace Syvilin.Bat1.Ui.Fonts
{
    /// <summary>
    /// The FontAwesome icon font, loaded from the font file in Fonts beside the program or else
    /// taken from the installed fonts (e.g. Debian package fonts-font-awesome). Without either a
    /// plain system font is used and the icons are drawn as ordinary characters.
    /// </summary>
    public class IconFont
    {
        private const string FontFileName = "fontawesome-webfont.ttf";
        private const string FontFamilyName = "FontAwesome";

        private static readonly Lazy<FontFamily> Family = new Lazy<FontFamily>(LoadFamily);

        /// <summary>
        /// True when the FontAwesome font was found, so the Fa strings are its icons.
        /// </summary>
        public static bool IsAvailable => Family.Value != null;

        /// <summary>
        /// The icon font at the size given to Reload, 10 pt until then.
        /// </summary>
        public Font FontAwesome { get; private set; }

        public IconFont()
        {
            Reload(10f);
        }

        public void Reload(float size)
        {
            FontAwesome = IsAvailable ? new Font(Family.Value, size) : new Font(SystemFonts.DefaultFont.FontFamily, size);
        }

        private static FontFamily LoadFamily()
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Fonts", FontFileName);
            if (File.Exists(file))
            {
                try
                {
                    var collection = new PrivateFontCollection();
                    collection.AddFontFile(file);
                    if (collection.Families.Length > 0)
                    {
                        return collection.Families[0];
                    }
                }
                catch (Exception)
                {
                    // An unreadable file is passed over like a missing one.
                }
            }

            using (var installed = new InstalledFontCollection())
            {
                return installed.Families.Any(family => family.Name == FontFamilyName) ? new FontFamily(FontFamilyName) : null;
            }
        }

        /// <summary>
        /// Texts of the icons, with plain characters in their place when the font is missing.
        /// </summary>
        public static class Fa
        {
            public static string Edit => IsAvailable ? "\uf044" : "\u270E";
            public static string Trash => IsAvailable ? "\uf1f8" : "\u2715";
            public static string Help => IsAvailable ? "\uf059" : "?";
        }
    }
}
