/*
 * Backs a page that plots up to 24 devices side by side across eight measurements (DataSpeed,
 * DataOil, DataA, DataV, DataTempMos, DataTempCap, DataTempMotor, DataStatus), either live from
 * DatalinkProtocol or from loaded .cdat and .csv files. ExecuteLoadedCommand must run first: it
 * clears the device list, builds eight SciChartData sets of 24 series each, and starts a
 * dispatcher timer. In live mode 开始 registers Callback_DeviceTapData, which times each tap record,
 * keeps it in a locked history and queues it; on each timer tick FlushChartBatch drains the queue
 * into series shared by the main chart and the eight small charts. Loaded files are parsed into
 * the same records and appended directly. Checkboxes map to series by position in _devices when
 * live, or by device ID − 1 after an import (ImportFlag decides), and 停止 exports the history as
 * the 12-column CSV that the loader reads back.
 */
namespace MotorManagerPage.ViewModels
{
    using Layui.Core;
    using Layui.Core.AppHelper;
    using Layui.Core.Base;
    using Layui.Core.Common.CommonDeviceHid.Enum;
    using Layui.Core.CustomEvent;
    using LayUI.Wpf.Controls;
    using MotorManagerPage.Model;
    using Prism.Commands;
    using Prism.Ioc;
    using Prism.Regions;
    using SciChart.Charting.Model.ChartSeries;
    using SciChart.Charting.ViewportManagers;
    using SciChart.Data.Model;
    using SF.Common;
    using SF.Common.CommonDevice;
    using SF.Common.CommonDevice.EntityOut;
    using SF.CommonDevice;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Threading;

    /// <summary>
    /// 对比页面
    /// </summary>
    public class MultidynamicContrastViewModel : LayuiViewModelBase, IDisposable
    {
        private bool flag = false;
        // 添加当前标题属性
        private string _currentTitle;
        /// <summary>
        /// Title above the main chart. WaveformChecked sets it to the localized name of the chosen
        /// measurement, and InitChart starts it at 实时转速.
        /// </summary>
        public string CurrentTitle
        {
            get { return _currentTitle; }
            set
            {
                SetProperty(ref _currentTitle, value);
            }
        }
        private Visibility _isShowStop = Visibility.Collapsed;
        /// <summary>
        /// Visible while a live read is running: 开始 shows it and 停止 hides it. 重置 and 载入 also test
        /// it as their "reading in progress" check, so it holds page state as well as controlling
        /// layout.
        /// </summary>
        public Visibility IsShowStop
        {
            get { return _isShowStop; }
            set
            {
                SetProperty(ref _isShowStop, value);
            }
        }
        /// <summary>
        /// Kept as the opposite of IsShowStop; the 开始 and 停止 branches switch both together.
        /// </summary>
        private Visibility _isShowStart = Visibility.Visible;
        public Visibility IsShowStart
        {
            get { return _isShowStart; }
            set
            {
                SetProperty(ref _isShowStart, value);
            }
        }
        private bool _isFullSceen = false;
        /// <summary>
        /// Toggled by ExecuteZoomChartClickCommand, which also chooses DesiredRowHeight from it.
        /// </summary>
        public bool IsFullSceen
        {
            get { return _isFullSceen; }
            set { SetProperty(ref _isFullSceen, value); }
        }

        /// <summary>
        /// 设备列表
        /// </summary>
        public ObservableCollection<CheckItem> CheckItems { get; } = new ObservableCollection<CheckItem>();
        private List<List<double>>[] chartBuffer = new List<List<double>>[8];
        private int _rowSpan = 1; // 默认跨1行
        public int RowSpan
        {
            get { return _rowSpan; }
            set => SetProperty(ref _rowSpan, value);
        }
        private Visibility _chartVisibility = Visibility.Visible;
        public Visibility chartVisibility
        {
            get => _chartVisibility;
            set
            {
                SetProperty(ref _chartVisibility, value);
            }
        }

        /// <summary>
        /// Created in the constructor and exposed through ViewportManager. ExtentsZoomExtents uses
        /// it to rescale whichever chart binds to it.
        /// </summary>
        private readonly DefaultViewportManager _viewportManager;
        public ICommand ZoomExtentsCommand { get; }

        public IViewportManager ViewportManager
        {
            get
            {
                return _viewportManager;
            }
        }

        //控制高度
        private double _desiredRowHeight = 350;
        /// <summary>
        /// The setter raises the change notification on every assignment, even when the value is
        /// unchanged. Only 100 (full screen) and 350 (default) are assigned here.
        /// </summary>
        public double DesiredRowHeight
        {
            get => _desiredRowHeight;
            set
            {
                _desiredRowHeight = value;
                OnPropertyChanged(nameof(DesiredRowHeight));
            }
        }

        //折叠属性颜色
        private Brush _checkBoxColor = Brushes.Red;
        public Brush CheckBoxColor
        {
            get => _checkBoxColor;
            set
            {
                _checkBoxColor = value;
                OnPropertyChanged(nameof(CheckBoxColor));
            }
        }

        /// <summary>
        /// 线程结束
        /// </summary>
        private bool _disposed = false;

        //执行n次计数
        public int number = 1;

        //报告导入标志
        public bool ImportFlag = false;

        //定义开始测试的时间
        uint _timeStartChart = 0;

        //操作值
        int _indexChart = 0;

        //用于图表展示
        List<SciChartData> _listChartData = new List<SciChartData>();

        //定义各通道的线条选项
        private readonly ObservableCollection<IRenderableSeriesViewModel> _seriesViewModels_main = new ObservableCollection<IRenderableSeriesViewModel>();
        /// <summary>
        /// The eight collections line up with _listChartData[0..7] in the order AppendToChart
        /// writes: speed, throttle, current, voltage, three temperatures, status. Each collection
        /// holds 24 lines, and line i is series index i everywhere else in this class.
        /// </summary>
        private readonly ObservableCollection<IRenderableSeriesViewModel> _seriesViewModels_0 = new ObservableCollection<IRenderableSeriesViewModel>();
        private readonly ObservableCollection<IRenderableSeriesViewModel> _seriesViewModels_1 = new ObservableCollection<IRenderableSeriesViewModel>();
        private readonly ObservableCollection<IRenderableSeriesViewModel> _seriesViewModels_2 = new ObservableCollection<IRenderableSeriesViewModel>();
        private readonly ObservableCollection<IRenderableSeriesViewModel> _seriesViewModels_3 = new ObservableCollection<IRenderableSeriesViewModel>();
        private readonly ObservableCollection<IRenderableSeriesViewModel> _seriesViewModels_4 = new ObservableCollection<IRenderableSeriesViewModel>();
        private readonly ObservableCollection<IRenderableSeriesViewModel> _seriesViewModels_5 = new ObservableCollection<IRenderableSeriesViewModel>();
        private readonly ObservableCollection<IRenderableSeriesViewModel> _seriesViewModels_6 = new ObservableCollection<IRenderableSeriesViewModel>();
        private readonly ObservableCollection<IRenderableSeriesViewModel> _seriesViewModels_7 = new ObservableCollection<IRenderableSeriesViewModel>();

        // 添加一个列表用于保存所有接收到的DeviceTapData数据
        private readonly List<DeviceTapData> _savedTapDatas = new List<DeviceTapData>();
        /// <summary>
        /// Guards _savedTapDatas, which the data callback appends to, 开始 clears, and
        /// SaveTapDataToCsv copies.
        /// </summary>
        private readonly object _savedTapDatasLock = new object();

