/*
 * Draws a line chart of the 60 most recent samples, one line per named series. AddSample queues a
 * set of values and requests a repaint. OnPaint passes the fixed plot rectangle through the
 * pan/zoom viewport and draws the grid and lines in the returned rectangle, clipped to the plot.
 * It then draws the scale, unit, hint and color legend outside that clip.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Desktop.WinForms;

internal sealed class LiveChartControl : Control
{
    private readonly string[] _seriesNames;
    private readonly Queue<double[]> _samples = new();
    private readonly double? _maximum;
    private readonly PanZoomViewport _viewport = new();

    public LiveChartControl(string title, string unit, double? maximum, params string[] seriesNames)
    {
        Title = title;
        Unit = unit;
        _maximum = maximum;
        _seriesNames = seriesNames;
        DoubleBuffered = true;
        BackColor = SystemColors.Window;
        ForeColor = SystemColors.ControlText;
        MinimumSize = new Size(260, 190);
        Size = new Size(390, 230);
        AccessibleName = $"{title}; mouse wheel zooms; drag pans; double-click resets";
        // The viewport gets this control and its Invalidate method, so pan and zoom changes can
        // trigger a repaint.
        _viewport.Attach(this, Invalidate);
        Disposed += (_, _) => _viewport.Dispose();
    }

    private string Title { get; }
    private string Unit { get; }

    public void AddSample(params double[] values)
    {
        // A value set whose length differs from the series count is dropped without notice,
        // because OnPaint indexes each sample by series number.
        if (IsDisposed || values.Length != _seriesNames.Length) return;
        _samples.Enqueue(values);
        while (_samples.Count > 60) _samples.Dequeue(); // keep a bounded recent window
        Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        Graphics g = e.Graphics;
        g.SmoothingMode = SmoothingMode.AntiAlias;
        g.Clear(BackColor);
        using Pen border = new(SystemColors.ControlDark);
        g.DrawRectangle(border, 0, 0, Math.Max(0, Width - 1), Math.Max(0, Height - 1));
        using Font titleFont = new(Font, FontStyle.Bold);
    TextRenderer.DrawText(g, Title, titleFont, new Rectangle(10, 7, Width - 20, 22), ForeColor);
        Rectangle plot = new(42, 38, Math.Max(1, Width - 55), Math.Max(1, Height - 76));
        RectangleF viewport = _viewport.Transform(plot);
        // Saving the state lets the clip be undone before the labels and legend, which lie outside
        // the plot.
        GraphicsState plotState = g.Save();
        g.SetClip(plot);
        using Pen grid = new(Color.FromArgb(225, 228, 232));
        for (int i = 0; i <= 4; i++)
        {
            float y = viewport.Top + viewport.Height * i / 4f;
            g.DrawLine(grid, viewport.Left, y, viewport.Right, y);
        }
        // Without a fixed maximum, the scale is the largest value in any sample plus 15%, and
        // never below 1. For example, a peak of 200 gives 230, and no samples give 1.15.
        double max = _maximum ?? Math.Max(1, _samples.SelectMany(sample => sample).DefaultIfEmpty(1).Max() * 1.15);
        for (int series = 0; series < _seriesNames.Length; series++)
        {
            PointF? previous = null;
            int index = 0;
            foreach (double[] sample in _samples)
            {
                // Samples spread evenly from the left edge to the right edge. With 60 samples,
                // index 59 lands on the right edge. A single sample sits at the right edge, and no
                // segment is drawn for it.
                float x = _samples.Count <= 1 ? viewport.Right : viewport.Left + (float)index / (_samples.Count - 1) * viewport.Width;
                // Each value is clamped to between 0 and max, so values over a fixed maximum are
                // drawn at the top edge.
                float y = viewport.Bottom - (float)Math.Clamp(sample[series] / max, 0, 1) * viewport.Height;
                PointF point = new(x, y);
                if (previous is PointF p)
                {
                    using Pen pen = new(ChartSeriesColors[series % ChartSeriesColors.Length], 2);
                    g.DrawLine(pen, p, point);
                }
                previous = point;
                index++;
            }
        }
        g.Restore(plotState);
        TextRenderer.DrawText(g, $"{max:N0}", Font, new Point(3, plot.Top - 7), SystemColors.GrayText);
        TextRenderer.DrawText(g, Unit, Font, new Rectangle(42, Height - 34, Width - 55, 18), SystemColors.GrayText);
        TextRenderer.DrawText(g, "Wheel: zoom · Drag: pan · Double-click: reset", Font, new Rectangle(Width - 210, 4, 205, 18), SystemColors.GrayText, TextFormatFlags.Right | TextFormatFlags.EndEllipsis);
        int x0 = 12;
        int y0 = Height - 18;
        for (int i = 0; i < _seriesNames.Length; i++)
        {
            using SolidBrush brush = new(ChartSeriesColors[i % ChartSeriesColors.Length]);
            g.FillRectangle(brush, x0, y0 + 2, 9, 9);
            TextRenderer.DrawText(g, _seriesNames[i], Font, new Point(x0 + 13, y0 - 2), ForeColor);
            // The next legend entry starts after the 9-pixel swatch, the gaps and the measured
            // name width.
            x0 += 18 + TextRenderer.MeasureText(_seriesNames[i], Font).Width;
        }
    }

    /// <summary>
    /// Series beyond the fourth reuse these colors in order, through the modulo.
    /// </summary>
    private static readonly Color[] ChartSeriesColors =
    [
        Color.FromArgb(38, 139, 210),
        Color.FromArgb(220, 80, 65),
        Color.FromArgb(46, 160, 100),
        Color.FromArgb(174, 113, 204),
    ];
}
