// Stand-in for LiveCharts.Wpf's CartesianChart and LineSeries: a plain WPF control drawing each series as a line.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LiveCharts.Defaults;

namespace LiveCharts.Wpf
{
    public class LineSeries : FrameworkElement
    {
        public static readonly DependencyProperty ValuesProperty = DependencyProperty.Register(
            "Values", typeof(IEnumerable), typeof(LineSeries), new PropertyMetadata(null, OnValuesChanged));

        public IEnumerable Values
        {
            get { return (IEnumerable)GetValue(ValuesProperty); }
            set { SetValue(ValuesProperty, value); }
        }

        internal CartesianChart Chart;

        static void OnValuesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var s = (LineSeries)d;
            if (e.OldValue is INotifyCollectionChanged o) o.CollectionChanged -= s.Redraw;
            if (e.NewValue is INotifyCollectionChanged n) n.CollectionChanged += s.Redraw;
            s.Redraw(s, null);
        }

        void Redraw(object sender, NotifyCollectionChangedEventArgs e)
        {
            Chart?.Dispatcher.BeginInvoke(new Action(Chart.InvalidateVisual));
        }
    }

    public class CartesianChart : Control
    {
        public ObservableCollection<LineSeries> Series { get; } = new ObservableCollection<LineSeries>();

        public CartesianChart()
        {
            Series.CollectionChanged += (s, e) =>
            {
                foreach (var l in Series) l.Chart = this;
                InvalidateVisual();
            };
        }

        protected override void OnRender(DrawingContext dc)
        {
            // Values must hold ScatterPoint, since any other element makes Cast throw, though
            // LiveCharts maps many value types.
            var lines = Series.Select(s => (s.Values ?? new ScatterPoint[0]).Cast<ScatterPoint>().ToList()).ToList();
            var all = lines.SelectMany(l => l).Where(p => !double.IsNaN(p.Y)).ToList();
            if (all.Count == 0) return;
            double x0 = all.Min(p => p.X), y0 = all.Min(p => p.Y);
            double sx = ActualWidth / Math.Max(all.Max(p => p.X) - x0, 1e-9);
            double sy = ActualHeight / Math.Max(all.Max(p => p.Y) - y0, 1e-9);
            var brushes = new[] { Brushes.SteelBlue, Brushes.OrangeRed };
            for (int i = 0; i < lines.Count; i++)
            {
                // Segments are straight and unmarked, whereas LiveCharts smooths lines and marks
                // points by default.
                var pen = new Pen(brushes[i % 2], 2);
                Point? last = null;
                foreach (var p in lines[i])
                {
                    if (double.IsNaN(p.Y)) { last = null; continue; }
                    var q = new Point((p.X - x0) * sx, ActualHeight - (p.Y - y0) * sy);
                    if (last != null) dc.DrawLine(pen, last.Value, q);
                    last = q;
                }
            }
        }
    }
}
