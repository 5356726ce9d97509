// Part of the device SDK stand-in: one simulated ESC on the data link, with its settings and its
// fault log. The device itself is not rebuilt; this keeps its state so the tasks can answer.
using System;
using System.Collections.Generic;
using System.Linq;
using SF.Common;
using SF.Common.CommonDevice;
using SF.Common.CommonDevice.EntityOut;

namespace SF.CommonDevice
{
    internal class SimulatedEsc
    {
        /// <summary>
        /// OilTran, OilFlag, ArmHz, ColorR, ColorG, ColorB, SpeedMin, SpeedMax, CanFlag, CanRate.
        /// </summary>
        private static readonly int[] DefaultSettings = { 0, 0, 0, 0, 0, 0, 1000, 2000, 0, 0 };

        private int[] _settings = (int[])DefaultSettings.Clone();

        public SimulatedEsc(int slot)
        {
            Slot = slot;
            Id = slot;
            Channel = slot;
            Serial = $"ESC2026{slot:D4}";
            FaultLog = new SimulatedFaultLog(slot);
        }

        public int Slot { get; }

        public int Id { get; set; }

        public int Channel { get; set; }

        public string Serial { get; }

        public string Firmware { get; set; } = "V1.0.0";

        public SimulatedFaultLog FaultLog { get; }

        public DeviceTap ToTap()
        {
            var tap = new DeviceTap
            {
                DeviceTapId = Slot,
                DeviceTapNo = Id.ToString(),
                DeviceTapNoOil = Channel.ToString(),
                DeviceTypeName = "ESC",
                VersionHardware = "HW1.0",
                VersionFirmware = Firmware,
                UniqueCode = Serial,
                EstStatus = 1
            };
            tap.MarkFilled();
            return tap;
        }

        public void WriteSettingsTo(DeviceTap tap)
        {
            tap.EstSetting1OilTran = _settings[0];
            tap.EstSetting1OilFlag = _settings[1];
            tap.EstSetting2ArmHz = _settings[2];
            tap.EstSetting2ArmColorR = _settings[3];
            tap.EstSetting2ArmColorG = _settings[4];
            tap.EstSetting2ArmColorB = _settings[5];
            tap.EstSetting3SpeedMin = _settings[6];
            tap.EstSetting3SpeedMax = _settings[7];
            tap.EstSetting4CanFlag = _settings[8];
            tap.EstSetting4CanRate = _settings[9];
        }

        /// <summary>
        /// Stores the setting groups whose bits are set: 0x01 throttle direction and priority,
        /// 0x02 light frequency and colours, 0x04 throttle range, 0x08 CAN type and rate.
        /// </summary>
        public void ReadSettingsFrom(DeviceTap tap, int groups)
        {
            if ((groups & 0x01) != 0)
            {
                _settings[0] = tap.EstSetting1OilTran;
                _settings[1] = tap.EstSetting1OilFlag;
            }
            if ((groups & 0x02) != 0)
            {
                _settings[2] = tap.EstSetting2ArmHz;
                _settings[3] = tap.EstSetting2ArmColorR;
                _settings[4] = tap.EstSetting2ArmColorG;
                _settings[5] = tap.EstSetting2ArmColorB;
            }
            if ((groups & 0x04) != 0)
            {
                _settings[6] = tap.EstSetting3SpeedMin;
                _settings[7] = tap.EstSetting3SpeedMax;
            }
            if ((groups & 0x08) != 0)
            {
                _settings[8] = tap.EstSetting4CanFlag;
                _settings[9] = tap.EstSetting4CanRate;
            }
        }

        public void ResetSettings()
        {
            _settings = (int[])DefaultSettings.Clone();
        }

