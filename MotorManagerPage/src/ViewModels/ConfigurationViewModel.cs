/*
 * Backs a configuration tab that edits and transfers settings for the ESC taps listed in
 * DeviceManager.Instance.CurrentDevice.DeviceInfos. Bound properties hold four setting groups:
 * direction and signal priority, an arm blink frequency with red, green and blue toggles, a
 * clamped throttle range, and CAN flag and rate choices. Device commands arrive as strings through
 * ClickCommandCmd, which hands them to SendCmd. SendCmd picks a branch by the string's prefix and
 * drives DatalinkProtocol.Instance.doInfo to scan, read, write, reset or restart. Writing turns
 * the selected texts into list indexes and stores them in DeviceManager before each Save, and
 * reading or scanning turns stored values back into selections.
 */
using Layui.Core.Base;
using Layui.Core.Common.CommonDeviceHid.Enum;
using LayUI.Wpf.Global;
using Prism.Commands;
using Prism.Ioc;
using Prism.Regions;
using SF.Common;
using SF.Common.CommonDevice;
using SF.Common.CommonDevice.EntityOut;
using SF.CommonDevice;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Media;

namespace MotorManagerPage.ViewModels
{
    /// <summary>
    /// 配置数据Tabs视图
    /// </summary>
    public class ConfigurationViewModel : LayuiViewModelBase
    {
        #region 参数属性
        //界面参数
        private bool _ESC_Seting1 = false;
        private bool _ESC_Seting2 = false;
        private bool _ESC_Seting3 = false;
        private bool _ESC_Seting4 = false;

        #region 参数数据
        //Setting1——货机和行业共有参数
        private bool _ESCAll = false;
        private List<bool> AllEsc = new List<bool>();//表格table数据单独使用
        /// <summary>
        /// Holds whether every connected tap is checked; ExecuteClickESCCommand recomputes it from
        /// the taps, and ExecuteClickAllESCCommand copies it back onto every tap.
        /// </summary>
        public bool ESCAll
        {
            get { return _ESCAll; }
            set
            {
                SetProperty(ref _ESCAll, value);
            }
        }

        /// <summary>
        /// Only the position reaches the device: a write sends the index of SelectAccelerator1a
        /// here (CW → 0, CCW → 1), and a read uses the stored value as an index into this list.
        /// </summary>
        private List<string> _Accelerator1aItems = new List<string>() { "CW", "CCW" };
        public List<string> Accelerator1aItems
        {
            get
            {
                return _Accelerator1aItems;
            }
            set
            {
                SetProperty(ref _Accelerator1aItems, value);
            }
        }

        /// <summary>
        /// The texts are localised once, when the view model is built. Only the index is sent, so
        /// the language in use does not change the value written.
        /// </summary>
        private List<string> _Accelerator1bItems = new List<string>() { language.GetValue("CAN优先").ToString(), language.GetValue("PWM/Dshot优先").ToString() };
        public List<string> Accelerator1bItems
        {
            get
            {
                return _Accelerator1bItems;
            }
            set
            {
                SetProperty(ref _Accelerator1bItems, value);
            }
        }
        private string _SelectAccelerator1a;
        public string SelectAccelerator1a
        {
            get { return _SelectAccelerator1a; }
            set
            {
                SetProperty(ref _SelectAccelerator1a, value);
            }
        }
        private string _SelectAccelerator1b;
        public string SelectAccelerator1b
        {
            get { return _SelectAccelerator1b; }
            set
            {
                SetProperty(ref _SelectAccelerator1b, value);
            }
        }

        //Setting2——货机和行业共有参数
        private List<string> _FrequencyItems = new List<string>() { "不闪烁", "1Hz", "2Hz", "5Hz" };
        /// <summary>
        /// The position of SelectFrequency in this list is the blink code that is sent. The
        /// exception is "5Hz" at index 3, which SendCmd sends as 5; a read maps a stored 5 back to
        /// index 3.
        /// </summary>
        public List<string> FrequencyItems
        {
            get
            {
                return _FrequencyItems;
            }
            set
            {
                SetProperty(ref _FrequencyItems, value);
            }
        }
        private string _SelectFrequency;
        public string SelectFrequency
        {
            get { return _SelectFrequency; }
            set
            {
                SetProperty(ref _SelectFrequency, value);
            }
        }

