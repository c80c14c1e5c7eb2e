using System;
using System.Collections.Generic;

namespace Belvador
{
    /// <summary>
    /// Device profile for a radar people counter: decodes occupancy, in and out counts from a
    /// reading and packs its settings into the hysteresis and calibration configuration fields.
    /// </summary>
    public class RadarPeopleCounterBase : _ApplicationBase
    {
        #region Members
        public static new long BelvadorApplicationID { get { return 157; } }
        public static new eApplicationProfileType ProfileType { get { return eApplicationProfileType.Interval; } }

        public long OccupancyCount { get; set; }
        public long InCount { get; set; }
        public long OutCount { get; set; }

        public override List<Datum> Data
        {
            get
            {
                List<Datum> items = new List<Datum>();
                items.Add(new Datum("Occupancy Count", OccupancyCount));
                items.Add(new Datum("In Count", InCount));
                items.Add(new Datum("Out Count", OutCount));
                return items;
            }
        }
        #endregion


        /// <summary>
        /// The state argument is not used here; the whole result comes from rawData.
        /// </summary>
        public static RadarPeopleCounterBase Create(int state, byte[] rawData)
        {

            RadarPeopleCounterBase data = new RadarPeopleCounterBase();

            // Reading layout is three little-endian 32-bit values at offsets 0, 4 and 8, so
            // rawData needs at least 12 bytes or BitConverter throws. Occupancy is read signed and
            // can come out negative; the in and out counts are unsigned and range up to
            // 4294967295.
            data.OccupancyCount = BitConverter.ToInt32(rawData, 0);
            data.InCount = BitConverter.ToUInt32(rawData, 4);
            data.OutCount = BitConverter.ToUInt32(rawData, 8);

            return data;
        }

        /// <summary>
        /// Builds a six-byte frame: command byte, the low four bytes of the sensor ID in
        /// little-endian order, then the byte 0x03. IDs above 32 bits lose their upper bytes.
        /// </summary>
        public static byte[] CalibrateFrame(long sensorID)
        {
            byte[] data = new byte[6];

            data[0] = MSAPI.CMD_APPCMD_REQUEST;
            Array.Copy(BitConverter.GetBytes(sensorID), 0, data, 1, 4);
            data[5] = 0x03;

            return data;
        }

        /// <summary>
        /// Gets the pre-configured default values sent to the sensor during a reset.
        /// </summary>
        /// <param name="version">The firmware version for the sensor. This can be useful for newer sensors to see what was out of version range for the old ones.</param>
        /// <param name="platform">The platform for the sensor. This can be useful for newer sensors to see what was out of platform range for the old ones.</param>
        /// <returns>An object containing the default values. The dictionary contains the keys/values pairs with the keys specified according to the ISensor interface properties. Available keys are (and their interface counterparts values are): "DefaultReportInterval" (ReportInterval), "DefaultActiveStateInterval (ActiveStateInterval)", "DefaultTransmitIntervalLink" (TransmitIntervalLink), "DefaultRecovery" (Recovery), Hysteresis (01), Recovery}, Hysteresis 02, Hysteresis 03, Hysteresis 04, "DefaultMinimumThreshold" (MinumumThreshold), "DefaultMaximumThreshold" (MaximumThreshold), "DefaultCalibration1" (Calibration1), "DefaultCalibration2" (Calibration2), "DefaultCalibration3" (Calibration3), and "DefaultCalibration4" (Calibration4).</returns>
        public static new Dictionary<string, object> GetDefaults(Version version, string platform)
        {
            Dictionary<string, object> defaults = _ApplicationBase.GetDefaults(version, platform);
            // Hysteresis and Calibration1/2 each hold four independent one-byte settings; these
            // defaults set all four bytes in one value, and the setters below change one byte at a
            // time.
            defaults["DefaultHysteresis"] = 0x1E000078;
            // SensorEdit clamps both thresholds to the range between these two defaults, after
            // scaling user input by 100.
            defaults["DefaultMinimumThreshold"] = 0x91;
            defaults["DefaultMaximumThreshold"] = 0xC1;
            defaults["DefaultCalibration1"] = 0x50CE03CE;
            defaults["DefaultCalibration2"] = 0x03325032;
            // Matches the upper clamp that SensorEdit applies to the inactivity reset time.
            defaults["DefaultCalibration3"] = 1440;
            defaults["DefaultCalibration4"] = 0xFFFFFFFFu;
            return defaults;
        }

