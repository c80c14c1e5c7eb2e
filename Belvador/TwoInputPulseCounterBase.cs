/*
 * Models a two-input pulse counter: Create decodes a raw payload into two 64-bit channel counts,
 * Data exposes them as named datums, and CalibrateFrame builds a six-byte command frame.
 * SensorEdit takes optional settings, clamps each one and writes it onto the sensor's intervals,
 * thresholds, recovery count or packed calibration words, then marks which configuration groups
 * changed. Channel 1 settings are packed into Calibration1 and Calibration2, and channel 2 into
 * Calibration3 and Calibration4, with the same layout: accumulate in bits 0-7, trigger type in
 * bits 8-15 and filter frequency in bits 16-31 of the first word; re-arm time in bits 0-15,
 * overflow control in bits 16-23, report-immediately in bit 24 and go-aware in bit 25 of the
 * second. Each Set helper has a matching Get helper that reads the same field back.
 */
using System;
using System.Collections.Generic;

namespace Belvador
{
    public class TwoInputPulseCounterBase : _ApplicationBase
    {
        public static Int64 BelvadorApplicationID => 153;

        public static eApplicationProfileType ProfileType => eApplicationProfileType.Interval;

        #region Class Properties


        /// <summary>
        /// Count decoded from bytes 0-7 of the payload passed to Create.
        /// </summary>
        public UInt64 Channel1 { get; set; }
        /// <summary>
        /// Count decoded from bytes 8-15 of the payload passed to Create.
        /// </summary>
        public UInt64 Channel2 { get; set; }
        #endregion

        /// <summary>
        /// Builds a new list on each read, always Channel1 first and then Channel2.
        /// </summary>
        public override List<Datum> Data
        {
            get
            {
                List<Datum> data = new List<Datum>();
                data.Add(new Datum("Channel1", Channel1));
                data.Add(new Datum("Channel2", Channel2));

                return data;
            }
        }

        #region Methods

        /// <summary>
        /// Frame layout is command code in byte 0, sensor ID in bytes 1-4 and acc in byte 5.
        /// GetBytes returns eight bytes for an Int64 but only the first four are copied, which on a
        /// little-endian machine are the low 32 bits of the ID.
        /// </summary>
        public static byte[] CalibrateFrame(Int64 sensorID, Byte acc)
        {
            byte[] frame = new byte[6];

            frame[0] = MSAPI.CMD_APPCMD_REQUEST;
            Array.Copy(BitConverter.GetBytes(sensorID), 0, frame, 1, 4);

            frame[5] = acc; // state

            return frame;
        }

        /// <summary>
        /// Hides the base Create. rawData must hold at least 16 bytes, because the second read
        /// starts at offset 8, and BitConverter throws if fewer than eight bytes remain from an
        /// offset. Byte order follows the machine running the code.
        /// </summary>
        public static new TwoInputPulseCounterBase Create(Int32 state, Byte[] rawData)
        {
            TwoInputPulseCounterBase retObj = new TwoInputPulseCounterBase();

            retObj.Channel1 = BitConverter.ToUInt64(rawData, 0);
            retObj.Channel2 = BitConverter.ToUInt64(rawData, 8);

            return retObj;
        }

        /// <summary>
        /// Starts from the base class defaults and overwrites only the keys below, so every other
        /// base default passes through unchanged.
        /// </summary>
        public static new Dictionary<string, object> GetDefaults(Version version, string platform)
        {
            Dictionary<string, object> dict = _ApplicationBase.GetDefaults(version, platform);

            dict["DefaultMeasurementsPerTransmission"] = 1;
            dict["DefaultHysteresis"] = 0;
            dict["DefaultMinimumThreshold"] = 0;
            dict["DefaultMaximumThreshold"] = 0;
            //Calibration1
            dict["DefaultCalibration1"] = 0x01900000; // Hex Value
            //Calibration2
            dict["DefaultCalibration2"] = 0x0201003C;

            // Channel 2's words get the same defaults as channel 1's, so both inputs start out
            // configured alike.
            dict["DefaultCalibration3"] = 0x01900000;
            //Calibration4
            dict["DefaultCalibration4"] = 0x0201003C;
            return dict;
        }

