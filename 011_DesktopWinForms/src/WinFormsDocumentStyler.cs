/*
 * Walks a control tree and restyles every TabControl and DataGridView below the root, once per
 * control. Apply enumerates descendants depth-first and dispatches each one by type. Each styling
 * method records its control in a weak table, so repeated calls do not reapply settings or attach
 * DrawTab a second time. Tabs switch to owner drawing, and DrawTab then paints each tab's fill,
 * border, optional image and caption, rotating the caption on left or right strips.
 */
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;

namespace Desktop.WinForms;

/// <summary>
/// Applies document-oriented chrome: owner-drawn tabs (with rotated captions on vertical tab strips)
/// and a strong grid-header band.
/// </summary>
public static class WinFormsDocumentStyler
{
    /// <summary>
    /// These tables only mark controls that are already styled; they do not keep them alive. Only
    /// the presence of a key is ever checked.
    /// </summary>
    private static readonly ConditionalWeakTable<TabControl, object> StyledTabs = new();
    private static readonly ConditionalWeakTable<DataGridView, object> StyledGrids = new();

    public static void Apply(Control root)
    {
        ArgumentNullException.ThrowIfNull(root);

        foreach (var control in EnumerateControls(root))
        {
            switch (control)
            {
                case TabControl tabs:
                    StyleTabs(tabs);
                    break;
                case DataGridView grid:
                    StyleGrid(grid);
                    break;
            }
        }
    }

    /// <summary>
    /// Yields children before their own descendants, recursing to any depth, and never yields root
    /// itself, so passing a TabControl directly to Apply leaves that control unstyled.
    /// </summary>
    private static IEnumerable<Control> EnumerateControls(Control root)
    {
        foreach (Control child in root.Controls)
        {
            yield return child;
            foreach (var descendant in EnumerateControls(child))
                yield return descendant;
        }
    }

    private static void StyleTabs(TabControl tabs)
    {
        // Without this guard, a second Apply would add DrawTab again and each tab would be painted
        // twice.
        if (StyledTabs.TryGetValue(tabs, out _)) return;

        var vertical = tabs.Alignment is TabAlignment.Left or TabAlignment.Right;
        tabs.Appearance = vertical ? TabAppearance.Normal : TabAppearance.Buttons;
        tabs.DrawMode = TabDrawMode.OwnerDrawFixed;
        tabs.SizeMode = TabSizeMode.Fixed;
        tabs.Multiline = true;
        tabs.ItemSize = vertical ? new Size(120, 32) : new Size(150, 32);
        tabs.Padding = vertical ? new Point(4, 4) : new Point(10, 4);
        tabs.DrawItem += DrawTab;
        StyledTabs.Add(tabs, new object());
    }

    private static void DrawTab(object? sender, DrawItemEventArgs args)
    {
        // The index check rejects indexes outside the page collection before it is indexed.
        if (sender is not TabControl tabs || args.Index < 0 || args.Index >= tabs.TabPages.Count) return;
        var page = tabs.TabPages[args.Index];
        var selected = args.State.HasFlag(DrawItemState.Selected);

        var fill = selected ? page.BackColor : Color.FromArgb(244, 246, 249);
        var border = selected ? Color.FromArgb(42, 105, 165) : Color.FromArgb(185, 193, 203);
        var text = selected ? Color.FromArgb(20, 55, 90) : Color.FromArgb(50, 57, 66);

        using var background = new SolidBrush(fill);
        using var pen = new Pen(border, selected ? 1.6f : 1f);
        args.Graphics.FillRectangle(background, args.Bounds);
        // Width and height are reduced by one so the right and bottom edges of the border stay
        // inside Bounds.
        args.Graphics.DrawRectangle(pen, args.Bounds.X, args.Bounds.Y, args.Bounds.Width - 1, args.Bounds.Height - 1);

        if (tabs.Alignment is TabAlignment.Left or TabAlignment.Right)
        {
            var state = args.Graphics.Save();
            // Moves the origin to the tab's centre and then rotates, so the caption reads bottom
            // to top; the layout rectangle swaps width and height around that origin, so a tab 32
            // wide and 120 tall gives (-60, -16, 120, 32).
            args.Graphics.TranslateTransform(args.Bounds.Left + args.Bounds.Width / 2f,
                args.Bounds.Top + args.Bounds.Height / 2f);
            args.Graphics.RotateTransform(-90);
            using var brush = new SolidBrush(text);
            using var format = new StringFormat
            {
                Alignment = StringAlignment.Center,
                LineAlignment = StringAlignment.Center,
                Trimming = StringTrimming.EllipsisCharacter,
                FormatFlags = StringFormatFlags.NoWrap
            };
            args.Graphics.DrawString(page.Text, tabs.Font, brush,
                new RectangleF(-args.Bounds.Height / 2f, -args.Bounds.Width / 2f, args.Bounds.Height, args.Bounds.Width),
                format);
            // Restoring here keeps the focus rectangle below unrotated.
            args.Graphics.Restore(state);
        }
        else
        {
            var textBounds = args.Bounds;
            var imageList = tabs.ImageList;
            // The image sits 8 pixels from the left, centred vertically; with a 16-pixel image the
            // text starts 28 pixels in and loses 30 pixels of width.
            if (imageList is not null && page.ImageIndex >= 0 && page.ImageIndex < imageList.Images.Count)
            {
                var y = args.Bounds.Y + (args.Bounds.Height - imageList.ImageSize.Height) / 2;
                imageList.Draw(args.Graphics, args.Bounds.X + 8, y, page.ImageIndex);
                textBounds.X += imageList.ImageSize.Width + 12;
                textBounds.Width -= imageList.ImageSize.Width + 14;
            }
            else
            {
                textBounds.X += 8;
                textBounds.Width -= 16;
            }

            TextRenderer.DrawText(args.Graphics, page.Text, tabs.Font, textBounds, text,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
        }

        // The focus cue is inset 4 pixels so it stays inside the border.
        if (args.State.HasFlag(DrawItemState.Focus))
            ControlPaint.DrawFocusRectangle(args.Graphics,
                Rectangle.Inflate(args.Bounds, -4, -4), text, fill);
    }

    private static void StyleGrid(DataGridView grid)
    {
        if (StyledGrids.TryGetValue(grid, out _)) return;

        grid.ColumnHeadersVisible = true;
        // Without this, visual styles override the header colours set below.
        grid.EnableHeadersVisualStyles = false;
        grid.ColumnHeadersDefaultCellStyle.BackColor = Color.FromArgb(224, 232, 241);
        grid.ColumnHeadersDefaultCellStyle.ForeColor = Color.FromArgb(30, 42, 56);
        grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        StyledGrids.Add(grid, new object());
    }
}
