/*
 * Holds one fault row of another ESC for data binding, one property per field of the row. Every
 * setter goes through Prism's SetProperty, which stores the value and raises PropertyChanged only
 * when it differs from the stored one. A grid bound to the row therefore updates as each field is
 * assigned. No setter checks or converts its value.
 */
using Prism.Mvvm;

namespace MotorManagerPage.Model
{
    /// <summary>
    /// One fault row of another ESC, as the black box reads it from the other-ESC frame. BagNum is
    /// set only on the first row of each block.
    /// </summary>
    public class OtherESCFaultDataDto : BindableBase
    {
        private int _bagNum;//包序号
        private int _powerOnCount;//上电次数
        private string _faultName;//故障名称
        private double _busVoltage;//母线电压
        private double _busCurrent;//母线电流
        private double _throttlePulseWidth;//油门脉宽
        private double _throttlePulseOut;//输出油门
        private double _lqGivenCurrent;//Iq给定电流
        private double _lqFeedbackCurrent;//Iq反馈电流
        private double _maxPhaseCurrent;//最大相电流
        private double _actualRpm;//实际转速
        private double _mosTemperature;//MOS温度
        private double _capTemperature;//电容温度
        /// <summary>
        /// An int, so a row where this is never assigned reads 0 rather than blank.
        /// </summary>
        public int BagNum
        {
            get { return _bagNum; }
            set
            {
                // Assigning the number the row already holds raises no change notification.
                SetProperty(ref _bagNum, value);
            }
        }
        public int PowerOnCount
        {
            get { return _powerOnCount; }
            set
            {
                SetProperty(ref _powerOnCount, value);
            }
        }
        /// <summary>
        /// Null until assigned, while every numeric field starts at 0.
        /// </summary>
        public string FaultName
        {
            get { return _faultName; }
            set
            {
                // Strings compare by value here, so setting the same text again stays silent.
                SetProperty(ref _faultName, value);
            }
        }
        public double BusVoltage
        {
            get { return _busVoltage; }
            set
            {
                // Doubles compare with EqualityComparer. Setting 48.0 twice raises PropertyChanged
                // once, and NaN counts as equal to NaN, so a second NaN also stays silent.
                SetProperty(ref _busVoltage, value);
            }
        }
        public double BusCurrent
        {
            get { return _busCurrent; }
            set
            {
                SetProperty(ref _busCurrent, value);
            }
        }
        public double ThrottlePulseWidth
        {
            get { return _throttlePulseWidth; }
            set
            {
                SetProperty(ref _throttlePulseWidth, value);
            }
        }
        public double ThrottlePulseOut
        {
            get { return _throttlePulseOut; }
            set
            {
                SetProperty(ref _throttlePulseOut, value);
            }
        }
        public double LqGivenCurrent
        {
            get { return _lqGivenCurrent; }
            set
            {
                SetProperty(ref _lqGivenCurrent, value);
            }
        }
        public double LqFeedbackCurrent
        {
            get { return _lqFeedbackCurrent; }
            set
            {
                SetProperty(ref _lqFeedbackCurrent, value);
            }
        }
        public double MaxPhaseCurrent
        {
            get { return _maxPhaseCurrent; }
            set
            {
                SetProperty(ref _maxPhaseCurrent, value);
            }
        }
        /// <summary>
        /// Stored exactly as given, with no rounding or unit conversion, like every other double
        /// here.
        /// </summary>
        public double ActualRpm
        {
            get { return _actualRpm; }
            set
            {
                SetProperty(ref _actualRpm, value);
            }
        }
        public double MosTemperature
        {
            get { return _mosTemperature; }
            set
            {
                SetProperty(ref _mosTemperature, value);
            }
        }
        public double CapTemperature
        {
            get { return _capTemperature; }
            set
            {
                SetProperty(ref _capTemperature, value);
            }
        }
    }
}
