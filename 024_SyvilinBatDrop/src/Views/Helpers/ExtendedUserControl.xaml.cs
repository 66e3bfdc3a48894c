/*
 * Base user control that adds a bindable IsNotReadOnly flag, stored as a WPF dependency property
 * that defaults to false, so derived views can bind whether they are editable.
 */
using System.Windows;
using System.Windows.Controls;

namespace Syvilin.Bat.Drop.Views.Helpers;

public class ExtendedUserControl : UserControl
{
    #region [DependencyProperty]

    public static readonly DependencyProperty IsNotReadOnlyProperty = DependencyProperty.Register(
        nameof(IsNotReadOnly), typeof(bool), typeof(ExtendedUserControl),
        new PropertyMetadata(false));

    #endregion

    public bool IsNotReadOnly
    {
        get => (bool)GetValue(IsNotReadOnlyProperty);
        set => SetValue(IsNotReadOnlyProperty, value);
    }
}
