/*
 * Resets the parent SciChart surface's zoom to its data extents whenever the bound ZoomRequest
 * value changes. WPF runs the change callback only when the new value differs from the old one, so
 * the view model must set a different number for each request, for example by incrementing it. The
 * default of 0 triggers nothing.
 */
using SciChart.Charting.ChartModifiers;
using System.Windows;


namespace MotorManagerPage.Converters
{
    // 自定义缩放修改器
    public class ZoomChartModifier : ChartModifierBase
    {
        // 注册依赖属性：监听ViewModel传递的Zoom请求
        public static readonly DependencyProperty ZoomRequestProperty =
            DependencyProperty.Register(
                "ZoomRequest",  // 属性名
                typeof(int),            // 属性类型
                typeof(ZoomChartModifier),
                new PropertyMetadata(0, OnZoomRequestChanged));

        // 依赖属性的包装器
        public int ZoomRequest
        {
            get => (int)GetValue(ZoomRequestProperty);
            set => SetValue(ZoomRequestProperty, value);
        }

        // 依赖属性变化时的回调
        private static void OnZoomRequestChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // 当ViewModel修改ZoomRequest时，自动触发Zoom
            if (d is ZoomChartModifier modifier)
            {
                modifier.Zoom();
            }
        }

        /// <summary>
        /// While the modifier has no parent surface, the call does nothing.
        /// </summary>
        private void Zoom()
        {
            // 调用SciChartSurface的ZoomExtents（复位缩放）
            ParentSurface?.ZoomExtents();
        }
    }
}
