/*
 * Changes the rubber-band zoom so that a drag zoom leaves the axes fixed and fits each Y axis to
 * the data in the zoomed X range, while a double-click goes back to automatic ranging. On
 * mouse-up, every X and Y axis is set to AutoRange.Never before the base zoom runs, and the Y axes
 * are refit after it. Double-click reverses this by setting every axis to AutoRange.Always and
 * calling ZoomExtents.
 */
using System;
using System.Linq;
using SciChart.Charting.ChartModifiers;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Core.Utility.Mouse;

namespace MotorManagerPage.Attribute
{
    public class RubberBandXyZoomModifierEx:RubberBandXyZoomModifier
    {
        public override void OnModifierMouseUp(ModifierMouseArgs e)
        {
            if(ParentSurface == null) return;
            
            ///缩小最大最小Y坐标显示范围
            foreach(var yAxis in ParentSurface.YAxes)
            {
                yAxis.AutoRange = AutoRange.Never;
            }

            foreach(var xAxis in ParentSurface.XAxes)
            {
                xAxis.AutoRange = AutoRange.Never;
            }

            base.OnModifierMouseUp(e);
            // This runs after the base zoom, so XAxis.VisibleRange already holds the new zoomed
            // window.
            UpdateYAxisRange();
        }

        public override void  OnModifierDoubleClick(ModifierMouseArgs e)
        {
            if (ParentSurface == null) return;

            base.OnModifierDoubleClick(e);

            foreach (var yAxis in ParentSurface.YAxes)
            {
                yAxis.AutoRange = AutoRange.Always;
            }

            foreach (var xAxis in ParentSurface.XAxes)
            {
                xAxis.AutoRange = AutoRange.Always;
            }

            ParentSurface.ZoomExtents();
        }

        private void UpdateYAxisRange()
        {
            var surface = ParentSurface;

            // Only the primary XAxis range filters points, even for series drawn against other X
            // axes.
            if (surface.XAxis?.VisibleRange == null)
                return;

            var xVisibleRange = surface.XAxis.VisibleRange;

            foreach (var yAxis in surface.YAxes)
            {
                double min = double.MaxValue;
                double max = double.MinValue;

                // Series are matched to an axis by YAxisId, so each Y axis is fitted only to its
                // own series.
                var series = surface.RenderableSeries
                    .Where(s => s.YAxisId == yAxis.Id);

                foreach (var rs in series)
                {
                    if (!(rs.DataSeries is SciChart.Charting.Model.DataSeries.IXyDataSeries dataSeries))
                        continue;

                    if (dataSeries.Count == 0)
                        continue;

                    for (int i = 0; i < dataSeries.Count; i++)
                    {
                        var x = Convert.ToDouble(dataSeries.XValues[i]);
                        // The bounds are inclusive: a point exactly at Min or Max still counts.
                        if (x < Convert.ToDouble(xVisibleRange.Min) || x > Convert.ToDouble(xVisibleRange.Max))
                            continue;

                        var y = Convert.ToDouble(dataSeries.YValues[i]);
                        min = Math.Min(min, y);
                        max = Math.Max(max, y);
                    }
                }

                // If no point falls inside the X window, this axis keeps its current range.
                if (min == double.MaxValue || max == double.MinValue)
                    continue;

                // Flat data gets a one-unit span, so all values of 5 give a range of 5 to 6
                // instead of zero height.
                if (min == max)
                    max = min + 1;

                yAxis.VisibleRange = new SciChart.Data.Model.DoubleRange(min, max);
            }
        }
    }
}