        /// <summary>
        /// A null argument means leave that setting as it is. The order of the blocks matters: the
        /// heartbeat blocks run first and may change ActiveStateInterval, and the later re-arm time
        /// blocks cap against that updated value.
        /// </summary>
        public static void SensorEdit(BaseApplication.ISensor sens, double? heartBeat, double? awareStateHeartBeat, bool? overflowControl_channel1, bool? reportImmediatelyOnOverflow_channel1, bool? goAwareOnOverflow_channel1, long? overflowCount_channel1, bool? Accumulate_channel1, int? TriggerType_channel1, int? FilterFrequency_channel1, int? ReArmTime_channel1, bool? overflowControl_channel2, bool? reportImmediatelyOnOverflow_channel2, bool? goAwareOnOverflow_channel2, long? overflowCount_channel2, bool? Accumulate_channel2, int? TriggerType_channel2, int? FilterFrequency_channel2, int? ReArmTime_channel2, int? failedTransmissionsBeforeLinkMode)
        {
            Dictionary<string, object> appDefaults = GetDefaults(new Version(sens.FirmwareVersion), sens.GenerationType);
            var gcDirty = false;
            var gc2Dirty = false;
            var pcDirty = false;
            var pc2Dirty = false;

            if (heartBeat != null)
            {
                // Clamps the interval to the range 0.017 to 720 minutes before it is compared with
                // anything.
                if (heartBeat < 0.017) heartBeat = 0.017;    /** 1 second 0.017Min in minutes */
                if (heartBeat > 720) heartBeat = 720;       /** 12 hours 720 max in minutes */
                // Keeps the aware interval no longer than the report interval. If no aware value
                // was passed, an existing ActiveStateInterval longer than the new heartbeat is
                // shortened; for example, heartBeat 5 with ActiveStateInterval 10 sets
                // ActiveStateInterval to 5.
                if (awareStateHeartBeat != null)
                {
                    if (heartBeat < awareStateHeartBeat)
                    {
                        awareStateHeartBeat = heartBeat;
                    }
                }
                else
                {
                    if (heartBeat < sens.ActiveStateInterval)
                    {
                        sens.ActiveStateInterval = heartBeat ?? _ApplicationBase.DefaultReportInterval;
                    }
                }

                // heartBeat is non-null inside this block, so the fallback is never taken.
                sens.ReportInterval = heartBeat ?? _ApplicationBase.DefaultReportInterval;
                gcDirty = true;
            }
            // This block runs after the heartbeat block, so its comparison sees the already
            // clamped heartBeat or the ReportInterval just written.
            if (awareStateHeartBeat != null)
            {
                if (awareStateHeartBeat < 0.017) awareStateHeartBeat = 0.017;   /** 1 second 0.017Min in minutes */
                if (awareStateHeartBeat > 720) awareStateHeartBeat = 720;      /** 12 hours 720 max in minutes */
                if (heartBeat != null)
                {
                    if (heartBeat < awareStateHeartBeat)
                    {
                        awareStateHeartBeat = heartBeat;
                    }
                }
                else
                {
                    // With no heartbeat passed, the cap is the sensor's current report interval;
                    // for example, ReportInterval 10 and awareStateHeartBeat 30 leave 10.
                    if (sens.ReportInterval < awareStateHeartBeat)
                    {
                        awareStateHeartBeat = sens.ReportInterval;
                    }
                }
                sens.ActiveStateInterval = awareStateHeartBeat ?? _ApplicationBase.DefaultActiveStateInterval;
                gcDirty = true;
            }
            // Channel 1's overflow count is clamped to the unsigned 32-bit range and stored in
            // MinimumThreshold, which belongs to the first profile config group.
            if (overflowCount_channel1 != null)
            {
                if (overflowCount_channel1 < 0) overflowCount_channel1 = 0;
                if (overflowCount_channel1 > 4294967295) overflowCount_channel1 = 4294967295;
                sens.MinimumThreshold = overflowCount_channel1 ?? 1;
                pcDirty = true;
            }
            if (Accumulate_channel1 != null)
            {
                // Convert.ToInt16 on a bool gives 1 or 0, so the clamps below never change the
                // value.
                int val = Convert.ToInt16(Accumulate_channel1);
                if (val < 0) val = 0;
                if (val > 1) val = 1;
                SetAccumulate_channel1(sens, val);
                pc2Dirty = true;
            }
            if (overflowControl_channel1 != null)
            {
                int val = Convert.ToInt16(overflowControl_channel1);
                if (val < 0) val = 0;
                if (val > 1) val = 1;
                SetOverflowControl_channel1(sens, val);
                pc2Dirty = true;
            }
            if (reportImmediatelyOnOverflow_channel1 != null)
            {
                // The ?? fallback is never taken here because the value was checked for null; the
                // same holds in the other blocks of this method.
                SetReportImmediatelyOnOverflow_channel1(sens, reportImmediatelyOnOverflow_channel1 ?? false);
                pc2Dirty = true;
            }
            if (goAwareOnOverflow_channel1 != null)
            {
                SetGoAwareOnOverflow_channel1(sens, goAwareOnOverflow_channel1 ?? true);
                pc2Dirty = true;
            }
            if (TriggerType_channel1 != null)
            {
                // Trigger type is limited to 0, 1 or 2 before it goes into its 8-bit field.
                if (TriggerType_channel1 < 0) TriggerType_channel1 = 0;
                if (TriggerType_channel1 > 2) TriggerType_channel1 = 2;
                SetTriggerType_channel1(sens, TriggerType_channel1 ?? 0);
                pc2Dirty = true;
            }
            if (FilterFrequency_channel1 != null)
            {
                // Clamped to 0-2000, which fits the 16-bit field that SetFilterFrequency_channel1
                // shifts into the top of Calibration1.
                if (FilterFrequency_channel1 < 0) FilterFrequency_channel1 = 0;
                if (FilterFrequency_channel1 > 2000) FilterFrequency_channel1 = 2000;
                SetFilterFrequency_channel1(sens, FilterFrequency_channel1 ?? 400);
                pc2Dirty = true;
            }
            if (ReArmTime_channel1 != null)
            {
                // The upper bound is ActiveStateInterval times 60; for example, an interval of 10
                // gives 600, so a request of 900 becomes 600. At the 720-minute clamp used above,
                // the bound is 43200, which still fits the 16-bit field.
                double maxReArmTimer = (sens.ActiveStateInterval * 60.0);
                if (ReArmTime_channel1 < 1) ReArmTime_channel1 = 1;
                if (ReArmTime_channel1 > maxReArmTimer) ReArmTime_channel1 = Convert.ToInt32(maxReArmTimer);
                SetReArmTime_channel1(sens, ReArmTime_channel1 ?? 60);
                pc2Dirty = true;
            }
            // Channel 2's overflow count goes to MaximumThreshold, with the same clamping as
            // channel 1.
            if (overflowCount_channel2 != null)
            {
                if (overflowCount_channel2 < 0) overflowCount_channel2 = 0;
                if (overflowCount_channel2 > 4294967295) overflowCount_channel2 = 4294967295;
                sens.MaximumThreshold = overflowCount_channel2 ?? 1;
                pcDirty = true;
            }
            if (Accumulate_channel2 != null)
            {
                int val = Convert.ToInt16(Accumulate_channel2);
                if (val < 0) val = 0;
                if (val > 1) val = 1;
                SetAccumulate_channel2(sens, val);
                pc2Dirty = true;
            }
            if (overflowControl_channel2 != null)
            {
                int val = Convert.ToInt16(overflowControl_channel2);
                if (val < 0) val = 0;
                if (val > 1) val = 1;
                SetOverflowControl_channel2(sens, val);
                pc2Dirty = true;
            }
            if (reportImmediatelyOnOverflow_channel2 != null)
            {
                SetReportImmediatelyOnOverflow_channel2(sens, reportImmediatelyOnOverflow_channel2 ?? false);
                pc2Dirty = true;
            }
            if (goAwareOnOverflow_channel2 != null)
            {
                SetGoAwareOnOverflow_channel2(sens, goAwareOnOverflow_channel2 ?? true);
                pc2Dirty = true;
            }
            if (TriggerType_channel2 != null)
            {
                if (TriggerType_channel2 < 0) TriggerType_channel2 = 0;
                if (TriggerType_channel2 > 2) TriggerType_channel2 = 2;
                SetTriggerType_channel2(sens, TriggerType_channel2 ?? 0);
                pc2Dirty = true;
            }
            if (FilterFrequency_channel2 != null)
            {
                if (FilterFrequency_channel2 < 0) FilterFrequency_channel2 = 0;
                if (FilterFrequency_channel2 > 2000) FilterFrequency_channel2 = 2000;
                SetFilterFrequency_channel2(sens, FilterFrequency_channel2 ?? 400);
                pc2Dirty = true;
            }
            // Uses the same ActiveStateInterval-based bound as channel 1, read after any heartbeat
            // changes made earlier in this call.
            if (ReArmTime_channel2 != null)
            {
                double maxReArmTimer = (sens.ActiveStateInterval * 60.0);
                if (ReArmTime_channel2 < 1) ReArmTime_channel2 = 1;
                if (ReArmTime_channel2 > maxReArmTimer) ReArmTime_channel2 = Convert.ToInt32(maxReArmTimer);
                SetReArmTime_channel2(sens, ReArmTime_channel2 ?? 60);
                pc2Dirty = true;
            }
            // Limited to 0-10 and stored in Recovery, which marks the second general config group
            // rather than the first.
            if (failedTransmissionsBeforeLinkMode != null)
            {
                if (failedTransmissionsBeforeLinkMode < 0) failedTransmissionsBeforeLinkMode = 0;
                if (failedTransmissionsBeforeLinkMode > 10) failedTransmissionsBeforeLinkMode = 10;
                sens.Recovery = failedTransmissionsBeforeLinkMode ?? _ApplicationBase.DefaultRecovery;
                gc2Dirty = true;
            }
            // The flags are OR-ed, so a group that was dirty before stays dirty.
            sens.GeneralConfigDirty |= gcDirty;
            sens.GeneralConfig2Dirty |= gc2Dirty;
            sens.ProfileConfigDirty |= pcDirty;
            sens.ProfileConfig2Dirty |= pc2Dirty;

        }