        /// <summary>
        /// A colour counts as on when it holds its own Brushes colour and as off when it is gray.
        /// The write compares against those same Brushes values to send 1 or 0 for each colour.
        /// </summary>
        private Brush _SelectFrequencyColorB = Brushes.Gray;
        public Brush SelectFrequencyColorB
        {
            get { return _SelectFrequencyColorB; }
            set
            {
                SetProperty(ref _SelectFrequencyColorB, value);
            }
        }
        private Brush _SelectFrequencyColorG = Brushes.Gray;
        public Brush SelectFrequencyColorG
        {
            get { return _SelectFrequencyColorG; }
            set
            {
                SetProperty(ref _SelectFrequencyColorG, value);
            }
        }
        private Brush _SelectFrequencyColorR = Brushes.Gray;
        public Brush SelectFrequencyColorR
        {
            get { return _SelectFrequencyColorR; }
            set
            {
                SetProperty(ref _SelectFrequencyColorR, value);
            }
        }
        //Setting3——货机和行业共有参数
        private int _ESC_Seting_SpeedMax = 1700;
        /// <summary>
        /// The setter clamps to 1700–2500 before storing, so 2600 becomes 2500 and 1200 becomes
        /// 1700. Values restored by a read pass through this clamp as well.
        /// </summary>
        public int ESC_Seting_SpeedMax
        {
            get { return _ESC_Seting_SpeedMax; }
            set
            {
                if (value > 2500)
                    value = 2500;
                if (value < 1700)
                    value = 1700;
                SetProperty(ref _ESC_Seting_SpeedMax, value);
            }
        }

        /// <summary>
        /// Clamped to 500–1300 in the setter. For example, a stored device value of 0 that is read
        /// back shows as 500.
        /// </summary>
        private int _ESC_Seting_SpeedMin = 600;
        public int ESC_Seting_SpeedMin
        {
            get { return _ESC_Seting_SpeedMin; }
            set
            {
                if (value > 1300)
                    value = 1300;
                if (value < 500)
                    value = 500;
                SetProperty(ref _ESC_Seting_SpeedMin, value);
            }
        }

        //Setting4——行业独有参数
        private List<string> _ESC_Seting4_CanFlag_Items = Setting._ESC_Seting4_CanFlag_Items;
        /// <summary>
        /// Option list for the CAN flag. A write sends the index of Select_Seting4_CanFlag_Item in
        /// this list, and a read uses the device's stored value as an index into it.
        /// </summary>
        public List<string> ESC_Seting4_CanFlag_Items
        {
            get
            {
                return _ESC_Seting4_CanFlag_Items;
            }
            set
            {
                SetProperty(ref _ESC_Seting4_CanFlag_Items, value);
            }
        }
        /// <summary>
        /// Option list for the CAN rate, used by index in the same way as the flag list.
        /// </summary>
        private List<string> _ESC_Seting4_CanRate_Items = Setting._ESC_Seting4_CanRate_Items;
        public List<string> ESC_Seting4_CanRate_Items
        {
            get
            {
                return _ESC_Seting4_CanRate_Items;
            }
            set
            {
                SetProperty(ref _ESC_Seting4_CanRate_Items, value);
            }
        }

        /// <summary>
        /// The four ESC_Seting flags choose which setting groups a write sends. SendCmd packs them
        /// into a bit mask, and every read restore clears all four.
        /// </summary>
        public bool ESC_Seting1
        {
            get { return _ESC_Seting1; }
            set
            {
                SetProperty(ref _ESC_Seting1, value);
            }
        }

        public bool ESC_Seting2
        {
            get { return _ESC_Seting2; }
            set
            {
                SetProperty(ref _ESC_Seting2, value);
            }
        }

        public bool ESC_Seting3
        {
            get { return _ESC_Seting3; }
            set
            {
                SetProperty(ref _ESC_Seting3, value);
            }
        }

        public bool ESC_Seting4
        {
            get { return _ESC_Seting4; }
            set
            {
                SetProperty(ref _ESC_Seting4, value);
            }
        }