        /// <param name="sens">the sensor being updated</param>
        /// <param name="heartBeat">heartbeat for the device in minutes to send data</param>
        /// <param name="awareStateHeartBeat">Heartbeat in minutes when in aware state.</param>
        /// <param name="minimumThreshold">minimum value for radar sweep length</param>
        /// <param name="maximumThreshold">maximum value for radar sweep length</param>
        /// <param name="reportRearmTime">This value is the time in seconds that the sensor stays in report mode.</param>
        /// <param name="radarOrientation">This value is the orientation of the radar pattern. Valid values are 0 and 1.</param>
        /// <param name="orientationPolarity">This value is if the radar should invert the radar data checking. Valid values are 0 and 1.</param>
        /// <param name="distanceToDoor">This value is the distance from the center of the radar device to the door in inches.</param>
        /// <param name="inactivityResetTime">This value is the time in minutes that if there is no activity the count will be reset.</param>
        /// <param name="cornerpt0X">Corner point 0 X value of country in inches.</param>
        /// <param name="cornerpt0Y">Corner point 0 Y value of country in inches.</param>
        /// <param name="cornerpt1X">Corner point 1 X value of country in inches.</param>
        /// <param name="cornerpt1Y">Corner point 1 Y value of country in inches.</param>
        /// <param name="cornerpt2X">Corner point 2 X value of country in inches.</param>
        /// <param name="cornerpt2Y">Corner point 2 Y value of country in inches.</param>
        /// <param name="cornerpt3X">Corner point 3 X value of country in inches.</param>
        /// <param name="cornerpt3Y">Corner point 3 Y value of country in inches.</param>
        public static void SensorEdit(BaseApplication.ISensor sens, double? heartBeat, double? awareStateHeartBeat, double? minimumThreshold, double? maximumThreshold, double? reportRearmTime, double? radarOrientation, double? orientationPolarity, double? distanceToDoor, double? inactivityResetTime, double? cornerpt0X, double? cornerpt0Y, double? cornerpt1X, double? cornerpt1Y, double? cornerpt2X, double? cornerpt2Y, double? cornerpt3X, double? cornerpt3Y)
        {
            // Only the threshold limits are read from these defaults. sens.FirmwareVersion must be
            // a parsable version string, or the Version constructor throws.
            Dictionary<string, object> defaults = GetDefaults(new Version(sens.FirmwareVersion), sens.GenerationType);
            bool generalConfigDirty = false;
            // Nothing in this method sets this flag, so the general config 2 dirty flag is never
            // raised here.
            bool generalConfig2Dirty = false;//always false
            bool profileConfigDirty = false;
            bool profileConfig2Dirty = false;


            // Heartbeats are clamped to between 0.017 and 720 minutes. 0.017 minutes is roughly
            // one second.
            if (heartBeat != null)
            {
                if ((double)heartBeat < 0.017)
                    heartBeat = 0.017;

                if ((double)heartBeat > 720.0)
                    heartBeat = 720.0;

                // The aware-state heartbeat may not exceed the heartbeat. When no new aware value
                // is given, the stored value is lowered to the new heartbeat only if it would now
                // exceed it.
                if (awareStateHeartBeat != null)
                {
                    if (heartBeat < awareStateHeartBeat) awareStateHeartBeat = heartBeat;
                }
                else if (heartBeat < sens.ActiveStateInterval)
                {
                    // heartBeat is already non-null in this branch, so the DefaultReportInterval
                    // fallback never applies.
                    sens.ActiveStateInterval = (double)(heartBeat == null ? DefaultReportInterval : heartBeat);//Update Sensor from old value to new (if arm or heartbeat is null then defaults are used).
                }

                sens.ReportInterval = (double)(heartBeat == null ? DefaultReportInterval : heartBeat);//Update Sensor from old value to new (if arm or heartbeat is null then defaults are used).
                generalConfigDirty = true;
            }

            if (awareStateHeartBeat != null)
            {
                if ((double)awareStateHeartBeat < 0.017)
                    awareStateHeartBeat = 0.017;

                if ((double)awareStateHeartBeat > 720.0)
                    awareStateHeartBeat = 720.0;

                // Clamping runs again after the 0.017 to 720 range so the aware interval never
                // ends above the report interval. Example: heartBeat 10 and aware 30 gives aware
                // 10.
                if (heartBeat != null)
                {
                    if (awareStateHeartBeat > heartBeat) awareStateHeartBeat = heartBeat;
                }
                else if (awareStateHeartBeat > sens.ReportInterval)
                {
                    awareStateHeartBeat = sens.ReportInterval;
                }

                sens.ActiveStateInterval = (double)(awareStateHeartBeat == null ? DefaultActiveStateInterval : awareStateHeartBeat);//Update Sensor from old value to new (if arm or heartbeat is null then defaults are used).
                generalConfigDirty = true;
            }

            if (minimumThreshold != null)
            {
                // Input is scaled by 100 and rounded to the nearest even number at halves.
                // Convert.ToInt64 throws if the scaled value is outside the Int64 range.
                long threshold = Convert.ToInt64((minimumThreshold * 100));
                if (threshold < Convert.ToInt64(defaults["DefaultMinimumThreshold"]))
                    threshold = Convert.ToInt64(defaults["DefaultMinimumThreshold"]);
                if (threshold > Convert.ToInt64(defaults["DefaultMaximumThreshold"]))
                    threshold = Convert.ToInt64(defaults["DefaultMaximumThreshold"]);

                sens.MinimumThreshold = threshold;

                profileConfigDirty = true;
            }

            if (maximumThreshold != null)
            {
                long threshold = Convert.ToInt64((maximumThreshold * 100));
                if (threshold < Convert.ToInt64(defaults["DefaultMinimumThreshold"]))
                    threshold = Convert.ToInt64(defaults["DefaultMinimumThreshold"]);
                if (threshold > Convert.ToInt64(defaults["DefaultMaximumThreshold"]))
                    threshold = Convert.ToInt64(defaults["DefaultMaximumThreshold"]);

                sens.MaximumThreshold = threshold;

                // If the maximum is now below the stored minimum, it is set to the minimum plus
                // 100. This can take it past the default maximum clamp.
                if (sens.MaximumThreshold < sens.MinimumThreshold)
                    sens.MaximumThreshold = sens.MinimumThreshold + 100;

                profileConfigDirty = true;
            }

            if (reportRearmTime != null)
            {
                // Convert.ToByte rounds the double and throws OverflowException outside 0 to 255,
                // so each of these one-byte settings is limited to that range.
                RadarPeopleCounterBase.SetHystFirstByte(sens, Convert.ToByte(reportRearmTime));
                profileConfigDirty = true;
            }

            if (radarOrientation != null)
            {
                RadarPeopleCounterBase.SetHystSecondByte(sens, Convert.ToByte(radarOrientation));
                profileConfigDirty = true;
            }

            if (orientationPolarity != null)
            {
                RadarPeopleCounterBase.SetHystThirdByte(sens, Convert.ToByte(orientationPolarity));
                profileConfigDirty = true;
            }

            if (distanceToDoor != null)
            {
                RadarPeopleCounterBase.SetHystFourthByte(sens, Convert.ToByte(distanceToDoor));
                profileConfigDirty = true;
            }

            // The four corner points share Calibration1 and Calibration2 one byte each, X then Y.
            // Point 0 fills the low two bytes of Calibration1, point 1 the high two, and points 2
            // and 3 do the same in Calibration2. The casts throw InvalidCastException if sens is
            // not a BaseApplication.Sensor.
            if (cornerpt0X != null)
            {
                RadarPeopleCounterBase.SetCalibration1FirstByte((BaseApplication.Sensor)sens, Convert.ToByte(cornerpt0X));
                profileConfigDirty = true;
            }

            if (cornerpt0Y != null)
            {
                RadarPeopleCounterBase.SetCalibration1SecondByte((BaseApplication.Sensor)sens, Convert.ToByte(cornerpt0Y));
                profileConfigDirty = true;
            }

            if (cornerpt1X != null)
            {
                RadarPeopleCounterBase.SetCalibration1ThirdByte((BaseApplication.Sensor)sens, Convert.ToByte(cornerpt1X));
                profileConfigDirty = true;
            }

            if (cornerpt1Y != null)
            {
                RadarPeopleCounterBase.SetCalibration1FourthByte((BaseApplication.Sensor)sens, Convert.ToByte(cornerpt1Y));
                profileConfigDirty = true;
            }

            if (cornerpt2X != null)
            {
                RadarPeopleCounterBase.SetCalibration2FirstByte((BaseApplication.Sensor)sens, Convert.ToByte(cornerpt2X));
                profileConfigDirty = true;
            }

            if (cornerpt2Y != null)
            {
                RadarPeopleCounterBase.SetCalibration2SecondByte((BaseApplication.Sensor)sens, Convert.ToByte(cornerpt2Y));
                profileConfigDirty = true;
            }

            if (cornerpt3X != null)
            {
                RadarPeopleCounterBase.SetCalibration2ThirdByte((BaseApplication.Sensor)sens, Convert.ToByte(cornerpt3X));
                profileConfigDirty = true;
            }

            if (cornerpt3Y != null)
            {
                RadarPeopleCounterBase.SetCalibration2FourthByte((BaseApplication.Sensor)sens, Convert.ToByte(cornerpt3Y));
                profileConfigDirty = true;
            }

            if (inactivityResetTime != null)
            {
                // The reset time is clamped to 10 to 1440 minutes and stored whole in
                // Calibration3. Calibration3 is part of profile config 2, not the first profile
                // config.
                if (inactivityResetTime < 10)
                    inactivityResetTime = 10;
                else if (inactivityResetTime > 1440)
                    inactivityResetTime = 1440;

                sens.Calibration3 = Convert.ToInt32(inactivityResetTime);
                profileConfig2Dirty = true;
            }

            // Every flag is ORed, so pending flags from earlier edits stay set.
            sens.GeneralConfigDirty |= generalConfigDirty; //send General Configs to sensor
            sens.GeneralConfig2Dirty |= generalConfig2Dirty; //send General Configs to sensor
            sens.ProfileConfigDirty |= profileConfigDirty; //Send Profile Configs to sensor.

            sens.ProfileConfig2Dirty |= profileConfig2Dirty; //Send Profile Configs to sensor.

        }

