// Stand-in for the LiveCharts.Wpf package (not served): charts are a renderer, so the chart is a plain
// control; ColumnSeries holds what the program sets on it.
using System.Windows.Controls;
using System.Windows.Media;

namespace LiveCharts.Wpf
{
    public class ColumnSeries : ISeriesView
    {
        public string Title { get; set; }
        public IChartValues Values { get; set; }
        public Brush Fill { get; set; }
    }

    public class CartesianChart : Control
    {
    }
}
