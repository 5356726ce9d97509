/*
 * An integer parameter whose Value is clamped into MinValue..MaxValue on assignment. The bounds
 * default to the full int range, so an unconfigured parameter accepts any int.
 */
namespace MotorManagerPage.Models
{
    /// <summary>
    /// 数值参数
    /// </summary>
    public class NumericParameter : Parameter
    {
        /// <summary>
        /// 参数最小值
        /// </summary>
        private int _minValue = int.MinValue;
        /// <summary>
        /// 参数最大值
        /// </summary>
        private int _maxValue = int.MaxValue;

        private int _value;

        public int MinValue
        {
            get => _minValue;
            set => SetProperty(ref _minValue, value);
        }
        public int MaxValue
        {
            get => _maxValue;
            set => SetProperty(ref _maxValue, value);
        }
        public int Value
        {
            get => _value;
            set
            {
                // Clamping happens only here. With MinValue 0 and MaxValue 100, assigning 150
                // stores 100 and assigning -5 stores 0. If MinValue exceeds MaxValue, the second
                // check wins and Value becomes MaxValue. Changing a bound later does not re-clamp
                // a stored value.
                if (value < MinValue)
                    value = MinValue;
                if (value > MaxValue)
                {
                    value = MaxValue;
                }
                SetProperty(ref _value, value);
            }
        }
        private bool _isVisible = false;
        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }
    }
}
