/*
 * Holds an ID, a name and a check state for one selectable entry. Each setter goes through Prism's
 * SetProperty, which raises PropertyChanged only when the value actually differs.
 */
using Prism.Mvvm;

namespace MotorManagerPage.Model
{
    public class BluetoothOption : BindableBase
    {
        private string _ID;
        public string ID
        {
            get => _ID;
            set => SetProperty(ref _ID, value);
        }

        private string _Name;
        public string Name
        {
            get => _Name;
            set => SetProperty(ref _Name, value);
        }

        private bool _IsCheck;
        public bool IsCheck
        {
            get => _IsCheck;
            set => SetProperty(ref _IsCheck, value);
        }
    }
}
