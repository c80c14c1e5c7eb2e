using System;
using System.Collections.Generic;

namespace Belvador
{
    /// <summary>
    /// Device profile for a dual latching relay: decodes two relay states and builds relay control
    /// frames. Hysteresis stores the poll interval in seconds, while the heartbeat is in minutes.
    /// </summary>
    public class LatchedDualControlBase : _ApplicationBase
    {
        #region Members
        public static new long BelvadorApplicationID { get { return 158; } }
        public static new eApplicationProfileType ProfileType { get { return eApplicationProfileType.Interval; } }

        public override List<Datum> Data
        {
            get
            {
                List<Datum> items = new List<Datum>();
                items.Add(new Datum("RelayState1", RelayState1));
                items.Add(new Datum("RelayState2", RelayState2));
                return items;
            }
        }
        #endregion

        /// <summary>
        /// Indicates the current relay state.
        /// </summary>
        public bool RelayState1;
        /// <summary>
        /// Indicates the current relay state.
        /// </summary>
        public bool RelayState2;

        public static LatchedDualControlBase Create(int state, byte[] rawData)
        {
            LatchedDualControlBase data = new LatchedDualControlBase();
            // Bit 0 of the first byte is relay 1 and bit 1 is relay 2. Any other bits are ignored.
            data.RelayState1 = (rawData[0] & 0x01) != 0;
            data.RelayState2 = (rawData[0] & 0x02) != 0;
            return data;
        }

        /// <summary>
        /// Builds a 13-byte control frame: command byte, sensor ID (low four bytes), 0x03, the two
        /// relay states, two little-endian 16-bit times and the queue ID. The states and the queue
        /// ID are truncated to their low byte.
        /// </summary>
        public static byte[] ControlFrame(long sensorID, int state1, int state2, ushort time1, ushort time2, int queueID)
        {
            byte[] data = new byte[13];

            data[0] = MSAPI.CMD_APPCMD_REQUEST;
            Array.Copy(BitConverter.GetBytes(sensorID), 0, data, 1, 4);
            data[5] = 0x03;
            data[6] = (byte)state1;
            data[7] = (byte)state2;

            // A ushort is never negative, so only the 43200 upper clamp has an effect on the
            // times.
            if (time1 < 0)
                time1 = 0;
            if (time1 > 43200)
                time1 = 43200;

            if (time2 < 0)
                time2 = 0;
            if (time2 > 43200)
                time2 = 43200;

            Array.Copy(BitConverter.GetBytes(time1), 0, data, 8, 2);
            Array.Copy(BitConverter.GetBytes(time2), 0, data, 10, 2);
            data[12] = (byte)queueID;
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
            defaults["DefaultTransmitIntervalLink"] = (version < new Version("2.5.2.0") ? 101 : 5);
            defaults["DefaultMaximumThreshold"] = (long)1;
            defaults["DefaultHysteresis"] = (long)60;
            defaults["DefaultCalibration1"] = (long)0;
            defaults["DefaultCalibration2"] = (long)0;
            defaults["DefaultCalibration3"] = (long)0;
            defaults["DefaultCalibration4"] = (long)0;
            return defaults;
        }

        /// <summary>
        /// This method updates the heartbeat values. 
        /// This sets the report interval and the active state interval,
        /// and lowers the hysteresis value when it exceeds the heartbeat.
        /// 
        /// It sets up the config changed flags for the device to update these 
        /// settings next time the device transmits. These settings are directly
        /// setting the sensor object variables.
        /// </summary>
        public static void UpdateSensorHeartBeat(BaseApplication.Sensor sens, double heartBeat, bool sendSensorUpdate)
        {
            sens.ReportInterval = heartBeat;
            // Hysteresis is in seconds and the heartbeat is in minutes, hence the division by 60.
            // When the heartbeat is lower, Hysteresis is set to the heartbeat in seconds.
            if (sens.ReportInterval < sens.Hysteresis / 60)
            {
                sens.Hysteresis = Convert.ToInt64(sens.ReportInterval * 60);
                sens.ProfileConfigDirty = sendSensorUpdate;
            }
            sens.ActiveStateInterval = sens.ReportInterval;
            sens.GeneralConfigDirty = sendSensorUpdate; //send General Configs to sensor

        }

