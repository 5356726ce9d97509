/*
 * Defines two parameter kinds, BooleanParameter and StringParameter. Each adds a typed Value that
 * hides Parameter.Value and an IsVisible flag that starts false, and both are bindable through
 * SetProperty.
 */
namespace MotorManagerPage.Models
{
    /// <summary>
    /// 布尔型参数
    /// </summary>
    public class BooleanParameter : Parameter
    {
        private bool _value;

        public bool Value
        {
            get => _value;
            set
            {
                SetProperty(ref _value, value);
            }
        }
        /// <summary>
        /// Starts false, so a boolean parameter stays hidden until code sets it visible.
        /// </summary>
        private bool _isVisible = false;
        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }
    }

    /// <summary>
    /// 字符串参数
    /// </summary>
    public class StringParameter : Parameter
    {
        private string _value;
        public string Value
        {
            get => _value;
            set => SetProperty(ref _value, value);
        }
        private bool _isVisible = false;
        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }
    }
}
