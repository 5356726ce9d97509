/*
 * Turns a status word into fault names: bit i of the word picks entry i of a fixed name table, and
 * the matches are joined with "|" in bit order.
 */
using System.Collections.Generic;

namespace MotorManagerPage.Converters
{
    public class IdentifyFaultTypeHelper
    {
        /// <summary>
        /// Each name's position is its bit number, and the table's length sets how many bits are
        /// checked.
        /// </summary>
        private static readonly string[] FaultNames = new string[]
        {
            "过压", "欠压/定桨完成", "过流", "晶振故障", "油门丢失",
            "油门未归零", "MOS 过温", "电容过温", "堵转", "MOS 开路",
            "MOS 短路", "电机断线/定桨断线", "运放异常", "外部 FLASH 故障", "传感器故障"
        };

        // 解析状态字对应的故障（逐位解析低 15 位，无故障位时返回"无故障"）
        public static string DecodeFaults(int status)
        {
            // Masks to 16 bits so higher bits of the int cannot be reported.
            ushort statusBits = (ushort)(status & 0xFFFF);

            List<string> faultTypes = new List<string>();
            for (int i = 0; i < FaultNames.Length; i++)
            {
                // Example: status 0x0005 sets bits 0 and 2, giving "过压|过流".
                if ((statusBits & (1 << i)) != 0)
                {
                    faultTypes.Add(FaultNames[i]);
                }
            }

            return faultTypes.Count > 0 ? string.Join("|", faultTypes) : "无故障";
        }
    }
}
