/*
 * Registers seven attached dependency properties that let styles and templates read extra visual
 * settings from any DependencyObject: a focus margin, hover, pressed and hover-selection brushes,
 * a corner radius, and watermark opacity and brush. Each property is paired with a static Get/Set
 * method that checks the target for null before reading or writing the element's property store.
 * The four brush properties default to black and are registered with Inherits, so a value set on a
 * container reaches its descendants unless they set their own. The margin, radius and opacity
 * properties do not inherit. The class keeps no state of its own; all values live on the elements.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Syvilin.Wpf.Controls.Helper
{
    /// <summary>
    /// The Get/Set method names must match the names passed to RegisterAttached (FocusMargin,
    /// CornerRadius and so on), or XAML cannot resolve the attached property; renaming one side
    /// without the other breaks markup that uses it.
    /// </summary>
    public static class SyvilinControlsHelper
    {
        #region DependencyProperty

        /// <summary>
        /// Focus margin掲载值
        /// </summary>
        public static readonly DependencyProperty FocusMarginProperty = DependencyProperty.RegisterAttached(
            "FocusMargin", typeof(Thickness), typeof(SyvilinControlsHelper), new FrameworkPropertyMetadata(new Thickness(0, 0, 0, 0)));

        /// <summary>
        /// 当前环境悬浮时附加颜色
        /// </summary>
        public static readonly DependencyProperty MouseOverBackgroundBrushProperty =
            DependencyProperty.RegisterAttached("MouseOverBackgroundBrush", typeof(Brush), typeof(SyvilinControlsHelper), new FrameworkPropertyMetadata(Brushes.Black, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// 当前按钮按压时附加背景颜色
        /// </summary>
        public static readonly DependencyProperty PressedBackgroundBrushProperty =
            DependencyProperty.RegisterAttached("PressedBackgroundBrush", typeof(Brush), typeof(SyvilinControlsHelper), new FrameworkPropertyMetadata(Brushes.Black, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// 当前环境悬浮时附加颜色
        /// </summary>
        public static readonly DependencyProperty MouseOverSelectionBrushProperty =
            DependencyProperty.RegisterAttached("MouseOverSelectionBrush", typeof(Brush), typeof(SyvilinControlsHelper), new FrameworkPropertyMetadata(Brushes.Black, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// 圆角
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.RegisterAttached(
            "CornerRadius", typeof(CornerRadius), typeof(SyvilinControlsHelper), new FrameworkPropertyMetadata(new CornerRadius(5, 5, 5, 5)));

        /// <summary>
        /// 水印透明度
        /// </summary>
        public static readonly DependencyProperty WatermarkOpacityProperty =
            DependencyProperty.RegisterAttached("WatermarkOpacity", typeof(double), typeof(SyvilinControlsHelper), new FrameworkPropertyMetadata(1d));

        /// <summary>
        /// 水印字体色
        /// </summary>
        public static readonly DependencyProperty WatermarkForegroundBrushProperty =
            DependencyProperty.RegisterAttached("WatermarkForegroundBrush", typeof(Brush), typeof(SyvilinControlsHelper), new FrameworkPropertyMetadata(Brushes.Black, FrameworkPropertyMetadataOptions.Inherits));

        #endregion

        #region Getter & Setter
        /// <summary>
        /// AttachedPropertyBrowsableForType only controls where designers list the property; the
        /// value can still be set on any DependencyObject.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(ContentControl))]
        public static Thickness GetFocusMargin(DependencyObject obj)
        {
            // Without a target the default of zero on all four sides cannot be read, so null is
            // rejected rather than returning that default.
            if (obj != null)
            {
                // Thickness is a value type and the property is registered with that type, so the
                // unboxing cast always has a value to unbox.
                return (Thickness)obj.GetValue(FocusMarginProperty);
            }
            throw new ArgumentNullException("obj");
        }

        /// <summary>
        /// Sets a local value, which takes precedence over the registered default of a zero
        /// Thickness.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(ContentControl))]
        public static void SetFocusMargin(DependencyObject obj, Thickness value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            obj.SetValue(FocusMarginProperty, value);
        }

        /// <summary>
        /// Because the property inherits, reading it on a nested element returns the nearest
        /// ancestor's value when the element has none of its own, and black only when no ancestor
        /// set it.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(TextBox))]
        [AttachedPropertyBrowsableForType(typeof(Button))]
        [AttachedPropertyBrowsableForType(typeof(Control))]
        public static Brush GetMouseOverBackgroundBrush(DependencyObject obj)
        {
            if (obj != null)
            {
                return (Brush)obj.GetValue(MouseOverBackgroundBrushProperty);
            }
            throw new ArgumentNullException("obj");
        }

        /// <summary>
        /// The property type is Brush, so a null value is accepted and stored as this element's
        /// local value, and that value is what descendants inherit.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(TextBox))]
        [AttachedPropertyBrowsableForType(typeof(Button))]
        [AttachedPropertyBrowsableForType(typeof(Control))]
        public static void SetMouseOverBackgroundBrush(DependencyObject obj, Brush value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            obj.SetValue(MouseOverBackgroundBrushProperty, value);
        }

        /// <summary>
        /// Reads the pressed-state brush; it inherits like the hover brush, so one setting on a
        /// panel covers every button inside it.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(Button))]
        [AttachedPropertyBrowsableForType(typeof(Control))]
        public static Brush GetPressedBackgroundBrush(DependencyObject obj)
        {
            if (obj != null)
            {
                return (Brush)obj.GetValue(PressedBackgroundBrushProperty);
            }
            throw new ArgumentNullException("obj");
        }

        /// <summary>
        /// A value set here overrides any inherited pressed brush for this element and its
        /// descendants.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(Button))]
        [AttachedPropertyBrowsableForType(typeof(Control))]
        public static void SetPressedBackgroundBrush(DependencyObject obj, Brush value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            obj.SetValue(PressedBackgroundBrushProperty, value);
        }

        /// <summary>
        /// Read on any Control; it falls back to an ancestor's value and then to the black default.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(Control))]
        public static Brush GetMouseOverSelectionBrush(DependencyObject obj)
        {
            if (obj != null)
            {
                return (Brush)obj.GetValue(MouseOverSelectionBrushProperty);
            }
            throw new ArgumentNullException("obj");
        }

        /// <summary>
        /// Null is a valid stored value for this Brush-typed property.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(Control))]
        public static void SetMouseOverSelectionBrush(DependencyObject obj, Brush value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            obj.SetValue(MouseOverSelectionBrushProperty, value);
        }

        /// <summary>
        /// The default is a radius of 5 on all four corners; the property does not inherit, so each
        /// element reads either its own value or that default.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(ContentControl))]
        public static CornerRadius GetCornerRadius(DependencyObject obj)
        {
            if (obj != null)
            {
                // CornerRadius is a value type, so the cast never meets null.
                return (CornerRadius)obj.GetValue(CornerRadiusProperty);
            }
            throw new ArgumentNullException("obj");
        }

        [AttachedPropertyBrowsableForType(typeof(ContentControl))]
        public static void SetCornerRadius(DependencyObject obj, CornerRadius value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            obj.SetValue(CornerRadiusProperty, value);
        }

        /// <summary>
        /// The default is 1, which is fully opaque; the metadata has no validation or coercion, so
        /// values outside 0 to 1 are stored as given.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(TextBox))]
        [AttachedPropertyBrowsableForType(typeof(Button))]
        [AttachedPropertyBrowsableForType(typeof(Control))]
        public static double GetWatermarkOpacity(DependencyObject obj)
        {
            if (obj != null)
            {
                return (double)obj.GetValue(WatermarkOpacityProperty);
            }
            throw new ArgumentNullException("obj");
        }

        /// <summary>
        /// Setting the value on a parent does not change its children, because this property is
        /// registered without Inherits.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(TextBox))]
        [AttachedPropertyBrowsableForType(typeof(Button))]
        [AttachedPropertyBrowsableForType(typeof(Control))]
        public static void SetWatermarkOpacity(DependencyObject obj, double value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            obj.SetValue(WatermarkOpacityProperty, value);
        }

        /// <summary>
        /// Inherits like the other brush properties, so a window-level value reaches every
        /// watermarked control that does not set its own.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(TextBox))]
        [AttachedPropertyBrowsableForType(typeof(Button))]
        [AttachedPropertyBrowsableForType(typeof(Control))]
        public static Brush GetWatermarkForegroundBrush(DependencyObject obj)
        {
            if (obj != null)
            {
                return (Brush)obj.GetValue(WatermarkForegroundBrushProperty);
            }
            throw new ArgumentNullException("obj");
        }

        /// <summary>
        /// As with the other setters, the null check runs before SetValue, so a null target raises
        /// ArgumentNullException and the property store is not touched.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(TextBox))]
        [AttachedPropertyBrowsableForType(typeof(Button))]
        [AttachedPropertyBrowsableForType(typeof(Control))]
        public static void SetWatermarkForegroundBrush(DependencyObject obj, Brush value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            obj.SetValue(WatermarkForegroundBrushProperty, value);
        }
        #endregion
    }
}