        [Obsolete("This method is deprecated.  Use the SensorEdit method instead.")]
        public static void UpdateSensorGeneralConfig1(BaseApplication.Sensor sens, double heartBeat, int transmitIntervalLink, bool sendSensorUpdate)
        {

            sens.ReportInterval = heartBeat;
            sens.ActiveStateInterval = sens.ReportInterval;
            if (sens.ReportInterval < sens.Hysteresis / 60)
            {
                sens.Hysteresis = Convert.ToInt64(sens.ReportInterval * 60);
                sens.ProfileConfigDirty = sendSensorUpdate;
            }

            if (transmitIntervalLink < 0)
                transmitIntervalLink = 0;
            else if (transmitIntervalLink > 250)
                transmitIntervalLink = 250;
            sens.TransmitIntervalLink = transmitIntervalLink;
            sens.GeneralConfigDirty = sendSensorUpdate; //send General Configs to sensor

        }

        [Obsolete("This method is deprecated.  Use the SensorEdit method instead.")]
        public static void UpdateSensorGeneralConfig2(BaseApplication.Sensor sens, int recovery, bool sendSensorUpdate)
        {

            if (recovery < 0)
                recovery = 0;
            else if (recovery > 10)
                recovery = 10;
            sens.Recovery = recovery;
            sens.GeneralConfig2Dirty = sendSensorUpdate; //send General Configs to sensor
        }


        [Obsolete("This method is deprecated.  Use the SensorEdit method instead.")]
        public static void UpdateSensorProfileConfig1(BaseApplication.Sensor sens, double pollrate, bool sendSensorUpdate)
        {
            sens.Hysteresis = (Int64)(pollrate * 60);
            if (sens.ReportInterval < (sens.Hysteresis / 60))
                sens.Hysteresis = Convert.ToInt64(sens.ReportInterval * 60);

            sens.ProfileConfigDirty = sendSensorUpdate; //Send Profile Configs to sensor.

        }

        [Obsolete("This method is deprecated.  Use the SensorEdit method instead.")]
        public static void UpdateSensorProfileConfig2(BaseApplication.Sensor sens, bool defaultState1, bool defaultState2, Int64 pairedSensorID1, Int64 pairedSensorID2, bool sendSensorUpdate)
        {
            // Both initial values are always replaced by 0 or 1 below.
            Int64 calibration1 = Int64.MinValue;
            Int64 calibration2 = Int64.MinValue;

            if (defaultState1)
                calibration1 = 1;
            else
                calibration1 = 0;
            if (defaultState2)
                calibration2 = 1;
            else
                calibration2 = 0;

            // IDs below 1 and Int64.MaxValue count as unset and fall back to the base defaults.
            if (pairedSensorID1 < 1 || pairedSensorID1 == Int64.MaxValue)
                pairedSensorID1 = _ApplicationBase.DefaultCalibration3;
            if (pairedSensorID2 < 1 || pairedSensorID2 == Int64.MaxValue)
                pairedSensorID2 = _ApplicationBase.DefaultCalibration4;

            sens.Calibration1 = calibration1;
            sens.Calibration2 = calibration2;
            sens.Calibration3 = pairedSensorID1;
            sens.Calibration4 = pairedSensorID2;
            sens.ProfileConfig2Dirty = sendSensorUpdate; //Send Profile Configs to sensor.

        }

