/*
 * Backs a page that lists the devices a scan reports, asks the selected one for its stored fault
 * log, and shows the replies in four tables. Buttons go through ExecuteClick, which clears old
 * data and sends a request with DatalinkProtocol.Instance.doInfo inside doTaskCmd. Replies arrive
 * later through Callback_DeviceTapData, registered when the page loads, which picks a parser by
 * FaultDataType and runs it on the UI dispatcher. Each parser checks a 5-byte header, reads fields
 * at fixed offsets into bound collections, and keeps the raw frame so Save can write the local,
 * history and other frames into one .dat file. Load reads such a file back but parses only its
 * local frame.
 */
using Layui.Core.Base;
using Layui.Core.Common.CommonDeviceHid.Enum;
using Layui.Core.Model;
using LayUI.Wpf.Global;
using MotorManagerPage.Converters;
using MotorManagerPage.Model;
using Prism.Commands;
using Prism.Ioc;
using Prism.Regions;
using SF.CommonDevice;
using SF.Common.CommonDevice;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Microsoft.Win32;
using System.IO;

namespace MotorManagerPage.ViewModels
{
    public class BlackBoxViewModel : LayuiViewModelBase
    {

        /// <summary>
        /// One scanned device. Id is the non-zero byte the scan reported and is sent as TapId.
        /// Oilchannel is the 1-based slot (1 to 8) where that byte sat, and it is sent as a
        /// two-digit hex param, so slot 3 goes out as "03".
        /// </summary>
        public class EstItem
        {
            public EstItem(int id, string name, int oilchannel)
            {
                this.Id = id;
                this.Name = name;
                this.Oilchannel = oilchannel;
            }
            public int Id { get; }
            public string Name { get; }

            /// <summary>
            /// Returning Name lets a list or combo box that shows items by ToString display the
            /// localized label with its id.
            /// </summary>
            public override string ToString()
            {
                return this.Name;
            }
            public int Oilchannel {  get; }
        }

        /// <summary>
        /// Total fault time as hours, minutes and seconds with localized units. EstFaultQty below
        /// holds the total fault count. Both are filled only by ParsingLocalFaultData and are
        /// emptied by a new command or a change of selection.
        /// </summary>
        private string _EstFaultDate;
        public string EstFaultDate
        {
            get { return _EstFaultDate; }
            set { SetProperty(ref _EstFaultDate, value); }
        }

        private string _EstFaultQty;

        public string EstFaultQty
        {
            get { return _EstFaultQty; }
            set { SetProperty(ref _EstFaultQty , value); }
        }

        private EstItem _Selected_EstDev;

        public EstItem Selected_EstDev
        {
            get { return _Selected_EstDev; }
            // Every set, even one that assigns the same item again, empties the four tables and
            // both summaries, so data from one device never stays under another's name. The
            // saved-frame buffers are not touched here, so a save after switching devices still
            // writes the last parsed frames.
            set {
                SetProperty(ref _Selected_EstDev, value);
                EstFaultQty = "";
                EstFaultDate = "";
                FaultRecordList?.Clear();
                LastFaultDataList?.Clear();
                HistoryFautDataList?.Clear();
                TabItemOtherESCFaultDataList?.Clear();
            }
        }

        /// <summary>
        /// Filled only by the scan reply in Callback_DeviceTapData. That code clears and adds to
        /// this same instance, and the setter raises no change notification.
        /// </summary>
        private ObservableCollection<EstItem> _EstDevs;
        public ObservableCollection<EstItem> EstDevs {
            get { return _EstDevs; }
            set { _EstDevs = value; }
        }

        /// <summary>
        /// Guards ExecuteClick against a second command starting while one is running. It is reset
        /// when the command's work ends, in the finally block around the work.
        /// </summary>
        private bool Isworking = false;

        /// <summary>
        /// After ShowExecuteClick picks a grid, exactly one of these four flags is true. Only the
        /// first starts as true.
        /// </summary>
        private bool _SecondDataGridIsVisibile;
        private bool _ThirdDataGridIsVisibile;
        private bool _FourthDataGridIsVisibile;

        /// <summary>
        /// These are bound tables for the per-fault summary, the history rows, the rows leading up
        /// to the last faults, and one tab per device in other-data replies. Parsers only append to
        /// them, so they rely on ExecuteClick or the selection setter having cleared them first.
        /// </summary>
        private ObservableCollection<FaultRecord> _FaultRecordList = new ObservableCollection<FaultRecord>();
        private ObservableCollection<HistoryFaultDataDto> _HistoryFautDataList = new ObservableCollection<HistoryFaultDataDto>();
        private ObservableCollection<LastFaultData> _LastFaultDataList = new ObservableCollection<LastFaultData>();
        private ObservableCollection<TabItemOtherESCFaultDataDto> _TabItemOtherESCFaultDataList = new ObservableCollection<TabItemOtherESCFaultDataDto>();
        private bool _FirstDataGridIsVisibile=true;

        /// <summary>
        /// Raw frames kept from the last successful parse of each kind. Save writes them back out
        /// in the order local, history, other. Each starts empty, and is emptied again by a read,
        /// scan, load or clear, so a save writes only what has been parsed since then.
        /// </summary>
        private byte[] LocalByte_Save = new byte[0];
        private byte[] HistoryByte_Save = new byte[0];
        private byte[] OtherByte_Save = new byte[0];

        public bool FirstDataGridIsVisibile
        {
            get { return _FirstDataGridIsVisibile; }
            set { SetProperty(ref _FirstDataGridIsVisibile,value); }
        }

        public bool SecondDataGridIsVisibile
        {
            get { return _SecondDataGridIsVisibile; }
            set { SetProperty(ref _SecondDataGridIsVisibile, value); }
        }

