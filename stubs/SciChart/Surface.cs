// Stand-in for SciChart's chart surface, its series binding and viewport manager
// (SciChart.Charting.Visuals, SciChart.Charting.ViewportManagers, SciChart.Core.Extensions).
// The surface keeps its axes, series and modifier and draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using SciChart.Charting.ChartModifiers;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.ViewportManagers;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Data.Model;

[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "SciChart.Charting.Visuals")]
[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "SciChart.Charting.Visuals.Axes")]
[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "SciChart.Charting.ChartModifiers")]

namespace SciChart.Charting.Visuals
{
    public class SciChartSurface : Control
    {
        internal const string DefaultAxisId = "DefaultAxisId";

        public static readonly DependencyProperty ViewportManagerProperty =
            DependencyProperty.Register("ViewportManager", typeof(IViewportManager), typeof(SciChartSurface), new PropertyMetadata(null, OnViewportManagerChanged));

        private ChartModifierBase _chartModifier;

        public ObservableCollection<NumericAxis> XAxes { get; } = new ObservableCollection<NumericAxis>();

        public ObservableCollection<NumericAxis> YAxes { get; } = new ObservableCollection<NumericAxis>();

        public ObservableCollection<IRenderableSeries> RenderableSeries { get; } = new ObservableCollection<IRenderableSeries>();

        /// <summary>
        /// Setting the first axis also puts it in XAxes; the axis becomes a logical child so its
        /// bindings see the surface's DataContext.
        /// </summary>
        public NumericAxis XAxis
        {
            get => XAxes.FirstOrDefault();
            set => SetFirstAxis(XAxes, value);
        }

        public NumericAxis YAxis
        {
            get => YAxes.FirstOrDefault();
            set => SetFirstAxis(YAxes, value);
        }

        public ChartModifierBase ChartModifier
        {
            get => _chartModifier;
            set
            {
                _chartModifier?.SetParentSurface(null);
                _chartModifier = value;
                _chartModifier?.SetParentSurface(this);
            }
        }

        public IViewportManager ViewportManager
        {
            get => (IViewportManager)GetValue(ViewportManagerProperty);
            set => SetValue(ViewportManagerProperty, value);
        }

        protected override IEnumerator LogicalChildren => XAxes.Concat(YAxes).GetEnumerator();

        /// <summary>
        /// Sets each axis to the extent of the visible series' data on it; an axis without data
        /// keeps its range.
        /// </summary>
        public void ZoomExtents()
        {
            var visibleSeries = RenderableSeries.Where(s => s.IsVisible).ToList();
            foreach (var axis in XAxes)
            {
                // Every X axis gets the X extent of all visible series, because series here name
                // no X axis; in SciChart each series is matched to its own X axis by its XAxisId.
                var range = GetExtent(visibleSeries, true);
                if (range != null) axis.VisibleRange = range;
            }
            foreach (var axis in YAxes)
            {
                var range = GetExtent(visibleSeries.Where(s => s.YAxisId == axis.Id), false);
                if (range != null) axis.VisibleRange = range;
            }
        }

        private static DoubleRange GetExtent(IEnumerable<IRenderableSeries> series, bool xValues)
        {
            double min = double.MaxValue;
            double max = double.MinValue;
            foreach (var item in series)
            {
                if (!(item.DataSeries is IXyDataSeries dataSeries)) continue;
                var values = xValues ? dataSeries.XValues : dataSeries.YValues;
                for (int i = 0; i < dataSeries.Count; i++)
                {
                    double value = Convert.ToDouble(values[i]);
                    min = Math.Min(min, value);
                    max = Math.Max(max, value);
                }
            }
            return min > max ? null : new DoubleRange(min, max);
        }

        private void SetFirstAxis(ObservableCollection<NumericAxis> axes, NumericAxis axis)
        {
            if (axes.Count > 0)
            {
                RemoveLogicalChild(axes[0]);
                axes.RemoveAt(0);
            }
            if (axis == null) return;
            axes.Insert(0, axis);
            AddLogicalChild(axis);
        }

        private static void OnViewportManagerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is DefaultViewportManager manager) manager.AttachSurface((SciChartSurface)d);
        }
    }

    /// <summary>
    /// Keeps a surface's RenderableSeries in step with a bound collection of series view models.
    /// </summary>
    public static class SeriesBinding
    {
        public static readonly DependencyProperty RenderableSeriesProperty =
            DependencyProperty.RegisterAttached("RenderableSeries", typeof(IEnumerable), typeof(SeriesBinding), new PropertyMetadata(null, OnRenderableSeriesChanged));

        private static readonly DependencyProperty SubscriptionProperty =
            DependencyProperty.RegisterAttached("Subscription", typeof(NotifyCollectionChangedEventHandler), typeof(SeriesBinding));

        public static IEnumerable GetRenderableSeries(DependencyObject obj)
        {
            return (IEnumerable)obj.GetValue(RenderableSeriesProperty);
        }

        public static void SetRenderableSeries(DependencyObject obj, IEnumerable value)
        {
            obj.SetValue(RenderableSeriesProperty, value);
        }

        private static void OnRenderableSeriesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is SciChartSurface surface)) return;
            var handler = (NotifyCollectionChangedEventHandler)surface.GetValue(SubscriptionProperty);
            if (e.OldValue is INotifyCollectionChanged oldCollection && handler != null)
                oldCollection.CollectionChanged -= handler;
            handler = (sender, args) => Refresh(surface, (IEnumerable)sender);
            surface.SetValue(SubscriptionProperty, handler);
            if (e.NewValue is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += handler;
            Refresh(surface, (IEnumerable)e.NewValue);
        }

        private static void Refresh(SciChartSurface surface, IEnumerable viewModels)
        {
            surface.RenderableSeries.Clear();
            if (viewModels == null) return;
            foreach (IRenderableSeriesViewModel viewModel in viewModels)
                surface.RenderableSeries.Add(new BoundRenderableSeries(viewModel));
        }

        /// <summary>
        /// A series that reads its data and visibility from its view model.
        /// </summary>
        private class BoundRenderableSeries : IRenderableSeries
        {
            private readonly IRenderableSeriesViewModel _viewModel;

            public BoundRenderableSeries(IRenderableSeriesViewModel viewModel)
            {
                _viewModel = viewModel;
            }

            /// <summary>
            /// Every bound series is put on the default Y axis, whatever its view model holds; in
            /// SciChart a series view model carries its own YAxisId.
            /// </summary>
            public string YAxisId => SciChartSurface.DefaultAxisId;

            public IDataSeries DataSeries => _viewModel.DataSeries;

            public bool IsVisible => _viewModel.IsVisible;
        }
    }
}

namespace SciChart.Charting.ViewportManagers
{
    public interface IViewportManager
    {
    }

    /// <summary>
    /// Zooms the surface it is bound to.
    /// </summary>
    public class DefaultViewportManager : IViewportManager
    {
        private SciChartSurface _surface;

        internal void AttachSurface(SciChartSurface surface)
        {
            _surface = surface;
        }

        public void BeginInvoke(Action action)
        {
            if (_surface != null) _surface.Dispatcher.BeginInvoke(action);
            else action();
        }

        /// <summary>
        /// The duration is ignored and the ranges change at once, unlike SciChart, which animates
        /// the axes to their new ranges over that time.
        /// </summary>
        public void AnimateZoomExtents(TimeSpan duration)
        {
            _surface?.ZoomExtents();
        }
    }
}

namespace SciChart.Core.Extensions
{
    public static class StringExtensions
    {
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }
    }
}