        public static void SensorEdit(BaseApplication.ISensor sens, double? heartBeat, double? pollInterval, bool? defaultStateRelay1, long? pairedSensorIDRelay1, bool? defaultStateRelay2, long? pairedSensorIDRelay2, int? failedTransmissionsBeforeLinkMode)
        {

            Dictionary<string, object> defaults = GetDefaults(new Version(sens.FirmwareVersion), sens.GenerationType);
            bool generalConfigDirty = false;
            bool generalConfig2Dirty = false;
            bool profileConfigDirty = false;
            bool profileConfig2Dirty = false;

            if (heartBeat != null)
            {
                if ((double)heartBeat < 0.017)
                    heartBeat = 0.017;

                if ((double)heartBeat > 720.0)
                    heartBeat = 720.0;

                sens.ActiveStateInterval = (double)(heartBeat == null ? DefaultReportInterval : heartBeat);//Update Sensor from old value to new (if arm or heartbeat is null then defaults are used).
                sens.ReportInterval = (double)(heartBeat == null ? DefaultReportInterval : heartBeat);//Update Sensor from old value to new (if arm or heartbeat is null then defaults are used).
                generalConfigDirty = true;
            }

            if (pollInterval != null)
            {
                // The poll interval is clamped to 5 to 720 minutes and stored in seconds. Example:
                // 10 minutes gives a Hysteresis of 600.
                if ((double)pollInterval < 5)
                    pollInterval = 5;

                if ((double)pollInterval > 720.0)
                    pollInterval = 720;

                // This compares against the ReportInterval after any heartbeat update above, so
                // the heartbeat must be applied first. Poll interval is capped at the heartbeat.
                if (sens.ReportInterval < (double)pollInterval)//check if the heartbeat is less than the polling interval
                    sens.Hysteresis = Convert.ToInt64(sens.ReportInterval*60);//if so then set hysteresis to the same value as the heartbeat for continuous counting
                else
                    sens.Hysteresis = Convert.ToInt64((double)pollInterval * 60);

                profileConfigDirty = true;
            }

            if (defaultStateRelay1 != null)
            {
                if (defaultStateRelay1 == true)
                    sens.Calibration1 =  1;
                else
                    sens.Calibration1 = 0;

                profileConfig2Dirty = true;
            }

            if (pairedSensorIDRelay1 != null)
            {
                // The value is already non-null here, so the long.MinValue fallback never applies.
                sens.Calibration3 = pairedSensorIDRelay1 ?? long.MinValue;
                profileConfig2Dirty = true;
            }

            if (defaultStateRelay2 != null)
            {
                if (defaultStateRelay2 == true)
                    sens.Calibration2 = 1;
                else
                    sens.Calibration2 = 0;

                profileConfig2Dirty = true;
            }

            if (pairedSensorIDRelay2 != null)
            {
                sens.Calibration4 = pairedSensorIDRelay2 ?? long.MinValue;
                profileConfig2Dirty = true;
            }

            if (failedTransmissionsBeforeLinkMode != null)
            {
                // Failed transmissions before link mode are limited to 0 to 10, the same range as
                // the Recovery value in UpdateSensorGeneralConfig2.
                if (failedTransmissionsBeforeLinkMode < 0)
                    failedTransmissionsBeforeLinkMode = 0;
                if (failedTransmissionsBeforeLinkMode > 10)
                    failedTransmissionsBeforeLinkMode = 10;

                sens.Recovery = failedTransmissionsBeforeLinkMode ?? DefaultRecovery;
                generalConfig2Dirty = true;
            }

            // Each flag is ORed, so an earlier pending update stays marked.
            sens.GeneralConfigDirty |= generalConfigDirty; //send General Configs to sensor
            sens.GeneralConfig2Dirty |= generalConfig2Dirty; //send General Configs to sensor
            sens.ProfileConfigDirty |= profileConfigDirty; //Send Profile Configs to sensor.
            sens.ProfileConfig2Dirty |= profileConfig2Dirty; //Send Profile Configs to sensor.
        }
    }
}
