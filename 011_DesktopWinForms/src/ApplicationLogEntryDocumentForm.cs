/*
 * Builds a read-only detail view of one log entry, filled once at construction. The Overview tab
 * holds labelled text boxes, the Full event tab holds the entry's clipboard text, and the About
 * tab holds a short description. AddField appends one label and text box row to a two-column table
 * on each call, and the text box it returns is used to tint the level field. The Copy button puts
 * the same clipboard text on the clipboard and reports the result in the status bar.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Desktop.Logging;
using Serilog;
using Serilog.Events;

namespace Desktop.WinForms;

/// <summary>MDI document showing one complete in-memory Serilog event.</summary>
public sealed class ApplicationLogEntryDocumentForm : Form
{
    private readonly ApplicationLogEntry _entry;
    private readonly ToolStripStatusLabel _status;

    public ApplicationLogEntryDocumentForm(ApplicationLogEntry entry)
    {
        _entry = entry ?? throw new ArgumentNullException(nameof(entry));
        Text = $"Log entry — {entry.Timestamp.ToLocalTime():yyyy-MM-dd HH:mm:ss} — {entry.Level}";
        MinimumSize = new Size(640, 480);
        Size = new Size(980, 720);

        var toolStrip = new ToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden };
        toolStrip.Items.Add(new ToolStripButton("Copy full entry", null, (_, _) => CopyEntry()));

        var overviewTab = new TabPage("Overview");
        // The label column sizes to its widest label and the value column takes the remaining
        // width; AutoSize lets the table grow as rows are added.
        var layout = new TableLayoutPanel
        {
            AutoSize = true,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            ColumnCount = 2,
            Dock = DockStyle.Top,
            Padding = new Padding(12)
        };
        layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));

        AddField(layout, "Date / time", entry.Timestamp.ToLocalTime()
            .ToString("yyyy-MM-dd HH:mm:ss.fff zzz"));
        AddField(layout, "Action", entry.Action ?? string.Empty);
        AddField(layout, "Log level", entry.Level.ToString()).BackColor = GetLevelColor(entry.Level);
        AddField(layout, "Details", entry.Message, multiline: true);
        AddField(layout, "Properties", FormatProperties(entry.Properties), multiline: true);
        // An entry without an exception still gets an empty field, so the table always has six
        // rows.
        AddField(layout, "Exception", entry.Exception ?? string.Empty, multiline: true);

        // The auto-sized table can grow taller than the tab, so it sits in an AutoScroll panel
        // that scrolls instead of clipping the lower fields.
        var overview = new Panel { Dock = DockStyle.Fill, AutoScroll = true };
        overview.Controls.Add(layout);
        overviewTab.Controls.Add(overview);

        var fullEventTab = new TabPage("Full event");
        fullEventTab.Controls.Add(new TextBox
        {
            Dock = DockStyle.Fill,
            Font = new Font("Consolas", 9F),
            Multiline = true,
            ReadOnly = true,
            ScrollBars = ScrollBars.Both,
            Text = entry.ToClipboardText(),
            WordWrap = false
        });

        var aboutTab = new TabPage("About");
        aboutTab.Controls.Add(new Label
        {
            Dock = DockStyle.Fill,
            Padding = new Padding(16),
            TextAlign = ContentAlignment.TopLeft,
            Text =
                "This document is a snapshot of one in-memory Serilog event. The overview presents " +
                "its timestamp, action, level, rendered details, structured properties, and " +
                "exception. Copy places the complete formatted event on the clipboard."
        });

        var tabs = new TabControl { Dock = DockStyle.Fill };
        tabs.TabPages.Add(overviewTab);
        tabs.TabPages.Add(fullEventTab);
        tabs.TabPages.Add(aboutTab);

        var statusStrip = new StatusStrip();
        _status = new ToolStripStatusLabel { Spring = true, TextAlign = ContentAlignment.MiddleLeft };
        statusStrip.Items.Add(_status);

        Controls.Add(tabs);
        Controls.Add(statusStrip);
        // The tool strip is added last so it docks to the top first; the tab control then fills
        // the space between it and the status strip.
        Controls.Add(toolStrip);
    }

    private static TextBox AddField(
        TableLayoutPanel layout,
        string label,
        string value,
        bool multiline = false)
    {
        // RowCount++ yields the old count, so successive calls fill rows 0, 1, 2 and so on; the
        // label goes in column 0 and the value in column 1 of that row.
        var row = layout.RowCount++;
        layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        layout.Controls.Add(new Label
        {
            Anchor = AnchorStyles.Top | AnchorStyles.Left,
            AutoSize = true,
            Padding = new Padding(0, 5, 8, 5),
            Text = label
        }, 0, row);

        var textBox = new TextBox
        {
            Dock = DockStyle.Fill,
            Multiline = multiline,
            ReadOnly = true,
            ScrollBars = multiline ? ScrollBars.Both : ScrollBars.None,
            Text = value,
            WordWrap = multiline
        };
        // Multiline fields get a fixed 90-pixel height and scroll within it rather than growing
        // with their text.
        if (multiline)
            textBox.Height = 90;
        layout.Controls.Add(textBox, 1, row);
        return textBox;
    }

    /// <summary>
    /// Null gives an empty string; otherwise keys are sorted ignoring case, so {b: 2, A: 1} becomes
    /// "A: 1" then "b: 2" on separate lines.
    /// </summary>
    private static string FormatProperties(IReadOnlyDictionary<string, string>? properties)
    {
        return properties is null
            ? string.Empty
            : string.Join(Environment.NewLine, properties
                .OrderBy(property => property.Key, StringComparer.OrdinalIgnoreCase)
                .Select(property => property.Key + ": " + property.Value));
    }

    /// <summary>
    /// Failures to set the clipboard are logged and shown in the status bar rather than thrown from
    /// the button click.
    /// </summary>
    private void CopyEntry()
    {
        try
        {
            Clipboard.SetText(_entry.ToClipboardText());
            _status.Text = "Log entry copied to the clipboard.";
        }
        catch (Exception ex) when (ex is ExternalException or InvalidOperationException)
        {
            Log.Error(ex, "Unable to copy an application log entry to the clipboard");
            _status.Text = "Unable to copy the log entry: " + ex.Message;
        }
    }

    private static Color GetLevelColor(LogEventLevel level)
    {
        return level switch
        {
            LogEventLevel.Fatal => Color.LightCoral,
            LogEventLevel.Error => Color.MistyRose,
            LogEventLevel.Warning => Color.LemonChiffon,
            LogEventLevel.Information => Color.Honeydew,
            LogEventLevel.Debug => Color.AliceBlue,
            LogEventLevel.Verbose => Color.Lavender,
            _ => Color.Gainsboro
        };
    }
}
