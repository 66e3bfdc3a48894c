using System.ComponentModel;
using System.Windows;

namespace Syvilin.Bat.Collector.Helpers
{
    /// <summary>
    /// Tells whether the code runs in a XAML designer.
    /// </summary>
    public static class DesignerHelper
    {
        public static bool IsInDesignMode() => DesignerProperties.GetIsInDesignMode(new DependencyObject());
    }
}
