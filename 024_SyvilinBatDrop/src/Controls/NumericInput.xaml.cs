using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Syvilin.Bat.Drop.Controls;

/// <summary>
/// Every property is registered with BindsTwoWayByDefault, so a binding that omits Mode writes
/// changes back to its source, even for the label, unit and limits. Defaults: Minimum 0, Maximum
/// 100, Step 1, width 140.
/// </summary>
public class NumericInput : ContentControl
{
    #region dependency properties

    /// <summary>
    ///     The label property
    /// </summary>
    public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(nameof(Label), typeof(string), typeof(NumericInput), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    /// <summary>
    ///     The unit string property
    /// </summary>
    public static readonly DependencyProperty UnitStringProperty = DependencyProperty.Register(nameof(UnitString), typeof(string), typeof(NumericInput), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    /// <summary>
    ///     The actual value property
    /// </summary>
    public static readonly DependencyProperty ActualValueProperty = DependencyProperty.Register(nameof(ActualValue), typeof(double), typeof(NumericInput), new FrameworkPropertyMetadata(default(double), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    /// <summary>
    ///     The minimum property
    /// </summary>
    public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(nameof(Minimum), typeof(double), typeof(NumericInput), new FrameworkPropertyMetadata(default(double), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    /// <summary>
    ///     The maximum property
    /// </summary>
    public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(nameof(Maximum), typeof(double), typeof(NumericInput), new FrameworkPropertyMetadata(100d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    /// <summary>
    ///     The step property
    /// </summary>
    public static readonly DependencyProperty StepProperty = DependencyProperty.Register(nameof(Step), typeof(double), typeof(NumericInput), new FrameworkPropertyMetadata(1d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    /// <summary>
    ///     The control numeric width property
    /// </summary>
    public static readonly DependencyProperty ControlNumericWidthProperty = DependencyProperty.Register(nameof(ControlNumericWidth), typeof(double), typeof(NumericInput), new FrameworkPropertyMetadata(140d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    /// <summary>
    ///     The string format property
    /// </summary>
    public static readonly DependencyProperty StringFormatProperty = DependencyProperty.Register(nameof(StringFormat), typeof(string), typeof(NumericInput), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    #endregion

    #region properties

    /// <summary>
    ///     Gets or sets the label.
    /// </summary>
    [Bindable(true)]
    public string Label
    {
        // The default is an empty string, but null can still be set or bound, so callers should
        // allow for a null label.
        get => (string)GetValue(LabelProperty);
        set => SetValue(LabelProperty, value);
    }


    /// <summary>
    ///     Gets or sets the unit string.
    /// </summary>
    [Bindable(true)]
    public string UnitString
    {
        get => (string)GetValue(UnitStringProperty);
        set => SetValue(UnitStringProperty, value);
    }

    /// <summary>
    ///     Gets or sets the actual value.
    /// </summary>
    [Bindable(true)]
    public double ActualValue
    {
        // No coerce callback is registered, so the value is stored as given and is not clamped to
        // Minimum or Maximum in this class.
        get => (double)GetValue(ActualValueProperty);
        // Bindings, styles and animations call SetValue directly and skip this setter, so logic
        // added here would not run for bound updates. Property metadata callbacks would run for
        // those updates.
        set => SetValue(ActualValueProperty, value);
    }

    /// <summary>
    ///     Gets or sets the minimum.
    /// </summary>
    [Bindable(true)]
    public double Minimum
    {
        // Nothing here keeps Minimum at or below Maximum, so a binding can set them in either
        // order.
        get => (double)GetValue(MinimumProperty);
        set => SetValue(MinimumProperty, value);
    }

    /// <summary>
    ///     Gets or sets the maximum.
    /// </summary>
    [Bindable(true)]
    public double Maximum
    {
        get => (double)GetValue(MaximumProperty);
        set => SetValue(MaximumProperty, value);
    }

    /// <summary>
    ///     Gets or sets the step.
    /// </summary>
    [Bindable(true)]
    public double Step
    {
        get => (double)GetValue(StepProperty);
        set => SetValue(StepProperty, value);
    }

    /// <summary>
    ///     Gets or sets the numeric control width.
    /// </summary>
    [Bindable(true)]
    public double ControlNumericWidth
    {
        get => (double)GetValue(ControlNumericWidthProperty);
        set => SetValue(ControlNumericWidthProperty, value);
    }

    /// <summary>
    ///     Gets or sets the string format.
    /// </summary>
    [Bindable(true)]
    public string StringFormat
    {
        get => (string)GetValue(StringFormatProperty);
        set => SetValue(StringFormatProperty, value);
    }

    #endregion
}
