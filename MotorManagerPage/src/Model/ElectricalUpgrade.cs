/*
 * Holds the state of one speed controller in an upgrade list: selection and enabled flags,
 * identity and version strings, a progress value, a message and an integer status code. Each
 * scalar setter goes through Prism's SetProperty, which assigns and raises PropertyChanged only
 * when the new value differs. Bound views therefore refresh as these fields change during an
 * upgrade.
 */
using Prism.Mvvm;
using System;
using System.Collections.ObjectModel;

namespace MotorManagerPage.Model
{
    public class ElectricalUpgrade : BindableBase
    {
        private int _ID;
        private string _Name;
        private bool _IsChecked;
        /// <summary>
        /// Starts true, so a new entry is enabled until code clears it. The other fields start at
        /// their type defaults: null strings, 0 numbers and false.
        /// </summary>
        private bool _IsEnabled = true;
        private string _DeviceTypeName;
        private string _HardwareVersion;
        private string _FirmwareVersion;
        private string _UniqueCode;
        private double _Progress;
        private string _Info;
        /// <summary>
        /// Defaults to 0, which is the reset (empty) state in the code list on Statu.
        /// </summary>
        private int _Statu;

        /// <summary>
        /// 电调ID,必须为1~8
        /// </summary>
        public int ID
        {
            get { return _ID; }
            set
            {
                SetProperty(ref _ID, value);
            }
        }
        public string Name
        {
            get { return _Name; }
            set
            {
                SetProperty(ref _Name, value);
            }
        }
        public bool IsChecked
        {
            get { return _IsChecked; }
            set
            {
                SetProperty(ref _IsChecked, value);
            }
        }
        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set
            {
                SetProperty(ref _IsEnabled, value);
            }
        }
        /// <summary>
        /// 设备类型
        /// </summary>
        public string DeviceTypeName
        {
            get { return _DeviceTypeName; }
            set
            {
                SetProperty(ref _DeviceTypeName, value);
            }
        }
        /// <summary>
        /// 硬件版本
        /// </summary>
        public string HardwareVersion
        {
            get { return _HardwareVersion; }
            set
            {
                SetProperty(ref _HardwareVersion, value);
            }

        }
        /// <summary>
        /// 软件版本
        /// </summary>
        public string FirmwareVersion
        {
            get { return _FirmwareVersion; }
            set
            {
                SetProperty(ref _FirmwareVersion, value);
            }

        }
        /// <summary>
        /// 电机序列号
        /// </summary>
        public string UniqueCode
        {
            get { return _UniqueCode; }
            set
            {
                SetProperty(ref _UniqueCode, value);
            }

        }
        /// <summary>
        /// 更新进度
        /// </summary>
        public double Progress
        {
            get { return _Progress; }
            set
            {
                SetProperty(ref _Progress, value);
            }

        }
        /// <summary>
        /// 附带信息
        /// </summary>
        public string Info
        {
            get { return _Info; }
            set
            {
                SetProperty(ref _Info, value);
            }

        }
        /// <summary>
        /// 状态码 int 0：重置（空） 1.初始化（转圈） 2.升级中（进度条）3.成功（绿色对勾）4.失败（红叉）
        /// </summary>
        public int Statu
        {
            get { return _Statu; }
            set
            {
                SetProperty(ref _Statu, value);
            }

        }

        /// <summary>
        /// Created with each instance, so it is not null unless replaced. The collection raises its
        /// own notifications on add and remove, but assigning a new collection raises no
        /// PropertyChanged because this is a plain auto-property.
        /// </summary>
        public ObservableCollection<UpgradeProgress> Progresses { get; set; } = new ObservableCollection<UpgradeProgress>();
    }
}
