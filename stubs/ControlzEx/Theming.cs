// Stand-in for ControlzEx's theme manager (not served here), with only what 013's Setup and
// BrushResolver use: library themes are registered by name (their file name, e.g.
// "Light.Syvilin" for .../Light.Syvilin.xaml) and ChangeTheme swaps the applied theme's
// resource dictionary in the application's merged dictionaries.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace ControlzEx.Theming
{
    /// <summary>
    /// A theme's resource dictionary, loaded from its address.
    /// </summary>
    public class LibraryTheme
    {
        /// <param name="libraryThemeProvider">Not used: themes come only from their address.</param>
        public LibraryTheme(Uri resourceAddress, object libraryThemeProvider)
        {
            if (resourceAddress == null) throw new ArgumentNullException(nameof(resourceAddress));
            Name = Path.GetFileNameWithoutExtension(resourceAddress.OriginalString);
            Resources = new ResourceDictionary { Source = resourceAddress };
        }

        public string Name { get; }

        public ResourceDictionary Resources { get; }
    }

    public class Theme
    {
        internal Theme(LibraryTheme libraryTheme)
        {
            Name = libraryTheme.Name;
            Resources = libraryTheme.Resources;
        }

        public string Name { get; }

        public ResourceDictionary Resources { get; }
    }

    public class ThemeManager
    {
        private readonly List<Theme> themes = new List<Theme>();
        private Theme applied;

        public static ThemeManager Current { get; } = new ThemeManager();

        /// <summary>
        /// Registers the theme; a theme of the same name already registered is kept and returned.
        /// </summary>
        public Theme AddLibraryTheme(LibraryTheme libraryTheme)
        {
            if (libraryTheme == null) throw new ArgumentNullException(nameof(libraryTheme));
            var theme = FindTheme(libraryTheme.Name);
            if (theme != null) return theme;
            theme = new Theme(libraryTheme);
            themes.Add(theme);
            return theme;
        }

        /// <summary>
        /// Applies the registered theme of that name to the application; null when there is none.
        /// </summary>
        public Theme ChangeTheme(Application application, string themeName)
        {
            if (application == null) throw new ArgumentNullException(nameof(application));
            var theme = FindTheme(themeName);
            if (theme == null) return null;
            var merged = application.Resources.MergedDictionaries;
            if (applied != null) merged.Remove(applied.Resources);
            merged.Add(theme.Resources);
            applied = theme;
            return theme;
        }

        private Theme FindTheme(string name) =>
            themes.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
    }
}
