/*
 * Shows a small always-on-top, draggable window with a safety countdown, and runs a
 * caller-supplied action when the countdown ends. The constructor stores the action, shows the
 * first count and builds a one-second DispatcherTimer. Window_Loaded starts that timer, and each
 * Timer_Tick shows the next lower count until nothing is left; it then invokes the action, stops
 * the timer and closes the window. Button_Click ends it early the same way, invoking the action at
 * once. Each text update reads the "Languae" config value: "en_US" gives English, and any other
 * value gives Chinese.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace MotorManagerPage
{
    /// <summary>
    /// SecureTip.xaml 的交互逻辑
    /// </summary>
    public partial class SecureTip : Window
    {
        private Action CountdownEnd;
        private DispatcherTimer timer;  //通过计时器实现
        /// <summary>
        /// Each displayed count post-decrements this value, so the constructor shows 5 and leaves 4
        /// for the first tick.
        /// </summary>
        private double time = 5; //修改倒计数时间
        public SecureTip(Action endAction)
        {
            InitializeComponent();
            CountdownEnd = endAction;
            string languageSetting = Layui.Core.AppHelper.ConfigHelper.ReadValue("Languae");

            if (languageSetting == "en_US")
            {
                this.tbtip.Text = string.Format("Pay attention to safety, unlocking in {0} seconds countdown", time--);
            }
            else
            {

                this.tbtip.Text = string.Format("注意安全，倒计时{0}S后解锁", time--);
            }
            // The timer is built here but not started; Window_Loaded starts it, so the count runs
            // only once the window is up.
            this.timer = new DispatcherTimer();
            this.timer.Interval = TimeSpan.FromSeconds(1);
            this.timer.Tick += new EventHandler(Timer_Tick);
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Activate(); //窗口置前
            this.Topmost = true; //开启窗体最顶层
            this.timer.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {

            // The count shown last was 1. Starting from 5, the callback runs on the fifth tick, as
            // the count ends, about five seconds after loading.
            if (time <= 0)
            {
                this.CountdownEnd?.Invoke();
                timer.Stop();
                timer = null;
                this.Close();
            }
            else
            {
                string languageSetting = Layui.Core.AppHelper.ConfigHelper.ReadValue("Languae");
                if (languageSetting == "en_US")
                {
                    this.tbtip.Text = string.Format("Pay attention to safety, unlocking in {0} seconds countdown", time--);
                }
                else
                {
                    this.tbtip.Text = string.Format("注意安全，倒计时{0}S后解锁", time--);
                }
            }
        }

        /// <summary>
        /// Skips the rest of the countdown: the action runs now instead of on the last tick.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.CountdownEnd?.Invoke();
            timer.Stop();
            timer = null;
            this.Close();
        }
        //拖动窗口
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed) //过滤非左键按下事件
                DragMove(); //通过该方法实现窗口的拖动
        }

    }
}
