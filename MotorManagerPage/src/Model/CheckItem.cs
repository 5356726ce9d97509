/*
 * Holds one selectable list entry (its text, checked state and display brush) as a bindable
 * object. Each setter goes through Prism's SetProperty, so a bound view is told of a change only
 * when the new value differs from the stored one.
 */
using Prism.Mvvm;

namespace MotorManagerPage.Model
{
    public class CheckItem : BindableBase
    {
        private string _content;//保护数据名
        public string Content
        {
            get { return _content; }
            set
            {
                SetProperty(ref _content, value);
            }
        }

        private bool _IsChecked;
        public bool IsChecked
        {
            get { return _IsChecked; }
            set
            {
                SetProperty(ref _IsChecked, value);
            }
        }
        private System.Windows.Media.Brush _ItemColor;
        public System.Windows.Media.Brush ItemColor
        {
            get { return _ItemColor; }
            set
            {
                SetProperty(ref _ItemColor, value);
            }
        }
    }
}