        /// <summary>
        /// Clears bits 0-7 and ORs in the low byte of value, leaving bits 8-31 intact; for example,
        /// 0x12345678 with value 1 becomes 0x12345601.
        /// </summary>
        public static void SetAccumulate_channel1(BaseApplication.ISensor sensor, int value)
        {
            long cal1 = Convert.ToUInt32(sensor.Calibration1) & 0xFFFFFF00;
            sensor.Calibration1 = (uint)(cal1 | (value & 0xFF));
        }

        /// <summary>
        /// Returns bits 0-7 of Calibration1.
        /// </summary>
        public static int GetAccumulate_channel1(BaseApplication.ISensor sensor)
        { 
            return Convert.ToByte(Convert.ToUInt32(sensor.Calibration1) & 0x000000FF);
        }
        /// <summary>
        /// Clears bits 8-15 and places value's low byte there, so a value of 2 sets the field to
        /// 0x0200.
        /// </summary>
        public static void SetTriggerType_channel1(BaseApplication.ISensor sensor, int value)
        {
            long cal1 = Convert.ToUInt32(sensor.Calibration1) & 0xFFFF00FF;
            sensor.Calibration1 = (uint)(cal1 | ((value & 0xFF) << 8));
        }

        /// <summary>
        /// Masks bits 8-15 and shifts them down to give the trigger type.
        /// </summary>
        public static int GetTriggerType_channel1(BaseApplication.ISensor sensor)
        {
            return Convert.ToUInt16((Convert.ToUInt32(sensor.Calibration1) & 0x0000FF00) >> 8);
        }
        /// <summary>
        /// Keeps the low 16 bits and ORs value shifted into the upper 16 bits. value is not masked,
        /// so callers must keep it within 16 bits; for example, 2000 becomes 0x07D00000 in the
        /// upper half.
        /// </summary>
        public static void SetFilterFrequency_channel1(BaseApplication.ISensor sensor, int value)
        {
            long cal1 = Convert.ToUInt32(sensor.Calibration1 & 0x0000FFFF);
            sensor.Calibration1 = (uint)(cal1 | (value << 16));
        }