        public bool ThirdDataGridIsVisibile
        {
            get { return _ThirdDataGridIsVisibile; }
            set { SetProperty(ref _ThirdDataGridIsVisibile, value); }
        }
        public bool FourthDataGridIsVisibile
        {
            get { return _FourthDataGridIsVisibile; }
            set { SetProperty(ref _FourthDataGridIsVisibile, value); }
        }

        public ObservableCollection<FaultRecord> FaultRecordList
        {
            get { return _FaultRecordList; }
            set { SetProperty(ref _FaultRecordList, value); }
        }
        public ObservableCollection<HistoryFaultDataDto> HistoryFautDataList
        {
            get { return _HistoryFautDataList; }
            set { SetProperty(ref _HistoryFautDataList, value); }
        }
        public ObservableCollection<LastFaultData> LastFaultDataList
        {
            get { return _LastFaultDataList; }
            set { SetProperty(ref _LastFaultDataList, value); }
        }
        public ObservableCollection<TabItemOtherESCFaultDataDto> TabItemOtherESCFaultDataList
        {
            get { return _TabItemOtherESCFaultDataList; }
            set { SetProperty(ref _TabItemOtherESCFaultDataList, value); }
        }
        /// <summary>
        /// Only EstDevs is created here. The reply handler is registered later, in
        /// ExecuteLoadedCommand.
        /// </summary>
        public BlackBoxViewModel(IContainerExtension container) :
            base(container)
        {
            EstDevs = new ObservableCollection<EstItem>();
        }
        public override void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback)
        {
            base.ConfirmNavigationRequest(navigationContext, continuationCallback);
        }

        public override void ExecuteLoadedCommand()
        {
            base.ExecuteLoadedCommand();
            // Registers this page's handler with the protocol singleton. OnNavigatedFrom sets it
            // back to null with 0, so replies reach this page only between load and navigation
            // away.
            DatalinkProtocol.Instance.SetCallback(Callback_DeviceTapData, 2);
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // The handler is removed first, so any reply that arrives during the stop request
            // below is not parsed into a page that is leaving.
            DatalinkProtocol.Instance.SetCallback(null, 0);
            base.OnNavigatedFrom(navigationContext);
            // A cancel is sent only when the target URI is not one of GetPageKeysBySerial's keys.
            // Moving to one of those pages sends no cancel.
            if (!GetPageKeysBySerial().Contains(navigationContext.Uri.ToString()))
            {
                doTaskCmd("串口停止", async () =>
                {
                    await DatalinkProtocol.Instance.doInfo(EnumTaskType.ESC_SET_PARAM_CANCEL);
                }, "停止数据中");
            }
            // Runs on every navigation away, whichever branch above was taken.
            DeviceManager.Instance.CurrentDevice.DeviceInfos?.Clear();
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
        }

        private DelegateCommand<string> _ClickCommand;
        /// <summary>
        /// Both commands are created on first use. The string parameter picks the action:
        /// ExecuteClick takes 读取, 扫描, 载入, 清空 or 保存, and ShowExecuteClick takes one, two, three or
        /// four.
        /// </summary>
        public DelegateCommand<string> ClickCommand => _ClickCommand ?? (_ClickCommand = new DelegateCommand<string>(ExecuteClick));
        private DelegateCommand<string> _ShowCommand;
        public DelegateCommand<string> ShowCommand => _ShowCommand ?? (_ShowCommand = new DelegateCommand<string>(ShowExecuteClick));

