// Stand-in for the LiveCharts.Wpf package (not served): charts are a renderer, so the chart is a plain
// control that holds the series it is given; ColumnSeries holds what the program sets on it.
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

    /// <summary>Holds the series the view binds; draws nothing.</summary>
    public class CartesianChart : Control
    {
        public static readonly System.Windows.DependencyProperty SeriesProperty =
            System.Windows.DependencyProperty.Register(nameof(Series), typeof(SeriesCollection), typeof(CartesianChart));

        public SeriesCollection Series
        {
            get => (SeriesCollection)GetValue(SeriesProperty);
            set => SetValue(SeriesProperty, value);
        }
    }
}
