/*
 * Keeps a chart status view's axes, range slider and throttle controls in step with the window.
 * MainYAxis_VisibleRangeChanged refits each Y axis to the points inside the visible X range.
 * Loaded hooks the host window's StateChanged event and mainGrid's width changes. Both queue
 * RefreshSliderPositionByBinding after layout, which nudges the StatusViewModel's LeftValue and
 * RightValue and then restores them. _isRefreshingSlider and the last recorded width stop these
 * refreshes from retriggering each other, and Unloaded resets that state. Turning the throttle
 * switch on shows SecureTip, and grid1 is enabled only when its countdown ends.
 */
using LayUI.Wpf.Controls;
using MotorManagerPage.ViewModels;
using SciChart.Charting.Visuals.Events;
using SciChart.Data.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace MotorManagerPage.Views
{
    public partial class Status : UserControl
    {
        
        /// <summary>
        /// Host window found on first load. Non-null means the handlers are attached; Unloaded
        /// clears it so a later Loaded attaches them again.
        /// </summary>
        private Window _hostWindow;
        /// <summary>
        /// Stays false until the Loaded-priority callback queued on load has run, so StateChanged
        /// events raised during startup are ignored.
        /// </summary>
        private bool _isWindowInitCompleted = false;
        /// <summary>
        /// Width last acted on by MainGrid_SizeChanged. -1 lets the first real width, even 0, pass
        /// the one-pixel threshold.
        /// </summary>
        private double _lastMainGridWidth = -1;
        //防止滚动条偏移时候的死循环
        private bool _isRefreshingSlider = false;
        //调整文本框尺寸的临时保存变量
        private readonly Dictionary<FrameworkElement, double> _oldWidths = new Dictionary<FrameworkElement, double>();
        //临时保存文本框尺寸
        private void LayTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Only the first width seen per element is stored, so a repeated focus can't save the
            // widened 40 as the original. An Auto width is stored as NaN and is restored as Auto.
            if (sender is FrameworkElement fe)
            {
                // 保存原宽
                if (!_oldWidths.ContainsKey(fe))
                    _oldWidths[fe] = fe.Width;

                // 放大（只改宽度）
                fe.Width = 40;
            }
        }
        //还原文本框尺寸
        private void LayTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is FrameworkElement fe &&
                _oldWidths.TryGetValue(fe, out double oldWidth))
            {
                fe.Width = oldWidth;
            }
        }

        public Status()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Refits every Y axis to the Y values of its own XY series whose X lies inside the visible
        /// X range. Example: with visible X 2..4 and points (1,9), (2,5), (3,7), (4,6), the axis
        /// gets 5..7. With no visible points it gets 0..1, and a lone value 3 gives 3..4, so the
        /// range is never empty.
        /// </summary>
        private void MainYAxis_VisibleRangeChanged(object sender, VisibleRangeChangedEventArgs e)

        {
            if (chartSurface.XAxis?.VisibleRange == null)
                return;

            foreach (var axis in chartSurface.YAxes)
            {
                var seriesOnThisAxis = chartSurface.RenderableSeries
                    .Where(s => s.YAxisId == axis.Id);

                double minY = double.MaxValue;
                double maxY = double.MinValue;

                foreach (var series in seriesOnThisAxis)
                {
                    if (series.DataSeries is SciChart.Charting.Model.DataSeries.IXyDataSeries xyDataSeries)
                    {
                        if (xyDataSeries.Count == 0)
                        {
                            continue;
                        }

                        var visibleXRange = chartSurface.XAxis.VisibleRange;
                        for (int i = 0; i < xyDataSeries.Count; i++)
                        {
                            double xValue = Convert.ToDouble(xyDataSeries.XValues[i]);

                            double minX = Convert.ToDouble(visibleXRange.Min);
                            double maxX = Convert.ToDouble(visibleXRange.Max);

                            if (xValue >= minX && xValue <= maxX)
                            {
                                double yValue = Convert.ToDouble(xyDataSeries.YValues[i]);
                                minY = Math.Min(minY, yValue);
                                maxY = Math.Max(maxY, yValue);

                            }
                        }

                    }
                }

                if (minY == double.MaxValue || maxY == double.MinValue)
                {
                    minY = 0;
                    maxY = 1;
                }
                if (minY >= maxY)
                {
                    maxY = minY + 1;
                }

                axis.VisibleRange = new DoubleRange(minY, maxY);
                
            }
        }

        private void Slider_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void slider1_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void NoniusControl_FirstCursorValueNonNull(object sender, RoutedEventArgs e)
        {
        }

        private void NoniusControl_SecondCursorValueNonNull(object sender, RoutedEventArgs e)
        {
        }

        private void NoniusControl_BothCursorValuesNull(object sender, RoutedEventArgs e)
        {
        }

        private void LayButton_Click(object sender, RoutedEventArgs e)
        {

            var window = Window.GetWindow(this);
            if (window != null)
            {
                window.WindowState = WindowState.Maximized;
            }
        }

        //油门使能
        private void LaySwitch_Checked(object sender, RoutedEventArgs e)
        {
            // The tip window is modeless, so the UI stays usable while it counts down; grid1 is
            // only enabled later, by TipEnd.
            SecureTip secureTip = new SecureTip(() => TipEnd());
            secureTip.Show();
        }

        public void TipEnd()
        {
            // The switch may have been turned off again while the tip was counting down.
            grid1.IsEnabled = ThrottleControlSwitch.IsChecked == true;
        }
        private void ThrottleControlSwitch_Unchecked(object sender, RoutedEventArgs e)
        {
            grid1.IsEnabled = false;
        }

        private void parentGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

        }

        private void PathButton_Click(object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(this);
            if (window != null)
            {
                window.WindowState = WindowState.Maximized;
            }
        }


        private Geometry GetResourceGeometry(string key)
        {
            // Returns null when the key is missing or the resource isn't a Geometry; SetPathData
            // then clears ZoomButton's path.
            return Application.Current.Resources[key] as Geometry;
        }

        private void SetPathData(string key)
        {
            this.ZoomButton.PathData = GetResourceGeometry(key);
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            //判断只加载一次
            if (_hostWindow != null)
            {
                return;
            }
            _hostWindow = Window.GetWindow(this);
            if (_hostWindow != null)
            {
                _hostWindow.StateChanged += HostWindow_StateChanged;
                //等待窗口init流程全部完成
                Application.Current.Dispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        // Queued at Loaded priority, so it runs after pending layout and render
                        // work.
                        _isWindowInitCompleted = true;
                    }),
                    DispatcherPriority.Loaded);
            }
            // Removing before adding keeps a single subscription when Loaded runs again.
            mainGrid.SizeChanged -= MainGrid_SizeChanged;
            mainGrid.SizeChanged += MainGrid_SizeChanged;

            // Render priority runs the first slider refresh after the initial layout has placed
            // the slider.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                RefreshSliderPositionByBinding();
            }), DispatcherPriority.Render);
        }
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_hostWindow != null)
            {
                _hostWindow.StateChanged -= HostWindow_StateChanged;
                _hostWindow = null;
            }
            _isWindowInitCompleted = false;
            _lastMainGridWidth = -1;
            _isRefreshingSlider = false;
        }
        private void HostWindow_StateChanged(object sender, EventArgs e)
        {
            // Only a return to Normal acts. The chart zoom command gets "min" if it can execute,
            // and the slider is then realigned after layout.
            if (!_isWindowInitCompleted)
                return;
            if (_hostWindow == null)
                return;
            if (_hostWindow.WindowState != WindowState.Normal)
                return;

            if (this.DataContext is StatusViewModel vm)
            {
                if (vm.ZoomChartClickCommand?.CanExecute("min") == true)
                {
                    vm.ZoomChartClickCommand.Execute("min");
                }
            }

            // 等 UI 布局完成再刷新滚动条
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                mainGrid?.UpdateLayout();
                rangeSlider?.UpdateLayout();
                RefreshSliderPositionByBinding();
            }), DispatcherPriority.Render);
        }
        //监听滚动条与图表缩放

        private void MainGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only width changes of at least one pixel go on. With 800 recorded, 800.4 is ignored,
            // while 801 is stored and queues a refresh.
            if (!e.WidthChanged)
                return;
            //防止滚动条偏移时候的死循环
            if (_isRefreshingSlider)
                return;
            //再加一层：防止频繁刷新
            if (Math.Abs(e.NewSize.Width - _lastMainGridWidth) < 1)
                return;

            _lastMainGridWidth = e.NewSize.Width;

            // Queued at Render priority, so mainGrid and the slider are measured at the new width
            // before realigning.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                mainGrid.UpdateLayout();
                rangeSlider.UpdateLayout();
                RefreshSliderPositionByBinding();
            }), DispatcherPriority.Render);
        }
        // 滚动条重新对齐
        private void RefreshSliderPositionByBinding()
        {
            //刷新标志位检验
            if (_isRefreshingSlider)
                return;

            // The flag makes nested calls return at once during the nudge, and finally clears it
            // even if a setter throws.
            try
            {
                _isRefreshingSlider = true;

                if (this.DataContext is StatusViewModel vm)
                {
                    // Each value is moved by 0.1, staying inside 0..100, and then set back, so it
                    // changes twice and the slider re-reads its binding. Example: LeftValue 0 goes
                    // to 0.1 then 0, and 20 goes to 19.9 then 20. RightValue 100 goes to 99.9 then
                    // 100, and 50 goes to 50.1 then 50.
                    double leftBackup = vm.LeftValue;
                    double rightBackup = vm.RightValue;

                    if (leftBackup <= 0)
                        vm.LeftValue = 0.1;
                    else
                        vm.LeftValue = leftBackup - 0.1;

                    vm.LeftValue = leftBackup;

                    if (rightBackup >= 100)
                        vm.RightValue = 99.9;
                    else
                        vm.RightValue = rightBackup + 0.1;

                    vm.RightValue = rightBackup;
                }
            }
            catch
            {

            }
            finally
            {
                _isRefreshingSlider = false;
            }
        }


    }
}
