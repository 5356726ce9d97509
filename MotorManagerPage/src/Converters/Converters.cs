/*
 * Turns numeric status codes and ConnectionState values into brushes, display texts and icon
 * resources for WPF bindings, one way only. Each converter picks a fixed resource key or string in
 * a switch. Colour and icon lookups read Application.Current.Resources at the moment of
 * conversion, so those keys must be defined in the application's resources. Unknown codes and
 * values of the wrong type fall back to a black, gray or not-connected result. The icon converter
 * is the exception and returns null for a value that is not a ConnectionState.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace MotorManagerPage.Converters
{
    /// <summary>
    /// Codes 0 to 9 each map to a colour key: gray for 0, green for 1, 3, 5 and 6, red for 2 and 4,
    /// and light red for 7 to 9. Any other int uses the key Black.
    /// </summary>
    public class EstStatusToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is int estStatus)
            {
                string resourceKey;

                switch (estStatus)
                {
                    case 0: resourceKey = "Gray"; break;        // 未连接
                    case 1: resourceKey = "Green"; break;       // 已连接
                    case 2: resourceKey = "Red"; break;         // 读取中
                    case 3: resourceKey = "Green"; break;       // 读取完成
                    case 4: resourceKey = "Red"; break;         // 写入中
                    case 5: resourceKey = "Green"; break;       // 写入完成
                    case 6: resourceKey = "Green"; break;       // 重置指令完成
                    case 7: resourceKey = "LightRed"; break;    // 重置指令异常
                    case 8: resourceKey = "LightRed"; break;    // 写入指令异常
                    case 9: resourceKey = "LightRed"; break;    // 读取指令异常
                    default: resourceKey = "Black"; break;
                }

                // 从资源中获取颜色画刷
                if (Application.Current.Resources.Contains(resourceKey))
                {
                    // Contains is checked first, so a key that is not defined falls through to
                    // Brushes.Black. For example, code 7 picks LightRed and returns that brush if
                    // the key exists. A resource under the key that is not a Brush yields null
                    // through the as cast.
                    return Application.Current.Resources[resourceKey] as Brush;
                }
            }

            // Reached for values that are not ints, such as null or a boxed long, and for keys
            // that are not defined in the resources.
            return Brushes.Black;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }


    public class EstStatusToNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This initial text is the same as code 0's, so null, non-int values and codes outside
            // 0 to 9 all show it.
            string Str = "未连接";

            if (value is int estStatus)
            {
                switch (estStatus)
                {
                    case 0: Str = "未连接"; break;
                    case 1: Str = "已连接"; break;
                    case 2: Str = "读取中"; break;
                    case 3: Str = "读取完成"; break;
                    case 4: Str = "写入中"; break;
                    case 5: Str = "写入完成"; break;
                    case 6: Str = "重置完成"; break;
                    case 7: Str = "重置失败"; break;
                    case 8: Str = "写入失败"; break;
                    case 9: Str = "读取失败"; break;
                    default: break;
                }
            }


            return Str;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string Str = "未连接";


            return Str;
        }
    }

    public class ConnectionStateToPathConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any ConnectionState other than the three named ones shares the Disconnected icon. A
            // value of another type, including null, returns null instead.
            if (value is ConnectionState state)
            {
                switch (state)
                {
                    case ConnectionState.Connected:
                        return Application.Current.Resources["SVG连接"];
                    case ConnectionState.Writing:
                        return Application.Current.Resources["SVG写入中"];
                    case ConnectionState.WriteComplete:
                        return Application.Current.Resources["SVG写入完成"];
                    case ConnectionState.Disconnected:
                        return Application.Current.Resources["SVG未连接"];
                    default:
                        return Application.Current.Resources["SVG未连接"];
                }
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class ConnectionStateToTextConverter : IValueConverter
    {
        /// <summary>
        /// Returns the state's name; any other value shows the disconnected name.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ConnectionState state)
            {
                switch (state)
                {
                    case ConnectionState.Connected:
                        return "已连接";
                    case ConnectionState.Writing:
                        return "写入中";
                    case ConnectionState.WriteComplete:
                        return "写入完成";
                    case ConnectionState.Disconnected:
                        return "未连接";
                    default:
                        return "未连接";
                }
            }
            // Null also lands here, because the is pattern fails for null.
            return "未连接";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class ConnectionStateToForegroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Writing is the only state shown in Blue. Connected and WriteComplete share Green.
            // Disconnected, any other enum value and non-enum input all read the Gray resource.
            if (value is ConnectionState state)
            {
                switch (state)
                {
                    case ConnectionState.Connected:
                        return Application.Current.Resources["Green"];
                    case ConnectionState.Writing:
                        return Application.Current.Resources["Blue"];
                    case ConnectionState.WriteComplete:
                        return Application.Current.Resources["Green"];
                    case ConnectionState.Disconnected:
                        return Application.Current.Resources["Gray"];
                    default:
                        return Application.Current.Resources["Gray"];
                }
            }
            return Application.Current.Resources["Gray"];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
