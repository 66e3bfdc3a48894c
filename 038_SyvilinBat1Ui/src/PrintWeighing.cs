/*
 * Prints a weighing report on one page: the caller fills the properties, then Print shows a print
 * dialog and, on OK, PrintPage draws a header, the statistics in two columns (with a flock block
 * first when IsFlock is set) and the graphs below them. A single running y position is passed by
 * ref through each drawing helper, so each block starts where the previous one ended and the call
 * order fixes the page layout. Any exception raised while drawing is shown in a message box
 * instead of being propagated to the printing code.
 */
using Syvilin.Bat1.Library.Device.Helpers;
using Syvilin.Bat1.Library.Device.Models;
using Syvilin.Bat1.Library.Device.Models.Flag;
using Syvilin.Bat1.Ui.Extensions;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using Syvilin.Bat.Common.Units;
using Syvilin.Bat1.Models.Statistics;
using Syvilin.Bat1.Ui.Properties;
using ZedGraph;

namespace Syvilin.Bat1.Ui
{
    public class PrintWeighing
    {
        /// <summary>
        /// Upper limit for each graph's height, in the same units as the page margin bounds, so a
        /// single graph does not stretch over the whole remaining page.
        /// </summary>
        private const int MaximumGraphHeight = 300;

        private readonly Font font = new Font("Arial", 10);

        public PrintWeighing()
        {
        }

        public bool IsFlock { get; set; }
        public bool IsTotal { get; set; }
        public StatisticResult StatisticResult { get; set; }
        public IEnumerable<ZedGraphControl> Graphs { get; set; }
        public FlagItem Flag { get; set; }
        public WeightUnits Units { get; set; }
        public string FileName { get; set; }

        public DateTime From { get; set; }
        public DateTime To { get; set; }
        public int Day { get; set; }

        public float Target { get; set; }

        public float Difference { get; set; }

        public int CountAbove { get; set; }
        public int CountBelow { get; set; }
        public float Gain { get; set; }