        /// <summary>
        /// Default selections. A write sends FindIndex of these texts, so a default that is absent
        /// from its option list goes out as -1.
        /// </summary>
        private string _Select_Seting4_CanFlag_Item = "HWCAN";
        public string Select_Seting4_CanFlag_Item
        {
            get { return _Select_Seting4_CanFlag_Item; }
            set
            {
                SetProperty(ref _Select_Seting4_CanFlag_Item, value);
            }
        }

        private string _Select_Seting4_CanRate_Item = "1Mbps";
        public string Select_Seting4_CanRate_Item
        {
            get { return _Select_Seting4_CanRate_Item; }
            set
            {
                SetProperty(ref _Select_Seting4_CanRate_Item, value);
            }
        }
        #endregion

        #region 表格数据
        /// <summary>
        /// 当前连接的电调列表
        /// </summary>
        public ObservableCollection<DeviceTap> DeviceTaps => DeviceManager.Instance.CurrentDevice.DeviceInfos;
        #endregion

        #endregion

        #region 构造函数
        /// <summary>
        /// Only hands the container to the base class; every field keeps its declared default.
        /// </summary>
        public ConfigurationViewModel(IContainerExtension container) : base(container)
        {
        }
        #endregion

        #region 导航事件
        /// <summary>
        /// 导航到目标页的事件
        /// </summary>
        /// <param name="navigationContext"></param>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
        }
        #endregion

        #region 命令
        private DelegateCommand _BtnLoadingCommand;
        /// <summary>
        /// Each command is created on the first read of its property and cached in its backing
        /// field, so the view always binds to the same instance.
        /// </summary>
        public DelegateCommand BtnLoadingCommand => _BtnLoadingCommand ?? (_BtnLoadingCommand = new DelegateCommand(ExecuteBtnLoadingCommand));
        private DelegateCommand _ClickAllESCCommand;

        /// <summary>
        /// 模拟Loading点击事件
        /// </summary>
        private async void ExecuteBtnLoadingCommand()
        {
            // Only toggles BtnIsLoading around a three-second wait; no device work happens here.
            BtnIsLoading = true;
            await Task.Delay(3000);
            BtnIsLoading = false;
        }

        public DelegateCommand ClickAllESCCommand => _ClickAllESCCommand ?? (_ClickAllESCCommand = new DelegateCommand(ExecuteClickAllESCCommand));

        /// <summary>
        /// 全选/反选
        /// </summary>
        void ExecuteClickAllESCCommand()
        {
            // Copies the select-all flag onto every tap in the current device list, whether or not
            // it was checked before.
            foreach (var item in DeviceManager.Instance.CurrentDevice.DeviceInfos)
            {
                item.DeviceTapIsChecked = ESCAll;
            }
        }

        private DelegateCommand<string> _ClickCommandCmd;
        public DelegateCommand<string> ClickCommandCmd => _ClickCommandCmd ?? (_ClickCommandCmd = new DelegateCommand<string>(ExecuteClickCommandCmd));
        /// <summary>
        /// 命令
        /// </summary>
        /// <param name="cmd">命令</param>
        void ExecuteClickCommandCmd(string cmd)
        {
            // Wraps SendCmd in doTaskCmd and labels the task with the command text plus "操作". The
            // same string then picks the branch inside SendCmd.
            doTaskCmd(cmd + "操作", async () =>
            {
                await SendCmd(cmd);
            }, "", true);
        }

        private DelegateCommand<string> _ToggleSetting2Color;
        public DelegateCommand<string> ToggleSetting2Color => _ToggleSetting2Color ?? (_ToggleSetting2Color = new DelegateCommand<string>(ExecuteClickCommandSetting2Color));
        /// <summary>
        /// 命令
        /// </summary>
        /// <param name="color">命令</param>
        void ExecuteClickCommandSetting2Color(string color)
        {
            // Only the first matching letter is handled, in R, G, B order, so a parameter such as
            // "RG" toggles red alone. Each press flips that colour between its brush and gray.
            if (color.Contains("R"))
            {
                SelectFrequencyColorR = SelectFrequencyColorR == Brushes.Red ? Brushes.Gray : Brushes.Red;
            }
            else if (color.Contains("G"))
            {
                SelectFrequencyColorG = SelectFrequencyColorG == Brushes.Green ? Brushes.Gray : Brushes.Green;
            }
            else if (color.Contains("B"))
            {
                SelectFrequencyColorB = SelectFrequencyColorB == Brushes.Blue ? Brushes.Gray : Brushes.Blue;
            }
        }

