// Stand-in for the device SDK's device model (SF.Common.CommonDevice, SF.Common.CommonDevice.EntityOut).
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Prism.Mvvm;

namespace SF.Common.CommonDevice
{
    public class DeviceManager
    {
        public static DeviceManager Instance { get; } = new DeviceManager();

        public Device CurrentDevice { get; } = new Device();

        public DeviceTap GetDeviceTap(int tapId)
        {
            return CurrentDevice.DeviceInfos.FirstOrDefault(t => t.DeviceTapId == tapId);
        }

        /// <summary>
        /// Writes the page's settings into the tap, and the CAN values into the device.
        /// </summary>
        public void UpdateDeviceTapInfoSetting(byte tapId, int oilTran, int oilFlag, int armHz, int colorR, int colorG, int colorB, int speedMin, int speedMax, int canFlag, int canRate)
        {
            var tap = GetDeviceTap(tapId);
            if (tap != null)
            {
                tap.EstSetting1OilTran = oilTran;
                tap.EstSetting1OilFlag = oilFlag;
                tap.EstSetting2ArmHz = armHz;
                tap.EstSetting2ArmColorR = colorR;
                tap.EstSetting2ArmColorG = colorG;
                tap.EstSetting2ArmColorB = colorB;
                tap.EstSetting3SpeedMin = speedMin;
                tap.EstSetting3SpeedMax = speedMax;
                tap.EstSetting4CanFlag = canFlag;
                tap.EstSetting4CanRate = canRate;
            }
            CurrentDevice.setting4CanFlag = canFlag;
            CurrentDevice.setting4CanRate = canRate;
        }

        public void UpdateDeviceTapInfoStatus(byte tapId, int status)
        {
            var tap = GetDeviceTap(tapId);
            if (tap != null) tap.EstStatus = status;
        }

        public void UpdateDeviceTapInit()
        {
            CurrentDevice.DeviceInfos.Clear();
        }
    }

    /// <summary>
    /// The data link and the ESCs found on it.
    /// </summary>
    public class Device
    {
        public ObservableCollection<DeviceTap> DeviceInfos { get; } = new ObservableCollection<DeviceTap>();

        public DeviceSettingVer DeviceSettingVer { get; } = new DeviceSettingVer();

        public string DeviceTypeName { get; set; }

        public string VersionHardware { get; set; }

        public string VersionFirmware { get; set; }

        public int setting4CanFlag { get; set; }

        public int setting4CanRate { get; set; }
    }

    /// <summary>
    /// The firmware versions offered for the data link and for the ESCs.
    /// </summary>
    public class DeviceSettingVer
    {
        public ObservableCollection<string> Vers_1DataLink { get; } = new ObservableCollection<string>();

        public ObservableCollection<string> Vers_2Esc { get; } = new ObservableCollection<string>();
    }

    /// <summary>
    /// One ESC on the data link. Editing its ID or throttle channel after the data link filled it
    /// marks the change, so the next write sends it.
    /// </summary>
    public class DeviceTap : BindableBase
    {
        private int _deviceTapId;
        private string _deviceTapNo;
        private string _deviceTapNoOil;
        private bool _deviceTapIsChecked;
        private int _estStatus;
        private bool _isFilled;

        public int DeviceTapId
        {
            get => _deviceTapId;
            set => SetProperty(ref _deviceTapId, value);
        }

        public string DeviceTapNo
        {
            get => _deviceTapNo;
            set { if (SetProperty(ref _deviceTapNo, value) && _isFilled) IsChangeId = true; }
        }

        public string DeviceTapNoOil
        {
            get => _deviceTapNoOil;
            set { if (SetProperty(ref _deviceTapNoOil, value) && _isFilled) IsChangeIdOil = true; }
        }

        public bool DeviceTapIsChecked
        {
            get => _deviceTapIsChecked;
            set => SetProperty(ref _deviceTapIsChecked, value);
        }

        public int EstStatus
        {
            get => _estStatus;
            set => SetProperty(ref _estStatus, value);
        }

        public bool IsChangeId { get; set; }

        public bool IsChangeIdOil { get; set; }

        public int EstSetting1OilTran { get; set; }
        public int EstSetting1OilFlag { get; set; }
        public int EstSetting2ArmHz { get; set; }
        public int EstSetting2ArmColorR { get; set; }
        public int EstSetting2ArmColorG { get; set; }
        public int EstSetting2ArmColorB { get; set; }
        public int EstSetting3SpeedMin { get; set; }
        public int EstSetting3SpeedMax { get; set; }
        public int EstSetting4CanFlag { get; set; }
        public int EstSetting4CanRate { get; set; }

