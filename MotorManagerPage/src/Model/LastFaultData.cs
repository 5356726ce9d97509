/*
 * Holds a snapshot of one fault entry: an ID and selection flag for use in a list, the fault name,
 * bus and throttle readings, speed, the LqGivenCurrent and LqFeedbackCurrent pair, peak phase
 * current, two temperatures and a status code string. Every property is a bindable field set
 * through Prism's SetProperty, which raises PropertyChanged only when the value changes. No
 * property is derived from another, and nothing is range-checked.
 */
using Prism.Mvvm;

namespace MotorManagerPage.Model
{
    public class LastFaultData : BindableBase
    {
        /// <summary>
        /// The numeric readings are doubles whose units the class does not fix. They start at 0, so
        /// an entry that was never filled looks like a zero reading rather than a missing one.
        /// </summary>
        private int _ID;
        /// <summary>
        /// IsChecked is independent of the data fields, so toggling it in a view raises
        /// PropertyChanged for IsChecked alone.
        /// </summary>
        private bool _IsChecked;
        private string _faultName;
        private double _busVoltage;
        private double _busCurrent;
        private double _throttlePulseWidth;
        private double _throttlePulseOut;
        private double _actualRpm;
        private double _lqGivenCurrent;
        private double _lqFeedbackCurrent;
        private double _maxPhaseCurrent;
        private double _mosTemperature;
        private double _capTemperature;
        /// <summary>
        /// The status code is kept as a string, so it is shown as given and is not parsed here.
        /// </summary>
        private string _statusCode;
        /// <summary>
        /// A plain int with no uniqueness or range check, so entries with equal IDs can coexist in
        /// a list.
        /// </summary>
        public int ID
        {
            get { return _ID; }
            set
            {
                SetProperty(ref _ID, value);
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
        public string FaultName
        {
            get { return _faultName; }
            set
            {
                SetProperty(ref _faultName, value);
            }
        }
        public double BusVoltage
        {
            get { return _busVoltage; }
            set
            {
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
        public double ActualRpm
        {
            get { return _actualRpm; }
            set
            {
                SetProperty(ref _actualRpm, value);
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
        public string StatusCode
        {
            get { return _statusCode; }
            set
            {
                SetProperty(ref _statusCode, value);
            }
        }

    }
}