        public static int GetFilterFrequency_channel1(BaseApplication.ISensor sensor)
        {
            // The shift alone isolates the upper 16 bits, so no mask is needed.
            return (int)(Convert.ToUInt32(sensor.Calibration1) >> 16);
        }

        /// <summary>
        /// Replaces the low 16 bits of Calibration2 and keeps the upper half. value is ORed in
        /// unmasked, so it must already fit in 16 bits.
        /// </summary>
        public static void SetReArmTime_channel1(BaseApplication.ISensor sensor, int value)
        {

            long cal2 = (uint)sensor.Calibration2 & 0xFFFF0000;
            sensor.Calibration2 = (uint)(cal2 | value);
        }

        /// <summary>
        /// Returns bits 0-15 of Calibration2.
        /// </summary>
        public static int GetReArmTime_channel1(BaseApplication.ISensor sensor)
        {
            return (int)(sensor.Calibration2 & 0x0000FFFF);
        }

        /// <summary>
        /// Clears bits 16-23 and writes value's low byte into them, leaving the re-arm time and
        /// flag bits unchanged.
        /// </summary>
        public static void SetOverflowControl_channel1(BaseApplication.ISensor sensor, int value)
        {

            long cal2 = Convert.ToUInt32(sensor.Calibration2) & 0xFF00FFFF;
            sensor.Calibration2 = (uint)(cal2 | ((value & 0xFF) << 16));
        }

