using System;
using System.Windows;

namespace Syvilin.Wpf.Resources.StockIcons
{
    public static class IconResolver
    {
        /// <summary>
        /// Loaded once per process from the Syvilin.Wpf assembly; every StockIcon name must be a
        /// key in that dictionary.
        /// </summary>
        private static readonly ResourceDictionary RESOURCES
            = new ResourceDictionary {
                Source = new Uri(@"pack://application:,,,/Syvilin.Wpf;component/Resources/StockIcons/IcomoonConstants.xaml")
            };

        public static string GetTextFromIconFont(StockIcon flag)
        {
            // An icon missing from the dictionary gives a null lookup and throws here.
            return RESOURCES[flag.ToString()].ToString();
        }
    }
}
