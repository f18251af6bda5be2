// Stand-in for LiveCharts' ChartValues<T> and ScatterPoint: a collection of x/y points.
using System.Collections.ObjectModel;

namespace LiveCharts
{
    public class ChartValues<T> : ObservableCollection<T>
    {
    }
}

namespace LiveCharts.Defaults
{
    public class ScatterPoint
    {
        public ScatterPoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }
    }
}