        private DelegateCommand<DeviceTap> _ClickESCCommand;
        public DelegateCommand<DeviceTap> ClickESCCommand => _ClickESCCommand ?? (_ClickESCCommand = new DelegateCommand<DeviceTap>(ExecuteClickESCCommand));
        void ExecuteClickESCCommand(DeviceTap item)
        {
            // ESCAll becomes true only when the number of checked taps equals the total. With an
            // empty list both counts are 0, so ESCAll also becomes true.
            if (DeviceManager.Instance.CurrentDevice.DeviceInfos.Where((t) => t.DeviceTapIsChecked).Count() == DeviceManager.Instance.CurrentDevice.DeviceInfos.Count())
            {
                ESCAll = true;
            }
            else
                ESCAll = false;
        }

        #endregion

        #region 命令执行方法

        public override void ExecuteLoadedCommand()
        {
            base.ExecuteLoadedCommand();
        }

        /// <summary>
        /// 获取选中的电调
        /// </summary>
        /// <returns></returns>
        private List<DeviceTap> GetTaps()
        {
            // Takes a snapshot with ToList and keeps the checked taps in list order. The write,
            // read and reset branches all work on this list.
            return DeviceManager.Instance.CurrentDevice.DeviceInfos.ToList().FindAll(t => t.DeviceTapIsChecked);
        }

