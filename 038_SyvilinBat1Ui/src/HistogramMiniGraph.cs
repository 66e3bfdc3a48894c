/*
 * Draws a small bar histogram: one 2 px wide slot per count, an axis line on the bottom row, and
 * bar heights scaled so that the largest count fits the rows above the axis. A fractional
 * remainder of a bar is shown as one semi-transparent pixel on top.
 */
using System;
using System.Drawing;

namespace Syvilin.Bat1.Ui
{
    internal static class HistogramMiniGraph
    {
        private const int SLOT_WIDTH = 2;
        private static Color defaultSlotColor = Color.FromArgb(110, 110, 110);
        private static Color defaultAxisColor = Color.FromArgb(140, 140, 140);

        public static void Draw(int[] counts, Graphics graphics, Color slotColor, Color axisColor, int maxHeight, int topMargin, bool isNormalized)
        {
            var max = 0;
            foreach (var count in counts)
            {
                if (count > max)
                {
                    max = count;
                }
            }

            var axis = new Pen(axisColor);
            graphics.DrawLine(axis, 0, topMargin + maxHeight - 1, counts.Length * SLOT_WIDTH, topMargin + maxHeight - 1);

            // From here on, maxHeight excludes the axis row.
            maxHeight--;
            float unit;
            // Normalized scaling uses the exact counts-per-pixel ratio; otherwise the ratio is
            // rounded up to a whole number. With 50 rows, a maximum of 250 gives 5 in both modes,
            // while 260 gives 5.2 normalized and 6 otherwise.
            if (isNormalized)
            {
                unit = (float) max / maxHeight;
            }
            else
            {
                unit = (max % maxHeight > 0) ? max / maxHeight + 1 : (int) ((float) max / maxHeight);
            }

            // If all counts are zero the unit is 0, and setting it to 1 avoids dividing by zero.
            if (unit.Equals(0))
            {
                unit = 1;
            }

            var x = 0;
            foreach (var count in counts)
            {
                var currentUnit = count / unit;

                graphics.FillRectangle(new SolidBrush(slotColor), x, maxHeight - (int) currentUnit + topMargin, SLOT_WIDTH, (int) currentUnit);

                if ((count > 0) && ((int) currentUnit < maxHeight - topMargin)) // Sonst ist es schon gleich breit wie die Slots daneben
                {
                    // The fraction of the bar sets the top pixel's alpha: count 13 with a unit of
                    // 5 is 2.6, so 2 full pixels and one at alpha 153.
                    var opacity = (int) (255.0 * (currentUnit - (int) currentUnit));
                    graphics.FillRectangle(new SolidBrush(Color.FromArgb(opacity, slotColor)), x, maxHeight - (int) currentUnit - 1 + topMargin, SLOT_WIDTH, 1);
                }

                x += SLOT_WIDTH;
            }
        }

        public static void Draw(int[] counts, Graphics graphics, int maxHeight, int topMargin, bool isNormalized)
        {
            Draw(counts, graphics, defaultSlotColor, defaultAxisColor, maxHeight, topMargin, isNormalized);
        }

        /// <summary>
        /// Matches the x step used by Draw.
        /// </summary>
        public static int GetTotalWidth(int slotsCount)
        {
            return slotsCount * SLOT_WIDTH;
        }
    }
}
