// Stand-in for MahApps.Metro (not served here), with only what 013, 024 and 028 use: MetroWindow,
// ToggleSwitch, HamburgerMenuIconItem, the in-window dialogs (BaseMetroDialog, CustomDialog,
// ShowMetroDialogAsync/HideMetroDialogAsync, DialogCoordinator, ShowMessageAsync) and the XAML
// namespace http://metro.mahapps.com/winfx/xaml/controls. A dialog is shown in a borderless window
// owned by and centred on its MetroWindow.
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]
[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls.Dialogs")]

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// The window that hosts the dialogs.
    /// </summary>
    public class MetroWindow : Window
    {
    }

    /// <summary>
    /// An on/off switch; IsOn follows each click before the Command runs.
    /// </summary>
    public class ToggleSwitch : CheckBox
    {
        public static readonly DependencyProperty IsOnProperty = DependencyProperty.Register(
            nameof(IsOn), typeof(bool), typeof(ToggleSwitch),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((ToggleSwitch)d).IsChecked = (bool)e.NewValue));

        public bool IsOn
        {
            get => (bool)GetValue(IsOnProperty);
            set => SetValue(IsOnProperty, value);
        }

        protected override void OnToggle() => IsOn = !IsOn;
    }

    /// <summary>
    /// A menu entry with an icon.
    /// </summary>
    public class HamburgerMenuIconItem : DependencyObject
    {
    }
}

namespace MahApps.Metro.Controls.Dialogs
{
    public class BaseMetroDialog : ContentControl
    {
        /// <summary>
        /// The window showing this dialog, null while it is hidden.
        /// </summary>
        internal Window Host { get; set; }
    }

    public class CustomDialog : BaseMetroDialog
    {
    }

    public static class DialogManager
    {
        /// <summary>
        /// Shows the dialog over the window; a dialog already shown stays as it is.
        /// </summary>
        public static Task ShowMetroDialogAsync(this MetroWindow window, BaseMetroDialog dialog)
        {
            if (window == null) throw new ArgumentNullException(nameof(window));
            if (dialog == null) throw new ArgumentNullException(nameof(dialog));
            return window.Dispatcher.InvokeAsync(() =>
            {
                if (dialog.Host != null) return;
                var host = new Window
                {
                    Owner = window,
                    Content = dialog,
                    WindowStyle = WindowStyle.None,
                    ResizeMode = ResizeMode.NoResize,
                    ShowInTaskbar = false,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    SizeToContent = SizeToContent.Height,
                    Width = window.ActualWidth > 0 ? window.ActualWidth : 600
                };
                dialog.Host = host;
                // A host closed by the system (Alt+F4) lets the dialog go, so it can be shown again.
                host.Closed += (s, e) =>
                {
                    if (dialog.Host != host) return;
                    dialog.Host = null;
                    host.Content = null;
                };
                host.Show();
            }).Task;
        }

        /// <summary>
        /// Hides the dialog; it can be shown again.
        /// </summary>
        public static Task HideMetroDialogAsync(this MetroWindow window, BaseMetroDialog dialog)
        {
            if (window == null) throw new ArgumentNullException(nameof(window));
            if (dialog == null) throw new ArgumentNullException(nameof(dialog));
            return window.Dispatcher.InvokeAsync(() =>
            {
                var host = dialog.Host;
                if (host == null) return;
                dialog.Host = null;
                host.Content = null;
                host.Close();
            }).Task;
        }

        /// <summary>
        /// Shows a message with an OK button; completes when the user closes it.
        /// </summary>
        public static async Task ShowMessageAsync(this MetroWindow window, string title, string message)
        {
            if (window == null) throw new ArgumentNullException(nameof(window));
            var closed = new TaskCompletionSource<bool>();
            var dialog = await window.Dispatcher.InvokeAsync(() =>
            {
                var ok = new Button { Content = "OK", IsDefault = true, MinWidth = 80, HorizontalAlignment = HorizontalAlignment.Right };
                var panel = new StackPanel { Margin = new Thickness(20) };
                panel.Children.Add(new TextBlock { Text = title, FontSize = 20, TextWrapping = TextWrapping.Wrap });
                panel.Children.Add(new TextBlock { Text = message, Margin = new Thickness(0, 10, 0, 10), TextWrapping = TextWrapping.Wrap });
                panel.Children.Add(ok);
                var messageDialog = new CustomDialog { Content = panel };
                ok.Click += (s, e) => closed.TrySetResult(true);
                return messageDialog;
            });
            await window.ShowMetroDialogAsync(dialog);
            await closed.Task;
            await window.HideMetroDialogAsync(dialog);
        }
    }

    /// <summary>
    /// Shows dialogs on the MetroWindow whose DataContext is the given view model.
    /// </summary>
    public class DialogCoordinator
    {
        public static readonly DialogCoordinator Instance = new DialogCoordinator();

        public Task ShowMetroDialogAsync(object context, BaseMetroDialog dialog) =>
            FindWindow(context).ShowMetroDialogAsync(dialog);

        public Task HideMetroDialogAsync(object context, BaseMetroDialog dialog) =>
            FindWindow(context).HideMetroDialogAsync(dialog);

        private static MetroWindow FindWindow(object context)
        {
            var application = Application.Current ?? throw new InvalidOperationException("No application is running.");
            var window = application.Dispatcher.Invoke(() =>
                application.Windows.OfType<MetroWindow>().FirstOrDefault(w => ReferenceEquals(w.DataContext, context)));
            return window ?? throw new InvalidOperationException("No MetroWindow has this context as its DataContext.");
        }
    }
}
