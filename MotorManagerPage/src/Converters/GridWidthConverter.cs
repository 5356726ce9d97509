/*
 * Computes a width for a Grid from a bound total width minus left and right margins, which the
 * converter parameter supplies as text in the form "left,right". Both converters parse the
 * parameter the same way and clamp each margin and the result to zero or more. Each returns 0 when
 * the bound value is not a positive double. The second converter also splits the space into three
 * equal columns and takes each column's own margins off.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace MotorManagerPage.Converters
{
    /// <summary>
    /// 为Grid分配可用宽度减去外边距 , 已分配完
    /// </summary>
    public class GridWidthMinusMarginsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double totalWidth && totalWidth > 0)
            {
                // 解析参数（左右外边距）
                string[] margins = (parameter as string)?.Split(',') ?? new[] { "0", "0" };
                double leftMargin = 0, rightMargin = 0;

                // TryParse sets its out value to 0 when the text is not a number, so a margin that
                // is missing or cannot be parsed counts as 0. A null parameter becomes "0,0".
                if (margins.Length >= 1 && double.TryParse(margins[0], out leftMargin))
                {
                    leftMargin = Math.Max(0, leftMargin); // 确保非负数
                }

                if (margins.Length >= 2 && double.TryParse(margins[1], out rightMargin))
                {
                    rightMargin = Math.Max(0, rightMargin); // 确保非负数
                }

                // 计算扣除外边距后的可用宽度
                double availableWidth = totalWidth - (leftMargin + rightMargin);
                // Example: a width of 300 with "10,20" gives 300 - 30 = 270. A margin of "-5" is
                // clamped to 0 before the subtraction.
                return Math.Max(0, availableWidth);
            }
            // A width of zero or less returns 0, and so does any value that is not a double, such
            // as a boxed int.
            return 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException("此转换器不支持反向转换");
        }
    }
    /// <summary>
    /// 为Grid分配可用宽度 , 未分配完
    /// </summary>
    public class GridWidthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double totalWidth && totalWidth > 0)
            {
                // 解析参数（左右外边距）
                string[] margins = (parameter as string)?.Split(',') ?? new[] { "0", "0" };
                double leftMargin = 0, rightMargin = 0;

                if (margins.Length >= 1 && double.TryParse(margins[0], out leftMargin))
                {
                    leftMargin = Math.Max(0, leftMargin); // 确保非负数
                }

                if (margins.Length >= 2 && double.TryParse(margins[1], out rightMargin))
                {
                    rightMargin = Math.Max(0, rightMargin); // 确保非负数
                }

                // 计算扣除外边距后的可用宽度
                double availableWidth = (totalWidth - (leftMargin + rightMargin) * 3) / 3;
                // Example: a width of 300 with "10,20" gives (300 - 30 * 3) / 3 = 70. Three
                // columns of 70 plus their margins of 30 each fill the 300.
                return Math.Max(0, availableWidth);
            }
            return 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException("此转换器不支持反向转换");
        }
    }
}
