/*
 * Groups one other ESC's fault rows under its number for one tab. Replacing the collection through
 * the setter notifies the view, while rows added or removed are announced by the
 * ObservableCollection itself.
 */
using Prism.Mvvm;
using System.Collections.ObjectModel;

namespace MotorManagerPage.Model
{
    /// <summary>
    /// The fault rows of one other ESC, shown as one tab.
    /// </summary>
    public class TabItemOtherESCFaultDataDto : BindableBase
    {
        private int _ID;//电调编号
        private ObservableCollection<OtherESCFaultDataDto> _OtherESCFaultData;
        public int ID
        {
            get { return _ID; }
            set
            {
                SetProperty(ref _ID, value);
            }
        }
        public ObservableCollection<OtherESCFaultDataDto> OtherESCFaultData
        {
            get { return _OtherESCFaultData; }
            set
            {
                SetProperty(ref _OtherESCFaultData, value);
            }
        }
    }
}
