using System.Drawing;
using System.Windows.Forms;

namespace Syvilin.Bat1.Ui.Helpers
{
    /// <summary>
    /// Draws the main toolbar flat on its own background colour, without a border, with the
    /// checked page button on a light blue background.
    /// </summary>
    public class ToolStripRenderer : ToolStripProfessionalRenderer
    {
        private static readonly Color CheckedColor = Color.FromArgb(193, 227, 255);
        private static readonly Color HotColor = Color.FromArgb(229, 243, 255);

        public ToolStripRenderer()
        {
            // Square corners, to match the flat fill drawn below.
            RoundedEdges = false;
        }

        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
        {
            using (var brush = new SolidBrush(e.ToolStrip.BackColor))
            {
                e.Graphics.FillRectangle(brush, e.AffectedBounds);
            }
        }

        /// <summary>
        /// Left empty so no border line is drawn around the toolbar.
        /// </summary>
        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
        }

        protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
        {
            var button = e.Item as ToolStripButton;
            // Other items and idle buttons show the strip's own background painted in
            // OnRenderToolStripBackground.
            if (button == null || (!button.Checked && !button.Selected))
            {
                return;
            }

            // Checked wins over hover, so the current page button keeps the darker blue under the
            // mouse.
            using (var brush = new SolidBrush(button.Checked ? CheckedColor : HotColor))
            {
                // The item's Graphics starts at the item's top left, hence Point.Empty.
                e.Graphics.FillRectangle(brush, new Rectangle(Point.Empty, e.Item.Size));
            }
        }
    }
}
