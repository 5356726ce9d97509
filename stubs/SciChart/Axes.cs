// Stand-in for SciChart's axes (SciChart.Charting.Visuals.Axes, SciChart.Charting.Visuals.Events).
using System;
using System.Windows;
using SciChart.Charting.Visuals.Events;
using SciChart.Data.Model;

namespace SciChart.Charting.Visuals.Events
{
    public class VisibleRangeChangedEventArgs : EventArgs
    {
    }
}

namespace SciChart.Charting.Visuals.Axes
{
    public enum AutoRange
    {
        Always,
        Never
    }

    /// <summary>
    /// An axis: it keeps its visible range and raises VisibleRangeChanged when the range changes to
    /// one of other bounds.
    /// </summary>
    public class NumericAxis : FrameworkElement
    {
        public static readonly DependencyProperty VisibleRangeProperty =
            DependencyProperty.Register("VisibleRange", typeof(IRange), typeof(NumericAxis),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnVisibleRangeChanged));

        public event EventHandler<VisibleRangeChangedEventArgs> VisibleRangeChanged;

        /// <summary>
        /// Series are put on an axis by this id; both default to the same one.
        /// </summary>
        public string Id { get; set; } = SciChartSurface.DefaultAxisId;

        public IRange VisibleRange
        {
            get => (IRange)GetValue(VisibleRangeProperty);
            set => SetValue(VisibleRangeProperty, value);
        }

        public AutoRange AutoRange { get; set; }

        private static void OnVisibleRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (Equals(e.OldValue, e.NewValue)) return;
            var axis = (NumericAxis)d;
            axis.VisibleRangeChanged?.Invoke(axis, new VisibleRangeChangedEventArgs());
        }
    }
}
