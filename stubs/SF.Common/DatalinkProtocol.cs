// Stand-in for the device SDK's data link protocol (SF.CommonDevice). The data link and the ESCs
// on it (as many as the setting SimulatedEscCount gives, four when it is missing) are simulated in
// memory; every task answers from their state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Layui.Core.AppHelper;
using Layui.Core.Common.CommonDeviceHid.Enum;
using Layui.Core.Model;
using SF.Common;
using SF.Common.CommonDevice;
using SF.Common.CommonDevice.EntityOut;

namespace SF.CommonDevice
{
    public class DatalinkProtocol
    {
        private const int LiveDataCallbackType = 1;
        private const int FaultDataCallbackType = 2;

        private readonly List<SimulatedEsc> _escs = Enumerable.Range(1, SimulatedEscCount()).Select(slot => new SimulatedEsc(slot)).ToList();
        private string _dataLinkFirmware = "V1.0.0";
        private Action<int, object> _callback;
        private int _callbackType;
        private CancellationTokenSource _readCancel;

        public static DatalinkProtocol Instance { get; } = new DatalinkProtocol();

        /// <summary>
        /// Set while a page must not be left; the host reads it.
        /// </summary>
        public bool IsNotAllowPage { get; set; }

        /// <summary>
        /// The ESCs registered with the live data callback.
        /// </summary>
        public List<DeviceData> _devices = new List<DeviceData>();

        /// <summary>
        /// The callback that receives data: type 1 live data, type 2 fault data; (null, 0) stops
        /// delivery.
        /// </summary>
        public void SetCallback(Action<int, object> callback, int type)
        {
            _callback = callback;
            _callbackType = type;
        }

        public List<int> FindAllIndices(byte[] source, byte[] pattern)
        {
            var indices = new List<int>();
            for (int i = 0; i + pattern.Length <= source.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && source[i + j] == pattern[j]) j++;
                if (j == pattern.Length) indices.Add(i);
            }
            return indices;
        }

        /// <summary>
        /// Carries out a task. It answers after a short pause, on the context it was called from,
        /// so changes to the bound device lists happen there.
        /// </summary>
        public async Task doInfo(EnumTaskType type, TaskParam param = null, Action<bool> status = null, Action callback = null, Action<string, int, int> step = null)
        {
            await Task.Delay(50);
            var device = DeviceManager.Instance.CurrentDevice;
            switch (type)
            {
                case EnumTaskType.Scan:
                    device.DeviceInfos.Clear();
                    foreach (var esc in _escs) device.DeviceInfos.Add(esc.ToTap());
                    status?.Invoke(true);
                    break;
                case EnumTaskType.Query:
                    device.DeviceTypeName = "DataLink";
                    device.VersionHardware = "HW1.0";
                    device.VersionFirmware = _dataLinkFirmware;
                    status?.Invoke(true);
                    break;
                case EnumTaskType.QueryEsc:
                    device.DeviceInfos.Clear();
                    foreach (var esc in _escs)
                    {
                        device.DeviceInfos.Add(esc.ToTap());
                        status?.Invoke(true);
                    }
                    callback?.Invoke();
                    break;
                case EnumTaskType.Read:
                    {
                        var esc = FindBySlot(param.Tap?.DeviceTapId ?? param.TapId);
                        if (esc == null) { status?.Invoke(false); break; }
                        esc.WriteSettingsTo(param.Tap ?? DeviceManager.Instance.GetDeviceTap(param.TapId));
                        callback?.Invoke();
                        break;
                    }
                case EnumTaskType.ChangeId:
                    status?.Invoke(true);
                    break;
                case EnumTaskType.Save:
                    {
                        var esc = param?.Tap == null ? null : FindBySlot(param.Tap.DeviceTapId);
                        if (esc == null) { status?.Invoke(false); break; }
                        // An edited ID or throttle channel is written with the save that the module
                        // sends after checking it.
                        if (param.Tap.IsChangeId) esc.Id = iCommon.ConvertToIntSafe(param.Tap.DeviceTapNo);
                        if (param.Tap.IsChangeIdOil) esc.Channel = iCommon.ConvertToIntSafe(param.Tap.DeviceTapNoOil);
                        param.Tap.IsChangeId = false;
                        param.Tap.IsChangeIdOil = false;
                        esc.ReadSettingsFrom(param.Tap, param.type);
                        status?.Invoke(true);
                        break;
                    }
                case EnumTaskType.Reset:
                    FindBySlot(param.Tap?.DeviceTapId ?? param.TapId)?.ResetSettings();
                    callback?.Invoke();
                    break;
                case EnumTaskType.Restart:
                    callback?.Invoke();
                    break;
                case EnumTaskType.Upgrad:
                    await Upgrade(param, step, version => _dataLinkFirmware = version);
                    break;
                case EnumTaskType.UpgradEsc:
                    {
                        var esc = FindBySlot(param.TapId);
                        if (esc == null) { step?.Invoke("升级失败", 4, 0); break; }
                        await Upgrade(param, step, version => esc.Firmware = version);
                        break;
                    }
                case EnumTaskType.TaskHidStartRead:
                    StopRead();
                    foreach (var esc in _escs) Deliver(LiveDataCallbackType, (int)EnumCallbackType.CallbackAddDeviceDataEntity, new DeviceData { id = esc.Id });
                    status?.Invoke(true);
                    _readCancel = new CancellationTokenSource();
                    var token = _readCancel.Token;
                    _ = Task.Run(() => ReadLiveData(token));
                    break;
                case EnumTaskType.TaskHidStopRead:
                case EnumTaskType.ESC_SET_PARAM_CANCEL:
                    StopRead();
                    status?.Invoke(true);
                    break;
                case EnumTaskType.ESC_GET_FLIGHT_FAULT:
                    {
                        var frame = new byte[14];
                        foreach (var esc in _escs) frame[5 + esc.Slot] = (byte)esc.Id;
                        Deliver(FaultDataCallbackType, (int)FaultDataType.Scandevice, frame);
                        break;
                    }
                case EnumTaskType.ESC_GET_LASTFAULT:
                    {
                        var esc = FindFaultTarget(param);
                        if (esc == null) break;
                        Deliver(FaultDataCallbackType, (int)FaultDataType.ESC_GET_LASTFAULT, esc.FaultLog.LocalFrame());
                        Deliver(FaultDataCallbackType, (int)FaultDataType.ESC_INQUIRY_HISTORICAL_DATA, esc.FaultLog.HistoryFrame());
                        Deliver(FaultDataCallbackType, (int)FaultDataType.ESC_INQUIRY_OTHER_DATA, esc.FaultLog.OtherFrame());
                        break;
                    }
                case EnumTaskType.ESC_GET_FULLCLEAR:
                    {
                        var esc = FindFaultTarget(param);
                        if (esc == null) break;
                        esc.FaultLog.Clear();
                        Deliver(FaultDataCallbackType, (int)FaultDataType.ESC_SET_FULLCLEAR, new byte[] { 0xF5, 0x84, 0x7B, 0x09, 0x00 });
                        break;
                    }
            }
        }

