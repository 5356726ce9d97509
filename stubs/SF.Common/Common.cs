// Stand-in for the device SDK's helpers and option lists (SF.Common).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace SF.Common
{
    public static class iCommon
    {
        /// <summary>
        /// The value as an int; 0 when it is not a whole number.
        /// </summary>
        public static int ConvertToIntSafe(object value)
        {
            return int.TryParse(value?.ToString(), out var result) ? result : 0;
        }

        /// <summary>
        /// The value as a double, written with a decimal point whatever the culture; 0 when it is
        /// not a number.
        /// </summary>
        public static double ToDoubleSafe(object value)
        {
            return double.TryParse(value?.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out var result) ? result : 0;
        }

        /// <summary>
        /// Milliseconds since the system started.
        /// </summary>
        public static uint GetTickCount()
        {
            return (uint)Environment.TickCount;
        }
    }

    public static class iCommonHex
    {
        public static int hexToInt(string hex)
        {
            return Convert.ToInt32(hex, 16);
        }
    }

    public static class DeviceErr
    {
        private static readonly string[] ErrNames = new string[]
        {
            "过压", "欠压/定桨完成", "过流", "晶振故障", "油门丢失",
            "油门未归零", "MOS 过温", "电容过温", "堵转", "MOS 开路",
            "MOS 短路", "电机断线/定桨断线", "运放异常", "外部 FLASH 故障", "传感器故障"
        };

        /// <summary>
        /// The names of the set bits of a status word written in binary, most significant bit
        /// first, joined by "|"; empty when no named bit is set.
        /// </summary>
        public static string GetDeviceErrName(string binaryStatus)
        {
            var names = new List<string>();
            for (int bit = 0; bit < ErrNames.Length && bit < binaryStatus.Length; bit++)
            {
                if (binaryStatus[binaryStatus.Length - 1 - bit] == '1') names.Add(ErrNames[bit]);
            }
            return string.Join("|", names);
        }
    }

    public static class Setting
    {
        public static List<string> _ESC_Seting4_CanFlag_Items = new List<string> { "HWCAN", "DroneCAN" };

        public static List<string> _ESC_Seting4_CanRate_Items = new List<string> { "1Mbps", "500Kbps", "250Kbps" };
    }
}
