/*
 * Translates between the byte frames of a liquid-nitrogen level application and sensor settings.
 * Create decodes a reading frame, and CalibrateFrame builds a calibration command. SensorEdit
 * clamps edited values, encodes them into sensor fields and sets dirty flags to mark which config
 * groups need sending. The Get methods decode stored thresholds and hysteresis back into whole
 * percentages. GetDefaults supplies the threshold range that SensorEdit clamps against.
 */
namespace Belvador
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    public class LN2LevelBase : _ApplicationBase
    {
        public static long BelvadorApplicationID { get { return 152; } }
        public static eApplicationProfileType ProfileType { get { return eApplicationProfileType.Interval; } }

        //Properties
        public double Level { get; set; }
        public double Capacitance { get; set; }

        /// <summary>
        /// A new list is built on every read, so changes to the list do not reach Level or
        /// Capacitance.
        /// </summary>
        public override List<Datum> Data { get { return new List<Datum> { new Datum("Level", Level), new Datum("Capacitance", Capacitance) }; } }

        /// <summary>
        /// rawData needs at least 6 bytes and is read in machine byte order. Bytes 0-1 hold a
        /// signed 16-bit level and bytes 2-5 hold an unsigned 32-bit capacitance. For example, a
        /// level word of 853 becomes 85.3.
        /// </summary>
        public static LN2LevelBase Create(int state, byte[] rawData)
        {
            LN2LevelBase result = new LN2LevelBase();
            //Levels are sent in as 1/10th percentages
            result.Level = Convert.ToDouble(BitConverter.ToInt16(rawData, 0)) / 10;
            result.Capacitance = Convert.ToDouble(BitConverter.ToUInt32(rawData, 2));
            return result;
        }

        public static byte[] CalibrateFrame(long sensorID, double percent, int capacitance)
        {
            // The frame is 14 bytes. Byte 0 is the command, bytes 1-4 hold the low four bytes of
            // the sensor ID, byte 5 is the fixed value 0x04, bytes 6-9 hold the capacitance and
            // bytes 10-13 hold the percent.
            int cmdSize = 1 + 4 + 1 + 4 + 4; //Type + ID + MID + Cap +Pct
            byte[] cmd = new byte[cmdSize];

            cmd[0] = MSAPI.CMD_APPCMD_REQUEST;
            Array.Copy(BitConverter.GetBytes(sensorID), 0, cmd, 1, 4);
            cmd[5] = 0x04;
            Array.Copy(BitConverter.GetBytes((uint)capacitance), 0, cmd, 6, 4);
            // Percent is sent in hundredths, rounded to the nearest whole number, so 95.5 is sent
            // as 9550. A negative percent makes Convert.ToUInt32 throw OverflowException.
            Array.Copy(BitConverter.GetBytes(Convert.ToUInt32(percent * 100)), 0, cmd, 10, 4);
            return cmd;
        }

        public static void SetEmptyCalibration(BaseApplication.Sensor sensor, double calVal)
        {
            // The value is clamped to 10..6,000,000 and then truncated to a long. Setting
            // ProfileConfig2Dirty queues the new value for sending.
            if (calVal < 10) calVal = 10;
            if (calVal > 6000000) calVal = 6000000;
            sensor.Calibration1 = (long)calVal;
            sensor.ProfileConfig2Dirty = true;
        }

        public static double GetEmptyCalibration(BaseApplication.Sensor sensor)
        {
            return sensor.Calibration1;
        }

        public static Dictionary<string, object> GetDefaults(Version version, string platform)
        {
            // Base defaults are copied in first and then overridden here. Thresholds are in
            // hundredths of a percent, so 10000 means 100%.
            Dictionary<string, object> defaults = _ApplicationBase.GetDefaults(version, platform);

            defaults["DefaultMinimumThreshold"] = 0L;
            defaults["DefaultMaximumThreshold"] = 10000L;
            defaults["DefaultHysteresis"] = 0L;

            defaults["DefaultCalibration1"] = 0L; //ADC Read for Empty Well Capacitance
            defaults["DefaultCalibration2"] = 950L; //ADC Read for Full Well Capacitance (95%)
            defaults["DefaultCalibration3"] = 10L; //Measurement Delay ADC Countdown
            defaults["DefaultCalibration4"] = 0L;

            return defaults;
        }

        public static bool UseInternalCalibration(Version firmwareVersion, string platform)
        {
            if (firmwareVersion != null && firmwareVersion > new Version("14.26.17.6")) return true;

            if (platform.ToUpper() == "GEN2POE" || platform.ToUpper() == "GEN2LTE") return true;

            return false;
        }

        public static void UpdateSensorHeartBeat(BaseApplication.Sensor sens, double heartbeat, bool sendSensorUpdate)
        {
            //You cannot have a ReportInterval less than the ActiveStateInterval
            sens.ReportInterval = heartbeat;
            if (sens.ReportInterval < sens.ActiveStateInterval) sens.ActiveStateInterval = sens.ReportInterval;

            // This is a plain assignment, not an OR, so passing false clears any pending
            // general-config flag.
            sens.GeneralConfigDirty = sendSensorUpdate;
        }

        //SensorEditLN2
        public static void SensorEdit(BaseApplication.ISensor sens, double? heartBeat, double? awareStateHeartBeat, int? assessmentsPerHeartBeat, double? minimumThreshold, double? maximumThreshold, double? Hysteresis, int? zeroCapacitance, int? hundredCapacitance, int? measurementDelay)
        {
            // FirmwareVersion must parse as a Version, or the constructor throws before any field
            // is changed.
            Dictionary<string, object> defaults = GetDefaults(new Version(sens.FirmwareVersion), sens.GenerationType);
            bool GeneralConfigEdited = false;
            bool GeneralConfig2Edited = false;
            bool ProfileConfigEdited = false;
            bool ProfileConfig2Edited = false;

            #region Calc_LN2Level
            // The heartbeat is clamped to .017..720. The aware interval is then kept at or below
            // it, whether it is the incoming value or the one stored on the sensor. For example,
            // heartBeat 5 and awareStateHeartBeat 10 give an aware interval of 5.
            if (heartBeat != null)
            {
                if (heartBeat < .017) heartBeat = .017;
                if (heartBeat > 720) heartBeat = 720;

                if (awareStateHeartBeat != null) { if (heartBeat < awareStateHeartBeat) awareStateHeartBeat = heartBeat; } //HeartBeat can never be less than Aware
                else if (heartBeat < sens.ActiveStateInterval) sens.ActiveStateInterval = heartBeat ?? DefaultReportInterval; //HeartBeat can never be less than Aware

                sens.ReportInterval = heartBeat ?? DefaultReportInterval;

                GeneralConfigEdited = true;
            }
            // This block runs after the heartbeat block, so a new heartbeat has already been
            // stored. When awareStateHeartBeat is clamped to 720, it is capped again by the
            // heartbeat.
            if (awareStateHeartBeat != null)
            {
                if (awareStateHeartBeat < .017) awareStateHeartBeat = .017;
                if (awareStateHeartBeat > 720) awareStateHeartBeat = 720;

                if (heartBeat != null) { if (heartBeat < awareStateHeartBeat) awareStateHeartBeat = heartBeat; } //HeartBeat can never be less than Aware
                else if (sens.ReportInterval < awareStateHeartBeat) awareStateHeartBeat = sens.ReportInterval; //Sensor.HeartBeat can never be less than Aware

                sens.ActiveStateInterval = awareStateHeartBeat ?? DefaultActiveStateInterval;

                GeneralConfigEdited = true;
            }
            if (assessmentsPerHeartBeat != null)
            {
                // The measurement count is clamped to 1..250.
                if (assessmentsPerHeartBeat < 1) assessmentsPerHeartBeat = 1;
                if (assessmentsPerHeartBeat > 250) assessmentsPerHeartBeat = 250;

                sens.MeasurementsPerTransmission = assessmentsPerHeartBeat ?? Convert.ToInt32(defaults["DefaultMeasurementsPerTransmission"]);

                ProfileConfigEdited = true;
            }
            if (minimumThreshold != null)
            {
                // The level in hundredths of a percent is clamped to the default range, then
                // packed into the upper 16 bits.
                long value = Convert.ToInt32(minimumThreshold * 100);
                if (value < Convert.ToInt64(defaults["DefaultMinimumThreshold"])) value = Convert.ToInt64(defaults["DefaultMinimumThreshold"]);
                if (value > Convert.ToInt64(defaults["DefaultMaximumThreshold"])) value = Convert.ToInt64(defaults["DefaultMaximumThreshold"]);
                // The constant added here is below 65536. It sits only in the low 16 bits, so
                // GetMinimumThreshold's shift drops it. For example, 12.5 becomes 1250, then 1250
                // << 16 = 81,920,000 plus the constant.
                value = (value << 16) + 60536;

                sens.MinimumThreshold = value;

                ProfileConfigEdited = true;
            }
            if (maximumThreshold != null)
            {
                // Encoding matches the minimum threshold, with a different low-bit constant.
                long value = Convert.ToInt32(maximumThreshold * 100);
                if (value < Convert.ToInt64(defaults["DefaultMinimumThreshold"])) value = Convert.ToInt64(defaults["DefaultMinimumThreshold"]);
                if (value > Convert.ToInt64(defaults["DefaultMaximumThreshold"])) value = Convert.ToInt64(defaults["DefaultMaximumThreshold"]);
                value = (value << 16) + 15000;

                sens.MaximumThreshold = value;
                // The packed values are compared, and their upper bits carry the percentage. This
                // keeps the maximum from falling below the minimum, counting a minimum set earlier
                // in this same call.
                if (sens.MaximumThreshold < sens.MinimumThreshold) sens.MaximumThreshold = sens.MinimumThreshold;

                ProfileConfigEdited = true;
            }
            if (Hysteresis != null)
            {                
                if(Hysteresis < 0) Hysteresis = 0;
                if (Hysteresis > 5) Hysteresis = 5;

                // Hysteresis is clamped to 0..5 percent and stored in hundredths in the upper 16
                // bits. For example, 2.5 becomes 250 << 16 = 16,384,000.
                sens.Hysteresis = Convert.ToInt32(Hysteresis * 100) << 16;
                ProfileConfigEdited = true;
            }
            // The three calibration edits below all flag profile config 2.
            if (zeroCapacitance != null)
            {
                long value = (long)zeroCapacitance;
                if (zeroCapacitance < -50) zeroCapacitance = -50;
                if (zeroCapacitance > 50) zeroCapacitance = 50;
                sens.Calibration1 = value;
                ProfileConfig2Edited = true;
            }
            if (hundredCapacitance != null)
            {
                long value = (long)hundredCapacitance;
                if (hundredCapacitance < -50) hundredCapacitance = -50;
                if (hundredCapacitance > 50) hundredCapacitance = 50;
                sens.Calibration2 = value;
                ProfileConfig2Edited = true;
            }
            // The delay is clamped to -50..50 before it is stored in Calibration3.
            if (measurementDelay != null)
            {
                if (measurementDelay < -50) measurementDelay = -50;
                if (measurementDelay > 50) measurementDelay = 50;
                long value = (long)measurementDelay;
                sens.Calibration3 = value;
                ProfileConfig2Edited = true;
            }


            // These flags are ORed, so a change still pending from an earlier edit stays marked.
            sens.GeneralConfigDirty |= GeneralConfigEdited;
            sens.GeneralConfig2Dirty |= GeneralConfig2Edited;
            sens.ProfileConfigDirty |= ProfileConfigEdited;
            sens.ProfileConfig2Dirty |= ProfileConfig2Edited;
            #endregion Calc_LN2Level
        }

        public static long GetMinimumThreshold(BaseApplication.Sensor sensor)
        {
            // The value sits in the upper 16 bits. Integer division truncates toward zero, for
            // example 1999 / 100 = 19.
            return (sensor.MinimumThreshold >> 16) / 100;
        }
        public static long GetMaximumThreshold(BaseApplication.Sensor sensor)
        {
            // This decodes like GetMinimumThreshold. 10000 << 16 decodes to 100.
            return (sensor.MaximumThreshold >> 16) / 100;
        }
        public static long GetHysteresis(BaseApplication.Sensor sensor)
        {
            // The fraction is lost on the way back, so a stored 2.5 returns 2.
            return (sensor.Hysteresis >> 16) / 100;
        }

    }
}
