// Stand-in for the LiveCharts package (not served): the chart data types the program fills.
using System.Collections;
using System.Collections.ObjectModel;

namespace LiveCharts
{
    /// <summary>The values of one series.</summary>
    public interface IChartValues : IList
    {
    }

    public class ChartValues<T> : ObservableCollection<T>, IChartValues
    {
    }

    /// <summary>A series the chart draws.</summary>
    public interface ISeriesView
    {
        string Title { get; set; }
        IChartValues Values { get; set; }
    }

    /// <summary>The series of one chart.</summary>
    public class SeriesCollection : ObservableCollection<ISeriesView>
    {
    }
}
