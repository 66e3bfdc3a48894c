using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using HamburgerMenuIconItem = MahApps.Metro.Controls.HamburgerMenuIconItem;

namespace Syvilin.Wpf.Controls.Helper
{
    /// <summary>
    /// Contains all attached properties for the HamburgerMenuItem
    /// </summary>
    public static class NavigationItemHelper
    {
        /// <summary>
        /// Defines a new default selection indicator margin
        /// </summary>
        private static readonly Thickness DefaultMenuIndicatorMargin = new Thickness(0, 0, 0, 0);

        #region Default values

        /// <summary>
        /// Declared as double, not int: WPF throws at type initialisation when a default's type
        /// differs from the registered typeof(double), so a literal 28 must be stored as 28.0.
        /// These are compile-time constants, so the order of the static fields does not matter for
        /// them. It does matter for the readonly margin field above, which must stay declared
        /// before the property that reads it. This value becomes the MenuIconSize default for every
        /// element that neither sets the property nor gets it from a style. The metadata has no
        /// Inherits flag, so a value set on a NavigationView does not flow down to its items by
        /// property inheritance.
        /// </summary>
        private const double DefaultMenuIconSize = 28;
        /// <summary>
        /// Default for MenuButtonSize, in device-independent units (1/96 inch). With the 28 icon
        /// default this leaves 75 - 28 = 47 units of room around the icon, so raising the icon size
        /// past 75 makes it larger than the button. Like the icon size, this value is not
        /// inherited. It only takes effect where an element or template reads MenuButtonSize
        /// itself.
        /// </summary>
        private const double DefaultMenuButtonSize = 75;
        /// <summary>
        /// Default width of the selection indicator. It is registered for ListBoxItem rather than
        /// HamburgerMenuIconItem, so it is meant for the item container. With the zero default
        /// margin, the indicator sits flush against the item edge unless
        /// MenuSelectionIndicatorMargin is set.
        /// </summary>
        private const double DefaultMenuSelectionIndicatorWidth = 6;
        /// <summary>
        /// Default indicator height. At 46 it is shorter than the 75 button default by 75 - 46 = 29
        /// units, so it does not fill the full height of the item. If the button size is lowered
        /// below 46, this height should be lowered too, or the indicator becomes taller than the
        /// button.
        /// </summary>
        private const double DefaultMenuSelectionIndicatorHeight = 46;
        /// <summary>
        /// Default MenuItemFontSize, in device-independent units like the other sizes. It is not
        /// inherited, so it applies per item. The indicator brush below is the only property in
        /// this class that carries the Inherits flag.
        /// </summary>
        private const double DefaultMenuItemFontSize = 22;

        #endregion

        #region Size properties

