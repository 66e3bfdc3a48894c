/*
 * A Button subclass whose only change is to take its default style from the Card type key instead
 * of the Button key.
 */
using System.Windows;
using System.Windows.Controls;

namespace Syvilin.Wpf.Controls.Views.Card
{
    public class Card : Button
    {
        static Card()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Card),
                                                     new FrameworkPropertyMetadata(typeof(Card)));
        }
    }
}