        public static int GetOverflowControl_channel1(BaseApplication.ISensor sensor)
        {
            return Convert.ToUInt16((Convert.ToUInt32(sensor.Calibration2) & 0x00FF0000) >> 16);
        }
        /// <summary>
        /// Only bit 24 is written; the re-arm time, overflow control and bit 25 are unchanged.
        /// </summary>
        public static void SetReportImmediatelyOnOverflow_channel1(BaseApplication.ISensor sensor, bool value)
        {
            sensor.Calibration2 = Convert.ToUInt32(sensor.Calibration2).SetBit(value, 24);
        }
        /// <summary>
        /// Reads bit 24 of Calibration2 and converts it to an int.
        /// </summary>
        public static int GetReportImmediatelyOnOverflow_channel1(BaseApplication.ISensor sensor)
        {
            return Convert.ToInt32(Convert.ToUInt32(sensor.Calibration2).GetBit(24));
        }
        /// <summary>
        /// Only bit 25 is written, the go-aware flag that sits next to the report-immediately flag.
        /// </summary>
        public static void SetGoAwareOnOverflow_channel1(BaseApplication.ISensor sensor, bool value)
        {
            sensor.Calibration2 = Convert.ToUInt32(sensor.Calibration2).SetBit(value, 25);
        }
        public static int GetGoAwareOnOverflow_channel1(BaseApplication.ISensor sensor)
        {
            return Convert.ToInt32(Convert.ToUInt32(sensor.Calibration2).GetBit(25));
        }
        /// <summary>
        /// Channel 2 version of SetAccumulate_channel1, writing the low byte of Calibration3.
        /// </summary>
        public static void SetAccumulate_channel2(BaseApplication.ISensor sensor, int value)
        {
            long cal3 = Convert.ToUInt32(sensor.Calibration3) & 0xFFFFFF00;
            sensor.Calibration3 = (uint)(cal3 | (value & 0xFF));
        }