        /// <summary>
        /// The ESC's live values after the given seconds of running.
        /// </summary>
        public DeviceTapData Sample(double seconds)
        {
            double wave = Math.Sin(seconds + Slot);
            // Every third ten seconds the ESC reports MOS over-temperature (bit 6).
            int status = (int)(seconds / 10) % 3 == 2 ? 1 << 6 : 0;
            return new DeviceTapData
            {
                DeviceTapId = Id,
                DataSpeed = Math.Round(3000 + 800 * wave),
                DataOil = Math.Round(50 + 20 * wave, 1),
                DataA = Math.Round(12 + 4 * wave, 1),
                DataV = Math.Round(48 - 0.5 * wave, 1),
                DataTempMos = Math.Round(35 + Math.Min(seconds, 300) / 20 + Slot, 1),
                DataTempCap = Math.Round(32 + Math.Min(seconds, 300) / 25 + Slot, 1),
                DataTempMotor = Math.Round(40 + Math.Min(seconds, 300) / 15 + Slot, 1),
                DataStatus = status,
                DataStatusName = DeviceErr.GetDeviceErrName(Convert.ToString(status, 2).PadLeft(16, '0')),
                DataTime = DateTime.Now
            };
        }
    }

    /// <summary>
    /// An ESC's fault log, answered in the frames the black box reads: the local frame (fault
    /// counters and the last fault snapshot), the history frame and the other-ESC frame.
    /// </summary>
    internal class SimulatedFaultLog
    {
        private readonly int[] _faultCounts = new int[16];
        private readonly int[] _lastPowerOns = new int[16];
        private readonly int[] _lastSeconds = new int[16];
        private readonly Dictionary<int, byte[]> _snapshotRows = new Dictionary<int, byte[]>();
        private readonly List<byte[]> _historyRecords = new List<byte[]>();
        private readonly List<byte[]> _otherBlocks = new List<byte[]>();

        public SimulatedFaultLog(int slot)
        {
            _faultCounts[2] = slot;
            _lastPowerOns[2] = 10 + slot;
            _lastSeconds[2] = 3725 * slot;
            _faultCounts[4] = 1;
            _lastPowerOns[4] = 12;
            _lastSeconds[4] = 1800;
            // The first row of the throttle loss group and of the overcurrent group.
            _snapshotRows[0] = SnapshotRow(485, 123, 1500, 3200, 1480, 50, 48, 210, 0x10, 45, 40);
            _snapshotRows[51] = SnapshotRow(472, 812, 1900, 5100, 1890, 420, 415, 960, 0x04, 62, 51);
            _historyRecords.Add(HistoryRecord(11, 365012, 0x0004, 80, 955, 470, 61));
            _historyRecords.Add(HistoryRecord(12, 720000, 0x0010, 0, 120, 485, 44));
            _otherBlocks.Add(OtherBlock(slot % 4 + 1, 12, 0x0004));
        }

        public void Clear()
        {
            Array.Clear(_faultCounts, 0, 16);
            Array.Clear(_lastPowerOns, 0, 16);
            Array.Clear(_lastSeconds, 0, 16);
            _snapshotRows.Clear();
            _historyRecords.Clear();
            _otherBlocks.Clear();
        }

        /// <summary>
        /// 5314 bytes: header F5 A4 5B 0A 00, the total count (8) and time (10), the counts (14),
        /// last power-on numbers (46) and last times (78) of the 16 faults, then from 144 the
        /// snapshot of 255 rows of 20 bytes in five groups of 51, each group 14 bytes further on.
        /// </summary>
        public byte[] LocalFrame()
        {
            var frame = new byte[5314];
            Header(0x5B, 0x0A, 0x00).CopyTo(frame, 0);
            PutUInt16(frame, 8, _faultCounts.Sum());
            PutInt32(frame, 10, _lastSeconds.Sum());
            for (int i = 0; i < 16; i++)
            {
                PutUInt16(frame, 14 + 2 * i, _faultCounts[i]);
                PutUInt16(frame, 46 + 2 * i, _lastPowerOns[i]);
                PutInt32(frame, 78 + 4 * i, _lastSeconds[i]);
            }
            foreach (var row in _snapshotRows)
                row.Value.CopyTo(frame, 144 + 8 + (row.Key / 51) * 14 + row.Key * 20);
            return frame;
        }