        /// <summary>
        /// Unlike SensorEdit, the heartbeat is stored without clamping. The aware interval is only
        /// lowered to match, never raised.
        /// </summary>
        public static void UpdateSensorHeartBeat(BaseApplication.Sensor sens, double heartBeat, bool sendSensorUpdate)
        {
            sens.ReportInterval = heartBeat;
            if (sens.ReportInterval < sens.ActiveStateInterval)
                sens.ActiveStateInterval = sens.ReportInterval;
            sens.GeneralConfigDirty = sendSensorUpdate; //send General Configs to sensor

        }

        /// <summary>
        /// Each byte setter masks out one byte of the 32-bit field and ORs the new value into it,
        /// leaving the other three bytes unchanged. Example: 0x1E000078 with byte 4 set to 0x10
        /// becomes 0x10000078.
        /// </summary>
        public static void SetHystFourthByte(BaseApplication.ISensor sensor, byte value)
        {
            uint returnHysteresis = (uint)((Convert.ToUInt32(sensor.Hysteresis)) & 0x00FFFFFF);
            sensor.Hysteresis = (uint)(returnHysteresis | ((value & 0xFF) << 24));
        }

        public static byte GetHystFourthByte(BaseApplication.ISensor sensor)
        {
            // The getters mask one byte and shift it down to bits 0 to 7, so the result always
            // fits in a byte.
            return Convert.ToByte(Convert.ToUInt16(Convert.ToUInt32(sensor.Hysteresis & 0xFF000000) >> 24));
        }

