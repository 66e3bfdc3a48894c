/*
 * Keeps the theme name chosen, switches the running application to that theme through the
 * ControlzEx ThemeManager, and looks up brushes in that theme's resources. GetBrushFromResources
 * finds nothing until SelectedSource has been set.
 */
using System;
using System.Windows;
using ControlzEx.Theming;
using System.Windows.Media;

namespace Syvilin.Wpf.Resources.Dictionaries
{
    public static class BrushResolver
    {
        private static string selectedSource;
        private static ResourceDictionary Resources;

        public static string SelectedSource
        {
            get => selectedSource;
            set
            {
                // Assigned before SetResource runs, because SetResource reads SelectedSource
                // rather than its parameter.
                selectedSource = value;
                SetResource(value);
            }
        }

        private static void SetResource(string resource)
        {
            var result = ThemeManager.Current.ChangeTheme(Application.Current, SelectedSource);
            if (result is null)
                throw new ArgumentException($"Cannot change theme on: {resource}");
            Resources = result.Resources;
        }

        public static object GetBrushFromResources(Brush brush)
        {
            try
            {
                // Keyed by the brush's string form; a null brush or unset Resources throws, and
                // that yields null.
                return Resources[brush.ToString()];
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
