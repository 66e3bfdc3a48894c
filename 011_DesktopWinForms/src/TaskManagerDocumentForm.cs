/*
 * Shows background tasks gathered from one or more task sources in a grid, with a detail pane
 * listing the selected task's activity log and a summary line. Rows are rebuilt from fresh
 * snapshots on first show, on each source Updated event and on user refresh, keeping the selected
 * task by its Id and jumping to any task that newly appears. A one-second timer updates elapsed
 * times and drives the cancellation prompts for long-running AI tasks. Commands and keys (Enter,
 * Delete, F5) open, cancel, retry or clear tasks by asking each source in turn.
 */
using Desktop.Logging;

namespace Desktop.WinForms;

public sealed class TaskManagerDocumentForm : Form
{
    private readonly IBackgroundTaskSource[] _sources;
    private readonly WindowLayoutService? _windowLayout;
    private readonly DataGridView _tasks;
    private readonly DataGridView _activity;
    private readonly Label _summary;
    private readonly ToolStripStatusLabel _status;
    private readonly System.Windows.Forms.Timer _refreshTimer;
    /// <summary>
    /// Per running AI task, the time at which the next cancellation prompt may appear; the entry is
    /// dropped once the task stops running.
    /// </summary>
    private readonly Dictionary<Guid, DateTimeOffset> _nextLongRunningPrompt = new();
    /// <summary>
    /// Cancellation prompts currently on screen, keyed by task Id, so at most one is open per task.
    /// </summary>
    private readonly Dictionary<Guid, TaskCancellationPromptForm> _openCancellationPrompts = new();
    /// <summary>
    /// Ids seen in the previous RefreshRows, used to detect a task that appeared since then.
    /// </summary>
    private readonly HashSet<Guid> _knownTaskIds = [];
    /// <summary>
    /// Stays false until the first RefreshRows, so the initial load does not treat every task as
    /// newly added.
    /// </summary>
    private bool _initialRowsLoaded;
    /// <summary>
    /// Set while a refresh is queued by OnSourceUpdated, so a burst of Updated events causes a
    /// single rebuild.
    /// </summary>
    private bool _refreshPending;

