using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Syvilin.Bat1.Models.Statistics;
using ZedGraph;

namespace Syvilin.Bat1.Ui.Forms.UserControls
{
    /// <summary>
    /// A bar graph: either a weight histogram with the uniformity band marked around the average,
    /// or one bar per named item (e.g. the count of each flag).
    /// </summary>
    public class UserControlHistogram : UserControl
    {
        /// <summary>
        /// Slots outside the uniformity band.
        /// </summary>
        private static readonly Color BarColor = Color.FromArgb(79, 129, 189);
        /// <summary>
        /// Slots inside the uniformity band.
        /// </summary>
        private static readonly Color UniformityColor = Color.FromArgb(60, 200, 60);

        private IContainer components;

        public UserControlHistogram()
        {
            InitializeComponent();
            GraphPane pane = Graph.GraphPane;
            pane.Title.IsVisible = false;
            pane.Legend.IsVisible = false;
            pane.YAxis.Title.IsVisible = false;
            // With a text axis the bars sit at 1..n, so the x values passed to AddBar are
            // ordinals, not weights.
            pane.XAxis.Type = AxisType.Text;
            pane.BarSettings.MinClusterGap = 0.2f;
            // The constructor leaves the graph in the screen look until SetForPrinting is called.
            SetForScreen();
        }

        public ZedGraphControl Graph { get; private set; }

        public string XAxisTitle
        {
            get { return Graph.GraphPane.XAxis.Title.Text; }
            set { Graph.GraphPane.XAxis.Title.Text = value; }
        }

        public void ClearData()
        {
            Graph.GraphPane.CurveList.Clear();
            Graph.GraphPane.GraphObjList.Clear();
            // Emptied so the labels of earlier data do not stay on the axis when SetData returns
            // early on null.
            Graph.GraphPane.XAxis.Scale.TextLabels = new string[0];
            Graph.AxisChange();
            Graph.Invalidate();
        }

        /// <summary>
        /// One bar per histogram slot, labelled with the slot's weight. Slots within
        /// uniformityRange percent of the average are drawn in the uniformity colour.
        /// </summary>
        public void SetData(Histogram histogram, float average, int uniformityRange)
        {
            ClearData();
            if (histogram == null)
            {
                return;
            }

            double[] values = histogram.Values.ToArray();
            double[] counts = histogram.Counts.Select(c => (double) c).ToArray();
            // The band is a percentage of the average: an average of 2.0 and a range of 10 give
            // 1.8 to 2.2, both ends included.
            double low = average * (100 - uniformityRange) / 100.0;
            double high = average * (100 + uniformityRange) / 100.0;

            var inside = new double[counts.Length];
            var outside = new double[counts.Length];
            for (int i = 0; i < counts.Length; i++)
            {
                // A count with no matching value has no weight to test, so it is drawn outside the
                // band.
                bool isInside = i < values.Length && values[i] >= low && values[i] <= high;
                inside[i] = isInside ? counts[i] : 0;
                outside[i] = isInside ? 0 : counts[i];
            }

            GraphPane pane = Graph.GraphPane;
            // Each slot has its count in exactly one of the two series and zero in the other.
            // Stacked, every slot shows a single bar in one colour.
            pane.BarSettings.Type = BarType.Stack;
            // Up to three decimals with trailing zeros dropped: 1.250 shows as "1.25" and 2.0 as
            // "2".
            pane.XAxis.Scale.TextLabels = values.Select(v => v.ToString("0.###")).ToArray();
            pane.AddBar(null, Ordinals(counts.Length), outside, BarColor).Bar.Fill = new Fill(BarColor);
            pane.AddBar(null, Ordinals(counts.Length), inside, UniformityColor).Bar.Fill = new Fill(UniformityColor);
            Graph.AxisChange();
            Graph.Invalidate();
        }

        /// <summary>
        /// One bar per item, labelled with its key, in the dictionary's order.
        /// </summary>
        public void SetData(Dictionary<string, int> items)
        {
            // Clears first, so a null dictionary leaves an empty graph.
            ClearData();
            if (items == null)
            {
                return;
            }

            GraphPane pane = Graph.GraphPane;
            pane.BarSettings.Type = BarType.Cluster;
            pane.XAxis.Scale.TextLabels = items.Keys.ToArray();
            pane.AddBar(null, Ordinals(items.Count), items.Values.Select(v => (double) v).ToArray(), BarColor).Bar.Fill = new Fill(BarColor);
            Graph.AxisChange();
            Graph.Invalidate();
        }

        /// <summary>
        /// X values 1..count: a text axis puts the n-th label at n.
        /// </summary>
        private static double[] Ordinals(int count)
        {
            // Zero gives an empty array.
            return Enumerable.Range(1, count).Select(i => (double) i).ToArray();
        }

        /// <summary>
        /// White background and no fills around the graph, for paper.
        /// </summary>
        public void SetForPrinting()
        {
            Graph.GraphPane.Fill = new Fill(Color.White);
            Graph.GraphPane.Chart.Fill = new Fill(Color.White);
            Graph.GraphPane.Border.IsVisible = false;
        }

        public void SetForScreen()
        {
            Graph.GraphPane.Fill = new Fill(SystemColors.Control);
            Graph.GraphPane.Chart.Fill = new Fill(Color.White);
            Graph.GraphPane.Border.IsVisible = false;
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
            Graph = new ZedGraphControl();
            SuspendLayout();

            Graph.Dock = DockStyle.Fill;
            Graph.IsEnableZoom = false;
            Graph.IsShowContextMenu = false;
            Graph.Name = "Graph";

            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(Graph);
            Name = "UserControlHistogram";
            Size = new Size(400, 200);
            ResumeLayout(false);
        }
    }
}
