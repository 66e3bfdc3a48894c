/*
 * Prepares the library's themes and font resources for the running application, so InitResources
 * needs Application.Current to exist. It registers the light and dark themes with ThemeManager and
 * selects the light one through BrushResolver. Then, for each of three font keys, it puts the
 * alternative resource in place when the font there does not name Segoe UI.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Syvilin.Wpf.Resources.Dictionaries;

using Syvilin.Wpf.StockIcons;
using ControlzEx.Theming;
using System;

namespace Syvilin.Wpf
{
    public static class Setup
    {
        public const string DefaultTheme = "Light.Syvilin";
        public const string DarkTheme = "Dark.Syvilin";
        private const string expectedFontName = "Segoe UI";
        public static void InitResources()
        {
            InitTheme();
            CheckFonts();
        }

        private static void InitTheme()
        {
            var libraryThemes = new List<LibraryTheme>
            {
                new LibraryTheme(
                    new Uri("pack://application:,,,/Syvilin.Wpf;component/Themes/Light.Syvilin.xaml"), null),
                new LibraryTheme(
                    new Uri("pack://application:,,,/Syvilin.Wpf;component/Themes/Dark.Syvilin.xaml"), null)
            };
            foreach (var theme in libraryThemes)
            {
                // A null result stops setup with an exception naming the theme's source.
                var result = ThemeManager.Current.AddLibraryTheme(theme);
                if (result is null)
                    throw new InvalidOperationException($"Cannot add theme: {theme.Resources.Source}");
            }
            // Both themes are registered first, so this name is known when the change is applied.
            Resources.Dictionaries.BrushResolver.SelectedSource = DefaultTheme;
        }

        private static void CheckFonts()
        {
            CheckFont("FontRegular", "AlternativeFontRegular");
            CheckFont("FontSemibold", "AlternativeFontBold");
            CheckFont("FontLight", "AlternativeFontLight");
        }

        private static void CheckFont(string fontResourceKey, string alternativeFontresourceKey)
        {
            var isFontFound = FontFound(fontResourceKey);
            if (!isFontFound)
                Application.Current.Resources[fontResourceKey] = Application.Current.Resources[alternativeFontresourceKey];
        }

        private static bool FontFound(string resourceKey)
        {
            // A missing key or a value that is not a FontFamily counts as not found. Otherwise the
            // first family name must contain Segoe UI, case ignored.
            if (Application.Current.Resources[resourceKey] is not FontFamily fontFamily) return false;
            var result = fontFamily.FamilyNames.Any()
                            && fontFamily.FamilyNames.Values.ElementAt(0).Contains(expectedFontName, StringComparison.OrdinalIgnoreCase);
            if (result) return true;
            return false;
        }
    }
}
