/*
 * Shows one background task, looked up by id across every source, as a summary line above a
 * newest-first activity grid. Sources' Updated events rebuild both parts, and are marshalled onto
 * the UI thread when raised elsewhere. A one-second timer refreshes only the summary so the
 * elapsed time keeps moving. The first refresh and the timer start wait for Shown, and closing
 * stops the timer and unsubscribes from every source.
 */
using Desktop.Logging;

namespace Desktop.WinForms;

/// <summary>Document view for a clicked background task and its activity history.</summary>
public sealed class BackgroundTaskDetailsDocumentForm : Form
{
	private readonly System.Windows.Forms.Timer _elapsedTimer = new() { Interval = 1000 };
	private readonly Label _summary = new() { Dock = DockStyle.Top, AutoSize = true, Padding = new Padding(8) };
	private readonly DataGridView _activity = new()
	{
		AllowUserToAddRows = false,
		AllowUserToDeleteRows = false,
		AutoGenerateColumns = false,
		BackgroundColor = SystemColors.Window,
		Dock = DockStyle.Fill,
		ReadOnly = true,
		RowHeadersVisible = false
	};
	/// <summary>
	/// Kept as an array so the handlers removed on close are attached to exactly the sources that
	/// were subscribed.
	/// </summary>
	private readonly IBackgroundTaskSource[] _sources;
	private readonly Guid _taskId;

	public Guid TaskId => _taskId;

	public BackgroundTaskDetailsDocumentForm(IEnumerable<IBackgroundTaskSource> sources, Guid taskId)
	{
		_sources = sources.ToArray();
		_taskId = taskId;
		Text = "Background Task Details";
		MinimumSize = new Size(680, 460);
		Size = new Size(960, 660);

		_activity.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Time", Width = 180, SortMode = DataGridViewColumnSortMode.Programmatic });
		_activity.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Update type", Width = 160, SortMode = DataGridViewColumnSortMode.Programmatic });
		_activity.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Plan, progress, and results", AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill, SortMode = DataGridViewColumnSortMode.Programmatic });
		var about = new TabPage("About");
		about.Controls.Add(new Label { Dock = DockStyle.Fill, Padding = new Padding(16), Text = "A task records its purpose, plan, progress, result, current operation, final status, and any exception. Elapsed time updates every second. Running AI tasks prompt every 30 seconds to continue or request cancellation; providers may still need several minutes for image or video work. Child and follow-up tasks refer to their parent when available.", TextAlign = ContentAlignment.TopLeft });
		var processed = new TabPage("Processed items");
		processed.Controls.Add(_activity);
		var tabs = new TabControl { Dock = DockStyle.Fill };
		tabs.TabPages.AddRange(new[] { processed, about });
		Controls.Add(tabs);
		Controls.Add(_summary);
		foreach (var source in _sources)
			source.Updated += OnSourceUpdated;
		// Passes false so each tick rebuilds only the summary and leaves the grid as it is.
		_elapsedTimer.Tick += (_, _) => RefreshTask(false);
		// Unsubscribing stops sources from calling into the form after it has closed.
		FormClosed += (_, _) =>
		{
			_elapsedTimer.Stop();
			_elapsedTimer.Dispose();
			foreach (var source in _sources)
				source.Updated -= OnSourceUpdated;
		};
		// Waiting for Shown means the window handle exists before the first refresh, which
		// BeginInvoke in OnSourceUpdated also needs.
		Shown += (_, _) =>
		{
			RefreshTask();
			_elapsedTimer.Start();
		};
	}

	private void OnSourceUpdated(object? sender, EventArgs e)
	{
		// Updates that arrive before the handle exists are dropped, and the refresh on Shown picks
		// up that state.
		if (IsDisposed || Disposing || !IsHandleCreated)
			return;
		// A source may raise Updated on another thread, and BeginInvoke queues the refresh without
		// blocking that thread.
		if (InvokeRequired)
		{
			BeginInvoke(new Action(() => RefreshTask()));
			return;
		}
		RefreshTask();
	}

	private void RefreshTask(bool refreshActivity = true)
	{
		if (IsDisposed || Disposing)
			return;
		// The first match wins in source order, so if two sources report the same id the earlier
		// one is shown.
		var task = _sources.SelectMany(source => source.GetTasks()).FirstOrDefault(item => item.Id == _taskId);
		if (task is null)
		{
			// The title and grid keep their last contents; only the summary changes.
			_summary.Text = "This task is no longer available.";
			return;
		}
		Text = task.Name;
		var started = task.StartedUtc ?? task.CreatedUtc;
		// An open task measures up to now. For example, a start at 10:00:00 with no completion,
		// seen at 10:02:05, shows 0:02:05 in the "g" format.
		var elapsed = (task.CompletedUtc ?? DateTimeOffset.UtcNow) - started;
		_summary.Text = $"{task.Name} | {task.Status} | {task.Category} | Purpose: {task.Purpose} | Current: {task.CurrentAction ?? "Idle"} | Elapsed: {elapsed:g}" + (task.ParentTaskName is null ? string.Empty : " | Parent: " + task.ParentTaskName) + (task.Error is null ? string.Empty : " | Error: " + task.Error);
		if (!refreshActivity)
			return;
		// The grid is rebuilt from scratch on each full refresh rather than updated row by row.
		_activity.Rows.Clear();
		foreach (var item in task.Activity.OrderByDescending(item => item.Timestamp))
			_activity.Rows.Add(item.Timestamp.ToLocalTime().ToString("g"), item.Action, item.Details);
	}
}
