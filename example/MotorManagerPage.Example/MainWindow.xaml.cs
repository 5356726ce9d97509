using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Layui.Core;
using Layui.Core.CustomEvent;
using MotorManagerPage.Views;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using SF.CommonDevice;
using WaveformLibrary;

namespace MotorManagerPage.Example
{
    /// <summary>
    /// One button per page of the module, the page shown, and the loading text. Navigation asks
    /// the current page's view model first and tells both view models, as a Prism region does.
    /// </summary>
    public partial class MainWindow : Window
    {
        private static readonly Dictionary<string, Type> Pages = new Dictionary<string, Type>
        {
            { nameof(Configuration), typeof(Configuration) },
            { nameof(Status), typeof(Status) },
            { nameof(Upgrade), typeof(Upgrade) },
            { nameof(AdvancedParameter), typeof(AdvancedParameter) },
            { nameof(MultidynamicContrast), typeof(MultidynamicContrast) },
            { nameof(BlackBox), typeof(BlackBox) },
            { nameof(Settings), typeof(Settings) },
        };

        private readonly IContainerExtension _container;
        private FrameworkElement _currentPage;
        private string _currentPageName;

        public MainWindow(IContainerExtension container)
        {
            InitializeComponent();
            _container = container;
            container.Resolve<IEventAggregator>().GetEvent<GlobalLoadingEvent>().Subscribe(loading => Dispatcher.BeginInvoke(new Action(() =>
            {
                loadingText.Text = string.IsNullOrEmpty(loading.Item2) ? "加载中…" : loading.Item2;
                loadingText.Visibility = loading.Item1 ? Visibility.Visible : Visibility.Collapsed;
            })));
            // A full-screen chart sends 0 to hide the page buttons, and 1 to show them again.
            MessageNotify.Instance().Register("MainWindow", (sender, type, value, text) => Dispatcher.BeginInvoke(new Action(() =>
            {
                if (type == 1) pageButtons.Visibility = value == 0 ? Visibility.Collapsed : Visibility.Visible;
            })));
        }

        private void PageButton_Click(object sender, RoutedEventArgs e)
        {
            var pageName = (string)((Button)sender).Content;
            Navigate(pageName, () => (FrameworkElement)_container.Resolve(Pages[pageName]));
        }

        private void WaveformButton_Click(object sender, RoutedEventArgs e)
        {
            Navigate("Waveform", CreateWaveformExample);
        }

        /// <summary>
        /// Nothing to do for the page shown. Refused while the data link holds the page; otherwise
        /// the current page may refuse, then it is left and the new one shown, each told with the
        /// new page's name.
        /// </summary>
        private void Navigate(string pageName, Func<FrameworkElement> createPage)
        {
            if (pageName == _currentPageName) return;
            if (DatalinkProtocol.Instance.IsNotAllowPage)
            {
                MessageBox.Show("当前操作未完成，不能切换页面", "提示");
                return;
            }
            var context = new NavigationContext(new Uri(pageName, UriKind.Relative));
            if (_currentPage?.DataContext is IConfirmNavigationRequest current)
            {
                bool canNavigate = false;
                current.ConfirmNavigationRequest(context, result => canNavigate = result);
                if (!canNavigate) return;
                current.OnNavigatedFrom(context);
            }
            _currentPage = createPage();
            _currentPageName = pageName;
            pageContent.Content = _currentPage;
            (_currentPage.DataContext as INavigationAware)?.OnNavigatedTo(context);
        }

        /// <summary>
        /// The waveform library's example: moving the mouse draws a vertical line at the pointer
        /// and lists the pointer's X and Y beside it.
        /// </summary>
        private FrameworkElement CreateWaveformExample()
        {
            var canvas = new DrawingCanvas { Background = Brushes.White };
            var hoverInfo = new HoverInfo();
            canvas.MouseMove += (s, args) =>
            {
                var point = args.GetPosition(canvas);
                canvas.ClearVisuals();
                canvas.AddVisual(new Line { X1 = point.X, X2 = point.X, Y1 = 0, Y2 = canvas.ActualHeight, Stroke = Brushes.Red });
                hoverInfo.Update(new List<HoverInfo.DataItem>
                {
                    new HoverInfo.DataItem { Header = "X", Value = point.X.ToString("F0") },
                    new HoverInfo.DataItem { Header = "Y", Value = point.Y.ToString("F0") },
                });
                canvas.AddControl(hoverInfo, point);
            };
            return canvas;
        }
    }
}
