/*
 * Draws a horizontal bar chart on a canvas from a list of ModelChart entries: each row shows the
 * entry's xValue as a label, a bar whose length is its share of the largest yValue, and the yValue
 * with two decimals after the bar. The list is kept from the constructor and read again on every
 * redraw. Each size change of the canvas rebuilds all shapes, so rows and bars always fit the
 * current ActualWidth and ActualHeight.
 */
using Company.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Company.ViewsDialog
{
    /// <summary>
    /// Horizontal bar chart: one bar per entry, length relative to the largest value
    /// </summary>
    public partial class WChartDeptEmployee : Window
    {
        /// <summary>
        /// Held by reference and read at each redraw, so the entries must stay valid while the
        /// window is open.
        /// </summary>
        private List<ModelChart> charts;
        /// <summary>
        /// Fixed width for the labels on the left; the bar starts right after it.
        /// </summary>
        private const double labelWidth = 150;
        /// <summary>
        /// Width kept free on the right for the value text behind the longest bar.
        /// </summary>
        private const double valueWidth = 110;

        public WChartDeptEmployee(Window owner, String title, List<ModelChart> charts)
        {
            InitializeComponent();
            Owner = owner;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Title = title;
            this.charts = charts;
        }

        private void canvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            drawChart();
        }

        private void drawChart()
        {
            // Every resize redraws, so the old shapes must go first or they would stack up.
            canvas.Children.Clear();
            if (charts.Count == 0) return;

            // Max throws on an empty list, which the Count check above rules out.
            decimal max = charts.Max(c => c.yValue);
            // Space for the longest bar, e.g. a width of 600 gives 600 - 150 - 110 = 340; on a
            // narrow canvas it is 0 rather than negative.
            double barSpace = Math.Max(0, canvas.ActualWidth - labelWidth - valueWidth);
            // Each entry gets an equal share of the height, e.g. 400 high with 5 entries gives
            // rows of 80.
            double rowHeight = canvas.ActualHeight / charts.Count;

            for (int i = 0; i < charts.Count; i++)
            {
                ModelChart chart = charts[i];
                // With max 5000 and a yValue of 2500, the bar below gets 0.5 * 340 = 170.
                double top = i * rowHeight;
                // all values zero (or below): no bar instead of a division by zero
                double length = max > 0 ? Math.Max(0, (double)(chart.yValue / max)) * barSpace : 0;

                TextBlock label = new TextBlock();
                label.Text = chart.xValue;
                label.Width = labelWidth - 5;
                label.TextTrimming = TextTrimming.CharacterEllipsis;
                Canvas.SetLeft(label, 0);
                // Label, bar and value all start 20% down the row; the bar fills 60% of the row,
                // which leaves a 20% gap below it.
                Canvas.SetTop(label, top + rowHeight * 0.2);
                canvas.Children.Add(label);

                Rectangle bar = new Rectangle();
                bar.Width = length;
                bar.Height = rowHeight * 0.6;
                bar.Fill = Brushes.SteelBlue;
                Canvas.SetLeft(bar, labelWidth);
                Canvas.SetTop(bar, top + rowHeight * 0.2);
                canvas.Children.Add(bar);

                TextBlock value = new TextBlock();
                value.Text = chart.yValue.ToString("#,##0.00");
                // The value sits 5 units after the end of the bar; with a zero-length bar it
                // stands right at labelWidth.
                Canvas.SetLeft(value, labelWidth + length + 5);
                Canvas.SetTop(value, top + rowHeight * 0.2);
                canvas.Children.Add(value);
            }
        }

        private void bnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