    public TaskManagerDocumentForm(IEnumerable<IBackgroundTaskSource> sources, WindowLayoutService? windowLayout = null)
    {
        _tasks = new DataGridView
        {
            AllowUserToAddRows = false,
            AllowUserToDeleteRows = false,
            AutoGenerateColumns = false,
            BackgroundColor = SystemColors.Window,
            Dock = DockStyle.Fill,
            MultiSelect = false,
            ReadOnly = true,
            RowHeadersVisible = false,
            SelectionMode = DataGridViewSelectionMode.FullRowSelect
        };
        _activity = new DataGridView
        {
            AllowUserToAddRows = false,
            AllowUserToDeleteRows = false,
            AutoGenerateColumns = false,
            BackgroundColor = SystemColors.Window,
            Dock = DockStyle.Fill,
            MultiSelect = false,
            ReadOnly = true,
            RowHeadersVisible = false,
            SelectionMode = DataGridViewSelectionMode.FullRowSelect
        };
        _summary = new Label
        {
            Dock = DockStyle.Top,
            AutoSize = true,
            Padding = new Padding(8)
        };
        _status = new ToolStripStatusLabel { Spring = true, TextAlign = ContentAlignment.MiddleLeft };
        ArgumentNullException.ThrowIfNull(sources);
        // Distinct drops a source passed twice, which would otherwise list its tasks twice and
        // subscribe to its Updated event twice.
        _sources = sources.Distinct().ToArray();
        if (_sources.Length == 0) throw new ArgumentException("At least one task source is required.", nameof(sources));
        _windowLayout = windowLayout;
        _refreshTimer = new System.Windows.Forms.Timer { Interval = 1000 };
        Text = "Background Tasks";
        MinimumSize = new Size(850, 560);
        Size = new Size(1200, 780);
        AddTaskColumn("Name", "Task", 240);
        AddTaskColumn("Category", "Type", 90);
        AddTaskColumn("Status", "Status", 95);
        AddTaskColumn("Created", "Created", 145);
        AddTaskColumn("Elapsed", "Elapsed", 100);
        AddTaskColumn("CurrentAction", "Current action", 210);
        AddTaskColumn("ParentTaskName", "Parent", 140);
        AddTaskColumn("Error", "Error", 220);
        AddActivityColumn("Timestamp", "Time", 170);
        AddActivityColumn("Action", "Update type", 140);
        AddActivityColumn("Details", "Plan, progress, and results", 680);
        var tasksTab = new TabPage("Tasks");
        var taskLayout = new TableLayoutPanel
        {
            ColumnCount = 1,
            Dock = DockStyle.Fill,
            RowCount = 2
        };
        taskLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 60));
        taskLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 40));
        var detailPanel = new Panel { Dock = DockStyle.Fill };
        detailPanel.Controls.Add(_activity);
        // The Fill grid is added before the Top label because WinForms docks the last-added
        // control first, leaving the remaining space to the grid.
        detailPanel.Controls.Add(_summary);
        taskLayout.Controls.Add(_tasks, 0, 0);
        taskLayout.Controls.Add(detailPanel, 0, 1);
        tasksTab.Controls.Add(taskLayout);
        var aboutTab = new TabPage("About");
        aboutTab.Controls.Add(new Label
        {
            Dock = DockStyle.Fill,
            Padding = new Padding(16),
            Text = "Background work is queued and processed by cancellable worker services. This grid shows queued/waiting, running, completed, failed, and cancelled tasks. Elapsed time updates every second. AI tasks running longer than 30 seconds prompt whether to cancel, then ask again every 30 seconds while still running. Use Clear finished to remove completed/cancelled tasks or Clear failed to remove failed tasks. Select or open a task to review its purpose, plan, progress, decisions, and results. Feedback contains concise plans and decision summaries, not private chain-of-thought.",
            TextAlign = ContentAlignment.TopLeft
        });
        var tabs = new TabControl { Dock = DockStyle.Fill };
        tabs.TabPages.AddRange([tasksTab, aboutTab]);
        var commands = new ToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden };
        commands.Items.Add(new ToolStripButton("Open task", null, (_, _) => OpenSelectedTask()));
        commands.Items.Add(new ToolStripButton("Cancel selected", null, (_, _) => CancelSelectedTask()));
        commands.Items.Add(new ToolStripButton("Retry selected", null, (_, _) => RetrySelectedTask()));
        commands.Items.Add(new ToolStripSeparator());
        commands.Items.Add(new ToolStripButton("Clear finished", null, (_, _) => ClearFinishedTasks()));
        commands.Items.Add(new ToolStripButton("Clear failed", null, (_, _) => ClearFailedTasks()));
        commands.Items.Add(new ToolStripButton("Refresh", null, (_, _) => RefreshRows()));
        var status = new StatusStrip();
        status.Items.Add(_status);
        // Same docking order: the Fill tab control goes first so the tool strip and status strip
        // claim their edges before it.
        Controls.Add(tabs);
        Controls.Add(commands);
        Controls.Add(status);
        _tasks.SelectionChanged += (_, _) => RefreshSelectedActivity();
        _tasks.CellDoubleClick += (_, args) => { if (args.RowIndex >= 0) OpenSelectedTask(); };
        _tasks.KeyDown += OnTaskGridKeyDown;
        foreach (var source in _sources) source.Updated += OnSourceUpdated;
        _refreshTimer.Tick += (_, _) => RefreshElapsedTimes();
        FormClosed += (_, _) =>
        {
            _refreshTimer.Stop();
            _refreshTimer.Dispose();
            foreach (var source in _sources) source.Updated -= OnSourceUpdated;
            // Copied to an array because closing a prompt raises its FormClosed handler, which
            // removes it from this dictionary during enumeration.
            foreach (var prompt in _openCancellationPrompts.Values.ToArray()) prompt.Close();
            _openCancellationPrompts.Clear();
        };
        Shown += (_, _) =>
        {
            // The first refresh waits until the form is shown, and the timer starts only after
            // rows exist.
            RefreshRows();
            _refreshTimer.Start();
        };
    }

    public void RefreshRows()
    {
        // Guards calls that come through BeginInvoke or button clicks after the form has closed.
        if (IsDisposed || Disposing) return;
        var selectedId = GetSelectedTask()?.Id;
        var tasks = _sources.SelectMany(source => source.GetTasks()).OrderByDescending(task => task.CreatedUtc).ToArray();
        // Because the list is sorted newest first, the first unknown Id is the most recent new
        // task; on the first load nothing counts as added.
        var addedTask = _initialRowsLoaded
            ? tasks.FirstOrDefault(task => !_knownTaskIds.Contains(task.Id))
            : null;
        // Known Ids are replaced rather than merged, so a task removed and later seen again counts
        // as new.
        _knownTaskIds.Clear();
        _knownTaskIds.UnionWith(tasks.Select(task => task.Id));
        _initialRowsLoaded = true;
        _tasks.SuspendLayout();
        // The grid is rebuilt in full, with each row's Tag holding the task Id, because the rest
        // of the form finds tasks by that Tag rather than by row position.
        _tasks.Rows.Clear();
        var selectedRow = -1;
        for (var index = 0; index < tasks.Length; index++)
        {
            var task = tasks[index];
            var rowIndex = _tasks.Rows.Add(
                task.Name,
                task.Category,
                task.Status,
                task.CreatedUtc.ToLocalTime().ToString("g"),
                FormatElapsed(task),
                task.CurrentAction ?? string.Empty,
                task.ParentTaskName ?? string.Empty,
                task.Error ?? string.Empty);
            _tasks.Rows[rowIndex].Tag = task.Id;
            _tasks.Rows[rowIndex].DefaultCellStyle.BackColor = GetStatusColor(task.Status);
            if (task.Id == selectedId) selectedRow = rowIndex;
        }
        _tasks.ResumeLayout();
        if (addedTask is not null)
        {
            // A new task takes priority over the previous selection, and the grid scrolls to it.
            selectedRow = Array.FindIndex(tasks, task => task.Id == addedTask.Id);
            if (selectedRow >= 0) _tasks.FirstDisplayedScrollingRowIndex = selectedRow;
        }
        // When nothing was selected or the selected task is gone, the first row (the newest task)
        // is selected instead.
        if (selectedRow < 0 && _tasks.Rows.Count > 0) selectedRow = 0;
        if (selectedRow >= 0)
        {
            _tasks.Rows[selectedRow].Selected = true;
            _tasks.CurrentCell = _tasks.Rows[selectedRow].Cells[0];
        }
        // Queued tasks are reported as waiting; completed, failed and cancelled tasks count only
        // in the total.
        _status.Text = $"{tasks.Length} task(s): {tasks.Count(task => task.Status == BackgroundTaskStatus.Running)} running, {tasks.Count(task => task.Status == BackgroundTaskStatus.Queued)} waiting.";
        RefreshSelectedActivity();
        UpdateLongRunningPrompts(tasks);
    }

    private static string FormatElapsed(BackgroundTaskSnapshot task)
    {
        // A task that has not started counts from its creation time, and an unfinished one counts
        // up to now. Example: started 90.5 s ago and still running gives "0:01:30.5" in the
        // general short format.
        var start = task.StartedUtc ?? task.CreatedUtc;
        var end = task.CompletedUtc ?? DateTimeOffset.UtcNow;
        var elapsed = end - start;
        // A negative span, such as a start time slightly ahead of the local clock, is shown as
        // zero.
        return elapsed < TimeSpan.Zero ? TimeSpan.Zero.ToString("g") : elapsed.ToString("g");
    }

    /// <summary>
    /// Runs once a second. It updates only the Elapsed cells and the summary, leaving status and
    /// other columns to the full refresh triggered by source events.
    /// </summary>
    private void RefreshElapsedTimes()
    {
        if (IsDisposed || Disposing) return;
        var tasks = _sources.SelectMany(source => source.GetTasks()).ToArray();
        var snapshots = tasks.ToDictionary(task => task.Id);
        foreach (DataGridViewRow row in _tasks.Rows)
        {
            // Rows whose task no longer exists in any source keep their last value until the next
            // full refresh.
            if (row.Tag is Guid taskId && snapshots.TryGetValue(taskId, out var task))
                row.Cells["Elapsed"].Value = FormatElapsed(task);
        }
        var selected = GetSelectedTask();
        if (selected is not null) _summary.Text = BuildTaskSummary(selected);
        UpdateLongRunningPrompts(tasks);
    }

    private static string BuildTaskSummary(BackgroundTaskSnapshot task)
    {
        return $"{task.Name} | {task.Status} | {task.Category} | Purpose: {task.Purpose} | Current: {task.CurrentAction ?? "Idle"} | Elapsed: {FormatElapsed(task)}" +
               (task.ParentTaskName is null ? string.Empty : " | Parent: " + task.ParentTaskName) +
               (task.Error is null ? string.Empty : " | Error: " + task.Error);
    }

    /// <summary>
    /// Schedules and shows a prompt asking whether to cancel each running AI task, 30 s after it
    /// starts and again 30 s after each prompt. Example: a task started at t=0 is prompted on the
    /// first tick at or after t=30; if that prompt opens at t=31, the next is due at t=61, and it
    /// is deferred while the first is still open.
    /// </summary>
    private void UpdateLongRunningPrompts(IReadOnlyList<BackgroundTaskSnapshot> tasks)
    {
        var now = DateTimeOffset.UtcNow;
        var runningAi = tasks.Where(task => task.Category.Equals("AI", StringComparison.OrdinalIgnoreCase)
                                      && task.Status == BackgroundTaskStatus.Running)
            .ToDictionary(task => task.Id);
        // Tasks that finished, failed or were cancelled leave the schedule, and any prompt still
        // open for them is closed. The keys are copied first because the dictionary is changed
        // inside the loop.
        foreach (var taskId in _nextLongRunningPrompt.Keys.Where(id => !runningAi.ContainsKey(id)).ToArray())
        {
            _nextLongRunningPrompt.Remove(taskId);
            if (_openCancellationPrompts.Remove(taskId, out var openPrompt)) openPrompt.Close();
        }
        foreach (var task in runningAi.Values)
        {
            var started = task.StartedUtc ?? task.CreatedUtc;
            if (!_nextLongRunningPrompt.TryGetValue(task.Id, out var nextPrompt)) nextPrompt = started.AddSeconds(30);
            // A task whose time has not come, or whose prompt is still open, keeps its scheduled
            // time unchanged.
            if (now < nextPrompt || _openCancellationPrompts.ContainsKey(task.Id))
            {
                _nextLongRunningPrompt[task.Id] = nextPrompt;
                continue;
            }
            var elapsed = now - started;
            var prompt = new TaskCancellationPromptForm(task.Name, elapsed, shouldCancel => OnLongRunningPromptResponse(task.Id, shouldCancel));
            _nextLongRunningPrompt[task.Id] = now.AddSeconds(30);
            _openCancellationPrompts[task.Id] = prompt;
            // Closing the prompt by any route frees the slot so a later prompt can appear.
            prompt.FormClosed += (_, _) => _openCancellationPrompts.Remove(task.Id);
            prompt.Show(this);
        }
    }

    /// <summary>
    /// Handles the user's answer to a prompt. Cancel asks each source in turn until one accepts;
    /// the task then leaves the schedule whether or not any source did. Keep running pushes the
    /// next prompt 30 s past the answer, but only if the task is still a running AI task.
    /// </summary>
    private void OnLongRunningPromptResponse(Guid taskId, bool cancelTask)
    {
        _openCancellationPrompts.Remove(taskId);
        if (cancelTask)
        {
            foreach (var source in _sources)
            {
                if (source.Cancel(taskId))
                {
                    _nextLongRunningPrompt.Remove(taskId);
                    return;
                }
            }
            _nextLongRunningPrompt.Remove(taskId);
            return;
        }
        // Snapshots are fetched again because the task may have ended while the prompt was open;
        // in that case no new time is set.
        if (_sources.SelectMany(source => source.GetTasks()).Any(task =>
            task.Id == taskId
            && task.Category.Equals("AI", StringComparison.OrdinalIgnoreCase)
            && task.Status == BackgroundTaskStatus.Running))
        {
            _nextLongRunningPrompt[taskId] = DateTimeOffset.UtcNow.AddSeconds(30);
        }
    }

    private void AddTaskColumn(string name, string header, int width)
    {
        // The column Name is the key used elsewhere to address cells, as in the "Elapsed" lookup
        // in RefreshElapsedTimes.
        _tasks.Columns.Add(new DataGridViewTextBoxColumn { Name = name, HeaderText = header, Width = width, SortMode = DataGridViewColumnSortMode.Automatic });
    }

    private void AddActivityColumn(string name, string header, int width)
    {
        _activity.Columns.Add(new DataGridViewTextBoxColumn { Name = name, HeaderText = header, Width = width, SortMode = DataGridViewColumnSortMode.Automatic });
    }

    /// <summary>
    /// BeginInvoke queues the refresh on the form's thread, so the handler can be raised from any
    /// thread. It returns early before a window handle exists, since BeginInvoke needs one; the
    /// Shown handler performs the first load.
    /// </summary>
    private void OnSourceUpdated(object? sender, EventArgs e)
    {
        if (IsDisposed || Disposing || !IsHandleCreated || _refreshPending) return;
        _refreshPending = true;
        BeginInvoke(() =>
        {
            // The flag is cleared before refreshing, so an update raised during the refresh queues
            // another pass.
            _refreshPending = false;
            RefreshRows();
        });
    }

    private void OnTaskGridKeyDown(object? sender, KeyEventArgs e)
    {
        if (e.KeyCode == Keys.Enter)
        {
            // Suppressing the key press stops the grid's default handling, such as Enter moving to
            // the next row.
            e.SuppressKeyPress = true;
            OpenSelectedTask();
        }
        else if (e.KeyCode == Keys.Delete)
        {
            e.SuppressKeyPress = true;
            CancelSelectedTask();
        }
        else if (e.KeyCode == Keys.F5)
        {
            e.SuppressKeyPress = true;
            RefreshRows();
        }
    }

    /// <summary>
    /// Takes a fresh snapshot for the current row's Id from the sources. Returns null when there is
    /// no current row or no source still has the task.
    /// </summary>
    private BackgroundTaskSnapshot? GetSelectedTask()
    {
        if (_tasks.CurrentRow?.Tag is not Guid taskId) return null;
        return _sources.SelectMany(source => source.GetTasks()).FirstOrDefault(task => task.Id == taskId);
    }

    private void RefreshSelectedActivity()
    {
        var task = GetSelectedTask();
        // The activity grid is cleared first, so a missing task leaves it empty with a hint in the
        // summary.
        _activity.Rows.Clear();
        if (task is null)
        {
            _summary.Text = "Select a task to view its purpose and processed items.";
            return;
        }
        _summary.Text = BuildTaskSummary(task);
        // Activity is listed newest first, the same order as the task grid.
        foreach (var item in task.Activity.OrderByDescending(item => item.Timestamp))
            _activity.Rows.Add(item.Timestamp.ToLocalTime().ToString("g"), item.Action, item.Details);
    }

    private void OpenSelectedTask()
    {
        var task = GetSelectedTask();
        if (task is null) return;
        // A details window already open for this task is brought forward instead of opening a
        // duplicate. Without an MDI parent there is nothing to search, so a new window opens each
        // time.
        var existing = MdiParent?.MdiChildren.OfType<BackgroundTaskDetailsDocumentForm>().FirstOrDefault(form => form.TaskId == task.Id);
        if (existing is not null)
        {
            existing.Activate();
            return;
        }
        var details = new BackgroundTaskDetailsDocumentForm(_sources, task.Id) { MdiParent = MdiParent };
        // When a layout service was supplied, it gets the window before it is shown, keyed by the
        // details form type's name.
        _windowLayout?.RestoreAndTrack(details, nameof(BackgroundTaskDetailsDocumentForm));
        details.Show();
        details.Activate();
    }

    private void CancelSelectedTask()
    {
        // Uses the Id in the row's Tag without fetching a fresh snapshot; the sources decide
        // whether the task can still be cancelled.
        if (_tasks.CurrentRow?.Tag is not Guid taskId) return;
        foreach (var source in _sources)
        {
            // The first source that accepts the cancel stops the search; the grid then updates
            // through that source's Updated event rather than here.
            if (source.Cancel(taskId)) return;
        }
        _status.Text = "The selected task has finished or cannot be cancelled.";
    }

    private void RetrySelectedTask()
    {
        if (_tasks.CurrentRow?.Tag is not Guid taskId) return;
        foreach (var source in _sources)
        {
            // As with cancel, the first source that accepts the retry ends the search, and the
            // status message appears only when none did.
            if (source.Retry(taskId))
                return;
        }
        _status.Text = "The selected task is not a retryable failure.";
    }

    private void ClearFinishedTasks()
    {
        ClearTasks(AiTaskCleanupKind.Finished);
    }

    private void ClearFailedTasks()
    {
        ClearTasks(AiTaskCleanupKind.Failed);
    }

    /// <summary>
    /// Counts matching tasks across all sources, asks for confirmation with No as the default
    /// button, then has each source remove its own matching tasks and adds up the counts they
    /// return. The reported number can differ from the count shown in the question if tasks change
    /// state in between.
    /// </summary>
    private void ClearTasks(AiTaskCleanupKind kind)
    {
        var statuses = kind == AiTaskCleanupKind.Finished
            ? new[] { BackgroundTaskStatus.Completed, BackgroundTaskStatus.Cancelled }
            : new[] { BackgroundTaskStatus.Failed };
        var removable = _sources.SelectMany(source => source.GetTasks())
            .Count(task => statuses.Contains(task.Status));
        if (removable == 0)
        {
            _status.Text = kind == AiTaskCleanupKind.Finished
                ? "There are no finished tasks to clear."
                : "There are no failed tasks to clear.";
            return;
        }
        var label = kind == AiTaskCleanupKind.Finished ? "finished (completed or cancelled)" : "failed";
        var choice = MessageBox.Show(this, $"Remove all {removable} {label} task(s) from the task history?",
            "Clear task history", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
        if (choice != DialogResult.Yes) return;
        var removed = 0;
        foreach (var source in _sources)
        {
            removed += kind == AiTaskCleanupKind.Finished ? source.RemoveFinished() : source.RemoveFailed();
        }
        _status.Text = $"Cleared {removed} {label} task(s).";
        RefreshRows();
    }

    private static Color GetStatusColor(BackgroundTaskStatus status)
    {
        // Queued and any other status not listed fall through to the default pale yellow.
        return status switch
        {
            BackgroundTaskStatus.Running => Color.LightCyan,
            BackgroundTaskStatus.Completed => Color.Honeydew,
            BackgroundTaskStatus.Failed => Color.MistyRose,
            BackgroundTaskStatus.Cancelled => Color.Gainsboro,
            _ => Color.LemonChiffon
        };
    }

    /// <summary>
    /// Chooses which statuses a clear removes and which wording its messages use: Finished covers
    /// completed and cancelled, Failed covers failed only.
    /// </summary>
    private enum AiTaskCleanupKind
    {
        Finished,
        Failed
    }
}
