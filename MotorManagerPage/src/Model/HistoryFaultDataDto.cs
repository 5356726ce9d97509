/*
 * Carries one row of historical fault data for display: power-on count, accumulated run time, bus
 * voltage, peak phase current, throttle input, peak temperature and fault type. Each setter uses
 * SetProperty, so a bound view is notified only of real changes. The class does no conversion or
 * validation.
 */
using Prism.Mvvm;

namespace MotorManagerPage.Model
{
    /// <summary>
    /// 历史故障数据实体层
    /// </summary>
    public class HistoryFaultDataDto : BindableBase
    {
        private int _powerOnCount;//上电次数
        public int PowerOnCount
        {
            get { return _powerOnCount; }
            set
            {
                SetProperty(ref _powerOnCount, value);
            }

        }
        /// <summary>
        /// Kept as a string, so its format and units come from whoever fills it in, and it cannot
        /// be summed or compared numerically here.
        /// </summary>
        private string _cumulativeRunTime;//累计运行时间
        public string CumulativeRunTime
        {
            get { return _cumulativeRunTime; }
            set
            {
                SetProperty(ref _cumulativeRunTime, value);
            }

        }
        private double _voltage;//母线电压
        public double Voltage
        {
            get { return _voltage; }
            set
            {
                SetProperty(ref _voltage, value);
            }

        }

        private double _maxPhaseCurrent;//最大相电流
        public double MaxPhaseCurrent
        {
            get { return _maxPhaseCurrent; }
            set
            {
                SetProperty(ref _maxPhaseCurrent, value);
            }

        }
        private double _inputThrottle;//输入油门
        public double InputThrottle
        {
            get { return _inputThrottle; }
            set
            {
                SetProperty(ref _inputThrottle, value);
            }

        }
        private double _maxTemperature;//最高温度
        public double MaxTemperature
        {
            get { return _maxTemperature; }
            set
            {
                SetProperty(ref _maxTemperature, value);
            }

        }
        /// <summary>
        /// Also a plain string rather than a code, so a view shows it exactly as given.
        /// </summary>
        private string _faultType;//故障类型

        public string FaultType
        {
            get { return _faultType; }
            set 
            {
                SetProperty(ref _faultType, value);
            }
        
        }

    }
}
