using Layui.Core;
using Layui.Core.Base;
using Prism.Commands;
using Prism.Ioc;

namespace MotorManagerPage.ViewModels
{
    /// <summary>
    /// 状态页面
    /// </summary>
    public class StatusViewModel : LayuiViewModelBase
    {
        private bool _isFullSceen = false;

        //范围滑块左值
        private double _leftValue = 0;
        public double LeftValue
        {
            get { return _leftValue; }
            set
            {
                SetProperty(ref _leftValue, value);
            }
        }

        //范围滑块右值
        private double _rightValue = 100;
        public double RightValue
        {
            get { return _rightValue; }
            set
            {
                SetProperty(ref _rightValue, value);
            }
        }

        public StatusViewModel(IContainerExtension container) : base(container)
        {
        }

        #region ExecuteZoomChartClickCommand  放大图形
        private DelegateCommand<string> _ZoomChartClickCommand;
        public DelegateCommand<string> ZoomChartClickCommand =>
            _ZoomChartClickCommand ?? (_ZoomChartClickCommand = new DelegateCommand<string>(ExecuteZoomChartClickCommand));
        void ExecuteZoomChartClickCommand(string parameter)
        {
            // "min" comes when the window is restored and always returns to the normal view. The
            // message to MainWindow carries 0 for full screen and 1 for normal.
            _isFullSceen = parameter == "min" ? false : !_isFullSceen;
            MessageNotify.Instance().SendMessage(this, "MainWindow", 1, _isFullSceen ? 0 : 1, "");
        }
        #endregion
    }
}
