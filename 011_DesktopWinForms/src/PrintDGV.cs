using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;

namespace Desktop.WinForms
{
    /// <summary>
    /// Prints the visible columns and rows of a grid as a table, page after page, with the title
    /// above the table on the first page.
    /// </summary>
    public static class PrintDGV
    {
        private const float CellPadding = 4;

        /// <summary>
        /// Asks for the printer first, or shows a preview instead when preview is true.
        /// fitToPageWidth scales the columns so the table fills the printable width.
        /// </summary>
        public static void Print(DataGridView grid, PrinterSettings printerSettings, string title, bool fitToPageWidth,
            bool landscape, bool preview)
        {
            if (grid == null)
            {
                throw new ArgumentNullException(nameof(grid));
            }

            List<DataGridViewColumn> columns = grid.Columns.Cast<DataGridViewColumn>()
                .Where(c => c.Visible && !(c is DataGridViewImageColumn))
                .OrderBy(c => c.DisplayIndex).ToList();
            List<DataGridViewRow> rows = grid.Rows.Cast<DataGridViewRow>().Where(r => r.Visible).ToList();
            int nextRow = 0;

            using (var document = new PrintDocument())
            {
                if (printerSettings != null)
                {
                    document.PrinterSettings = printerSettings;
                }

                document.DefaultPageSettings.Landscape = landscape;
                document.BeginPrint += (s, e) => nextRow = 0;
                document.PrintPage += (s, e) =>
                {
                    nextRow = PrintPage(e, grid, columns, rows, nextRow, title, fitToPageWidth);
                    e.HasMorePages = nextRow < rows.Count;
                };

                if (preview)
                {
                    using (var dialog = new PrintPreviewDialog { Document = document })
                    {
                        dialog.ShowDialog();
                    }

                    return;
                }

                using (var dialog = new PrintDialog { Document = document, UseEXDialog = true })
                {
                    if (dialog.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }
                }

                document.Print();
            }
        }

        /// <summary>
        /// Returns the index of the first row that did not fit on the page.
        /// </summary>
        private static int PrintPage(PrintPageEventArgs e, DataGridView grid, List<DataGridViewColumn> columns,
            List<DataGridViewRow> rows, int firstRow, string title, bool fitToPageWidth)
        {
            Rectangle area = e.MarginBounds;
            Graphics graphics = e.Graphics;
            Font font = grid.Font;
            float lineHeight = font.GetHeight(graphics) + CellPadding;
            float y = area.Top;

            if (firstRow == 0 && !string.IsNullOrEmpty(title))
            {
                using (var titleFont = new Font(font.FontFamily, font.Size * 1.5f, FontStyle.Bold))
                {
                    graphics.DrawString(title, titleFont, Brushes.Black, area.Left, y);
                    y += titleFont.GetHeight(graphics) * 1.5f;
                }
            }

            float[] widths = columns.Select(c => (float) Math.Max(c.Width, 10)).ToArray();
            float total = widths.Sum();
            if (fitToPageWidth || total > area.Width)
            {
                for (int i = 0; i < widths.Length; i++)
                {
                    widths[i] = widths[i] * area.Width / total;
                }
            }

            var format = new StringFormat { Trimming = StringTrimming.EllipsisCharacter, FormatFlags = StringFormatFlags.NoWrap };
            using (var headerFont = new Font(font, FontStyle.Bold))
            {
                DrawRow(graphics, headerFont, area.Left, y, lineHeight, widths, columns.Select(c => c.HeaderText), format);
            }

            y += lineHeight;
            int row = firstRow;
            while (row < rows.Count && y + lineHeight <= area.Bottom)
            {
                DrawRow(graphics, font, area.Left, y, lineHeight, widths,
                    columns.Select(c => rows[row].Cells[c.Index].FormattedValue?.ToString() ?? string.Empty), format);
                y += lineHeight;
                row++;
            }

            // A page always takes at least one row, so printing ends even when a row is taller than
            // the page.
            return row == firstRow ? firstRow + 1 : row;
        }

        private static void DrawRow(Graphics graphics, Font font, float x, float y, float height, float[] widths,
            IEnumerable<string> texts, StringFormat format)
        {
            int i = 0;
            foreach (string text in texts)
            {
                var cell = new RectangleF(x, y, widths[i], height);
                graphics.DrawRectangle(Pens.Gray, cell.X, cell.Y, cell.Width, cell.Height);
                graphics.DrawString(text, font, Brushes.Black,
                    new RectangleF(cell.X + CellPadding / 2, cell.Y + CellPadding / 2, cell.Width - CellPadding, cell.Height - CellPadding), format);
                x += widths[i];
                i++;
            }
        }
    }
}