        public static void SetHystThirdByte(BaseApplication.ISensor sensor, byte value)
        {
            uint returnHysteresis = (Convert.ToUInt32(sensor.Hysteresis) & 0xFF00FFFF);
            sensor.Hysteresis = (uint)(returnHysteresis | ((value & 0xFF) << 16));
        }

        public static byte GetHystThirdByte(BaseApplication.ISensor sensor)
        {
            return Convert.ToByte(Convert.ToUInt16(Convert.ToUInt32(sensor.Hysteresis & 0x00FF0000) >> 16));
        }

        public static void SetHystSecondByte(BaseApplication.ISensor sensor, byte value)
        {
            uint returnHysteresis = (Convert.ToUInt32(sensor.Hysteresis) & 0xFFFF00FF);
            sensor.Hysteresis = (uint)(returnHysteresis | ((value & 0xFF) << 8));
        }

        public static byte GetHystSecondByte(BaseApplication.ISensor sensor)
        {
            return Convert.ToByte(Convert.ToUInt16(Convert.ToUInt32(sensor.Hysteresis & 0x0000FF00) >> 8));
        }

        public static void SetHystFirstByte(BaseApplication.ISensor sensor, byte value)
        {
            uint returnHysteresis = (Convert.ToUInt32(sensor.Hysteresis) & 0xFFFFFF00);
            sensor.Hysteresis = (uint)(returnHysteresis | (value & 0xFF));
        }

        public static byte GetHystFirstByte(BaseApplication.ISensor sensor)
        {
            return Convert.ToByte(Convert.ToUInt16(Convert.ToUInt32(sensor.Hysteresis & 0x000000FF)));
        }

