using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace WaveformLibrary
{
    /// <summary>
    /// 用于百分百自绘的Canvas
    /// </summary>
    public class DrawingCanvas : Canvas
    {
        private List<Visual> visuals = new List<Visual>();
        /// <summary>
        /// Children are drawn from this list, not from the Canvas's own collection, so list order
        /// sets drawing order and anything not in the list is not drawn.
        /// </summary>
        protected override int VisualChildrenCount => visuals.Count;

        protected override Visual GetVisualChild(int index)
        {
            return visuals[index];
        }
        /// <summary>
        /// 添加线条对象
        /// </summary>
        /// <param name="visual">图形类</param>
        public void AddVisual(Visual visual)
        {
            visuals.Add(visual);
            // A Shape goes through Children so the Canvas lays it out; other visuals are attached
            // to the visual and logical trees directly.
            if (visual is Shape shape) this.Children.Add(shape);
            else
            {
                AddVisualChild(visual);//添加Visual对象到VisualTree
                AddLogicalChild(visual);//添加Visual对象到LogicalTree
            }
        }
        /// <summary>
        /// 删除指定线条对象
        /// </summary>
        /// <param name="visual">图形类</param>
        public void DeleteVisual(Visual visual)
        {
            visuals.Remove(visual);
            // A UIElement that is not a Shape was added through AddVisualChild, so it is not in
            // Children and is detached the same way.
            if (visual is UIElement control && this.Children.Contains(control)) this.Children.Remove(control);
            else
            {
                RemoveVisualChild(visual);//删除指visual定对象到VisualTree           
                RemoveLogicalChild(visual);//删除指visual定对象到LogicalTree
            }
        }
        /// <summary>
        /// 删除全部线条对象
        /// </summary>
        public void ClearVisuals()
        {
            //遍历
            foreach (var visual in visuals)
            {
                // Each entry is detached before the list is cleared; clearing first would leave
                // them attached to the trees.
                if (visual is UIElement item && this.Children.Contains(item)) this.Children.Remove(item);
                else
                {
                    //将画面内容删除(就是将LogicalTree，VisualTree上连接Visual对象的节点删除)
                    RemoveLogicalChild(visual);
                    RemoveVisualChild(visual);
                }
            }
            visuals.Clear(); //Visual对象删除完成之后，将visuals集合清空
        }
        /// <summary>
        /// 获取指定点上的图形类
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public Visual GetVisual(Point point)
        {
            var result = VisualTreeHelper.HitTest(this, point);
            // Returns null when nothing is under the point.
            return result?.VisualHit as Visual;
        }
        /// <summary>
        /// 添加控件元素
        /// </summary>
        /// <param name="control">控件</param>
        /// <param name="point">坐标</param>
        public void AddControl(Control control, Point point)
        {
            this.visuals.Add(control);
            this.Children.Add(control);
            // ActualHeight is zero until layout has run.
            this.UpdateLayout();//强制实施渲染，才能获取到实际大小
            double controlHeight = control.ActualHeight;
            double canvasHeight = this.ActualHeight;
            // The top is set 5 pixels below the point, so the clamp keeps that offset inside the
            // canvas: with a canvas 300 high, a control 50 high and Y = 280, Y becomes 245 and the
            // top 250.
            if (point.Y + 5 + controlHeight > canvasHeight) point.Y = canvasHeight - controlHeight - 5;
            Canvas.SetLeft(control, point.X + 5);
            Canvas.SetTop(control, point.Y + 5);
            Panel.SetZIndex(control, 1000);//让提示层显示在最前端
        }
    }
}
