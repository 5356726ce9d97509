/*
 * Holds one row of fault statistics: an ID, a selection flag, the fault name, its cumulative
 * count, the power-on sequence number of its last occurrence and that occurrence's date. Every
 * setter uses Prism's SetProperty, so bound views update when a value changes, and setting an
 * equal value raises nothing.
 */
using Prism.Mvvm;

namespace MotorManagerPage.Model
{

    public class FaultRecord : BindableBase
    {
        private int _ID;
        public int ID
        {
            get => _ID;
            set => SetProperty(ref _ID, value);
        }

        private bool _IsChecked;
        public bool IsChecked
        {
            get => _IsChecked;
            set => SetProperty(ref _IsChecked, value);
        }

        private string _faultName;
        public string FaultName
        {
            get => _faultName;
            set => SetProperty(ref _faultName, value);
        }

        private int _cumulativeFaultCount;
        public int CumulativeFaultCount
        {
            get => _cumulativeFaultCount;
            set => SetProperty(ref _cumulativeFaultCount, value);
        }

        private int _lastFaultPowerOnSequenceNumber;
        public int LastFaultPowerOnSequenceNumber
        {
            get => _lastFaultPowerOnSequenceNumber;
            set => SetProperty(ref _lastFaultPowerOnSequenceNumber, value);
        }

        /// <summary>
        /// The date is stored as text, so any formatting or parsing happens outside this class.
        /// </summary>
        private string _lastFaultDate;
        public string LastFaultDate
        {
            get => _lastFaultDate;
            set => SetProperty(ref _lastFaultDate, value);
        }
    }
}
