/*
 * Asks the user whether to request cancellation of a long-running task and reports the answer
 * through the respond callback exactly once. Each button passes its choice to Respond, and closing
 * the form in any other way reports false.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Desktop.WinForms;

internal sealed class TaskCancellationPromptForm : Form
{
    private readonly Action<bool> _respond;
    /// <summary>
    /// Set on the first answer. It stops a second callback when Close raises FormClosed, which
    /// calls Respond again.
    /// </summary>
    private bool _answered;

    public TaskCancellationPromptForm(string taskName, TimeSpan elapsed, Action<bool> respond)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(taskName);
        _respond = respond ?? throw new ArgumentNullException(nameof(respond));
        Text = "AI task is still running";
        FormBorderStyle = FormBorderStyle.FixedToolWindow;
        ShowInTaskbar = false;
        TopMost = true;
        StartPosition = FormStartPosition.CenterParent;
        MinimizeBox = false;
        MaximizeBox = false;
        ClientSize = new Size(440, 150);

        TableLayoutPanel layout = new()
        {
            ColumnCount = 1,
            Dock = DockStyle.Fill,
            Padding = new Padding(12),
            RowCount = 2,
        };
        layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
        layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        layout.Controls.Add(new Label
        {
            Dock = DockStyle.Fill,
            Text = $"'{taskName}' has been running for {elapsed:g}. The provider may still be working. Would you like to request cancellation?",
            TextAlign = System.Drawing.ContentAlignment.MiddleLeft,
        }, 0, 0);
        FlowLayoutPanel buttons = new()
        {
            AutoSize = true,
            Dock = DockStyle.Fill,
            FlowDirection = FlowDirection.RightToLeft,
            WrapContents = false,
        };
        Button keepButton = new() { AutoSize = true, Text = "Keep running" };
        Button cancelButton = new() { AutoSize = true, Text = "Cancel AI task" };
        keepButton.Click += (_, _) => Respond(false);
        cancelButton.Click += (_, _) => Respond(true);
        buttons.Controls.AddRange([keepButton, cancelButton]);
        layout.Controls.Add(buttons, 0, 1);
        Controls.Add(layout);
        // Both Enter and Escape choose "Keep running", so no key press cancels the task by
        // accident.
        AcceptButton = keepButton;
        CancelButton = keepButton;
        FormClosed += (_, _) =>
        {
            if (!_answered) Respond(false);
        };
    }

    private void Respond(bool cancelTask)
    {
        if (_answered) return;
        _answered = true;
        _respond(cancelTask);
        // Close runs after the callback. The FormClosed handler it triggers then finds _answered
        // set and does nothing.
        Close();
    }
}