        public static int GetAccumulate_channel2(BaseApplication.ISensor sensor)
        {
            // The mask is applied before the conversion, which gives the same low byte as the
            // channel 1 getter.
            return Convert.ToUInt16(Convert.ToUInt32(sensor.Calibration3 & 0x000000FF));
        }
        /// <summary>
        /// Clears bits 8-15 of Calibration3 and writes the trigger type there.
        /// </summary>
        public static void SetTriggerType_channel2(BaseApplication.ISensor sensor, int value)
        {
            long cal3 = Convert.ToUInt32(sensor.Calibration3) & 0xFFFF00FF;
            sensor.Calibration3 = (uint)(cal3 | ((value & 0xFF) << 8));
        }

        public static int GetTriggerType_channel2(BaseApplication.ISensor sensor)
        {
            return Convert.ToUInt16((Convert.ToUInt32(sensor.Calibration3) & 0x0000FF00) >> 8);
        }
        /// <summary>
        /// Keeps the low 16 bits of Calibration3 and puts the unmasked value in the upper half, as
        /// the channel 1 version does.
        /// </summary>
        public static void SetFilterFrequency_channel2(BaseApplication.ISensor sensor, int value)
        {
            long cal3 = Convert.ToUInt32(sensor.Calibration3 & 0x0000FFFF);
            sensor.Calibration3 = (uint)(cal3 | (value << 16));
        }

        public static int GetFilterFrequency_channel2(BaseApplication.ISensor sensor)
        {
            return (int)(Convert.ToUInt32(sensor.Calibration3) >> 16);
        }

        /// <summary>
        /// Writes the re-arm time into the low 16 bits of Calibration4. value is unmasked, so it
        /// must fit in 16 bits.
        /// </summary>
        public static void SetReArmTime_channel2(BaseApplication.ISensor sensor, int value)
        {

            long cal4 = (uint)sensor.Calibration4 & 0xFFFF0000;
            sensor.Calibration4 = (uint)(cal4 | value);
        }

        /// <summary>
        /// Returns bits 0-15 of Calibration4.
        /// </summary>
        public static int GetReArmTime_channel2(BaseApplication.ISensor sensor)
        {
            return (int)(sensor.Calibration4 & 0x0000FFFF);
        }

        /// <summary>
        /// Writes overflow control into bits 16-23 of Calibration4, leaving the rest of the word
        /// unchanged.
        /// </summary>
        public static void SetOverflowControl_channel2(BaseApplication.ISensor sensor, int value)
        {

            long cal4 = Convert.ToUInt32(sensor.Calibration4) & 0xFF00FFFF;
            sensor.Calibration4 = (uint)(cal4 | ((value & 0xFF) << 16));
        }

        public static int GetOverflowControl_channel2(BaseApplication.ISensor sensor)
        {
            return Convert.ToUInt16((Convert.ToUInt32(sensor.Calibration4) & 0x00FF0000) >> 16);
        }
        /// <summary>
        /// Sets or clears bit 24 of Calibration4 only.
        /// </summary>
        public static void SetReportImmediatelyOnOverflow_channel2(BaseApplication.ISensor sensor, bool value)
        {
            sensor.Calibration4 = Convert.ToUInt32(sensor.Calibration4).SetBit(value, 24);
        }
        /// <summary>
        /// Reads bit 24 of Calibration4 as an int.
        /// </summary>
        public static int GetReportImmediatelyOnOverflow_channel2(BaseApplication.ISensor sensor)
        {
            return Convert.ToInt32(Convert.ToUInt32(sensor.Calibration4).GetBit(24));
        }
        /// <summary>
        /// Sets or clears bit 25 of Calibration4 only.
        /// </summary>
        public static void SetGoAwareOnOverflow_channel2(BaseApplication.ISensor sensor, bool value)
        {
            sensor.Calibration4 = Convert.ToUInt32(sensor.Calibration4).SetBit(value, 25);
        }
        /// <summary>
        /// Reads bit 25 of Calibration4 as an int.
        /// </summary>
        public static int GetGoAwareOnOverflow_channel2(BaseApplication.ISensor sensor)
        {
            return Convert.ToInt32(Convert.ToUInt32(sensor.Calibration4).GetBit(25));
        }
        #endregion

    }//End Class TwoInputPulseCounterBase
}
