/*
 * A DataGridView that paints the selected cells of the column named "ColumnHistogram" itself,
 * drawing the cell's Bitmap value brightened over the selected background. Every other cell,
 * including unselected histogram cells, falls through to the default painting.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Syvilin.Bat1.Ui
{
    public class CustomControlHistogramDataGridView : DataGridView
    {
        private const int PADDING_LEFT = 8;

        private IContainer components;

        public CustomControlHistogramDataGridView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns a new bitmap that the caller must dispose; drawing with a gamma of 0.1 lightens
        /// the image so that it stays readable on the selection color.
        /// </summary>
        private Bitmap IncreaseBrightness(Bitmap bitmap)
        {
            var attributes = new ImageAttributes();
            attributes.SetGamma(0.1f, ColorAdjustType.Bitmap);

            var result = new Bitmap(bitmap.Width, bitmap.Height);

            Graphics.FromImage(result)
                .DrawImage(bitmap,
                    new Rectangle(0, 0, bitmap.Width, bitmap.Height),
                    0,
                    0,
                    bitmap.Width,
                    bitmap.Height,
                    GraphicsUnit.Pixel,
                    attributes);
            return result;
        }

        protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex < 0)
            {
                return;
            }

            if (!Columns.Contains("ColumnHistogram"))
            {
                return;
            }

            if (e.ColumnIndex != Columns["ColumnHistogram"].Index)
            {
                return;
            }

            // Returning without setting Handled leaves these cells to the grid's own painting.
            if ((e.State & DataGridViewElementStates.Selected) != DataGridViewElementStates.Selected)
            {
                return;
            }

            e.PaintBackground(e.CellBounds, true);

            // With no bitmap, only the selected background is drawn, and Handled stops the default
            // painting from drawing over it.
            if ((Bitmap) e.Value == null)
            {
                e.Handled = true;
                return;
            }

            var lightBitmap = IncreaseBrightness((Bitmap) e.Value);
            // Centers the image vertically; for example, a 20 px high bitmap in a 30 px cell
            // starts at Y + 5.
            var y = e.CellBounds.Y + (e.CellBounds.Height - lightBitmap.Height) / 2;

            if (lightBitmap.Width <= e.CellBounds.Width)
            {
                e.Graphics.DrawImage(lightBitmap, e.CellBounds.X + PADDING_LEFT, y);
            }
            else
            {
                // A bitmap wider than the cell is cropped to its middle: 200 px in a 120 px cell
                // copies source x 40 to 160, drawn without the left padding.
                var rectangle = new Rectangle(lightBitmap.Width / 2 - e.CellBounds.Width / 2, 0, e.CellBounds.Width, lightBitmap.Height);
                e.Graphics.DrawImage(lightBitmap, e.CellBounds.X, y, rectangle, GraphicsUnit.Pixel);
            }

            lightBitmap.Dispose();
            e.Handled = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}
