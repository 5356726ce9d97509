/*
 * Compares two bound values as text for a multi-binding, and converts between a nullable double
 * and its text for an editable field. The equality converter turns both values into strings with
 * ToString and compares them ordinally and case-sensitively, so 5 and "5" match. The double
 * converter formats and parses with the current culture.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace MotorManagerPage.Converters
{
    public class StringEqualsMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // With fewer than two values there is nothing to compare, so the result is false.
            // Values beyond the second are ignored.
            if (values.Length < 2) return false;

            // 特殊处理：两者都为null时视为相等
            if (values[0] == null && values[1] == null) return true;
            if (values[0] == null || values[1] == null) return false;

            // 转换为字符串比较（可根据需求调整比较逻辑）
            return string.Equals(
                values[0].ToString(),
                values[1].ToString(),
                StringComparison.Ordinal);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Only a true result is written back, and only into the first source. False leaves
            // both sources unchanged through Binding.DoNothing.
            if (value is bool isEqual && isEqual)
            {
                return new object[] { value, Binding.DoNothing };
            }
            return new object[] { Binding.DoNothing, Binding.DoNothing };
        }
    }

    public class StringToNullableDoubleConverter : IValueConverter
    {
        // 从数据源（double?）到视图（string）的转换
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }
            if (value is double doubleValue)
            {
                return doubleValue.ToString();
            }
            return string.Empty;
        }

        // 从视图（string）到数据源（double?）的转换
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string strValue && string.IsNullOrEmpty(strValue))
            {
                return null;
            }
            // Text such as "abc" fails TryParse and maps to null, so empty input and invalid input
            // both reach the source as null.
            if (value is string str && double.TryParse(str, out double result))
            {
                return result;
            }
            return null;
        }
    }
}