        public void Print()
        {
            // Uses the PrinterSettings object shared through Program, so printer choices made in
            // the dialog carry over to later prints in the same session.
            PrintDocument pd = new PrintDocument {PrinterSettings = Program.PrinterSettings};
            pd.DefaultPageSettings.Landscape = false;
            // PrintPage never sets HasMorePages, so the report is always exactly one page.
            pd.PrintPage += PrintPage;

            using (PrintDialog printDialog = new PrintDialog {Document = pd})
            {
                if (printDialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                pd.Print();
            }
        }

        private void PrintText(Graphics graphics, float x, float y, string text)
        {
            graphics.DrawString(text, font, Brushes.Black, x, y, new StringFormat());
        }

        private string RoundWeight(float weight)
        {
            // Rounds the weight for the current Units and appends the unit's localized label.
            return DisplayFormat.RoundWeight(weight, Units) + " " + Units.ToLocalizableString();
        }

        private void PrintPage(object sender, PrintPageEventArgs e)
        {
            float x1 = e.MarginBounds.Left;
            float y = e.MarginBounds.Top;
            // Line spacing is 1.2 times the font height to leave a gap between rows; every
            // vertical step below is a multiple of this.
            float lineHeight = 1.2f * font.GetHeight(e.Graphics);

            float y2 = y;
            float x1Column = x1;
            // The second column starts at the horizontal middle of the margin area, e.g. Left 100
            // and Width 650 give 100 + 325 = 425.
            float x2Column = x1 + e.MarginBounds.Width / 2f;

            try
            {
                PrintHeader(e.Graphics, lineHeight, x1Column, x2Column, ref y2);

                PrintStatisticData(e.Graphics, lineHeight, x1Column, x2Column, ref y2);

                // Space before graphs
                y2 += lineHeight;

                PrintGraphs(e.Graphics, lineHeight, ref y2, e.MarginBounds);
            }
            catch (System.Exception exception)
            {
                // Whatever was drawn before the exception still goes to the printer, because the
                // handler returns normally.
                MessageBox.Show(exception.Message, Resources.ERROR, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void PrintHeader(Graphics graphics, float lineHeight, float x1, float x2, ref float y)
        {
            PrintText(graphics, x1, y, Resources.FILE + ": " + FileName);
            // The sex limit is printed only when Flag differs from a FlagItem for FilterFlag.All,
            // as decided by FlagItem's own comparison.
            if (Flag != new FlagItem(FilterFlag.All))
            {
                PrintText(graphics, x2, y, Resources.SEX_LIMIT + ": " + Flag.ToLocalizableString());
            }
            // One and a half lines after the file row to separate the header from the dates.
            y += 1.5f * lineHeight;

            // A total report covers no single period, so the From/To row and its line are left
            // out.
            if (!IsTotal)
            {
                PrintText(graphics, x1, y, Resources.FROM + ": " + From.ToString("G"));
                PrintText(graphics, x2, y, Resources.TO + ": " + To.ToString("G"));

                y += lineHeight;
            }
        }

        private void PrintStatisticData(Graphics graphics, float lineHeight, float x1, float x2, ref float y)
        {
            if (IsFlock)
            {
                PrintFlockData(graphics, lineHeight, x1, x2, ref y);
            }

            y += 0.5f * lineHeight; // Space after flock data

            // COUNT/AVERAGE
            PrintText(graphics, x1, y, Resources.COUNT + ": " + StatisticResult.Count.ToString("N0"));
            PrintText(graphics, x2, y, Resources.AVERAGE + ": " + RoundWeight(StatisticResult.Average));

            y += lineHeight;

            // ST DEVIATION / CV
            PrintText(graphics, x1, y, Resources.ST_DEVIATION + ": " + RoundWeight(StatisticResult.Sigma));
            PrintText(graphics, x2, y, Resources.CV + ": " + DisplayFormat.Cv(StatisticResult.Cv) + " %");

            y += lineHeight;

            // UNIFORMITY / SPEED
            PrintText(graphics, x1, y, Resources.UNIFORMITY + ": " + DisplayFormat.Cv(StatisticResult.Uniformity) +
                                    " %");
            PrintText(graphics, x2, y,
                Resources.SPEED + ": " + StatisticResult.WeighingSpeed.ToString("N0") + " " +
                Resources.PER_HOUR);
            y += lineHeight;

            // The fleshing score row, and its extra line of height, appear only when a score is
            // present.
            if (StatisticResult.AverageFleshingScore != null)
            {
                PrintText(graphics, x1, y,
                    Resources.AverageFleshingScore + ": " +
                    DisplayFormat.RoundNumber(StatisticResult.AverageFleshingScore));
                y += lineHeight;
            }
        }

        private void PrintFlockData(Graphics graphics, float lineHeight, float x1, float x2, ref float y)
        {
            y += 0.5f * lineHeight; // Space before flock data

            PrintText(graphics, x1, y, Resources.DAY + ": " + Day);
            PrintText(graphics, x2, y, Resources.GAIN + ": " + RoundWeight(Gain));

            y += lineHeight;

            // TARGET/ABOVE
            PrintText(graphics, x1, y, Resources.TARGET + ": " + RoundWeight(Target));
            PrintText(graphics, x2, y, Resources.ABOVE + ": " + CountAbove.ToString("N0"));

            y += lineHeight;

            // DIFFERENCE/BELOW
            PrintText(graphics, x1, y, Resources.DIFFERENCE + ": " + RoundWeight(Difference));
            PrintText(graphics, x2, y, Resources.BELOW + ": " + CountBelow.ToString("N0"));

            y += lineHeight;
        }

        private void PrintGraphs(Graphics graphics, float lineHeight, ref float y, Rectangle pageArea)
        {
            // If there are more graphs, divide area to equal parts
            int numberOfGraphs = Graphs.Count();
            // Splits the space left below y into equal parts, after one line of spacing per graph.
            // Example: page height 1000, top 100, y 500, line height 20 and 2 graphs give (1000 -
            // 500 - 100 - 40) / 2 = 180 per graph. With zero graphs the loop below never runs.
            float graphHeight = (pageArea.Height - y - pageArea.Top - lineHeight * numberOfGraphs) / numberOfGraphs;
            // Ограничить высоту графиков
            if (graphHeight > MaximumGraphHeight)
            {
                graphHeight = MaximumGraphHeight;
            }

            for (int i = 0; i < numberOfGraphs; i++)
            {
                ZedGraphControl graph = Graphs.ElementAt(i);

                // Save original graph rect
                RectangleF rect = graph.MasterPane.Rect;

                // Change the size of the graph and draw it
                RectangleF graphRect = new RectangleF(pageArea.Left, y, pageArea.Width, graphHeight);
                graph.MasterPane.ReSize(graphics, graphRect);
                graph.MasterPane.Draw(graphics);

                // Get back the size of the original graph
                graph.MasterPane.Rect = rect;
                graph.MasterPane.ReSize(graphics, rect);

                // Space before next graph
                if (i + 1 < numberOfGraphs)
                {
                    y += graphRect.Height;
                    y += lineHeight;
                }
            }
        }
    }
}