        /// <summary>
        /// Header F5 A4 5B 10 00, the byte count of the records, a count byte, then 16-byte
        /// records; F5 A4 1B 10 07 when there are none.
        /// </summary>
        public byte[] HistoryFrame()
        {
            if (_historyRecords.Count == 0) return Header(0x1B, 0x10, 0x07);
            return Segment(Header(0x5B, 0x10, 0x00), _historyRecords, 16);
        }

        /// <summary>
        /// Header F5 A4 5B 0F 00, the byte count of the blocks, a count byte, then 128-byte blocks;
        /// F5 A4 1B 0F 07 when there are none.
        /// </summary>
        public byte[] OtherFrame()
        {
            if (_otherBlocks.Count == 0) return Header(0x1B, 0x0F, 0x07);
            return Segment(Header(0x5B, 0x0F, 0x00), _otherBlocks, 128);
        }

        private static byte[] Header(byte kind, byte command, byte code)
        {
            return new byte[] { 0xF5, 0xA4, kind, command, code };
        }

        private static byte[] Segment(byte[] header, List<byte[]> items, int itemLength)
        {
            var frame = new byte[header.Length + 3 + items.Count * itemLength];
            header.CopyTo(frame, 0);
            PutUInt16(frame, header.Length, items.Count * itemLength);
            frame[header.Length + 2] = (byte)items.Count;
            for (int i = 0; i < items.Count; i++) items[i].CopyTo(frame, header.Length + 3 + i * itemLength);
            return frame;
        }

        /// <summary>
        /// Voltage, currents and throttle in tenths, speed as it is, status word, temperatures.
        /// </summary>
        private static byte[] SnapshotRow(int busVoltage, int busCurrent, int throttlePulseWidth, int rpm, int throttlePulseOut, int lqGiven, int lqFeedback, int maxPhaseCurrent, int status, int mosTemperature, int capTemperature)
        {
            var row = new byte[20];
            int[] values = { busVoltage, busCurrent, throttlePulseWidth, rpm, throttlePulseOut, lqGiven, lqFeedback, maxPhaseCurrent, status };
            for (int i = 0; i < values.Length; i++) PutUInt16(row, 2 * i, values[i]);
            row[18] = (byte)mosTemperature;
            row[19] = (byte)capTemperature;
            return row;
        }

        /// <summary>
        /// Power-on count, running time in hundredths of a second, fault bits, input throttle,
        /// phase current and voltage in tenths, highest temperature.
        /// </summary>
        private static byte[] HistoryRecord(int powerOnCount, int hundredths, int faults, int throttle, int phaseCurrent, int voltage, int temperature)
        {
            var record = new byte[16];
            PutUInt16(record, 0, powerOnCount);
            PutInt32(record, 2, hundredths);
            PutUInt16(record, 6, faults);
            record[9] = (byte)throttle;
            PutUInt16(record, 10, phaseCurrent);
            PutUInt16(record, 12, voltage);
            record[14] = (byte)temperature;
            return record;
        }

        /// <summary>
        /// The other ESC's number, a power-on count, then six 20-byte rows whose fault bits are at
        /// 16 of each row.
        /// </summary>
        private static byte[] OtherBlock(int escNumber, int powerOnCount, int faults)
        {
            var block = new byte[128];
            block[0] = (byte)escNumber;
            PutUInt16(block, 1, powerOnCount);
            for (int i = 0; i < 6; i++)
            {
                SnapshotRow(480 - i, 100 + 10 * i, 1500, 3000 + 100 * i, 1490, 60, 58, 200, faults, 40 + i, 38 + i).CopyTo(block, 3 + 20 * i);
            }
            return block;
        }

        private static void PutUInt16(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)value;
            buffer[offset + 1] = (byte)(value >> 8);
        }

        private static void PutInt32(byte[] buffer, int offset, int value)
        {
            PutUInt16(buffer, offset, value);
            PutUInt16(buffer, offset + 2, value >> 16);
        }
    }
}