        public static void SetCalibration1FirstByte(BaseApplication.Sensor sensor, byte value)
        {
            uint returnCalibration1 = (Convert.ToUInt32(sensor.Calibration1) & 0xFFFFFF00);
            sensor.Calibration1 = returnCalibration1 | (uint)(value & 0xFF);
        }

        public static byte GetCalibration1FirstByte(BaseApplication.Sensor sensor)
        {
            return Convert.ToByte(Convert.ToUInt16(Convert.ToUInt32(sensor.Calibration1 & 0x000000FF)));
        }

        public static void SetCalibration1SecondByte(BaseApplication.Sensor sensor, byte value)
        {
            uint returnCalibration1 = (Convert.ToUInt32(sensor.Calibration1) & 0xFFFF00FF);
            sensor.Calibration1 = (uint)(returnCalibration1 | ((value & 0xFF) << 8));
        }

        public static byte GetCalibration1SecondByte(BaseApplication.Sensor sensor)
        {
            return Convert.ToByte(Convert.ToUInt16(Convert.ToUInt32(sensor.Calibration1 & 0x0000FF00) >> 8));
        }

        public static void SetCalibration1ThirdByte(BaseApplication.Sensor sensor, byte value)
        {
            uint returnCalibration1 = (Convert.ToUInt32(sensor.Calibration1) & 0xFF00FFFF);
            sensor.Calibration1 = (uint)(returnCalibration1 | ((value & 0xFF) << 16));
        }

        public static byte GetCalibration1ThirdByte(BaseApplication.Sensor sensor)
        {
            return Convert.ToByte(Convert.ToUInt16(Convert.ToUInt32(sensor.Calibration1 & 0x00FF0000) >> 16));
        }

        public static void SetCalibration1FourthByte(BaseApplication.Sensor sensor, byte value)
        {
            uint returnCalibration1 = ((Convert.ToUInt32(sensor.Calibration1) & 0x00FFFFFF));
            sensor.Calibration1 = (uint)(returnCalibration1 | ((value & 0xFF) << 24));
        }

        public static byte GetCalibration1FourthByte(BaseApplication.Sensor sensor)
        {
            return Convert.ToByte(Convert.ToUInt16(Convert.ToUInt32(sensor.Calibration1 & 0xFF000000) >> 24));
        }

        public static void SetCalibration2FirstByte(BaseApplication.Sensor sensor, byte value)
        {
            uint returnCalibration2 = (Convert.ToUInt32(sensor.Calibration2) & 0xFFFFFF00);
            sensor.Calibration2 = returnCalibration2 | (uint)(value & 0xFF);
        }

        public static byte GetCalibration2FirstByte(BaseApplication.Sensor sensor)
        {
            return Convert.ToByte(Convert.ToUInt16(Convert.ToUInt32(sensor.Calibration2 & 0x000000FF)));
        }

        public static void SetCalibration2SecondByte(BaseApplication.Sensor sensor, byte value)
        {
            uint returnCalibration2 = (Convert.ToUInt32(sensor.Calibration2) & 0xFFFF00FF);
            sensor.Calibration2 = (uint)(returnCalibration2 | ((value & 0xFF) << 8));
        }

        public static byte GetCalibration2SecondByte(BaseApplication.Sensor sensor)
        {
            return Convert.ToByte(Convert.ToUInt16(Convert.ToUInt32(sensor.Calibration2 & 0x0000FF00) >> 8));
        }

        public static void SetCalibration2ThirdByte(BaseApplication.Sensor sensor, byte value)
        {
            uint returnCalibration2 = (Convert.ToUInt32(sensor.Calibration2) & 0xFF00FFFF);
            sensor.Calibration2 = (uint)(returnCalibration2 | ((value & 0xFF) << 16));
        }

        public static byte GetCalibration2ThirdByte(BaseApplication.Sensor sensor)
        {
            return Convert.ToByte(Convert.ToUInt16(Convert.ToUInt32(sensor.Calibration2 & 0x00FF0000) >> 16));
        }

        public static void SetCalibration2FourthByte(BaseApplication.Sensor sensor, byte value)
        {
            uint returnCalibration2 = ((Convert.ToUInt32(sensor.Calibration2) & 0x00FFFFFF));
            sensor.Calibration2 = (uint)(returnCalibration2 | ((value & 0xFF) << 24));
        }

        public static byte GetCalibration2FourthByte(BaseApplication.Sensor sensor)
        {
            return Convert.ToByte(Convert.ToUInt16(Convert.ToUInt32(sensor.Calibration2 & 0xFF000000) >> 24));
        }
    }
}
