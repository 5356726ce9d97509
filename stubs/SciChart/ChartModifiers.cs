// Stand-in for SciChart's chart modifiers (SciChart.Charting.ChartModifiers,
// SciChart.Core.Utility.Mouse). Nothing is drawn, so there is no zoom box.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Markup;
using SciChart.Charting.Visuals;
using SciChart.Core.Utility.Mouse;

namespace SciChart.Core.Utility.Mouse
{
    public class ModifierMouseArgs
    {
        public bool Handled { get; set; }
    }
}

namespace SciChart.Charting.ChartModifiers
{
    public abstract class ChartModifierBase : DependencyObject
    {
        public SciChartSurface ParentSurface { get; private set; }

        internal virtual void SetParentSurface(SciChartSurface surface)
        {
            ParentSurface = surface;
        }

        public virtual void OnModifierMouseUp(ModifierMouseArgs e)
        {
        }

        public virtual void OnModifierDoubleClick(ModifierMouseArgs e)
        {
        }
    }

    /// <summary>
    /// A double-click zooms the surface to the extents of its data.
    /// </summary>
    public class ZoomExtentsModifier : ChartModifierBase
    {
        public override void OnModifierDoubleClick(ModifierMouseArgs e)
        {
            ParentSurface?.ZoomExtents();
        }
    }

    /// <summary>
    /// Empty here, so dragging on the chart zooms nothing, unlike SciChart, where dragging out a
    /// rectangle with this modifier zooms the axes to that rectangle.
    /// </summary>
    public class RubberBandXyZoomModifier : ChartModifierBase
    {
    }

    /// <summary>
    /// Holds several modifiers and gives each the surface.
    /// </summary>
    [ContentProperty("ChildModifiers")]
    public class ModifierGroup : ChartModifierBase
    {
        public ModifierGroup()
        {
            ChildModifiers.CollectionChanged += OnChildModifiersChanged;
        }

        public ObservableCollection<ChartModifierBase> ChildModifiers { get; } = new ObservableCollection<ChartModifierBase>();

        internal override void SetParentSurface(SciChartSurface surface)
        {
            base.SetParentSurface(surface);
            foreach (var modifier in ChildModifiers) modifier.SetParentSurface(surface);
        }

        private void OnChildModifiersChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems == null) return;
            foreach (ChartModifierBase modifier in e.NewItems) modifier.SetParentSurface(ParentSurface);
        }
    }
}