        /// <summary>
        /// The number of simulated ESCs: the setting SimulatedEscCount, 4 when it is missing.
        /// </summary>
        private static int SimulatedEscCount()
        {
            var value = ConfigHelper.ReadValue("SimulatedEscCount");
            return value == null ? 4 : iCommon.ConvertToIntSafe(value);
        }

        private SimulatedEsc FindBySlot(int slot)
        {
            return _escs.FirstOrDefault(e => e.Slot == slot);
        }

        /// <summary>
        /// The black box names an ESC by its ID and its slot in hex.
        /// </summary>
        private SimulatedEsc FindFaultTarget(TaskParam param)
        {
            if (param == null) return null;
            int slot = string.IsNullOrEmpty(param.param) ? 0 : iCommonHex.hexToInt(param.param);
            return _escs.FirstOrDefault(e => e.Id == param.TapId && (slot == 0 || e.Slot == slot));
        }

        private void Deliver(int callbackType, int dataType, object data)
        {
            var callback = _callback;
            if (callback != null && _callbackType == callbackType) callback(dataType, data);
        }

        private void StopRead()
        {
            _readCancel?.Cancel();
            _readCancel = null;
        }

        /// <summary>
        /// One sample per ESC every 100 ms until the read is stopped.
        /// </summary>
        private async Task ReadLiveData(CancellationToken token)
        {
            var start = DateTime.Now;
            while (!token.IsCancellationRequested)
            {
                double seconds = (DateTime.Now - start).TotalSeconds;
                foreach (var esc in _escs) Deliver(LiveDataCallbackType, (int)EnumCallbackType.CallbackAddTapData, esc.Sample(seconds));
                try { await Task.Delay(100, token); }
                catch (TaskCanceledException) { break; }
            }
        }

        private static async Task Upgrade(TaskParam param, Action<string, int, int> step, Action<string> setFirmware)
        {
            if (param == null || string.IsNullOrEmpty(param.param) || !File.Exists(param.param))
            {
                step?.Invoke("升级文件不存在", 4, 0);
                return;
            }
            step?.Invoke("升级准备中", 1, 0);
            for (int progress = 10; progress <= 100; progress += 10)
            {
                await Task.Delay(100);
                step?.Invoke("升级中", 2, progress);
            }
            setFirmware(param.targetversion);
            step?.Invoke("升级成功", 3, 100);
        }
    }
}