        public string DeviceTypeName { get; set; }

        public string UniqueCode { get; set; }

        public string VersionHardware { get; set; }

        public string VersionFirmware { get; set; }

        internal void MarkFilled()
        {
            _isFilled = true;
        }
    }

    public class TaskParam
    {
        public DeviceTap Tap { get; set; }

        public byte TapId { get; set; }

        public int type { get; set; }

        public string param { get; set; }

        public string targetversion { get; set; }

        public string controller { get; set; }

        public string hardwareversion { get; set; }
    }
}

namespace SF.Common.CommonDevice.EntityOut
{
    public class DeviceData
    {
        public int id { get; set; }
    }

    /// <summary>
    /// One live sample of an ESC.
    /// </summary>
    public class DeviceTapData
    {
        private const int SpeedFrame = 1;
        private const int TemperatureFrame = 2;
        private const int StatusFrame = 4;

        /// <summary>
        /// The frame types taken by SetHexStr so far.
        /// </summary>
        private int _frameTypes;

        public int DeviceTapId { get; set; }
        public double DataSpeed { get; set; }
        public double DataOil { get; set; }
        public double DataA { get; set; }
        public double DataV { get; set; }
        public double DataTempMos { get; set; }
        public double DataTempCap { get; set; }
        public double DataTempMotor { get; set; }
        public int DataStatus { get; set; }
        public string DataStatusName { get; set; }
        public DateTime DataTime { get; set; }
        public double Time { get; set; }

        public void Copy(DeviceTapData other)
        {
            _frameTypes = other._frameTypes;
            DeviceTapId = other.DeviceTapId;
            DataSpeed = other.DataSpeed;
            DataOil = other.DataOil;
            DataA = other.DataA;
            DataV = other.DataV;
            DataTempMos = other.DataTempMos;
            DataTempCap = other.DataTempCap;
            DataTempMotor = other.DataTempMotor;
            DataStatus = other.DataStatus;
            DataStatusName = other.DataStatusName;
            DataTime = other.DataTime;
            Time = other.Time;
        }

        /// <summary>
        /// Takes one 16-byte frame of a .cdat file, as 32 hex digits: F1, ESC ID, type (52 4E speed,
        /// throttle, current and voltage; 53 4E the three temperatures; 54 4E the status word), 11
        /// data bytes little-endian, EF. A malformed frame, one of another ID or one whose type the
        /// record already has is refused and changes nothing.
        /// </summary>
        public bool SetHexStr(string hexStr)
        {
            var hex = (hexStr ?? "").Replace(" ", "");
            if (hex.Length != 32) return false;
            var frame = new byte[16];
            for (int i = 0; i < frame.Length; i++)
            {
                if (!byte.TryParse(hex.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out frame[i])) return false;
            }
            if (frame[0] != 0xF1 || frame[3] != 0x4E || frame[15] != 0xEF) return false;
            int frameType = frame[2] == 0x52 ? SpeedFrame : frame[2] == 0x53 ? TemperatureFrame : frame[2] == 0x54 ? StatusFrame : 0;
            if (frameType == 0 || (_frameTypes & frameType) != 0) return false;
            if (_frameTypes != 0 && frame[1] != DeviceTapId) return false;

            DeviceTapId = frame[1];
            switch (frameType)
            {
                case SpeedFrame:
                    DataSpeed = BitConverter.ToUInt16(frame, 4);
                    DataOil = BitConverter.ToInt16(frame, 6) / 10.0;
                    DataA = BitConverter.ToInt16(frame, 8) / 10.0;
                    DataV = BitConverter.ToUInt16(frame, 10) / 10.0;
                    break;
                case TemperatureFrame:
                    DataTempMos = BitConverter.ToInt16(frame, 4);
                    DataTempCap = BitConverter.ToInt16(frame, 6);
                    DataTempMotor = BitConverter.ToInt16(frame, 8);
                    break;
                case StatusFrame:
                    DataStatus = BitConverter.ToUInt16(frame, 4);
                    DataStatusName = DeviceErr.GetDeviceErrName(Convert.ToString(DataStatus, 2).PadLeft(16, '0'));
                    break;
            }
            _frameTypes |= frameType;
            return true;
        }

        public bool isGetHexStrAll()
        {
            return _frameTypes == (SpeedFrame | TemperatureFrame | StatusFrame);
        }
    }
}
