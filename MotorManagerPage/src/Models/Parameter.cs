/*
 * A base bindable parameter holding a name, an untyped value, a flag, a hint text and a background
 * colour string. Each setter raises PropertyChanged through SetProperty only when the value
 * changes.
 */
using Prism.Mvvm;

namespace MotorManagerPage.Models
{
    /// <summary>
    /// 通用参数基类
    /// </summary>
    public class Parameter : BindableBase
    {
        /// <summary>
        /// 参数标题
        /// </summary>
        private string _name;
        /// <summary>
        /// 参数值
        /// </summary>
        private object _value;

        /// <summary>
        /// Starts false; nothing in the class sets or reads it.
        /// </summary>
        private bool _flag = false;

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }
        /// <summary>
        /// Subclasses declare their own typed Value, which hides this one. Code reading through a
        /// Parameter reference therefore gets this object field, not the subclass's typed value.
        /// </summary>
        public object Value
        {
            get => _value;
            set => SetProperty(ref _value, value);
        }
        public bool Flag
        {
            get => _flag;
            set => SetProperty(ref _flag, value);
        }
        /// <summary>
        /// 提示信息
        /// </summary>
        private string _hint;
        public string Hint
        {
            get => _hint;
            set => SetProperty(ref _hint, value);
        }

        private string _backgroundColor;
        public string BackgroundColor
        {
            get { return _backgroundColor; }
            set { SetProperty(ref _backgroundColor, value); }
        }
    }
}
