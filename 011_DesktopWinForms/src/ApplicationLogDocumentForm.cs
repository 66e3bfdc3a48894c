/*
 * Shows the newest in-memory log entries as a read-only grid inside an MDI document, where each
 * row is shaded by level and can be filtered by level. RefreshRows rebuilds every row from the
 * buffer. It runs when the form is first shown, when the level filter changes, on the Refresh
 * button or F5, and when the buffer raises Updated, which is marshalled to the UI thread. Each row
 * keeps its log entry in Tag, and the copy, open and keyboard handlers read the entry from there
 * rather than from cell text. Opening an entry creates a separate detail form under this form's
 * MDI parent.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Desktop.Logging;
using Serilog;
using Serilog.Events;

namespace Desktop.WinForms;

/// <summary>MDI document containing the latest in-memory Serilog events.</summary>
public sealed class ApplicationLogDocumentForm : Form
{
    /// <summary>
    /// Caps how many of the newest buffer entries are considered; the level filter runs after this
    /// cap, so it can only narrow these 200 and never reaches older entries.
    /// </summary>
    private const int DisplayLimit = 200;
    private const string CopyColumnName = "CopyEntry";

    private readonly ApplicationLogBuffer _buffer;
    private readonly DataGridView _grid;
    private readonly ComboBox _levelFilter;
    private readonly ToolStripStatusLabel _status;

    public ApplicationLogDocumentForm(ApplicationLogBuffer buffer)
    {
        _buffer = buffer ?? throw new ArgumentNullException(nameof(buffer));
        Text = "Application Log (latest 200 entries)";
        MinimumSize = new Size(800, 500);
        Size = new Size(1180, 720);

        _grid = new DataGridView
        {
            AllowUserToAddRows = false,
            AllowUserToDeleteRows = false,
            AllowUserToResizeRows = false,
            AutoGenerateColumns = false,
            BackgroundColor = SystemColors.Window,
            BorderStyle = BorderStyle.None,
            ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize,
            Dock = DockStyle.Fill,
            MultiSelect = false,
            ReadOnly = true,
            RowHeadersVisible = false,
            SelectionMode = DataGridViewSelectionMode.FullRowSelect
        };
        _levelFilter = new ComboBox
        {
            DropDownStyle = ComboBoxStyle.DropDownList,
            Width = 140
        };
        _status = new ToolStripStatusLabel { Spring = true, TextAlign = ContentAlignment.MiddleLeft };

        _levelFilter.Items.Add("All levels");
        // Index 0 is the no-filter choice, and every LogEventLevel name follows it in declaration
        // order; RefreshRows matches these names against each entry's level text.
        _levelFilter.Items.AddRange(Enum.GetNames<LogEventLevel>().Cast<object>().ToArray());
        _levelFilter.SelectedIndex = 0;

        var toolStrip = new ToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden };
        toolStrip.Items.Add(new ToolStripLabel("Log level:"));
        toolStrip.Items.Add(new ToolStripControlHost(_levelFilter));
        toolStrip.Items.Add(new ToolStripButton("Refresh", null, (_, _) => RefreshRows()));

        _grid.Columns.Add(new DataGridViewTextBoxColumn
        {
            Name = "Timestamp",
            HeaderText = "Date / time",
            Width = 190,
            SortMode = DataGridViewColumnSortMode.NotSortable
        });
        _grid.Columns.Add(new DataGridViewTextBoxColumn
        {
            Name = "Action",
            HeaderText = "Action",
            Width = 180,
            SortMode = DataGridViewColumnSortMode.NotSortable
        });
        _grid.Columns.Add(new DataGridViewTextBoxColumn
        {
            Name = "Level",
            HeaderText = "Level",
            Width = 90,
            SortMode = DataGridViewColumnSortMode.NotSortable
        });
        _grid.Columns.Add(new DataGridViewTextBoxColumn
        {
            Name = "Details",
            HeaderText = "Details",
            AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill,
            SortMode = DataGridViewColumnSortMode.NotSortable
        });
        _grid.Columns.Add(new DataGridViewButtonColumn
        {
            Name = CopyColumnName,
            HeaderText = string.Empty,
            Text = "Copy",
            UseColumnTextForButtonValue = true,
            Width = 72,
            SortMode = DataGridViewColumnSortMode.NotSortable
        });

        _grid.CellContentClick += OnCellContentClick;
        _grid.CellDoubleClick += (_, args) =>
        {
            // Header clicks (row -1) and the copy column are ignored, so double-clicking the Copy
            // button copies without also opening a detail form.
            if (args.RowIndex >= 0 && _grid.Columns[args.ColumnIndex].Name != CopyColumnName)
                OpenEntry(_grid.Rows[args.RowIndex]);
        };
        _grid.KeyDown += OnGridKeyDown;
        _grid.CellToolTipTextNeeded += (_, args) =>
        {
            if (args.RowIndex >= 0 && _grid.Rows[args.RowIndex].Tag is ApplicationLogEntry entry)
                args.ToolTipText = entry.Message;
        };

        _levelFilter.SelectedIndexChanged += (_, _) => RefreshRows();

        var tabs = new TabControl { Dock = DockStyle.Fill };
        var entriesTab = new TabPage("Entries");
        // The grid is added before the tool strip because docking lays out the last-added control
        // first: the strip takes the top edge and the filled grid takes what remains.
        entriesTab.Controls.Add(_grid);
        entriesTab.Controls.Add(toolStrip);
        tabs.TabPages.Add(entriesTab);
        var aboutTab = new TabPage("About");
        aboutTab.Controls.Add(new Label
        {
            Dock = DockStyle.Fill,
            Padding = new Padding(16),
            TextAlign = ContentAlignment.TopLeft,
            Text =
                "This document shows the latest 200 in-memory Serilog events, newest first. " +
                "Choose a log level to filter the list. Each row can be copied, and double-clicking " +
                "or pressing Enter opens the complete entry and its structured properties in a " +
                "separate MDI document."
        });
        tabs.TabPages.Add(aboutTab);

        var statusStrip = new StatusStrip();
        statusStrip.Items.Add(_status);
        Controls.Add(tabs);
        Controls.Add(statusStrip);

        // Updated may be raised from any thread, and the handler marshals it to the UI thread;
        // unsubscribing on close drops the buffer's reference to this form, so a closed form is no
        // longer refreshed.
        _buffer.Updated += OnBufferUpdated;
        FormClosed += (_, _) => _buffer.Updated -= OnBufferUpdated;
        // The first fill waits for Shown, since OnBufferUpdated ignores events until the window
        // handle exists.
        Shown += (_, _) => RefreshRows();
    }

    public void RefreshRows()
    {
        // A refresh queued by BeginInvoke can still run after the form has closed, so a disposed
        // form is left untouched.
        if (IsDisposed || Disposing) return;

        // The current entry is captured before Rows.Clear discards it; it is selected again only
        // if the buffer returns the same instance, because the match below is by reference.
        var selected = _grid.CurrentRow?.Tag as ApplicationLogEntry;
        // SelectedIndex 0 ("All levels") or -1 gives null, which means no filter; choosing Warning
        // keeps only rows whose level text equals "Warning", ignoring case.
        var level = _levelFilter.SelectedIndex <= 0 ? null : _levelFilter.SelectedItem?.ToString();
        var entries = _buffer.GetNewestFirst()
            .Take(DisplayLimit)
            .Where(entry => level is null || entry.Level.ToString().Equals(
                level, StringComparison.OrdinalIgnoreCase))
            .ToArray();

        _grid.SuspendLayout();
        _grid.Rows.Clear();
        var selectedRowIndex = -1;
        foreach (var entry in entries)
        {
            // Values follow the column order: local time with milliseconds and UTC offset, the
            // action or an empty string, the level, the message, and the button text.
            var rowIndex = _grid.Rows.Add(
                entry.Timestamp.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss.fff zzz"),
                entry.Action ?? string.Empty,
                entry.Level,
                entry.Message,
                "Copy");
            var row = _grid.Rows[rowIndex];
            row.Tag = entry;
            row.DefaultCellStyle.BackColor = GetLevelColor(entry.Level);
            row.Cells["Details"].ToolTipText = entry.Message;
            if (ReferenceEquals(entry, selected))
                selectedRowIndex = rowIndex;
        }

        _grid.ResumeLayout();
        // If the previous entry is gone or none was selected, the newest row (index 0) becomes
        // current; an empty grid gets no selection.
        if (selectedRowIndex < 0 && _grid.Rows.Count > 0)
            selectedRowIndex = 0;
        if (selectedRowIndex >= 0)
        {
            _grid.Rows[selectedRowIndex].Selected = true;
            // CurrentCell is set as well as Selected because the Enter and Ctrl+C handlers act on
            // CurrentRow.
            _grid.CurrentCell = _grid.Rows[selectedRowIndex].Cells[0];
        }
        // For example, filtering on Error when 7 of the newest 200 entries are errors shows
        // "Showing 7 of the latest 200 entries."
        _status.Text = $"Showing {_grid.Rows.Count} of the latest {DisplayLimit} entries.";
    }

    private void OnBufferUpdated(object? sender, EventArgs e)
    {
        if (IsDisposed || Disposing || !IsHandleCreated) return;
        if (InvokeRequired)
        {
            BeginInvoke(new Action(RefreshRows));
            return;
        }

        RefreshRows();
    }

    private void OnCellContentClick(object? sender, DataGridViewCellEventArgs e)
    {
        if (e.RowIndex < 0 || _grid.Columns[e.ColumnIndex].Name != CopyColumnName) return;
        CopyEntry(_grid.Rows[e.RowIndex]);
    }

    private void OnGridKeyDown(object? sender, KeyEventArgs e)
    {
        // Each branch marks the key as handled and suppresses its key press; Ctrl+C copies the
        // entry's full clipboard text, not the text of one cell.
        if (e.KeyCode == Keys.Enter && _grid.CurrentRow is { } selectedForEnter)
        {
            e.SuppressKeyPress = true;
            OpenEntry(selectedForEnter);
            return;
        }

        if (e.Control && e.KeyCode == Keys.C && _grid.CurrentRow is { } selectedForCopy)
        {
            e.SuppressKeyPress = true;
            CopyEntry(selectedForCopy);
            return;
        }

        if (e.KeyCode == Keys.F5)
        {
            e.SuppressKeyPress = true;
            RefreshRows();
        }
    }

    private void OpenEntry(DataGridViewRow row)
    {
        // Rows without an entry in Tag are ignored. Each call opens a new detail form, even for an
        // entry that is already open.
        if (row.Tag is not ApplicationLogEntry entry) return;
        var document = new ApplicationLogEntryDocumentForm(entry)
        {
            MdiParent = MdiParent
        };
        document.Show();
        document.Activate();
    }

    private void CopyEntry(DataGridViewRow row)
    {
        if (row.Tag is not ApplicationLogEntry entry) return;

        // Clipboard failures are logged and reported in the status bar instead of propagating out
        // of the click or key handler.
        try
        {
            Clipboard.SetText(entry.ToClipboardText());
            _status.Text = "Log entry copied to the clipboard.";
        }
        catch (Exception ex) when (ex is ExternalException or InvalidOperationException)
        {
            Log.Error(ex, "Unable to copy an application log entry to the clipboard");
            _status.Text = "Unable to copy the log entry: " + ex.Message;
        }
    }

    /// <summary>
    /// Any level outside the six named values falls back to Gainsboro; the entry detail form uses
    /// the same mapping.
    /// </summary>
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