        /// <summary>
        /// Defines the font icon size for a menu item
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(HamburgerMenuIconItem))]
        [AttachedPropertyBrowsableForType(typeof(Syvilin.Wpf.Controls.Views.Navigation.NavigationView))]
        public static double GetMenuIconSize(DependencyObject obj) => (double)(obj ?? throw new ArgumentNullException(nameof(obj))).GetValue(MenuIconSizeProperty);

        /// <summary>
        /// Defines the font icon size for a menu item
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(HamburgerMenuIconItem))]
        [AttachedPropertyBrowsableForType(typeof(Syvilin.Wpf.Controls.Views.Navigation.NavigationView))]
        public static void SetMenuIconSize(DependencyObject obj, double value)
            => (obj ?? throw new ArgumentNullException(nameof(obj))).SetValue(MenuIconSizeProperty, value);

        /// <summary>
        /// Defines the font icon size for a menu item
        /// </summary>
        public static readonly DependencyProperty MenuIconSizeProperty = DependencyProperty.RegisterAttached("MenuIconSize",
                                                                                                             typeof(double),
                                                                                                             typeof(NavigationItemHelper),
                                                                                                             new FrameworkPropertyMetadata(DefaultMenuIconSize));
        /// <summary>
        /// Gets or sets the button size for a menu item
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(HamburgerMenuIconItem))]
        [AttachedPropertyBrowsableForType(typeof(Syvilin.Wpf.Controls.Views.Navigation.NavigationView))]
        public static double GetMenuButtonSize(DependencyObject obj) => (double)(obj ?? throw new ArgumentNullException(nameof(obj))).GetValue(MenuButtonSizeProperty);

        /// <summary>
        /// Gets or sets the button size for a menu item
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(HamburgerMenuIconItem))]
        [AttachedPropertyBrowsableForType(typeof(Syvilin.Wpf.Controls.Views.Navigation.NavigationView))]
        public static void SetMenuButtonSize(DependencyObject obj, double value)
            => (obj ?? throw new ArgumentNullException(nameof(obj))).SetValue(MenuButtonSizeProperty, value);
        /// <summary>
        /// Gets or sets the button size for a menu item
        /// </summary>
        public static readonly DependencyProperty MenuButtonSizeProperty = DependencyProperty.RegisterAttached("MenuButtonSize",
                                                                                                                typeof(double),
                                                                                                                typeof(NavigationItemHelper),
                                                                                                                new FrameworkPropertyMetadata(DefaultMenuButtonSize));

        /// <summary>
        /// Gets or sets the selection indicator width for a menu item
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(ListBoxItem))]
        [AttachedPropertyBrowsableForType(typeof(Syvilin.Wpf.Controls.Views.Navigation.NavigationView))]
        public static double GetMenuSelectionIndicatorWidth(DependencyObject obj) => (double)(obj ?? throw new ArgumentNullException(nameof(obj))).GetValue(MenuSelectionIndicatorWidthProperty);

        /// <summary>
        /// Gets or sets the selection indicator width for a menu item
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(ListBoxItem))]
        [AttachedPropertyBrowsableForType(typeof(Syvilin.Wpf.Controls.Views.Navigation.NavigationView))]
        public static void SetMenuSelectionIndicatorWidth(DependencyObject obj, double value)
            => (obj ?? throw new ArgumentNullException(nameof(obj))).SetValue(MenuSelectionIndicatorWidthProperty, value);
        /// <summary>
        /// Gets or sets the selection indicator width for a menu item
        /// </summary>
        public static readonly DependencyProperty MenuSelectionIndicatorWidthProperty = DependencyProperty.RegisterAttached("MenuSelectionIndicatorWidth",
                                                                                                                            typeof(double),
                                                                                                                            typeof(NavigationItemHelper),
                                                                                                                            new FrameworkPropertyMetadata(DefaultMenuSelectionIndicatorWidth));

        /// <summary>
        /// Gets or sets the selection indicator height for a menu item
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(ListBoxItem))]
        [AttachedPropertyBrowsableForType(typeof(Syvilin.Wpf.Controls.Views.Navigation.NavigationView))]
        public static double GetMenuSelectionIndicatorHeight(DependencyObject obj) => (double)(obj ?? throw new ArgumentNullException(nameof(obj))).GetValue(MenuSelectionIndicatorHeightProperty);
        /// <summary>
        /// Gets or sets the selection indicator height for a menu item
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(ListBoxItem))]
        [AttachedPropertyBrowsableForType(typeof(Syvilin.Wpf.Controls.Views.Navigation.NavigationView))]
        public static void SetMenuSelectionIndicatorHeight(DependencyObject obj, double value) => (obj ?? throw new ArgumentNullException(nameof(obj))).SetValue(MenuSelectionIndicatorHeightProperty, value);

        /// <summary>
        /// Gets or sets the selection indicator height for a menu item
        /// </summary>
        public static readonly DependencyProperty MenuSelectionIndicatorHeightProperty = DependencyProperty.RegisterAttached("MenuSelectionIndicatorHeight",
                                                                                                                             typeof(double),
                                                                                                                             typeof(NavigationItemHelper),
                                                                                                                             new FrameworkPropertyMetadata(DefaultMenuSelectionIndicatorHeight));
        /// <summary>
        /// Gets or sets the selection indicator margin for a menu item
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(ListBoxItem))]
        [AttachedPropertyBrowsableForType(typeof(Syvilin.Wpf.Controls.Views.Navigation.NavigationView))]
        public static Thickness GetMenuSelectionIndicatorMargin(DependencyObject obj) => (Thickness)(obj ?? throw new ArgumentNullException(nameof(obj))).GetValue(MenuSelectionIndicatorMarginProperty);

        /// <summary>
        /// Gets or sets the selection indicator margin for a menu item
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(ListBoxItem))]
        [AttachedPropertyBrowsableForType(typeof(Syvilin.Wpf.Controls.Views.Navigation.NavigationView))]
        public static void SetMenuSelectionIndicatorMargin(DependencyObject obj, Thickness value) => (obj ?? throw new ArgumentNullException(nameof(obj))).SetValue(MenuSelectionIndicatorMarginProperty, value);

        /// <summary>
        /// Gets or sets the selection indicator margin for a menu item
        /// </summary>
        public static readonly DependencyProperty MenuSelectionIndicatorMarginProperty = DependencyProperty.RegisterAttached("MenuSelectionIndicatorMargin",
            typeof(Thickness),
            typeof(NavigationItemHelper),
            new FrameworkPropertyMetadata(DefaultMenuIndicatorMargin));

        #endregion
        #region Font properties

        /// <summary>
        /// Gets or sets the font size for a menu item
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(HamburgerMenuIconItem))]
        [AttachedPropertyBrowsableForType(typeof(Syvilin.Wpf.Controls.Views.Navigation.NavigationView))]
        public static double GetMenuItemFontSize(DependencyObject obj) => (double)(obj ?? throw new ArgumentNullException(nameof(obj))).GetValue(MenuItemFontSizeProperty);

        /// <summary>
        /// Gets or sets the font size for a menu item
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(HamburgerMenuIconItem))]
        [AttachedPropertyBrowsableForType(typeof(Syvilin.Wpf.Controls.Views.Navigation.NavigationView))]
        public static void SetMenuItemFontSize(DependencyObject obj, double value) => (obj ?? throw new ArgumentNullException(nameof(obj))).SetValue(MenuItemFontSizeProperty, value);

        /// <summary>
        /// Gets or sets the font size for a menu item
        /// </summary>
        public static readonly DependencyProperty MenuItemFontSizeProperty = DependencyProperty.RegisterAttached("MenuItemFontSize",
                                                                                                                 typeof(double),
                                                                                                                 typeof(NavigationItemHelper),
                                                                                                                 new FrameworkPropertyMetadata(DefaultMenuItemFontSize));

        /// <summary>
        /// Gets or sets the selection indicator brush for a menu item
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(HamburgerMenuIconItem))]
        [AttachedPropertyBrowsableForType(typeof(Syvilin.Wpf.Controls.Views.Navigation.NavigationView))]
        [AttachedPropertyBrowsableForType(typeof(ListBoxItem))]
        public static Brush GetMenuSelectionIndicatorBrush(DependencyObject obj) => (Brush)(obj ?? throw new ArgumentNullException(nameof(obj))).GetValue(MenuSelectionIndicatorBrushProperty);

        /// <summary>
        /// Gets or sets the selection indicator brush for a menu item
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(HamburgerMenuIconItem))]
        [AttachedPropertyBrowsableForType(typeof(Syvilin.Wpf.Controls.Views.Navigation.NavigationView))]
        [AttachedPropertyBrowsableForType(typeof(ListBoxItem))]
        public static void SetMenuSelectionIndicatorBrush(DependencyObject obj, Brush value) => (obj ?? throw new ArgumentNullException(nameof(obj))).SetValue(MenuSelectionIndicatorBrushProperty, value);

        /// <summary>
        /// Gets or sets the selection indicator brush for a menu item
        /// </summary>
        public static readonly DependencyProperty MenuSelectionIndicatorBrushProperty = DependencyProperty.RegisterAttached("MenuSelectionIndicatorBrush",
                                                                                                                            typeof(Brush),
                                                                                                                            typeof(NavigationItemHelper),
                                                                                                                            new FrameworkPropertyMetadata(Brushes.Black, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Gets or sets if the <see cref="ListBoxItem" /> should change the foreground depending the selection state.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(HamburgerMenuIconItem))]
        [AttachedPropertyBrowsableForType(typeof(Syvilin.Wpf.Controls.Views.Navigation.NavigationView))]
        [AttachedPropertyBrowsableForType(typeof(ListBoxItem))]
        public static bool GetChangeMenuItemForegroundOnSelection(DependencyObject obj) => (bool)(obj ?? throw new ArgumentNullException(nameof(obj))).GetValue(ChangeMenuItemForegroundOnSelectionProperty);

        /// <summary>
        /// Gets or sets if the <see cref="ListBoxItem" /> should change the foreground depending the selection state.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(HamburgerMenuIconItem))]
        [AttachedPropertyBrowsableForType(typeof(Syvilin.Wpf.Controls.Views.Navigation.NavigationView))]
        [AttachedPropertyBrowsableForType(typeof(ListBoxItem))]
        public static void SetChangeMenuItemForegroundOnSelection(DependencyObject obj, bool value) => (obj ?? throw new ArgumentNullException(nameof(obj))).SetValue(ChangeMenuItemForegroundOnSelectionProperty, value);

        /// <summary>
        /// Gets or sets if the <see cref="ListBoxItem" /> should change the foreground depending the selection state.
        /// </summary>
        public static readonly DependencyProperty ChangeMenuItemForegroundOnSelectionProperty = DependencyProperty.RegisterAttached("ChangeMenuItemForegroundOnSelection",
                                                                                                                                     typeof(bool),
                                                                                                                                     typeof(NavigationItemHelper),
                                                                                                                                     new FrameworkPropertyMetadata(true));

        #endregion
    }
}