        /// <summary>
        /// 命令集合
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        private async Task SendCmd(string cmd)
        {
            // The branch is chosen by the prefix of cmd, tried in this order; a string that
            // matches none of the prefixes does nothing.
            if (cmd.StartsWith("写入"))
            {
                var taps = GetTaps();
                if (taps.Count == 0)
                {
                    LayUI.Wpf.Global.LayMessage.Warning($"{language.GetValue("请选择要配置的电调")}");
                    return;
                }
                // Duplicate checks cover all connected taps, checked or not. For example, two taps
                // that both have DeviceTapNo "3" stop the write with a warning before anything is
                // sent.
                var rows = DeviceManager.Instance.CurrentDevice.DeviceInfos.ToList().GroupBy(t => t.DeviceTapNo).Where(t => t.Count() > 1);
                if (rows.Count() > 0)
                {
                    LayUI.Wpf.Global.LayMessage.Warning($"{language.GetValue("ID重复")}");
                    return;
                }
                var rows2 = DeviceManager.Instance.CurrentDevice.DeviceInfos.ToList().GroupBy(t => t.DeviceTapNoOil).Where(t => t.Count() > 1);
                if (rows2.Count() > 0)
                {
                    LayUI.Wpf.Global.LayMessage.Warning($"{language.GetValue("油门重复")}");
                    return;
                }
                // Builds the mask of groups to send: Setting1 → 0x01, Setting2 → 0x02, Setting3 →
                // 0x04, Setting4 → 0x08. Ticking Setting1 and Setting3 gives 0x05.
                int type = 0;
                if (ESC_Seting1)
                {
                    type |= 0x01;
                }
                if (ESC_Seting2)
                {
                    type |= 0x02;
                }
                if (ESC_Seting3)
                {
                    type |= 0x04;
                }
                if (ESC_Seting4)
                {
                    type |= 0x08;
                }
                #region 独立写入逻辑
                // One ChangeId task with no param goes out before the per-tap loop and is followed
                // by a blocking half-second pause. Its result callback takes no action on either
                // outcome.
                await DatalinkProtocol.Instance.doInfo(EnumTaskType.ChangeId, null,
                    (result) =>
                    {
                        if (result)
                        {
                        }
                        else
                        {
                        }
                    },
                    null,
                    null);
                Thread.Sleep(500);
                #endregion

                foreach (var tap in taps)
                {
                    TaskParam taskParam = new TaskParam()
                    {
                        Tap = tap,
                        TapId = (byte)tap.DeviceTapId,
                        type = type,
                    };
                    // A tap is skipped without sending anything when neither its ID nor its
                    // throttle channel has changed and no setting group is ticked.
                    bool isChangeId = taskParam.Tap.IsChangeId || taskParam.Tap.IsChangeIdOil;
                    if (!isChangeId && type == 0)
                    {
                    }
                    else
                    {
                        // Changing an ID or a throttle channel is refused when more than one
                        // connected tap has a DeviceTapNo above 0. The break ends the whole loop,
                        // so later taps are not written, while taps saved earlier stay saved.
                        if (isChangeId && DeviceManager.Instance.CurrentDevice.DeviceInfos.ToList().FindAll(t => iCommon.ConvertToIntSafe(t.DeviceTapNo) > 0).Count > 1)
                        {
                            LayMessage.Warning($"{language.GetValue("修改ID和油门通道时，只能接一个电调")}");
                            break;
                        }
                        // TapId is a byte, so it can never exceed 255. This check rejects 0 and
                        // anything from 128 to 255, as the warning text says 1-127.
                        if (taskParam.TapId <= 0 || taskParam.TapId > 127)
                        {
                            LayMessage.Warning($"{language.GetValue("请选择电调ID在[1-127]")}");
                            break;
                        }
                        if (taskParam.Tap == null)
                        {
                            LayMessage.Warning($"{language.GetValue("无通道数据")}");
                            break;
                        }
                        // Like the other checks in this loop, each failure shows one warning and
                        // ends the loop. DeviceTapNo must convert to 1..127 and DeviceTapNoOil to
                        // 1..20.
                        if (iCommon.ConvertToIntSafe(taskParam.Tap.DeviceTapNo) <= 0 || iCommon.ConvertToIntSafe(taskParam.Tap.DeviceTapNo) > 127)
                        {
                            LayMessage.Warning($"{language.GetValue("ID必须是1-127")}");
                            break;
                        }
                        if (iCommon.ConvertToIntSafe(taskParam.Tap.DeviceTapNoOil) <= 0 || iCommon.ConvertToIntSafe(taskParam.Tap.DeviceTapNoOil) > 20)
                        {
                            LayMessage.Warning($"{language.GetValue("油门通道必须是1-20")}");
                            break;
                        }
                        // Integer division rounds each value down to tens and writes it back
                        // through the clamping setters, so 1735 becomes 1730 and 1299 becomes
                        // 1290. The form then shows the value that is actually sent.
                        ESC_Seting_SpeedMin = ESC_Seting_SpeedMin / 10 * 10;
                        ESC_Seting_SpeedMax = ESC_Seting_SpeedMax / 10 * 10;

                        if (ESC_Seting_SpeedMax > 2500 || ESC_Seting_SpeedMax < 1700)
                        {
                            LayMessage.Warning($"{language.GetValue("油门区间最大值在[1700-2500]")}");
                            break;
                        }
                        if (ESC_Seting_SpeedMin > 1300 || ESC_Seting_SpeedMin < 500)
                        {
                            LayMessage.Warning($"{language.GetValue("油门区间最小值在[500-1300]")}");
                            break;
                        }

                        // FindIndex gives the position of each choice, or -1 when nothing matches,
                        // as happens with a null selection.
                        var setting1OilTran = Accelerator1aItems.FindIndex((t) => t == SelectAccelerator1a);
                        var setting1OilFlag = Accelerator1bItems.FindIndex((t) => t == SelectAccelerator1b);
                        // Each colour becomes 1 when its brush is lit and 0 when it is gray.
                        var setting2ColorR = SelectFrequencyColorR == Brushes.Red ? 1 : 0;
                        var setting2ColorG = SelectFrequencyColorG == Brushes.Green ? 1 : 0;
                        var setting2ColorB = SelectFrequencyColorB == Brushes.Blue ? 1 : 0;
                        var setting2Hz = FrequencyItems.FindIndex((t) => t == SelectFrequency);
                        // Example: "2Hz" is index 2 and is sent as 2, while "5Hz" is index 3 and
                        // is sent as 5.
                        if (setting2Hz == 3) setting2Hz = 5;
                        int setting4CanFlag = ESC_Seting4_CanFlag_Items.FindIndex((t) => t == Select_Seting4_CanFlag_Item);
                        int setting4CanRate = ESC_Seting4_CanRate_Items.FindIndex((t) => t == Select_Seting4_CanRate_Item);
                        // The values are stored on the DeviceManager entry for this TapId first,
                        // and the Save task is then issued with the same taskParam.
                        DeviceManager.Instance.UpdateDeviceTapInfoSetting(taskParam.TapId,
                            setting1OilTran,
                            setting1OilFlag,
                            setting2Hz,
                            setting2ColorR,
                            setting2ColorG,
                            setting2ColorB,
                            ESC_Seting_SpeedMin,
                            ESC_Seting_SpeedMax,
                            setting4CanFlag,
                            setting4CanRate
                            );
                        // The status is set to 4 before the Save. The result callback then sets it
                        // to 5 on true or 8 on false.
                        DeviceManager.Instance.UpdateDeviceTapInfoStatus(taskParam.TapId, 4);

                        await DatalinkProtocol.Instance.doInfo(EnumTaskType.Save, taskParam,
                            (result) =>
                            {
                                if (result)
                                {
                                    DeviceManager.Instance.UpdateDeviceTapInfoStatus(taskParam.TapId, 5);
                                }
                                else
                                {
                                    DeviceManager.Instance.UpdateDeviceTapInfoStatus(taskParam.TapId, 8);
                                }
                            },
                            null,
                            null);
                        // A blocking one-second pause follows each tap's save before the next tap
                        // starts.
                        Thread.Sleep(1000);
                    }

                }
            }
            else if (cmd.StartsWith("读取"))
            {
                // The read path needs exactly one checked tap; with none or with several it shows
                // a warning and sends nothing.
                var taps = GetTaps();
                if (taps.Count == 0)
                {
                    LayMessage.Warning($"{language.GetValue("请选择要读取的电调")}");
                    return;
                }
                if (taps.Count() > 0 && taps.Count != 1)
                {
                    LayMessage.Warning($"{language.GetValue("读取请只选择1个通道")}");
                    return;
                }

                foreach (var tap in taps)
                {
                    TaskParam taskParam = new TaskParam()
                    {
                        Tap = tap,
                        TapId = (byte)tap.DeviceTapId,
                    };
                    if (taskParam == null)
                    {
                        LayMessage.Warning($"{language.GetValue("请选择电调ID在[1-127]")}");
                        break;
                    }
                    // A tap whose DeviceTapNo converts to 0 stops the read with a warning.
                    if (iCommon.ConvertToIntSafe(taskParam.Tap.DeviceTapNo) == 0)
                    {
                        LayMessage.Warning($"{language.GetValue("请选择一个通道")}");
                        break;
                    }
                    // The status is set to 2 before the read and to 3 in the parameterless
                    // callback.
                    DeviceManager.Instance.UpdateDeviceTapInfoStatus(taskParam.TapId, 2);

                    await DatalinkProtocol.Instance.doInfo(EnumTaskType.Read, taskParam,
                        null,
                        () =>
                        {
                            DeviceManager.Instance.UpdateDeviceTapInfoStatus(taskParam.TapId, 3);

                            #region 配置数据参数还原
                            DeviceTap deviceTap = DeviceManager.Instance.GetDeviceTap(taskParam.TapId);
                            if (deviceTap != null)
                            {
                                // The entry is fetched again from DeviceManager by TapId and
                                // applied on the UI thread. Stored values are used directly as
                                // list indexes, so each one must fall inside its option list; the
                                // speed values pass through the clamping setters.
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    //Setting1
                                    SelectAccelerator1a = Accelerator1aItems[iCommon.ConvertToIntSafe(deviceTap.EstSetting1OilTran)];
                                    SelectAccelerator1b = Accelerator1bItems[iCommon.ConvertToIntSafe(deviceTap.EstSetting1OilFlag)];
                                    //Setting2
                                    if (iCommon.ConvertToIntSafe(deviceTap.EstSetting2ArmHz) == 5)
                                    {
                                        // A stored code of 5 maps back to "5Hz" at index 3,
                                        // reversing the write mapping. Every other code is used as
                                        // the index itself.
                                        SelectFrequency = FrequencyItems[3];
                                    }
                                    else
                                    {
                                        SelectFrequency = FrequencyItems[iCommon.ConvertToIntSafe(deviceTap.EstSetting2ArmHz)];
                                    }
                                    //Setting4
                                    Select_Seting4_CanFlag_Item = ESC_Seting4_CanFlag_Items[iCommon.ConvertToIntSafe(deviceTap.EstSetting4CanFlag)];
                                    Select_Seting4_CanRate_Item = ESC_Seting4_CanRate_Items[iCommon.ConvertToIntSafe(deviceTap.EstSetting4CanRate)];
                                    //Setting3
                                    ESC_Seting_SpeedMin = iCommon.ConvertToIntSafe(deviceTap.EstSetting3SpeedMin);
                                    ESC_Seting_SpeedMax = iCommon.ConvertToIntSafe(deviceTap.EstSetting3SpeedMax);
                                    // A colour shows as lit only when its stored value is exactly
                                    // 1.
                                    SelectFrequencyColorR = deviceTap.EstSetting2ArmColorR == 1 ? Brushes.Red : Brushes.Gray;
                                    SelectFrequencyColorG = deviceTap.EstSetting2ArmColorG == 1 ? Brushes.Green : Brushes.Gray;
                                    SelectFrequencyColorB = deviceTap.EstSetting2ArmColorB == 1 ? Brushes.Blue : Brushes.Gray;
                                    //选择框还原
                                    ESC_Seting1 = false;
                                    // All four group flags are cleared after a restore, so the
                                    // next write sends no group unless the user ticks one again.
                                    ESC_Seting2 = false;
                                    ESC_Seting3 = false;
                                    ESC_Seting4 = false;
                                });
                            }
                            #endregion
                        },
                        null);
                }
            }
            else if (cmd.StartsWith("重置"))
            {
                // Reset sends a Reset task to each checked tap in order. The first tap whose
                // DeviceTapNo converts to 0 stops the loop with a warning and leaves the later
                // taps untouched.
                var taps = GetTaps();
                if (taps.Count == 0)
                {
                    LayMessage.Warning($"{language.GetValue("请选择要重置的电调")}");
                    return;
                }
                foreach (var tap in taps)
                {
                    TaskParam taskParam = new TaskParam()
                    {
                        Tap = tap,
                        TapId = (byte)tap.DeviceTapId,
                    };
                    if (taskParam == null)
                    {
                        LayMessage.Warning($"{language.GetValue("请选择电调ID在[1-127]")}");
                        break;
                    }
                    if (iCommon.ConvertToIntSafe(taskParam.Tap.DeviceTapNo) == 0)
                    {
                        LayMessage.Warning($"{language.GetValue("请选择一个通道")}");
                        break;
                    }

                    await DatalinkProtocol.Instance.doInfo(EnumTaskType.Reset, taskParam,
                    null,
                    () =>
                    {
                    },
                    null);
                }
            }
            else if (cmd.StartsWith("重启"))
            {
                // Tap state is reinitialised through UpdateDeviceTapInit, then one Restart task
                // goes out with no param. Its parameterless callback waits 300 ms and then clears
                // IsNotAllowPage.
                DeviceManager.Instance.UpdateDeviceTapInit();
                await DatalinkProtocol.Instance.doInfo(EnumTaskType.Restart, null,
                     null,
                    () =>
                    {
                        Thread.Sleep(300);
                        DatalinkProtocol.Instance.IsNotAllowPage = false;
                    },
                    null);
            }
            else if (cmd.StartsWith("扫描"))
            {
                // Tap state is reinitialised before the scan. A false result shows "扫描失败" through
                // the dispatcher; a true result sets IsNotAllowPage only when at least one tap is
                // listed.
                DeviceManager.Instance.UpdateDeviceTapInit();

                await DatalinkProtocol.Instance.doInfo(EnumTaskType.Scan, null,
                   (result) =>
                   {
                       if (result == false)
                       {
                           Application.Current.Dispatcher.Invoke(() => base.ShowMessage("info", "扫描失败"));

                       }
                       else
                       {
                           if (DeviceManager.Instance.CurrentDevice.DeviceInfos.Count > 0)
                               DatalinkProtocol.Instance.IsNotAllowPage = true;
                       }
                   },
                   null,
                   null);
                // After the scan, the first listed tap is checked and read exactly as in the read
                // branch, so the form shows its stored settings. The restore below repeats that
                // branch step for step.
                if (DeviceManager.Instance.CurrentDevice.DeviceInfos.Count() > 0)
                {
                    DeviceTap FirstTap = DeviceManager.Instance.CurrentDevice.DeviceInfos.FirstOrDefault();
                    if (FirstTap != null)
                    {
                        TaskParam taskParam = new TaskParam()
                        {
                            Tap = FirstTap,
                            TapId = (byte)FirstTap.DeviceTapId,
                        };
                        // Marking it checked makes GetTaps return it for the next write, read or
                        // reset.
                        FirstTap.DeviceTapIsChecked = true;
                        DeviceManager.Instance.UpdateDeviceTapInfoStatus(taskParam.TapId, 2);

                        await DatalinkProtocol.Instance.doInfo(EnumTaskType.Read, taskParam,
                            null,
                            () =>
                            {
                                DeviceManager.Instance.UpdateDeviceTapInfoStatus(taskParam.TapId, 3);

                                #region 配置数据参数还原
                                DeviceTap deviceTap = DeviceManager.Instance.GetDeviceTap(taskParam.TapId);
                                if (deviceTap != null)
                                {
                                    // Same rule as the read branch: stored values must be valid
                                    // indexes into their option lists, and the speeds pass through
                                    // the clamping setters.
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        //Setting1
                                        SelectAccelerator1a = Accelerator1aItems[iCommon.ConvertToIntSafe(deviceTap.EstSetting1OilTran)];
                                        SelectAccelerator1b = Accelerator1bItems[iCommon.ConvertToIntSafe(deviceTap.EstSetting1OilFlag)];
                                        //Setting2
                                        if (iCommon.ConvertToIntSafe(deviceTap.EstSetting2ArmHz) == 5)
                                        {
                                            // A stored code of 5 maps back to index 3, the "5Hz"
                                            // entry.
                                            SelectFrequency = FrequencyItems[3];
                                        }
                                        else
                                        {
                                            SelectFrequency = FrequencyItems[iCommon.ConvertToIntSafe(deviceTap.EstSetting2ArmHz)];
                                        }
                                        //Setting4
                                        Select_Seting4_CanFlag_Item = ESC_Seting4_CanFlag_Items[iCommon.ConvertToIntSafe(deviceTap.EstSetting4CanFlag)];
                                        Select_Seting4_CanRate_Item = ESC_Seting4_CanRate_Items[iCommon.ConvertToIntSafe(deviceTap.EstSetting4CanRate)];
                                        //Setting3
                                        ESC_Seting_SpeedMin = iCommon.ConvertToIntSafe(deviceTap.EstSetting3SpeedMin);
                                        ESC_Seting_SpeedMax = iCommon.ConvertToIntSafe(deviceTap.EstSetting3SpeedMax);
                                        SelectFrequencyColorR = deviceTap.EstSetting2ArmColorR == 1 ? Brushes.Red : Brushes.Gray;
                                        SelectFrequencyColorG = deviceTap.EstSetting2ArmColorG == 1 ? Brushes.Green : Brushes.Gray;
                                        SelectFrequencyColorB = deviceTap.EstSetting2ArmColorB == 1 ? Brushes.Blue : Brushes.Gray;
                                        //选择框还原
                                        ESC_Seting1 = false;
                                        // The group flags are cleared here too, so the next write
                                        // sends no group unless one is ticked again.
                                        ESC_Seting2 = false;
                                        ESC_Seting3 = false;
                                        ESC_Seting4 = false;
                                    });
                                }
                                #endregion
                            },
                            null);
                    }
                }

            }
        }
        #endregion
    }
}
