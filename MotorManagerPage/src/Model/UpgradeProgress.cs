/*
 * Holds an ID, a Progress number, an Info text and a Statu code as bindable properties. Each
 * setter raises PropertyChanged through Prism's SetProperty only when the value differs. Nothing
 * here limits Progress to a range or checks Statu.
 */
using Prism.Mvvm;

namespace MotorManagerPage.Model
{
    public class UpgradeProgress : BindableBase
    {
        private int _ID;
        public int ID
        {
            get => _ID;
            set => SetProperty(ref _ID, value);
        }

        private double _Progress;
        public double Progress
        {
            get => _Progress;
            set => SetProperty(ref _Progress, value);
        }

        private string _Info;
        public string Info
        {
            get => _Info;
            set => SetProperty(ref _Info, value);
        }

        private int _Statu;
        public int Statu
        {
            get => _Statu;
            set => SetProperty(ref _Statu, value);
        }
    }
}