        /// <summary>
        /// Hand-off between Callback_DeviceTapData, which enqueues each timed record, and
        /// FlushChartBatch, which drains the queue on timer ticks. Records are drawn in arrival
        /// order.
        /// </summary>
        private readonly ConcurrentQueue<DeviceTapData> _chartDataQueue = new ConcurrentQueue<DeviceTapData>();
        /// <summary>
        /// Set while FlushChartBatch runs, so a tick that arrives during a flush returns at once
        /// instead of draining the queue a second time.
        /// </summary>
        private bool _isFlushingChart = false;
        /// <summary>
        /// Timer period for chart flushes. Together with the 200-record batch limit, this caps
        /// drawing at 2000 records per second; any excess stays queued for later ticks.
        /// </summary>
        private int _flushIntervalMs = 100;
        /// <summary>
        /// Upper bound on records taken from the queue in one tick, so a single flush stays short
        /// on the UI thread even after a burst.
        /// </summary>
        private int _maxBatchCount = 200;
        /// <summary>
        /// InitChart only sets the starting axis ranges and title. The line series themselves are
        /// built by UpdateChart on each Loaded, not here.
        /// </summary>
        public MultidynamicContrastViewModel(IContainerExtension container) : base(container)
        {
            // 初始化图表
            InitChart();
            _viewportManager = new DefaultViewportManager();
            // 初始化缩放命令
            ZoomExtentsCommand = new RelayCommand(ExtentsZoomExtents);
        }
        /// <summary>
        /// 重置视图
        /// </summary>
        private void ExtentsZoomExtents()
        {
            // Queued through the viewport manager, then animates the chart to fit all data over
            // 250 ms.
            _viewportManager.BeginInvoke(() =>
            {
                _viewportManager.AnimateZoomExtents(TimeSpan.FromMilliseconds(250));
            });
        }
        /// <summary>
        /// 导航进入
        /// </summary>
        /// <param name="navigationContext"></param>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
        }
        /// <summary>
        /// 加载Loaded事件
        /// </summary>
        public override void ExecuteLoadedCommand()
        {
            base.ExecuteLoadedCommand();
            // 清空设备
            DatalinkProtocol.Instance._devices.Clear();
            // Rebuilds all 8 charts × 24 series from empty, so data from a previous visit is
            // dropped. This must come before the timer starts, since FlushChartBatch indexes
            // _listChartData.
            UpdateChart();
            // The timer is made on every load, because leaving the page stops and drops it.
            if (_chartFlushTimer == null)
            {
                _chartFlushTimer = new DispatcherTimer();
                _chartFlushTimer.Interval = TimeSpan.FromMilliseconds(_flushIntervalMs);
                _chartFlushTimer.Tick += ChartFlushTimer_Tick;
                _chartFlushTimer.Start();
            }

        }
        /// <summary>
        /// 导航验证
        /// </summary>
        /// <param name="navigationContext"></param>
        /// <param name="continuationCallback"></param>
        public override void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback)
        {
            base.ConfirmNavigationRequest(navigationContext, continuationCallback);

            flag = false;
        }
        /// <summary>
        /// 导航离开
        /// </summary>
        /// <param name="navigationContext"></param>
        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);

            // Stops the timer and detaches Tick before dropping the reference. The next load
            // creates it again.
            StopChartFlushTimer();
            // The read is stopped only when the destination URI is not one of the keys
            // GetPageKeysBySerial returns; for those pages it is left running.
            if (!GetPageKeysBySerial().Contains(navigationContext.Uri.ToString()))
            {
                doTaskCmd("串口停止", async () =>
                {
                    await DatalinkProtocol.Instance.doInfo(EnumTaskType.TaskHidStopRead);
                }, "停止数据中", true);
            }
            // Runs on every leave, whichever branch ran above; the null-conditional skips it when
            // DeviceInfos is null.
            DeviceManager.Instance.CurrentDevice.DeviceInfos?.Clear();
        }

        #region WaveformChecked
        private DelegateCommand<string> _WaveformCheckedCommand;
        public DelegateCommand<string> WaveformCheckedCommand =>
            _WaveformCheckedCommand ?? (_WaveformCheckedCommand = new DelegateCommand<string>(WaveformChecked));
        //触发函数
        void WaveformChecked(string parameter)
        {
            // parameter is the chart index 0..7. It picks both the title and which chart's data
            // series the main chart shows. A value outside 0..7 leaves the title unchanged and
            // then fails at the _listChartData lookup below.
            _indexChart = Convert.ToInt32(parameter);
            if (_indexChart == 1)
            {
                CurrentTitle = language.GetValue("输出油门").ToString();
            }
            else if (_indexChart == 2)
            {
                CurrentTitle = language.GetValue("母线电流").ToString();
            }
            else if (_indexChart == 3)
            {
                CurrentTitle = language.GetValue("母线电压").ToString();
            }
            else if (_indexChart == 4)
            {
                CurrentTitle = language.GetValue("MOS温度").ToString();
            }
            else if (_indexChart == 5)
            {
                CurrentTitle = language.GetValue("电容温度").ToString();

            }
            else if (_indexChart == 6)
            {
                CurrentTitle = language.GetValue("电机温度").ToString();
            }
            else if (_indexChart == 7)
            {
                CurrentTitle = language.GetValue("电调状态").ToString();
            }
            else if (_indexChart == 0)
            {
                CurrentTitle = language.GetValue("实时转速").ToString();
            }
            // 绑定对应转速数据到图表中
            for (int i = 0; i < SeriesViewModels_main.Count; i++)
            {
                // The main series are rebound, not filled: they now share the data series of chart
                // _indexChart, so later appends appear both in the main chart and in that small
                // chart.
                SeriesViewModels_main[i].DataSeries = _listChartData[_indexChart].listData[i];
            }

            // X轴初始化10格,恢复到默认
            XVisibleRange = new DoubleRange(0, 10);
            // The range is first set to 0..10 and then to 0..XVisibleRangeSub.Max. While
            // XVisibleRangeSub stays at InitChart's 0..10, both give the same range, and the main
            // chart shows the first 10 samples after a switch.
            XVisibleRange = new DoubleRange(0, XVisibleRangeSub.Max);

        }

        #endregion


        #region ExecuteDataClick 数据功能按钮
        private DelegateCommand<string> _DataClickCommand;
        public DelegateCommand<string> DataClickCommand =>
            _DataClickCommand ?? (_DataClickCommand = new DelegateCommand<string>(ExecuteDataClick));
        /// <summary>
        /// async void handler keyed by the button's text. 重置 and 载入 run inline on the UI thread;
        /// every other value goes through doTaskCmd, where only 开始 and 停止 do anything.
        /// </summary>
        private async void ExecuteDataClick(string type)
        {
            if (type == "重置")
            {
                //正在读取中则不允许操作
                if (IsShowStop == Visibility.Visible)
                {
                    MessageBox.Show("操作失败,数据正在读取中!", "提示");
                    return;
                }

                // Reset clears the labels, the label counter and every series, but leaves
                // _savedTapDatas as it is; only 开始 empties that history.
                CheckItems.Clear();
                number = 1;
                // 对每个图表数据列表进行清空操作
                for (int chartIndex = 0; chartIndex < _listChartData.Count; chartIndex++)
                {
                    for (int seriesIndex = 0; seriesIndex < _listChartData[chartIndex].listData.Count; seriesIndex++)
                    {
                        _listChartData[chartIndex].listData[seriesIndex].Clear(false);
                        // Each series is reseeded with the point (0,0). Because appends use Count
                        // as X, the next sample lands at X = 1; after 3 samples a series holds X
                        // values 0, 1, 2, 3.
                        _listChartData[chartIndex].listData[seriesIndex].Append(0, 0);
                    }
                }
            }
            else if (type == "载入")
            {
                // 正在读取中则不允许操作
                if (IsShowStop == Visibility.Visible)
                {
                    MessageBox.Show("操作失败,数据正在读取中!", "提示");
                    return;
                }

                // 打开文件选择对话框
                System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog
                {
                    Filter = "支持文件 (*.cdat;*.csv)|*.cdat;*.csv|cdat 文件 (*.cdat)|*.cdat|csv 文件 (*.csv)|*.csv",
                    Title = language.GetValue("从文件导入数据").ToString(),
                    Multiselect = true
                };

                // Set even when the dialog is cancelled. It stays true until 开始 clears it, and
                // while true the checkbox handler maps by label number instead of the live IDs.
                ImportFlag = true;
                // On cancel nothing below runs, so the chart keeps its data; only ImportFlag has
                // changed.
                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The loading indicator is raised here and lowered after the loop, whether the
                    // import finishes or ends in the catch.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        //设置加载效果
                        BtnIsLoading = true;
                        if (Event != null)
                        {
                            Event.GetEvent<GlobalLoadingEvent>().Publish((BtnIsLoading, ""));
                        }
                    });
                    string[] files = openFileDialog.FileNames;
                    // A file that cannot be read or parsed ends the import with a message; the files
                    // before it stay on the chart, and the loading state is cleared below.
                    try
                    {
                        // Files are handled in the order the dialog returns them. Each file's
                        // samples go after those already in a series, so two files for device 3
                        // appear back to back on one line.
                        foreach (var file in files)
                        {
                            string ext = Path.GetExtension(file).ToLower();
                            // The CDAT parse runs on the thread pool and marshals its own checkbox
                            // changes to the dispatcher. The await resumes on the UI thread, where
                            // AppendToChart touches the series.
                            if (ext == ".cdat")
                            {
                                // 异步读取并解析文件
                                List<DeviceTapData> datas = await Task.Run(() => ReadAndParseCdatAsync(file));

                                // 将读取的数据添加到图表
                                AppendToChart(datas);
                            }
                            else if (ext == ".csv")
                            {
                                // 读取和解析 CSV 文件
                                List<DeviceTapData> datas = await ReadAndParseCsvAsync(file);

                                // CSV rows carry device IDs directly, so a checkbox is ensured for
                                // each row's ID, and IDs already listed add nothing. Unlike the
                                // CDAT path, number is not advanced here.
                                foreach (var data in datas)
                                {
                                    EnsureCheckItemForDevice(data.DeviceTapId);
                                }

                                AppendToChart(datas);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // A CSV without exactly 12 columns never reaches this catch: it yields an
                        // empty list, and the load ends without a message.
                        ShowDialogMessage(language.GetValue("载入失败!").ToString(), language.GetValue("提示").ToString(), false);
                    }
                    // 更新X轴
                    UpdateXAxis();
                    // UpdateXAxis runs even after a failed file, so the axis covers whatever was
                    // appended before the failure.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        //设置加载效果
                        BtnIsLoading = false;
                        if (Event != null)
                        {
                            Event.GetEvent<GlobalLoadingEvent>().Publish((BtnIsLoading, ""));
                        }
                    });
                }
            }
            else
            {
                // 开始 and 停止 run inside doTaskCmd's async action, and each touches UI state only
                // through Dispatcher.Invoke.
                doTaskCmd(type + "操作", async () =>
                {
                    if (type == "开始")
                    {      
                        // Leaving import mode makes the checkbox handler map series by live device
                        // position again.
                        ImportFlag = false;

                        // 清空曲线上的数据，然后重新获取显示
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            CheckItems.Clear();
                            number = 1;
                            // The same lock the data callback uses when appending, so clearing and
                            // adding never overlap.
                            lock (_savedTapDatasLock)
                            {
                                _savedTapDatas.Clear();
                            }
                            // 重设初始时间
                            _timeStartChart = iCommon.GetTickCount();

                            // 对每个图表数据列表进行清空操作
                            for (int chartIndex = 0; chartIndex < _listChartData.Count; chartIndex++)
                            {
                                for (int seriesIndex = 0; seriesIndex < _listChartData[chartIndex].listData.Count; seriesIndex++)
                                {
                                    _listChartData[chartIndex].listData[seriesIndex].Clear(false);
                                    _listChartData[chartIndex].listData[seriesIndex].Append(0, 0);
                                }
                            }
                            // Showing 停止 also marks the page as reading for the 重置 and 载入 guards.
                            IsShowStart = Visibility.Collapsed;
                            IsShowStop = Visibility.Visible;

                            // Axis back to the first 10 samples; FlushChartBatch widens it as data
                            // arrives.
                            XVisibleRange = new DoubleRange(0, 10);

                            //设置不允许切换其他页，避免内存泄漏
                            DatalinkProtocol.Instance.IsNotAllowPage = true;
                            // 设置数据回调
                            DatalinkProtocol.Instance.SetCallback(Callback_DeviceTapData, 1);
                        });

                        // The read request is sent only after the start time and callback are set,
                        // so every tap record is timed from this moment. The completion callback
                        // builds checkboxes from _devices as it stands then; a device added to
                        // _devices later is still drawn but gets no checkbox here.
                        await DatalinkProtocol.Instance.doInfo(EnumTaskType.TaskHidStartRead, null, (bool status) =>
                        {
                            // 更新设备checkbox 状态
                            UpdateFromCurrentDevice();
                        });
                    }
                    else if (type == "停止")
                    {
                        var param = new TaskParam { @param = "不切换" };

                        // 重置序列号
                        number = 1;

                        await DatalinkProtocol.Instance.doInfo(EnumTaskType.TaskHidStopRead, param, (bool status) => { });

                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            // Zeroing the start time closes the gate in Callback_DeviceTapData, so
                            // from now on no tap record is timed, saved or queued.
                            _timeStartChart = 0;

                            IsShowStart = Visibility.Visible;
                            IsShowStop = Visibility.Collapsed;

                            // 设置数据回调
                            DatalinkProtocol.Instance.SetCallback(null, 0);

                            //设置允许切换其他页，避免内存泄漏
                            DatalinkProtocol.Instance.IsNotAllowPage = false;

                            //弹出选择窗口
                            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog
                            {
                                Filter = "CSV文件 (*.csv)|*.csv",
                                Title = language.GetValue("保存实时数据").ToString(),
                                FileName = $"{language.GetValue("实时数据").ToString()}_{DateTime.Now:yyyyMMdd_HHmmss}.csv"
                            };
                            // 根据用户选择的结果执行相应的操作
                            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                // SaveTapDataToCsv writes a snapshot of the history taken when it
                                // is called.
                                try
                                {
                                    SaveTapDataToCsv(saveFileDialog.FileName);
                                    BtnIsLoading = false;
                                    Event.GetEvent<GlobalLoadingEvent>().Publish((BtnIsLoading, ""));
                                    ShowDialogMessage(language.GetValue("保存成功!").ToString(), language.GetValue("提示").ToString(), false);
                                }
                                catch (Exception)
                                {
                                    ShowDialogMessage(language.GetValue("保存失败!").ToString(), language.GetValue("提示").ToString(), false);
                                }
                            }
                        });
                    }
                }, "", true);
            }

        }
        /// <summary>
        /// 读取并解析 CDAT 文件
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        private async Task<List<DeviceTapData>> ReadAndParseCdatAsync(string file)
        {
            // Each line is one frame of hex text. Spaces are removed and the text upper-cased
            // before any test.
            var strings = await GeneralToolsHelper.ReadLargeFileAsync(file);
            var deviceDataList = new List<Tuple<string, int, int>>();

            for (var i = 0; i < strings.Count; i++)
            {
                string strTemp = strings[i].ToUpper().Replace(" ", "");
                // A frame is accepted only when it starts with F1 and the text from position 30
                // onwards is EF, which holds only for lines of exactly 32 characters. Characters
                // 4..7 must also equal one of the three listed type codes; any other line is
                // skipped.
                if (strTemp.Length >= 32)
                {
                    var strEnd = strTemp.Substring(30);
                    var strType = strTemp.Substring(4, 4);
                    var strHead = strTemp.Substring(0, 2);
                    if ((strHead.CompareTo("F1") == 0 || strHead.CompareTo("f1") == 0) && (strEnd.CompareTo("EF") == 0 || strEnd.CompareTo("ef") == 0))
                    {
                        var iType = 0;
                        if (strType.CompareTo("524E") == 0 || strType.CompareTo("534E") == 0 || strType.CompareTo("544E") == 0)
                        {
                            iType = 1;
                            // Characters 2..3 hold the device ID in hex; for example, "0A" gives
                            // 10.
                            var id = iCommonHex.hexToInt(strTemp.Substring(2, 2));
                            // Invoke is needed because this method runs under Task.Run, and it
                            // blocks until the checkbox is added.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                // 将数据添加到 CheckItems集合中
                                if (!CheckItems.Any(item => item.Content.CompareTo(language.GetValue("全选").ToString()) == 0))
                                {
                                    CheckItems.Add(new CheckItem { Content = language.GetValue("全选").ToString(), IsChecked = true, ItemColor = Brushes.Black });
                                }
                                if (!CheckIfIdExist(CheckItems, id))
                                {
                                    // New IDs are labelled and coloured by their ID, which
                                    // AppendToChart also uses for the series index.
                                    CheckItems.Add(new CheckItem { Content = language.GetValue("电调").ToString() + id.ToString() + "(ID:" + id.ToString() + ")", IsChecked = true, ItemColor = new SolidColorBrush(GetColor(id)) });
                                    // number counts each new label here, even though the label
                                    // text itself uses the ID.
                                    number = number + 1;
                                }
                            });
                            deviceDataList.Add(Tuple.Create(strTemp, id, iType));
                        }
                    }
                }
            }

            var deviceTapDatas = new List<DeviceTapData>();
            // Frames are merged per device in file order: a frame joins the first record with that
            // ID that isGetHexStrAll reports incomplete. If no record is incomplete, or SetHexStr
            // rejects the frame, the frame starts a new record. Once a record for ID 2 is full,
            // the next ID 2 frame opens another record.
            foreach (var item in deviceDataList)
            {
                string strTemp = item.Item1;
                var id = item.Item2;
                var iType = item.Item3;

                bool isFind = false;
                for (var i = 0; i < deviceTapDatas.Count; i++)
                {
                    if (deviceTapDatas[i].DeviceTapId == id)
                    {
                        if (!deviceTapDatas[i].isGetHexStrAll())
                        {
                            var bRet = deviceTapDatas[i].SetHexStr(strTemp);
                            if (!bRet)
                            {
                                //解析的结果错误，重新选择
                                break;
                            }
                            isFind = true;
                            break;
                        }
                    }
                }
                if (!isFind)
                {
                    DeviceTapData deviceTapData = new DeviceTapData();
                    deviceTapData.SetHexStr(strTemp);
                    deviceTapDatas.Add(deviceTapData);
                }
            }
            return deviceTapDatas;
        }

        /// <summary>
        /// 追加数据到图表
        /// </summary>
        /// <param name="deviceTapDatas"></param>
        private void AppendToChart(List<DeviceTapData> deviceTapDatas)
        {
            // Each record adds one point at the same series index in all 8 charts, with X equal to
            // that series' current Count, so X is a per-device sample number rather than a time.
            // The index is DeviceTapId − 1: ID 1 maps to series 0 and ID 24 to series 23.
            if (deviceTapDatas == null || deviceTapDatas.Count == 0) return;

            // Matches the 24 series per chart that UpdateChart creates; IDs 0 or above 24 are
            // skipped.
            int deviceCount = 24;

            foreach (var data in deviceTapDatas)
            {
                int index = data.DeviceTapId - 1;
                if (index < 0 || index >= deviceCount) continue;

                _listChartData[0].listData[index].Append(_listChartData[0].listData[index].Count, data.DataSpeed);
                _listChartData[1].listData[index].Append(_listChartData[1].listData[index].Count, data.DataOil);
                _listChartData[2].listData[index].Append(_listChartData[2].listData[index].Count, data.DataA);
                _listChartData[3].listData[index].Append(_listChartData[3].listData[index].Count, data.DataV);
                _listChartData[4].listData[index].Append(_listChartData[4].listData[index].Count, data.DataTempMos);
                _listChartData[5].listData[index].Append(_listChartData[5].listData[index].Count, data.DataTempCap);
                _listChartData[6].listData[index].Append(_listChartData[6].listData[index].Count, data.DataTempMotor);
                _listChartData[7].listData[index].Append(_listChartData[7].listData[index].Count, data.DataStatus);
            }
        }

        /// <summary>
        /// 更新X轴范围
        /// </summary>
        private void UpdateXAxis()
        {
            // Chart 0's counts stand for all charts, because every append writes to all eight at
            // once. For example, series of 4 and 120 points give a range of 0..120; if no series
            // has more than 10 points, the range is 0..10.
            int maxCount = 0;
            for (int i = 0; i < _listChartData[0].listData.Count; i++)
            {
                maxCount = Math.Max(maxCount, _listChartData[0].listData[i].Count);
            }

            XVisibleRange = new DoubleRange(0, Math.Max(10, maxCount));
        }

        #endregion

        #region ExecuteOnCheckedCommand  选中曲线响应
        private DelegateCommand<CheckItem> _OnCheckedCommand;
        public DelegateCommand<CheckItem> OnCheckedCommand =>
            _OnCheckedCommand ?? (_OnCheckedCommand = new DelegateCommand<CheckItem>(ExecuteOnCheckedCommand));

        void ExecuteOnCheckedCommand(CheckItem item)
        {
            // Runs after the checkbox has already changed IsChecked. CheckItems[0] is expected to
            // be the 全选 item; the methods that fill the list add it before any device item.
            if (item != null)
            {
                if (item.Content.CompareTo(language.GetValue("全选").ToString()) == 0)
                {
                    if (item.IsChecked)
                    {
                        // Checking 全选 acts only when at least one device is unchecked. It then
                        // checks every device and runs this handler for each, and those calls are
                        // what change series visibility.
                        bool needToCheckAll = false;

                        // 遍历除"全选"外的所有项，检查是否有未选中的
                        for (int i = 1; i < CheckItems.Count; i++)
                        {
                            if (!CheckItems[i].IsChecked)
                            {
                                needToCheckAll = true;
                                break;
                            }
                        }

                        // 如果需要选中所有项
                        if (needToCheckAll)
                        {
                            // 设置所有未选中的子项为选中状态
                            for (int i = 1; i < CheckItems.Count; i++)
                            {
                                CheckItems[i].IsChecked = true;
                                ExecuteOnCheckedCommand(CheckItems[i]);
                            }

                        }

                    }
                    else
                    {
                        // Unchecking 全选 clears every device only when all of them were checked;
                        // otherwise nothing changes.
                        bool needToUnCheckAll = true;

                        // 遍历除"全选"外的所有项，检查是否都选中
                        for (int i = 1; i < CheckItems.Count; i++)
                        {
                            if (!CheckItems[i].IsChecked)
                            {
                                needToUnCheckAll = false;
                                break;
                            }
                        }

                        // 如果需要取消所有项
                        if (needToUnCheckAll)
                        {
                            // 设置所有子项为未选中状态
                            for (int i = 1; i < CheckItems.Count; i++)
                            {
                                CheckItems[i].IsChecked = false;
                                ExecuteOnCheckedCommand(CheckItems[i]);
                            }

                        }
                    }

                }
                else
                {
                    // Live mode, when no file is loaded: the ID in "(ID:n)" is looked up in _devices,
                    // and that position is the series index. This is the same mapping
                    // FindChartDataIndexByDeviceId uses.
                    for (var i = 0; !ImportFlag && i < DatalinkProtocol.Instance._devices.Count; i++)
                    {
                        // 提取ID 使用正则表达式提取 ID
                        Match match = Regex.Match(item.Content, @"ID:(\d+)");

                        if (match.Success)
                        {
                            // 提取数字ID
                            int id = int.Parse(match.Groups[1].Value);
                            // i is both the position in _devices and the series index, and the
                            // first match ends the search.
                            if (DatalinkProtocol.Instance._devices[i].id.CompareTo(id) == 0)
                            {
                                // 否则，按 ID 更新对象的选中状态
                                if (i < SeriesViewModels_main.Count)
                                {
                                    SeriesViewModels_main[i].IsVisible = item.IsChecked;
                                    SeriesViewModels_0[i].IsVisible = item.IsChecked;
                                    SeriesViewModels_1[i].IsVisible = item.IsChecked;
                                    SeriesViewModels_2[i].IsVisible = item.IsChecked;
                                    SeriesViewModels_3[i].IsVisible = item.IsChecked;
                                    SeriesViewModels_4[i].IsVisible = item.IsChecked;
                                    SeriesViewModels_5[i].IsVisible = item.IsChecked;
                                    SeriesViewModels_6[i].IsVisible = item.IsChecked;
                                    SeriesViewModels_7[i].IsVisible = item.IsChecked;
                                }
                                break;
                            }
                        }
                    }

                    // After a file load, the series index is the number after the 电调 label minus
                    // 1. For CSV and CDAT loads that number is the device ID (see
                    // EnsureCheckItemForDevice and ReadAndParseCdatAsync), so it matches the
                    // DeviceTapId - 1 index used by AppendToChart.
                    if (ImportFlag)
                    {
                        // 提取ID 使用正则表达式提取 ID
                        Match match2 = Regex.Match(item.Content, language.GetValue("电调").ToString() + @"(\d+)");
                        // The number is taken from right after the localized 电调 text. With that
                        // text, "电调3(ID:3)" gives series index 2.
                        if (match2.Success)
                        {
                            // 提取数字ID
                            int id2 = int.Parse(match2.Groups[1].Value) - 1;
                            // IDs outside 1..24 have no series (AppendToChart skips them), so their box
                            // changes nothing.
                            if (id2 >= 0 && id2 < SeriesViewModels_main.Count)
                            {
                                SeriesViewModels_main[id2].IsVisible = item.IsChecked;
                                SeriesViewModels_0[id2].IsVisible = item.IsChecked;
                                SeriesViewModels_1[id2].IsVisible = item.IsChecked;
                                SeriesViewModels_2[id2].IsVisible = item.IsChecked;
                                SeriesViewModels_3[id2].IsVisible = item.IsChecked;
                                SeriesViewModels_4[id2].IsVisible = item.IsChecked;
                                SeriesViewModels_5[id2].IsVisible = item.IsChecked;
                                SeriesViewModels_6[id2].IsVisible = item.IsChecked;
                                SeriesViewModels_7[id2].IsVisible = item.IsChecked;
                            }
                        }
                    }

                    // Keeps 全选 in step with the devices: checking the last unchecked device checks
                    // it, and unchecking any device unchecks it. These lines set
                    // CheckItems[0].IsChecked directly rather than calling this handler.
                    if (item.IsChecked)
                    {
                        if (!CheckItems[0].IsChecked)
                        {
                            bool needToCheckAll = true;

                            // 遍历除"全选"外的所有项，检查是否都选中
                            for (int i = 1; i < CheckItems.Count; i++)
                            {
                                if (!CheckItems[i].IsChecked)
                                {
                                    needToCheckAll = false;
                                    break;
                                }
                            }
                            // 如果子项都已选中，则选中"全选"
                            if (needToCheckAll)
                            {
                                for (int i = 1; i < CheckItems.Count; i++)
                                {
                                    CheckItems[0].IsChecked = true;
                                }

                            }
                        }
                    }
                    else
                    {
                        if (CheckItems[0].IsChecked)
                        {
                            CheckItems[0].IsChecked = false;
                        }
                    }
                }
            }
        }


        #endregion


        #region ExecuteZoomChartClickCommand  放大图形
        private DelegateCommand _ZoomChartClickCommand;
        public DelegateCommand ZoomChartClickCommand =>
            _ZoomChartClickCommand ?? (_ZoomChartClickCommand = new DelegateCommand(ExecuteZoomChartClickCommand));
        /// <summary>
        /// Flips full-screen mode. Entering sets the row height to 100 and sends MainWindow a
        /// message whose last number is 0; leaving restores 350 and sends 1.
        /// </summary>
        void ExecuteZoomChartClickCommand()
        {
            IsFullSceen = !IsFullSceen;
            Application.Current.Dispatcher.Invoke(() =>
            {
                // 在数据点击时切换高度
                if (IsFullSceen)
                {
                    DesiredRowHeight = 100;
                    MessageNotify.Instance().SendMessage(this, "MainWindow", 1, 0, "");
                }
                else
                {
                    DesiredRowHeight = 350;
                    MessageNotify.Instance().SendMessage(this, "MainWindow", 1, 1, "");
                }
            });
        }
        #endregion

        #region IDisposable
        //释放内存
        public void Dispose()
        {
            // 确保所有资源都被释放
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// The body runs once; later calls find _disposed already set and return.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    flag = false;
                }
                _disposed = true;
            }
        }

        #endregion

        #region SciChart设置
        /// <summary>
        /// 主页面曲线目标绑定模型
        /// </summary>
        public ObservableCollection<IRenderableSeriesViewModel> SeriesViewModels_main
        {
            get { return _seriesViewModels_main; }
        }

        /// <summary>
        /// SeriesViewModels_0 to _7 each stay bound to one fixed chart of _listChartData, unlike
        /// the main collection, which WaveformChecked rebinds.
        /// </summary>
        public ObservableCollection<IRenderableSeriesViewModel> SeriesViewModels_0
        {
            get { return _seriesViewModels_0; }
        }

        public ObservableCollection<IRenderableSeriesViewModel> SeriesViewModels_1
        {
            get { return _seriesViewModels_1; }
        }

        public ObservableCollection<IRenderableSeriesViewModel> SeriesViewModels_2
        {
            get { return _seriesViewModels_2; }
        }

        public ObservableCollection<IRenderableSeriesViewModel> SeriesViewModels_3
        {
            get { return _seriesViewModels_3; }
        }

        public ObservableCollection<IRenderableSeriesViewModel> SeriesViewModels_4
        {
            get { return _seriesViewModels_4; }
        }

        public ObservableCollection<IRenderableSeriesViewModel> SeriesViewModels_5
        {
            get { return _seriesViewModels_5; }
        }

        public ObservableCollection<IRenderableSeriesViewModel> SeriesViewModels_6
        {
            get { return _seriesViewModels_6; }
        }
        public ObservableCollection<IRenderableSeriesViewModel> SeriesViewModels_7
        {
            get { return _seriesViewModels_7; }
        }

        private DoubleRange _xVisibleRange;
        public DoubleRange XVisibleRange
        {
            get { return _xVisibleRange; }
            set
            {
                // Shared X range, set by FlushChartBatch, UpdateXAxis, WaveformChecked and 开始.
                // Assigning an equal range raises no change notification.
                if (!Equals(_xVisibleRange, value))
                {
                    SetProperty(ref _xVisibleRange, value);
                }
            }
        }


        /// <summary>
        /// Set to 0..10 by InitChart. WaveformChecked reads its Max as the main chart's right edge
        /// after a switch.
        /// </summary>
        private DoubleRange _xVisibleRangeSub;
        public DoubleRange XVisibleRangeSub
        {
            get { return _xVisibleRangeSub; }
            set
            {
                if (!Equals(_xVisibleRangeSub, value))
                {
                    SetProperty(ref _xVisibleRangeSub, value);
                }
            }
        }
        // 添加一个 Timer 字段
        private DispatcherTimer _chartFlushTimer;

        /// <summary>
        /// 初始化曲线
        /// </summary>
        public void InitChart()
        {

            // Called from the constructor, so both ranges start at 0..10 before any series exist.
            XVisibleRange = new DoubleRange(0, 10);
            XVisibleRangeSub = new DoubleRange(0, 10);
            // 初始化标题
            CurrentTitle = language.GetValue("实时转速").ToString();
        }
        /// <summary>
        /// 获取颜色
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        public Color GetColor(int groupId)
        {
            // 使用固定的颜色表，根据组别ID返回相应的颜色
            switch (groupId)
            {
                // IDs 1..16 get fixed colours, so a device keeps its colour across loads. Any
                // other value, including 0 and 17..24, gets a new random colour on every call, so
                // for those the checkbox brush and the series stroke come from separate calls and
                // need not match.
                case 1:
                    return Color.FromRgb(42, 140, 255);
                case 2:
                    return Color.FromRgb(0, 206, 108);
                case 3:
                    return Color.FromRgb(255, 156, 0);
                case 4:
                    return Color.FromRgb(209, 23, 255);
                case 5:
                    return Color.FromRgb(122, 45, 255);
                case 6:
                    return Color.FromRgb(63, 175, 255);
                case 7:
                    return Color.FromRgb(255, 115, 15);
                case 8:
                    return Color.FromRgb(91, 85, 255);
                case 9:
                    return Color.FromRgb(255, 61, 79);
                case 10:
                    return Color.FromRgb(30, 204, 145);
                case 11:
                    return Color.FromRgb(157, 107, 255);
                case 12:
                    return Color.FromRgb(255, 107, 82);
                case 13:
                    return Color.FromRgb(90, 200, 200);
                case 14:
                    return Color.FromRgb(156, 61, 255);
                case 15:
                    return Color.FromRgb(255, 204, 0);
                case 16:
                    return Color.FromRgb(126, 227, 255);
                default:
                    Random random = new Random();
                    int r = random.Next(256);
                    int g = random.Next(256);
                    int b = random.Next(256);
                    return Color.FromRgb((byte)r, (byte)g, (byte)b);
            }
        }

        /// <summary>
        /// 更新数据
        /// </summary>
        private void UpdateFromCurrentDevice()
        {
            // Labels use the running number for the name and the device's own ID in ID:n, and
            // colour i+1 matches the stroke of series i in UpdateChart. For example, devices with
            // IDs 5 and 9 become 电调1(ID:5) and 电调2(ID:9), in the colours of series 0 and 1.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // 将数据添加到 CheckItems集合中
                CheckItems.Add(new CheckItem { Content = language.GetValue("全选").ToString(), IsChecked = true, ItemColor = Brushes.Black });
                for (var i = 0; i < DatalinkProtocol.Instance._devices.Count; i++)
                {
                    CheckItems.Add(new CheckItem { Content = language.GetValue("电调").ToString() + number.ToString() + "(ID:" + DatalinkProtocol.Instance._devices[i].id + ")", IsChecked = true, ItemColor = new SolidColorBrush(GetColor(i + 1)) });
                    number = number + 1;
                }
            });
        }

        /// <summary>
        /// 更新图表数据
        /// </summary>
        private void UpdateChart()
        {
            // Runs on the dispatcher, since the series collections are exposed to the view for
            // binding.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // 清空列表
                _listChartData.Clear();

                // 清空集合
                _seriesViewModels_main.Clear();
                _seriesViewModels_0.Clear();
                _seriesViewModels_1.Clear();
                _seriesViewModels_2.Clear();
                _seriesViewModels_3.Clear();
                _seriesViewModels_4.Clear();
                _seriesViewModels_5.Clear();
                _seriesViewModels_6.Clear();
                _seriesViewModels_7.Clear();

                // 24 lines per chart; AppendToChart's deviceCount relies on this count, and the
                // checkbox handlers check indexes against the series count.
                int nLineCount = 24;

                for (int i = 0; i < 8; i++)
                {
                    // Each SciChartData is built from i + 1 and the line count, and its listData
                    // is indexed 0..23, one entry per line.
                    SciChartData data = new SciChartData(i + 1, nLineCount);
                    _listChartData.Add(data);
                }

                // 添加每一条线
                for (int i = 0; i < nLineCount; i++)
                {
                    // The main series take the chart chosen by _indexChart, which survives
                    // reloads, while the others always take their own chart. Line i gets the same
                    // stroke in every chart.
                    _seriesViewModels_main.Add(new LineRenderableSeriesViewModel()
                    {
                        StrokeThickness = 2,
                        Stroke = GetColor(i + 1),
                        AntiAliasing = true,
                        DataSeries = _listChartData[_indexChart].listData[i]
                    });
                    _seriesViewModels_0.Add(new LineRenderableSeriesViewModel()
                    {
                        StrokeThickness = 2,
                        Stroke = GetColor(i + 1),
                        AntiAliasing = true,
                        DataSeries = _listChartData[0].listData[i]
                    });
                    _seriesViewModels_1.Add(new LineRenderableSeriesViewModel()
                    {
                        StrokeThickness = 2,
                        Stroke = GetColor(i + 1),
                        AntiAliasing = true,
                        DataSeries = _listChartData[1].listData[i]
                    });
                    _seriesViewModels_2.Add(new LineRenderableSeriesViewModel()
                    {
                        StrokeThickness = 2,
                        Stroke = GetColor(i + 1),
                        AntiAliasing = true,
                        DataSeries = _listChartData[2].listData[i]
                    });
                    _seriesViewModels_3.Add(new LineRenderableSeriesViewModel()
                    {
                        StrokeThickness = 2,
                        Stroke = GetColor(i + 1),
                        AntiAliasing = true,
                        DataSeries = _listChartData[3].listData[i]
                    });
                    _seriesViewModels_4.Add(new LineRenderableSeriesViewModel()
                    {
                        StrokeThickness = 2,
                        Stroke = GetColor(i + 1),
                        AntiAliasing = true,
                        DataSeries = _listChartData[4].listData[i]
                    });
                    _seriesViewModels_5.Add(new LineRenderableSeriesViewModel()
                    {
                        StrokeThickness = 2,
                        Stroke = GetColor(i + 1),
                        AntiAliasing = true,
                        DataSeries = _listChartData[5].listData[i]
                    });
                    _seriesViewModels_6.Add(new LineRenderableSeriesViewModel()
                    {
                        StrokeThickness = 2,
                        Stroke = GetColor(i + 1),
                        AntiAliasing = true,
                        DataSeries = _listChartData[6].listData[i]
                    });
                    _seriesViewModels_7.Add(new LineRenderableSeriesViewModel()
                    {
                        StrokeThickness = 2,
                        Stroke = GetColor(i + 1),
                        AntiAliasing = true,
                        DataSeries = _listChartData[7].listData[i]
                    });
                }
            });
        }
        /// <summary>
        /// 数据回调
        /// </summary>
        /// <param name="type"></param>
        /// <param name="item"></param>
        public void Callback_DeviceTapData(int type, object item)
        {
            // Exceptions are caught and dropped here, so none reach DatalinkProtocol.
            try
            {
                // 只处理设备电调数据回调
                if (type == (int)EnumCallbackType.CallbackAddTapData && _timeStartChart != 0)
                {
                    // Tap records are accepted only while recording, when _timeStartChart is
                    // nonzero between 开始 and 停止. Each accepted record is copied into a new object
                    // before it is timed and stored.
                    DeviceTapData itemTemp = item as DeviceTapData;
                    if (itemTemp != null)
                    {
                        // 拷贝数据
                        DeviceTapData itemNew = new DeviceTapData();
                        itemNew.Copy(itemTemp);

                        //耗时
                        double interval = 0;
                        if (_timeStartChart != 0)
                        {
                            // The tick difference is divided by 1000; for example, a difference of
                            // 2500 gives Time = 2.5.
                            interval = (iCommon.GetTickCount() - _timeStartChart) / 1000d;
                        }

                        //记录运行结束时间
                        itemNew.Time = interval;

                        // 保存到历史记录列表
                        lock (_savedTapDatasLock)
                        {
                            // The same object goes into both the history used for CSV export and
                            // the drawing queue.
                            _savedTapDatas.Add(itemNew);
                        }

                        // 加入队列，等待定时器批量绘制
                        _chartDataQueue.Enqueue(itemNew);
                    }
                }
                else if (type == (int)EnumCallbackType.CallbackAddDeviceDataEntity)
                {
                    // 添加设备数据
                    DeviceData itemTemp = item as DeviceData;
                    // Each ID is added to _devices once, and the order of addition is the series
                    // order, since FindChartDataIndexByDeviceId returns the list position.
                    if (itemTemp != null)
                    {
                        bool isFind = false;
                        for (int i = 0; i < DatalinkProtocol.Instance._devices.Count; i++)
                        {
                            if (itemTemp.id == DatalinkProtocol.Instance._devices[i].id)
                            {
                                isFind = true;
                                break;
                            }
                        }
                        if (!isFind)
                        {
                            DatalinkProtocol.Instance._devices.Add(itemTemp);
                        }
                    }

                }
            }
            catch
            {

            }


        }
        /// <summary>
        /// Matches by the ID:n part of a label, so the 全选 item and null contents never match. For
        /// example, 电调2(ID:7) matches id 7, not 2.
        /// </summary>
        public bool CheckIfIdExist(ObservableCollection<CheckItem> collection, int id)
        {
            return collection.Any(item =>
            {
                if (item.Content == null) return false;

                // 提取 ID 使用正则表达式提取 ID
                Match match = Regex.Match(item.Content, @"ID:(\d+)");
                return match.Success && int.Parse(match.Groups[1].Value) == id;
            });
        }
        /// <summary>
        /// 保存实时数据到 CSV 文件
        /// </summary>
        /// <param name="filePath"></param>
        private void SaveTapDataToCsv(string filePath)
        {
            // The history is copied under the lock and written outside it, so the callback is not
            // held up by file I/O.
            List<DeviceTapData> snapshot;
            lock (_savedTapDatasLock)
            {
                snapshot = new List<DeviceTapData>(_savedTapDatas);
            }

            // With no records, no file is created.
            if (snapshot.Count == 0) return;


            // 添加驱动信息到CSV
            string strCan = "HwCAN";
            // The can column is 1 when setting4CanFlag is 1 and HwCAN otherwise. The Rate column
            // repeats the current setting4CanRate on every row, read at save time.
            if (DeviceManager.Instance.CurrentDevice.setting4CanFlag == 1)
            {
                strCan = "1";
            }
            using (var writer = new StreamWriter(filePath, false, Encoding.UTF8))
            {
                // Twelve columns. ReadAndParseCsvAsync rejects any file whose column count is not
                // exactly 12, so adding or removing a column here breaks reloading. Numbers are
                // written with a decimal point whatever the culture, as a decimal comma would split
                // a value into two columns.
                writer.WriteLine("ID,实时转速,输出油门,母线电流,母线电压,MOS温度,电容温度,电机温度,电调状态,时间,can,Rate");
                foreach (var data in snapshot)
                {
                    writer.WriteLine($"{data.DeviceTapId}," +
                        $"{data.DataSpeed.ToString(CultureInfo.InvariantCulture)}," +
                        $"{data.DataOil.ToString(CultureInfo.InvariantCulture)}," +
                        $"{data.DataA.ToString(CultureInfo.InvariantCulture)}," +
                        $"{data.DataV.ToString(CultureInfo.InvariantCulture)}," +
                        $"{data.DataTempMos.ToString(CultureInfo.InvariantCulture)}," +
                        $"{data.DataTempCap.ToString(CultureInfo.InvariantCulture)}," +
                        $"{data.DataTempMotor.ToString(CultureInfo.InvariantCulture)}," +
                        $"{data.DataStatus}," +
                        $"{data.Time.ToString(CultureInfo.InvariantCulture)}," +
                        $"{strCan}," +
                        $"{DeviceManager.Instance.CurrentDevice.setting4CanRate}"
                        );
                }
            }
        }
        /// <summary>
        /// 确保某个设备的 CheckItem 已经创建并处于选中状态
        /// </summary>
        private void EnsureCheckItemForDevice(int id)
        {
            // Labels and colours the item by the device ID itself, matching the series ID − 1 that
            // AppendToChart fills; unlike the CDAT path, it does not advance number.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // 确保全选项存在
                if (!CheckItems.Any(item => item.Content.CompareTo(language.GetValue("全选").ToString()) == 0))
                {
                    CheckItems.Add(new CheckItem
                    {
                        Content = language.GetValue("全选").ToString(),
                        IsChecked = true,
                        ItemColor = Brushes.Black
                    });
                }

                // 检查设备ID是否已存在
                if (!CheckIfIdExist(CheckItems, id))
                {
                    CheckItems.Add(new CheckItem
                    {
                        Content = language.GetValue("电调").ToString() + id.ToString() + "(ID:" + id.ToString() + ")",
                        IsChecked = true,
                        ItemColor = new SolidColorBrush(GetColor(id))
                    });
                }
            });
        }

        /// <summary>
        /// 读取和解析 CSV 文件
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        private async Task<List<DeviceTapData>> ReadAndParseCsvAsync(string file)
        {
            // Only the file read runs on the thread pool; the rows are parsed after the await.
            var csvTable = await Task.Run(() => GeneralToolsHelper.ReadCsvFile(file));
            // A null table, or one without exactly 12 columns, returns this empty list, so the
            // caller appends nothing.
            var result = new List<DeviceTapData>();

            // CSV 表格应当有12列
            if (csvTable == null || csvTable.Columns.Count != 12) return result;

            DateTime startTime = DateTime.Now;
            bool isFirst = true;
            // Rows are taken in file order, and the first row sets the time origin.
            for (int i = 0; i < csvTable.Rows.Count; i++)
            {
                DataRow row = csvTable.Rows[i];
                DeviceTapData deviceTapData = new DeviceTapData();
                // 第一列：ID
                string strDeviceTapId = row[0]?.ToString();
                // 第二列：实时转速
                string strDataSpeed = row[1]?.ToString();
                // 第三列：输出油门
                string strDataOil = row[2]?.ToString();
                // 第四列：母线电流
                string strDataA = row[3]?.ToString();
                // 第五列：母线电压
                string strDataV = row[4]?.ToString();
                // 第六列：MOS温度
                string strDataTempMos = row[5]?.ToString();
                // 第七列：电容温度
                string strDataTempCap = row[6]?.ToString();
                // 第八列：电机温度
                string strDataTempMotor = row[7]?.ToString();
                // 第九列：电调状态
                string strDataStatus = row[8]?.ToString();
                // 第十列：时间
                string strDataTime = row[9]?.ToString();
                // 第十一列：can
                string strCan = row[10]?.ToString();
                // 第十二列：Rate
                string strRate = row[11]?.ToString();

                #region 赋值
                deviceTapData.DeviceTapId = iCommon.ConvertToIntSafe(strDeviceTapId);
                deviceTapData.DataSpeed = iCommon.ToDoubleSafe(strDataSpeed);
                deviceTapData.DataOil = iCommon.ToDoubleSafe(strDataOil);
                deviceTapData.DataA = iCommon.ToDoubleSafe(strDataA);
                deviceTapData.DataV = iCommon.ToDoubleSafe(strDataV);
                deviceTapData.DataTempMos = iCommon.ToDoubleSafe(strDataTempMos);
                deviceTapData.DataTempCap = iCommon.ToDoubleSafe(strDataTempCap);
                deviceTapData.DataTempMotor = iCommon.ToDoubleSafe(strDataTempMotor);
                deviceTapData.DataStatus = iCommon.ConvertToIntSafe(strDataStatus);
                // The status goes to GetDeviceErrName as a binary string padded to 16 digits; for
                // example, 5 becomes 0000000000000101. PadLeft only pads, so a negative status
                // yields 32 digits.
                string binaryStatus = Convert.ToString(deviceTapData.DataStatus, 2).PadLeft(16, '0');
                deviceTapData.DataStatusName = DeviceErr.GetDeviceErrName(binaryStatus);
                // The time column is parsed with the invariant culture, the same way
                // SaveTapDataToCsv writes it. A value that fails to parse becomes 0 before the
                // conversion.
                double.TryParse(strDataTime, NumberStyles.Float, CultureInfo.InvariantCulture, out double valueDataTime);
                deviceTapData.DataTime = GeneralToolsHelper.ConvertUnixTimestampToDateTime(valueDataTime);
                #endregion

                #region 计算时间差
                if (isFirst)
                {
                    //传入的第一个时间，作为初始比较时间
                    startTime = deviceTapData.DataTime;
                    //自定义第一条记录的耗时
                    deviceTapData.Time = 0;
                    isFirst = false;
                }
                else
                {
                    // Each later row's Time is the CalculateSecondsDifference from the first row's
                    // DataTime, so times are relative to the file's first row, whichever device
                    // that row belongs to.
                    deviceTapData.Time = GeneralToolsHelper.CalculateSecondsDifference(startTime, deviceTapData.DataTime);

                }

                #endregion

                result.Add(deviceTapData);
            }

            return result;
        }

        /// <summary>
        /// 停止定时器
        /// </summary>
        private void StopChartFlushTimer()
        {
            // A second call finds the field null and does nothing; nulling it is what lets
            // ExecuteLoadedCommand's null test build a new timer.
            if (_chartFlushTimer != null)
            {
                _chartFlushTimer.Stop();
                _chartFlushTimer.Tick -= ChartFlushTimer_Tick;
                _chartFlushTimer = null;
            }
        }

        /// <summary>
        /// 定时刷新对比曲线数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChartFlushTimer_Tick(object sender, EventArgs e)
        {
            FlushChartBatch();
        }

        /// <summary>
        /// 批量消费队列中的电调数据，并一次性刷新曲线
        /// </summary>
        private void FlushChartBatch()
        {
            // Timer ticks arrive on the UI thread, where the bound series are read, so the appends
            // below need no dispatcher call.
            if (_isFlushingChart) return;
            _isFlushingChart = true;

            try
            {
                // 没有新数据就直接返回
                if (_chartDataQueue.IsEmpty) return;

                // 从队列中取出本次要处理的批量数据
                var batch = new List<DeviceTapData>();
                // Takes at most _maxBatchCount records; the rest waits for the next tick.
                while (batch.Count < _maxBatchCount && _chartDataQueue.TryDequeue(out var item))
                {
                    batch.Add(item);
                }

                if (batch.Count == 0) return;

                // 按设备ID分组，一个设备对应一条曲线
                var groups = new Dictionary<int, List<DeviceTapData>>();
                // Grouping keeps each device's records in arrival order, so its points are
                // appended in the order received.
                foreach (var item in batch)
                {
                    int key = item.DeviceTapId;       // 设备ID，对应曲线索引
                    if (!groups.ContainsKey(key))
                        groups[key] = new List<DeviceTapData>();
                    groups[key].Add(item);
                }



                bool anyUpdated = false;
                int maxTotalCount = 0;

                foreach (var kvp in groups)
                {
                    int deviceId = kvp.Key;
                    var points = kvp.Value;

                    // 根据 ID 找到对应的曲线索引
                    int seriesIndex = FindChartDataIndexByDeviceId(deviceId);
                    if (seriesIndex < 0) continue;
                    // A position of 24 or more has no series; the indexing throws, the catch
                    // writes the exception to debug output, and the remaining groups of this batch
                    // are not drawn.
                    foreach (var p in points)
                    {
                        _listChartData[0].listData[seriesIndex].Append(_listChartData[0].listData[seriesIndex].Count, p.DataSpeed);
                        _listChartData[1].listData[seriesIndex].Append(_listChartData[1].listData[seriesIndex].Count, p.DataOil);
                        _listChartData[2].listData[seriesIndex].Append(_listChartData[2].listData[seriesIndex].Count, p.DataA);
                        _listChartData[3].listData[seriesIndex].Append(_listChartData[3].listData[seriesIndex].Count, p.DataV);
                        _listChartData[4].listData[seriesIndex].Append(_listChartData[4].listData[seriesIndex].Count, p.DataTempMos);
                        _listChartData[5].listData[seriesIndex].Append(_listChartData[5].listData[seriesIndex].Count, p.DataTempCap);
                        _listChartData[6].listData[seriesIndex].Append(_listChartData[6].listData[seriesIndex].Count, p.DataTempMotor);
                        _listChartData[7].listData[seriesIndex].Append(_listChartData[7].listData[seriesIndex].Count, p.DataStatus);
                    }

                    // Chart 0's count stands for all eight charts. Only series updated in this
                    // batch count: for example, updated series at 40 and 7 points give a range of
                    // 0..40, and if none exceeds 10 the range is 0..10.
                    int seriesPointCount = _listChartData[0].listData[seriesIndex].Count;
                    if (seriesPointCount > maxTotalCount) maxTotalCount = seriesPointCount;
                    anyUpdated = true;
                }

                if (anyUpdated)
                {
                    // 只在这里批量更新一次 X 轴范围
                    if (maxTotalCount > 10)
                        XVisibleRange = new DoubleRange(0, maxTotalCount);
                    else
                        XVisibleRange = new DoubleRange(0, 10);
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }
            finally
            {
                // Cleared in finally, including on the early returns, so the next tick can flush
                // again.
                _isFlushingChart = false;
            }
        }

        /// <summary>
        /// The series index for a device ID is its position in DatalinkProtocol.Instance._devices,
        /// or -1 when the ID is absent; ExecuteOnCheckedCommand's live branch uses the same
        /// mapping.
        /// </summary>
        private int FindChartDataIndexByDeviceId(int deviceId)
        {
            for (int i = 0; i < DatalinkProtocol.Instance._devices.Count; i++)
            {
                if (DatalinkProtocol.Instance._devices[i].id == deviceId)
                    return i;
            }
            return -1;
        }
        #endregion
    }
}
