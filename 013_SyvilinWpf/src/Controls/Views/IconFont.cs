/*
 * A control with one StockIcon dependency property, Kind, and a default style looked up under the
 * IconFont type key.
 */
using Syvilin.Wpf.Resources.StockIcons;
using System.Windows;
using System.Windows.Controls;

namespace Syvilin.Wpf.Controls.Views
{
    public class IconFont : Control
    {
        public static readonly DependencyProperty KindProperty;

        static IconFont()
        {
            // A Kind that is never set reads back as CheckMark, not as the enum's first member,
            // Add.
            KindProperty = DependencyProperty.Register(nameof(Kind), typeof(StockIcon),
                                                       typeof(IconFont),
                                                       new PropertyMetadata(StockIcon.CheckMark));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(IconFont),
                                                     new FrameworkPropertyMetadata(typeof(IconFont)));
        }

        public StockIcon Kind
        {
            get => (StockIcon) GetValue(KindProperty);
            set => SetValue(KindProperty, value);
        }
    }
}