        /// <summary>
        /// 按钮单击响应
        /// </summary>
        private void ExecuteClick(string cmdType)
        {
            // The method rejects a click while busy, clears old data for the four data-replacing
            // commands, then hands one async body to doTaskCmd. Scan, read and clear only send a
            // request; their results are handled later by Callback_DeviceTapData, not here. Load
            // and save finish their file work inside the body.
            try
            {
                // A click while an earlier body has not reached its finally only shows a warning.
                // It does not even run the clearing below.
                if (Isworking)
                {
                    LayMessage.Warning(language.GetValue("操作中，请稍后").ToString(), null);
                    return;
                }
                // Set before the work is handed off. Only the finally inside the async body clears
                // it again, and that includes the early returns taken when no device is selected.
                Isworking = true;
                // These four commands replace the shown data, so the old tables and summaries are
                // cleared first, with the buffers behind them that save writes. Save keeps them.
                if (cmdType=="读取" || cmdType=="扫描" || cmdType=="载入" || cmdType=="清空")
                {
                    FaultRecordList?.Clear();
                    LastFaultDataList?.Clear();
                    HistoryFautDataList?.Clear();
                    TabItemOtherESCFaultDataList?.Clear();
                    EstFaultDate = "";
                    EstFaultQty = "";
                    LocalByte_Save = new byte[0];
                    HistoryByte_Save = new byte[0];
                    OtherByte_Save = new byte[0];
                }
                // Any command string that matches no branch still runs the body, which does
                // nothing but reset Isworking.
                doTaskCmd("黑盒子", async () =>
                {
                    try
                    {
                    if (cmdType == "扫描")
                    {
                        await DatalinkProtocol.Instance.doInfo(EnumTaskType.ESC_GET_FLIGHT_FAULT);
                    } else if (cmdType == "读取")
                    {
                        // The old data was already cleared above, so a read with no selection
                        // still empties the tables before showing this warning.
                        if(Selected_EstDev == null)
                        {
                            LayMessage.Warning(language.GetValue("请选择要读取的电调").ToString(), null);
                            return ;
                        }
                        // Example: an item with Id 7 in slot 2 sends TapId 7 and param "02". Id
                        // came from a single byte, so the byte cast keeps its value.
                        TaskParam tapParam = new TaskParam()
                        {
                            TapId = (byte)Selected_EstDev.Id,
                            param = Selected_EstDev.Oilchannel.ToString("X2")
                        };
                        await DatalinkProtocol.Instance.doInfo(EnumTaskType.ESC_GET_LASTFAULT, tapParam);
                    }
                    else if (cmdType == "清空")
                    {
                        if (Selected_EstDev == null)
                        {
                            LayMessage.Warning(language.GetValue("请选择要清除的电调").ToString(), null);
                            return;
                        }
                        TaskParam tapParam = new TaskParam()
                        {
                            TapId = (byte)Selected_EstDev.Id,
                            param = Selected_EstDev.Oilchannel.ToString("X2")
                        };
                        // Success or failure is not known here. It is reported when the
                        // ESC_SET_FULLCLEAR reply reaches the callback.
                        await DatalinkProtocol.Instance.doInfo(EnumTaskType.ESC_GET_FULLCLEAR, tapParam);
                    }
                    else if(cmdType == "载入")
                    {
                        Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog
                        {
                            Filter = "All files (*.dat;)|*.dat;",
                            FilterIndex = 0,
                            RestoreDirectory = true,
                            Title = language.GetValue("载入故障数据").ToString(),
                            Multiselect = false
                        };
                        if (openFileDialog.ShowDialog() == true)
                        {
                            // The whole file is read into memory before searching.
                            byte[] readByte = System.IO.File.ReadAllBytes(openFileDialog.FileName);
                            // Finds every place the local-data header occurs. Only the first match
                            // is used, and any history or other frames that Save wrote after it
                            // are not parsed by Load.
                            var Local_indexs =DatalinkProtocol.Instance.FindAllIndices(readByte, new byte[] { 0xf5, 0xa4, 0x5b, 0x0a, 0x00 });
                            if (Local_indexs.Count>0)
                            {
                                // 5314 is a full local frame: 144 header and summary bytes plus
                                // the 5170-byte row area that ParsingLocalFaultData reads. If the
                                // file ends sooner, Take returns a shorter array, and the parser's
                                // fixed indexes then throw.
                                byte[] LocalByte= readByte.Skip(Local_indexs[0]).Take(5314).ToArray();
                                // Invoke runs the parse on the UI thread because it adds to bound
                                // collections. The parse also stores this slice as LocalByte_Save,
                                // so a later Save writes only the local frame.
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    ParsingLocalFaultData(LocalByte);
                                });
                            }
                            else
                            {
                                // No local header was found, so nothing is parsed and all three
                                // buffers stay empty from the clearing above.
                                LayMessage.Warning("请选择正确的文件", "RootMessageToken");
                                return;
                            }                       
                        }
                    }
                    else if(cmdType == "保存")
                    {
                        // The default file name is the localized label followed by the current
                        // local time in yyyyMMdd_HHmmss form.
                        Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog
                        {
                            Filter = "dat (*.dat)|*.dat",//设置文件类型
                            Title = language.GetValue("导出数据到dat").ToString(),//文件浏览对话框的标题
                            FileName = language.GetValue("黑匣子").ToString() + string.Format("_{0:yyyyMMdd_HHmmss}.dat", DateTime.Now)//默认文件名
                        };
                        if (saveFileDialog.ShowDialog() == true)
                        {
                            // 创建一个足够大的数组来容纳所有数据
                            int totalLength = LocalByte_Save.Length + HistoryByte_Save.Length + OtherByte_Save.Length;
                            // Example: a 5314-byte local frame, no history and a 300-byte other
                            // frame give 5614 bytes, with the other frame starting at offset 5314.
                            // If nothing was parsed, an empty file is written.
                            byte[] allData = new byte[totalLength];
                            // 复制数据
                            int offset = 0;
                            Buffer.BlockCopy(LocalByte_Save, 0, allData, offset, LocalByte_Save.Length);
                            offset += LocalByte_Save.Length;

                            Buffer.BlockCopy(HistoryByte_Save, 0, allData, offset, HistoryByte_Save.Length);
                            offset += HistoryByte_Save.Length;

                            // Nothing follows the last copy, so offset is not advanced again.
                            Buffer.BlockCopy(OtherByte_Save, 0, allData, offset, OtherByte_Save.Length);
                            System.IO.File.WriteAllBytes(saveFileDialog.FileName, allData);
                        }
                    }
                    }
                    finally
                    {
                        // Reached on every path through the body, including the early returns and
                        // any exception from the file or dialog calls.
                        Isworking = false;
                    }
                }, "");
            }
            finally
            {
            }
        }
        /// <summary>
        /// Shows one of the four grids. Each known word sets its own flag and clears the other
        /// three, and any other string leaves all flags unchanged.
        /// </summary>
        private void ShowExecuteClick(string cmdType)
        {
            try
            {
                if(cmdType == "one")
                {
                    FirstDataGridIsVisibile = true;
                    SecondDataGridIsVisibile = false;
                    ThirdDataGridIsVisibile = false;
                    FourthDataGridIsVisibile = false;
                }
                if (cmdType == "two")
                {
                    FirstDataGridIsVisibile = false;
                    SecondDataGridIsVisibile = true;
                    ThirdDataGridIsVisibile = false;
                    FourthDataGridIsVisibile = false;
                }
                if (cmdType == "three")
                {
                    FirstDataGridIsVisibile = false;
                    SecondDataGridIsVisibile = false;
                    ThirdDataGridIsVisibile = true;
                    FourthDataGridIsVisibile = false;
                }
                if (cmdType == "four")
                {
                    FirstDataGridIsVisibile = false;
                    SecondDataGridIsVisibile = false;
                    ThirdDataGridIsVisibile = false;
                    FourthDataGridIsVisibile = true;
                }
            }
            finally
            {

            }
        }
        /// <summary>
        /// 任务回调
        /// 返回FC上报参数
        /// </summary>
        /// <param name="type"></param>
        /// <param name="value"></param>
        public void  Callback_DeviceTapData(int type, object value)
        {
            // The protocol may call this on any thread, so each case hands its work to the UI
            // dispatcher with Invoke, which waits until the work is done. Only byte[] payloads
            // whose type is a defined FaultDataType are handled. Anything else is dropped without
            // a message.
            try
            {
                if (!Enum.IsDefined(typeof(FaultDataType), type))
                {
                    return;
                }
                if (value is byte[] data)
                {
                    switch ((FaultDataType)type)
                    {
                        //扫描电调
                        case  FaultDataType.Scandevice:
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                EstDevs.Clear();
                                // Maps each reported id to its 1-based slot. Bytes 6 to 13 hold
                                // eight slots, and zero means the slot is empty. Example: bytes
                                // 3,0,5,0,0,0,0,0 give one item for id 3 on slot 1 and one for id
                                // 5 on slot 3. The same id in two slots makes Dictionary.Add
                                // throw, and a frame shorter than 14 bytes throws on the index.
                                Dictionary<int, int> channelsById = new Dictionary<int, int>();
                                for (int i = 0; i < 8; i++)
                                {
                                    if (data[i + 6] > 0)
                                    {
                                        channelsById.Add(data[i + 6], i + 1);
                                    }
                                }
                                foreach (int key in channelsById.Keys)
                                {
                                    var devitem = new EstItem(key, language.GetValue("电调").ToString() + key.ToString(), channelsById[key]);
                                    EstDevs.Add(devitem);
                                }

                                // Selecting the first item runs the Selected_EstDev setter, which
                                // clears the tables again. If no device was found, the previous
                                // selection stays.
                                if (EstDevs.Count > 0)
                                {
                                    Selected_EstDev = EstDevs[0];
                                }
                            });
                            break;
                        //解析本地数据
                        case FaultDataType.ESC_GET_LASTFAULT:
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                ParsingLocalFaultData(data);
                            });
                            break;
                        //解析历史数据
                        case FaultDataType.ESC_INQUIRY_HISTORICAL_DATA:
                            // No command in this class sends a history or other request. Those
                            // replies are parsed whenever they arrive while the handler is
                            // registered.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                ParsingHistoryCommand(data);
                            });
                            break;
                        //解析其他数据
                        case FaultDataType.ESC_INQUIRY_OTHER_DATA:
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                ParsingOtherCommand(data);
                            });
                            break;
                        case FaultDataType.ESC_SET_FULLCLEAR:
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                // Only the first five bytes are compared. A reply with that header
                                // reports success, and any other content, including a reply
                                // shorter than five bytes, reports failure.
                                if (data.Take(5).SequenceEqual(new byte[] { 0xF5, 0x84, 0x7B, 0x09, 0x00 }))
                                {
                                    this.ShowMessage("info", "清除成功");
                                }
                                else
                                {
                                    this.ShowMessage("error", "清除失败");
                                }
                            });
                            break;
                    }
                }
                else
                {
                    return;
                }
            }
            finally
            {
            }
        }
        //解析本地数据
        private void ParsingLocalFaultData(byte[] data)
        {
            // Frame layout: bytes 8-9 hold the total fault count and bytes 10-13 the total fault
            // seconds, both little-endian through shifts. Next come 16 per-fault entries as three
            // parallel arrays, and from byte 144 a 5170-byte area of 255 snapshot rows. A frame
            // with any other header is ignored and leaves LocalByte_Save as it was.
            try
            {
                if (data.Take(5).ToArray().SequenceEqual(new byte[] { 0xF5, 0xA4, 0x5B, 0x0A, 0x00 }))
                {
                    int TimeSeconds = 0; //秒
                    int TimeHour = 0;//小时
                    int TimeMinute = 0;//分钟
                    int TimeSecond = 0;//秒
                    // Entry i reads a 2-byte count at 14+2i, a 2-byte power-on number at 46+2i and
                    // 4-byte seconds at 78+4i. For i = 15 these end at bytes 45, 77 and 141.
                    for (int i = 0; i < 16; i++)
                    {
                        FaultRecord faultRecord = new FaultRecord();
                        faultRecord.CumulativeFaultCount = data[14 + (2*i)] | data[14 + (2*i)+1] << 8;//累计故障次数
                        faultRecord.LastFaultPowerOnSequenceNumber = data[46 + (2*i)] | data[46 + (2*i)+1] << 8;//最后一次故障上电序号
                        TimeSeconds= data[78 + (4*i)] | data[78 + (4*i) + 1] << 8 | data[78 + (4*i) + 2] << 16 | data[78 + (4*i) + 3] << 24;
                        // Seconds are split into hours, minutes and seconds. Example: 3725 gives 1
                        // h, then (3725-3600)/60 = 2 min, then 125-120 = 5 s, shown with the
                        // localized units.
                        TimeHour = TimeSeconds / 3600;
                        TimeMinute = (TimeSeconds - TimeHour * 3600) / 60;
                        TimeSecond = TimeSeconds - TimeHour * 3600 - TimeMinute * 60;
                        faultRecord.LastFaultDate = $"{TimeHour}"+language.GetValue("时").ToString()+$"{TimeMinute}" + language.GetValue("分").ToString() + $"{TimeSecond}" + language.GetValue("秒").ToString();               
                        // The label depends only on i, so entry i of the frame always gets the
                        // i-th label in this chain.
                        if (i == 0)
                        {
                            faultRecord.FaultName = language.GetValue("自检-过压故障").ToString();
                        }
                        else if (i == 1)
                        {
                            faultRecord.FaultName = language.GetValue("自检-欠压故障").ToString();
                        }
                        else if (i == 2)
                        {
                            faultRecord.FaultName = language.GetValue("运行-过流故障").ToString();
                        }
                        else if (i == 3)
                        {
                            faultRecord.FaultName = language.GetValue("晶振故障").ToString();
                        }
                        else if (i == 4)
                        {
                            faultRecord.FaultName = language.GetValue("运行-油门丢失").ToString();
                        }
                        else if (i == 5)
                        {
                            faultRecord.FaultName = language.GetValue("自检-油门未归零").ToString();
                        }
                        else if (i == 6)
                        {
                            faultRecord.FaultName = language.GetValue("运行-MOS过温").ToString();
                        }
                        else if (i == 7)
                        {
                            faultRecord.FaultName = language.GetValue("运行-电容过温").ToString();
                        }
                        else if (i == 8)
                        {
                            faultRecord.FaultName = language.GetValue("运行-堵转故障").ToString();
                        }
                        else if (i == 9)
                        {
                            faultRecord.FaultName = language.GetValue("自检-开路故障").ToString();
                        }
                        else if (i == 10)
                        {
                            faultRecord.FaultName = language.GetValue("自检-短路故障").ToString();
                        }
                        else if (i == 11)
                        {
                            faultRecord.FaultName = language.GetValue("自检-断线故障").ToString();
                        }
                        else if (i == 12)
                        {
                            faultRecord.FaultName = language.GetValue("自检-A相采样").ToString();
                        }
                        else if (i == 13)
                        {
                            faultRecord.FaultName = language.GetValue("自检-EEPROM故障").ToString();
                        }
                        else if (i == 14)
                        {
                            faultRecord.FaultName = language.GetValue("传感器故障").ToString();
                        }
                        else if (i == 15)
                        {
                            faultRecord.FaultName = language.GetValue("运行-方向错误").ToString();
                        }
                        FaultRecordList.Add(faultRecord);
                    }
                    // The summary fields are read after the entries but do not depend on them.
                    int FaultCount = data[8] | data[9] << 8;
                    //10 11 12 13 故障总时长
                    int TotalSeconds = data[10] | data[11] << 8 | data[12] << 16 | data[13] << 24;
                    int TotalHour = TotalSeconds / 3600;
                    int TotalMinute = (TotalSeconds - TotalHour * 3600) / 60;
                    int TotalSecond = TotalSeconds - TotalHour * 3600 - TotalMinute * 60;
                    EstFaultQty = FaultCount.ToString();
                    EstFaultDate =$"{TotalHour}" + language.GetValue("时").ToString() + $"{TotalMinute}" + language.GetValue("分").ToString() + $"{TotalSecond}" + language.GetValue("秒").ToString();

                    //解析最后一次故障保存的数据
                    byte[] LocalBytes = data.Skip(144).Take(5170).ToArray();
                    // index counts the group (0 to 4) and index2 the row within it (1 to 51). The
                    // 255 rows are five groups of 51, and each group gets its own fault label.
                    int index = 0;
                    int index2 = 1;
                    for (int i = 0; i < 255; i++)
                    {
                        // Each new group starts 14 bytes further on than a plain 20-byte step
                        // would put it. The row offset in LocalBytes is 8 + 14*group + 20*i. Row 0
                        // is at 8, row 50 at 1008, row 51 (group 1) at 8+14+1020 = 1042, and row
                        // 254 at 5144, ending at byte 5163 inside the 5170 bytes.
                        if (i == 51 || i == 102 || i == 153 || i == 204)
                        {
                            index = index+1;
                        }
                        if (i == 51 || i == 102 || i == 153 || i == 204 || i == 0)
                        {
                            index2 = 1;
                        }
                        else
                        {
                            index2 = index2 + 1;
                        }
                        LastFaultData lastFaultData = new LastFaultData();
                        // Row layout, 20 bytes: 0 bus voltage, 2 bus current, 4 throttle pulse
                        // width, 6 rpm, 8 throttle output, 10 and 12 given and feedback current,
                        // 14 max phase current, 16-17 status code, 18 MOS temperature, 19
                        // capacitor temperature.
                        byte[] BusVoltage = LocalBytes.Skip(8+(index*14)+(i*20)).Take(2).ToArray();
                        byte[] BusCurrent = LocalBytes.Skip(8 + (index * 14) + (i * 20 + 2)).Take(2).ToArray();
                        byte[] ThrottlePulseWidth = LocalBytes.Skip(8 + (index * 14) + (i * 20+4)).Take(2).ToArray();
                        byte[] ActualRpm = LocalBytes.Skip(8 + (index * 14) + (i * 20 + 6)).Take(2).ToArray();
                        byte[] ThrottlePulseOut = LocalBytes.Skip(8 + (index * 14) + (i * 20 + 8)).Take(2).ToArray();
                        byte[] LqGivenCurrent = LocalBytes.Skip(8 + (index * 14) + (i * 20 + 10)).Take(2).ToArray();
                        byte[] LqFeedbackCurrent = LocalBytes.Skip(8 + (index * 14) + (i * 20 +12)).Take(2).ToArray();
                        byte[] MaxPhaseCurrent = LocalBytes.Skip(8 + (index * 14) + (i * 20 + 14)).Take(2).ToArray();
                        byte[] StatusCode = LocalBytes.Skip(8 + (index * 14) + (i * 20 + 16)).Take(2).ToArray();
                        // Each temperature is a single unsigned byte widened to short, so it
                        // ranges from 0 to 255 with no scaling.
                        short MosTemperature = LocalBytes[8 + (index *14) + (i*20 + 18)];
                        short CapTemperature = LocalBytes[8 + (index * 14) + (i * 20 + 19)];
                        lastFaultData.ID = index2;
                        // Rows 0-50 get the first label numbered 1th to 51th, rows 51-101 the
                        // second label restarting at 1th, and so on. Together the five ranges
                        // cover every i from 0 to 254.
                        if (i >-1 && i<51)
                        {
                            lastFaultData.FaultName = language.GetValue("油门丢失").ToString() + "-" + (i+1)+"th";
                        }
                        else if (i > 50 && i < 102)
                        {
                            lastFaultData.FaultName = language.GetValue("过流故障").ToString() + "-" + (i + 1-51) + "th";
                        }
                        else if (i > 101 && i < 153)
                        {
                            lastFaultData.FaultName = language.GetValue("堵转故障").ToString() + "-" + (i + 1 - 102) + "th";
                        }
                        else if (i > 152 && i < 204)
                        {
                            lastFaultData.FaultName = language.GetValue("过温故障").ToString() + "-" + (i + 1 - 153) + "th";
                        }
                        else if (i > 203 && i < 255)
                        {
                            lastFaultData.FaultName = language.GetValue("断相故障").ToString() + "-" + (i + 1 - 204) + "th";
                        }
                        // Most 2-byte fields are in tenths: bytes F4 01 read as 500 and show as
                        // 50.0. BitConverter uses the host byte order, which is little-endian on
                        // x86 and x64. Voltage is read unsigned, the other fields signed, and rpm
                        // is not scaled.
                        lastFaultData.BusVoltage = BitConverter.ToUInt16(BusVoltage,0)/10.0f;
                        lastFaultData.BusCurrent = BitConverter.ToInt16(BusCurrent, 0) / 10.0f;
                        lastFaultData.ThrottlePulseWidth = BitConverter.ToInt16(ThrottlePulseWidth, 0) / 10.0f;
                        lastFaultData.ActualRpm = BitConverter.ToInt16(ActualRpm, 0);
                        lastFaultData.ThrottlePulseOut = BitConverter.ToInt16(ThrottlePulseOut, 0) / 10.0f;
                        lastFaultData.LqGivenCurrent = BitConverter.ToInt16(LqGivenCurrent, 0) / 10.0f;
                        lastFaultData.LqFeedbackCurrent = BitConverter.ToInt16(LqFeedbackCurrent, 0) / 10.0f;
                        lastFaultData.MaxPhaseCurrent = BitConverter.ToInt16(MaxPhaseCurrent, 0) / 10.0f;
                        // The status code is the two bytes as hex in frame order, so bytes 12 34
                        // show as "1234" rather than as the little-endian value.
                        lastFaultData.StatusCode = StatusCode[0].ToString("X2") + StatusCode[1].ToString("X2");
                        lastFaultData.MosTemperature = MosTemperature;
                        lastFaultData.CapTemperature = CapTemperature;
                        LastFaultDataList.Add(lastFaultData);
                    }
                    // Stored only after every row has parsed. An exception above leaves the
                    // previous buffer, which a read or load has already emptied.
                    LocalByte_Save = data;
                }
                else
                {
                    return;
                }
            }
            finally
            {
            }
        }
        /// <summary>
        /// Splits source at each non-overlapping match of delimiter and returns the pieces between
        /// matches, without the delimiters. Example: D a b D c gives [], [a b], [c]. A leading or
        /// doubled delimiter yields an empty piece and a trailing one yields nothing, so callers
        /// skip empty pieces.
        /// </summary>
        public static List<byte[]> SplitByteArrayByDelimiter(byte[] source, byte[] delimiter)
        {
            List<byte[]> result = new List<byte[]>();

            // 检查输入
            if (source == null || delimiter == null || delimiter.Length == 0 || source.Length < delimiter.Length)
            {
                // 如果源数组或分隔符有问题，返回包含整个源数组的列表
                if (source != null && source.Length > 0)
                    result.Add(source);
                // Bad input does not throw. A null or empty delimiter, or a source shorter than
                // the delimiter, returns the whole source as one piece, or an empty list when
                // source is null or empty.
                return result;
            }

            int start = 0;
            int i = 0;

            // The loop stops where a full delimiter no longer fits, which keeps source[i + j] in
            // range.
            while (i <= source.Length - delimiter.Length)
            {
                // 检查从当前位置是否开始一个分隔符
                bool isMatch = true;
                for (int j = 0; j < delimiter.Length; j++)
                {
                    if (source[i + j] != delimiter[j])
                    {
                        isMatch = false;
                        break;
                    }
                }

                if (isMatch)
                {
                    // 找到了一个分隔符
                    int segmentLength = i - start;
                    // Each piece is a new array. Its length is zero when a delimiter directly
                    // follows the previous one or starts the source.
                    byte[] segment = new byte[segmentLength];
                    if (segmentLength > 0)
                        Buffer.BlockCopy(source, start, segment, 0, segmentLength);

                    result.Add(segment);

                    // 移动到分隔符之后的位置
                    i += delimiter.Length;
                    // Scanning resumes past the whole match, so overlapping matches are not found.
                    start = i;
                }
                else
                {
                    // 没找到分隔符，继续检查下一个位置
                    i++;
                }
            }

            // 添加最后一段
            if (start < source.Length)
            {
                // Bytes after the last delimiter form the final piece. If the source ends with a
                // delimiter, start equals its length and nothing is added.
                byte[] lastSegment = new byte[source.Length - start];
                Buffer.BlockCopy(source, start, lastSegment, 0, lastSegment.Length);
                result.Add(lastSegment);
            }

            return result;
        }

        //解析历史数据
        private void ParsingHistoryCommand(byte[] data)
        {
            // A frame may hold several packets, each starting with the same header, so it is split
            // on that header. Each packet body has a length in bytes 0-1, a byte 2 that is
            // skipped, and 16-byte records from byte 3. Another 5-byte header means there are no
            // records and shows a message, and anything else is ignored.
            try
            {
                if (data.Take(5).ToArray().SequenceEqual(new byte[] { 0xF5, 0xA4, 0x5B, 0x10, 0x00 }))
                {
                    byte[] Delimiter = { 0xF5, 0xA4, 0x5B, 0x10, 0x00 };
                    List<byte[]> result = SplitByteArrayByDelimiter(data, Delimiter);
                    foreach (var item in result)
                    {
                        if (item != null && item.Count() > 0)
                        {
                            // The record count rounds up: a length of 40 gives (40+15)/16 = 3
                            // records. If the last record is cut short, Skip/Take return fewer
                            // bytes, and the single-byte [0] reads or BitConverter then throw.
                            int byteCount = BitConverter.ToUInt16(item.Take(2).ToArray(), 0);
                            for (int i = 0; i < (byteCount+16-1)/16; i++)
                            {
                                // Record layout from 3+16i: 0-1 power-on count, 2-5 run time, 6-8
                                // fault type, 9 throttle, 10-11 phase current, 12-13 bus voltage,
                                // 14 max temperature. Byte 15 is not read.
                                byte[] PowercounterRAM = item.Skip(3 + (i*16)).Take(2).ToArray();
                                byte[] CumulativeTime = item.Skip(3 + (i * 16)+2).Take(4).ToArray();
                                byte[] FaultTypeLow = item.Skip(3 + (i * 16) + 6).Take(3).ToArray();
                                byte InputThrottle = item.Skip(3 + (i * 16) + 9).Take(1).ToArray()[0];
                                byte[] MotorPhasecurrent = item.Skip(3 + (i * 16) + 10).Take(2).ToArray();
                                byte[] BusVoltage = item.Skip(3 + (i * 16) + 12).Take(2).ToArray();
                                byte MaxTemperature = item.Skip(3 + (i * 16) + 14).Take(1).ToArray()[0];
                                int TimeValue = CumulativeTime[0] | CumulativeTime[1] << 8 | CumulativeTime[2] << 16 | CumulativeTime[3] << 24;
                                // Time is in hundredths of a second. Example: 372512 gives 3725 s
                                // (1 h 2 min 5 s) and a remainder of 12, shown as 120 ms.
                                int TimeSeconds = TimeValue / 100;
                                int TimeHour = TimeSeconds / 3600;
                                int TimeMinute = (TimeSeconds - TimeHour * 3600) / 60;
                                int TimeSecond = TimeSeconds - TimeHour * 3600 - TimeMinute * 60;                              
                                int TimeMill=TimeValue%100;
                            
                                HistoryFaultDataDto historyFaultDataDto = new HistoryFaultDataDto();
                                historyFaultDataDto.PowerOnCount = BitConverter.ToUInt16(PowercounterRAM, 0);
                                // The units here are fixed characters in the format string, not
                                // language.GetValue lookups as in the local parser.
                                historyFaultDataDto.CumulativeRunTime = string.Format("{0}时{1}分{2}秒{3}毫秒", TimeHour, TimeMinute, TimeSecond, TimeMill*10);
                                historyFaultDataDto.Voltage = BitConverter.ToInt16(BusVoltage, 0) / 10.0f;
                                historyFaultDataDto.MaxPhaseCurrent = BitConverter.ToInt16(MotorPhasecurrent, 0)/10.0f;
                                historyFaultDataDto.InputThrottle = InputThrottle;
                                historyFaultDataDto.MaxTemperature = MaxTemperature;
                                // Only the first two fault-type bytes go to DecodeFaults, as one
                                // 16-bit value in host byte order. The third byte is taken but not
                                // used.
                                historyFaultDataDto.FaultType = IdentifyFaultTypeHelper.DecodeFaults(BitConverter.ToUInt16(FaultTypeLow.Take(2).ToArray(), 0));
                                HistoryFautDataList.Add(historyFaultDataDto);
                            }
                        }
                    }
                    // The whole frame, with all its packets and headers, is kept for Save.
                    HistoryByte_Save = data;
                }
                else if(data.Take(5).SequenceEqual(new byte[] { 0xF5, 0xA4, 0x1B, 0x10, 0x07 }))
                {
                    // The no-data header leaves the history buffer empty.
                    ShowMessage("", "当前没有历史故障数据记录");
                    return;
                }
            }
            finally
            {
            }
        }

        //解析其他电调

        private void ParsingOtherCommand(byte[] data)
        {
        
            // Reads per-device fault snapshots. Each packet body has a 2-byte length, a byte 2
            // that is read but not used, and 128-byte blocks from byte 3. Each block names a
            // device number and power-on count and holds six 20-byte rows. Rows are grouped by
            // device number across all packets, then one tab is added per device.
            try
            {
                // 检验数据头
                if (data.Take(5).ToArray().SequenceEqual(new byte[] { 0xF5, 0xA4, 0x5B, 0x0F, 0x00 }))
                {
                    Dictionary<int, List<OtherESCFaultDataDto>> rowsByEsc = new Dictionary<int, List<OtherESCFaultDataDto>>();
                    Dictionary<int, int> blockCountByEsc = new Dictionary<int, int>();
                    byte[] Delimiter = { 0xF5, 0xA4, 0x5B, 0x0F, 0x00 };
                    List<byte[]> result = SplitByteArrayByDelimiter(data, Delimiter);
                    for (int ii = 0; ii < result.Count; ii++)
                    {
                        if (result[ii] != null && result[ii].Count() > 0)
                        {
                            // The block count rounds up: a length of 256 gives 2 blocks, and 257
                            // gives 3.
                            int byteCount = result[ii][0] | result[ii][1] << 8;
                            int faultcount = result[ii].Skip(2).Take(1).ToArray()[0];
                            for (int ij=0;ij< (byteCount + 128-1)/128;ij++)
                            {
                                // Block layout: byte 0 is the device number, bytes 1-2 the
                                // power-on count, then rows at 3, 23 and so on up to 103. The six
                                // rows end at byte 122 of the block.
                                int escNumber = result[ii].Skip(3+(128*ij)).Take(1).ToArray()[0];
                                if (!rowsByEsc.ContainsKey(escNumber))
                                {
                                    rowsByEsc.Add(escNumber, new List<OtherESCFaultDataDto>());
                                    blockCountByEsc.Add(escNumber,0);
                                }
                                // Numbers each device's blocks in arrival order, starting from 1.
                                // The count feeds BagNum below.
                                blockCountByEsc[escNumber] = blockCountByEsc[escNumber] + 1;
                                // Each Skip/Take(2).ToArray()[0] uses only its first byte, so this
                                // is byte 1 plus byte 2 shifted by 8, which is little-endian.
                                int powercount=result[ii].Skip(3 + (128 * ij)+1).Take(2).ToArray()[0] | result[ii].Skip(3 + (128 * ij) + 2).Take(2).ToArray()[0]<<8;
                                for (int i = 0; i < 6; i++)
                                {
                                    // Rows use the same 20-byte layout as the local snapshot rows,
                                    // except that bytes 16-17 hold fault bits for DecodeFaults
                                    // instead of a status code.
                                    byte[] FaultTypeLow = result[ii].Skip(3 + (ij * 128) + 3 + (20 * i + 16)).Take(2).ToArray();
                                    byte[] BusVoltage = result[ii].Skip(3 + (ij * 128) + 3 + (20 * i)).Take(2).ToArray();
                                    byte[] BusCurrent = result[ii].Skip(3 + (ij * 128) + 3 + (20 * i + 2)).Take(2).ToArray();
                                    byte[] ThrottlePulseWidth = result[ii].Skip(3 + (ij * 128) + 3 + (20 * i + 4)).Take(2).ToArray();
                                    byte[] ActualRpm = result[ii].Skip(3 + (ij * 128) + 3 + (20 * i + 6)).Take(2).ToArray();
                                    byte[] ThrottlePulseOut = result[ii].Skip(3 + (ij * 128) + 3 + (20 * i + 8)).Take(2).ToArray();
                                    byte[] LqGivenCurrent = result[ii].Skip(3 + (ij * 128) + 3 + (20 * i + 10)).Take(2).ToArray();
                                    byte[] LqFeedbackCurrent = result[ii].Skip(3 + (ij * 128) + 3 + (20 * i + 12)).Take(2).ToArray();
                                    byte[] MaxPhaseCurrent = result[ii].Skip(3 + (ij * 128) + 3 + (20 * i + 14)).Take(2).ToArray();
                                    short MosTemperature = result[ii][3 + (ij * 128) + 3 + (20 * i + 18)];
                                    short CapTemperature = result[ii][3 + (ij * 128) + 3 + (20 * i + 19)];
                                    OtherESCFaultDataDto otherESCFaultDataDto = new OtherESCFaultDataDto();
                                    // BagNum is set only on a block's first row, so the table
                                    // shows the block number once per six rows. Example: blocks
                                    // for devices 2, 5, 2 give device 2 twelve rows, with BagNum 1
                                    // on row 0 and 2 on row 6, and device 5 six rows with BagNum
                                    // 1.
                                    if (i == 0) otherESCFaultDataDto.BagNum = blockCountByEsc[escNumber];
                                    otherESCFaultDataDto.FaultName =IdentifyFaultTypeHelper.DecodeFaults(BitConverter.ToUInt16(FaultTypeLow, 0));
                                    otherESCFaultDataDto.BusVoltage = BitConverter.ToInt16(BusVoltage, 0) / 10.0f;
                                    otherESCFaultDataDto.BusCurrent = BitConverter.ToInt16(BusCurrent, 0) / 10.0f;
                                    otherESCFaultDataDto.ThrottlePulseWidth = BitConverter.ToInt16(ThrottlePulseWidth, 0) / 10.0f;
                                    // Rpm is read unsigned here, unlike the signed read in the
                                    // local parser, so values up to 65535 show.
                                    otherESCFaultDataDto.ActualRpm = BitConverter.ToUInt16(ActualRpm, 0);
                                    otherESCFaultDataDto.ThrottlePulseOut = BitConverter.ToInt16(ThrottlePulseOut, 0) / 10.0f;
                                    otherESCFaultDataDto.LqGivenCurrent = BitConverter.ToInt16(LqGivenCurrent, 0) / 10.0f;
                                    otherESCFaultDataDto.LqFeedbackCurrent = BitConverter.ToInt16(LqFeedbackCurrent, 0) / 10.0f;
                                    otherESCFaultDataDto.MaxPhaseCurrent = BitConverter.ToInt16(MaxPhaseCurrent, 0) / 10.0f;
                                    otherESCFaultDataDto.MosTemperature = MosTemperature;
                                    otherESCFaultDataDto.CapTemperature = CapTemperature;
                                    otherESCFaultDataDto.PowerOnCount = powercount;
                                    rowsByEsc[escNumber].Add(otherESCFaultDataDto);
                                }
                            }

                        }

                    }
                    // One tab is added per device number, each holding that device's rows in the
                    // order they were read.
                    foreach (var key in rowsByEsc.Keys)
                    {
                        TabItemOtherESCFaultDataDto tabItemOtherESCFaultDataDto = new TabItemOtherESCFaultDataDto();
                        tabItemOtherESCFaultDataDto.ID = key;
                        tabItemOtherESCFaultDataDto.OtherESCFaultData = new ObservableCollection<OtherESCFaultDataDto>(rowsByEsc[key]);
                        TabItemOtherESCFaultDataList.Add(tabItemOtherESCFaultDataDto);
                    }
                    // The whole frame is kept for Save only after every packet has parsed.
                    OtherByte_Save = data;
                }
                else if (data.Take(5).SequenceEqual(new byte[] { 0xF5, 0xA4, 0x1B, 0x0F, 0x07 }))
                {
                    // The no-data header leaves the other-data buffer empty.
                    ShowMessage("", "当前没有其他电调故障数据记录");
                    return;
                }
            }
            finally
            {
            }
        }
    }
}
