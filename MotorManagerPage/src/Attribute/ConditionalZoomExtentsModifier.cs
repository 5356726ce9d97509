/*
 * A double click zooms the chart to its data extents only while ShouldZoomDoubleClick is true,
 * which is read on each click; otherwise the click is marked handled and nothing zooms.
 */
using SciChart.Charting.ChartModifiers;
using SciChart.Core.Utility.Mouse;

namespace MotorManagerPage.Attribute
{
    public class ConditionalZoomExtentsModifier : ZoomExtentsModifier
    {
        // 自定义控制条件（可通过外部属性动态控制）
        public bool ShouldZoomDoubleClick { get; set; } = true;

        public override void OnModifierDoubleClick(ModifierMouseArgs e)
        {
            // 根据条件决定是否执行缩放
            if (ShouldZoomDoubleClick)
            {
                base.OnModifierDoubleClick(e); // 执行原始缩放逻辑
            }
            else
            {
                // 阻止事件继续传播
                e.Handled = true;
            }
        }
    }
}
