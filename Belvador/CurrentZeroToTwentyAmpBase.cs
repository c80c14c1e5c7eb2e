using System;
using System.Collections.Generic;
using System.Text;

namespace Belvador
{
    /// <summary>
    /// Sensor type 93 with an Interval profile. Readings are decoded from a fixed little-endian
    /// payload, and configuration values are stored as scaled integers packed into the Sensor
    /// fields.
    /// </summary>
    public class CurrentZeroToTwentyAmpBase : _ApplicationBase
    {
        #region Belvador Constants to use for anything
        public static Int64 BelvadorApplicationID { get { return 93; } }
        public static eApplicationProfileType ProfileType { get { return eApplicationProfileType.Interval; } }
        #endregion

        #region Local object Vars
        public double AmpHours { get; set; }
        public double AvgCurrent { get; set; }
        public double MaxCurrent { get; set; }
        public double MinCurrent { get; set; }

        public override List<Datum> Data { get { return new List<Datum>()
        { 
            new Datum("Amp Hours", AmpHours),
            new Datum("Average Current", AvgCurrent),
            new Datum("Maximum Current", MaxCurrent),
            new Datum("Minimum Current", MinCurrent)
        };
        } }
        #endregion

        #region static Members to Create a new CurrentZeroToTwentyAmpBase
        /// <summary>
        /// The payload must hold at least 14 bytes, or BitConverter throws. Bytes 0-7 hold
        /// amp-hours as a UInt64, and bytes 8-9, 10-11 and 12-13 hold average, maximum and minimum
        /// current as UInt16. Every value is in hundredths, so a raw 250 becomes 2.50.
        /// </summary>
        public static CurrentZeroToTwentyAmpBase Create(int state, Byte[] rawData)
        {
            var it = new CurrentZeroToTwentyAmpBase();
            // BitConverter reads in host byte order, so this decoding assumes a little-endian
            // machine.
            it.AmpHours = Convert.ToDouble(BitConverter.ToUInt64(rawData, 0)) / 100d;
            it.AvgCurrent = Convert.ToDouble(BitConverter.ToUInt16(rawData, 8)) / 100d;
            it.MaxCurrent = Convert.ToDouble(BitConverter.ToUInt16(rawData, 10)) / 100d;
            it.MinCurrent = Convert.ToDouble(BitConverter.ToUInt16(rawData, 12)) / 100d;
            return it;
        }

        /// <summary>
        /// Thresholds are in hundredths of an amp, so 20L * 100L = 2000 means 20 A. SensorEdit
        /// clamps both thresholds to this 0-2000 range.
        /// </summary>
        public static Dictionary<string, object> GetDefaults(Version version, string platform)
        {
            var ret = _ApplicationBase.GetDefaults(version, platform);

            ret["DefaultHysteresis"] = 655360L; //Actual timeout for calc total on Gen 1/2 - stored as value, count
            ret["DefaultMinimumThreshold"] = 0L; // 0amps
            ret["DefaultMaximumThreshold"] = 20L * 100L;//20amps
            // The platform test is case-insensitive, and any name containing GEN2 gets the Gen2
            // calibration defaults. A null platform throws here.
            if (platform.ToUpper().Contains("GEN2"))
            {
                ret["DefaultCalibration1"] = 762068L; //AlertBuffer;TriggerBuffer
                ret["DefaultCalibration2"] = 196628L;
                // This firmware cutoff must match the one in SensorEdit. Calibration3 is a sample
                // count from this version on, and milliseconds before it.
                if (version >= new Version("14.26.17.10")) // New current shift is 3 wide, calibration3 is one byte wider
                {
                    ret["DefaultCalibration3"] = 5L;	 //5 sample average = 2.5Amps Current Shift
                }
                else
                {
                    ret["DefaultCalibration3"] = 5000L;	//5sec Avg Interval
                }
                ret["DefaultCalibration4"] = 0L;
            }
            else
            {
                ret["DefaultCalibration1"] = 1138L; //AlertBuffer;TriggerBuffer
                ret["DefaultCalibration2"] = 20L; //0:20 minutes timeout
                ret["DefaultCalibration3"] = 5000L; //5sec Avg Interval
                ret["DefaultCalibration4"] = 0L;
            }

            return ret;
        }

        #region SensorConfiguration
        /// <summary>
        /// Create a byte[] frame to send to a sensor to calibrate, sent to the hub at QueueID 255
        /// </summary>
        /// <param name="sensorID">SensorID of the sensor to calibrate</param>
        /// <param name="acc">Which calibration to complete: 0 is 4mA, 1 is 20mA, 2 is hysteresis, 3 is Average Current</param>
        /// <param name="oldVal">-1 to use the current sensor value (last reported value is needed) or the old value to use in calibration</param>
        /// <param name="newVal">-1 to have the sensor use the "old" value as 0 or 4mA, otherwise provide the known value used for calibration: Hysteresis is Seconds, Average Current is Seconds, 0 is 0, anything else is Current*100</param>
        /// <returns>Byte[] frame for calibrate command</returns>
        public static byte[] CalibrateFrame(Int64 sensorID, int acc, int oldVal, int newVal)
        {
            // Uses the hub QueueID 255 with no cable, so the frame is always the application
            // command form.
            return CalibrateFrame(sensorID, acc, oldVal, newVal, 255, null);
        }

        /// <summary>
        /// Create a byte[] frame to send to a sensor to calibrate the 0 or 4mA depth
        /// </summary>
        /// <param name="sensorID">SensorID of the sensor to calibrate</param>
        /// <param name="acc">Which calibration to complete: 0 is 4mA, 1 is 20mA, 2 is hysteresis, 3 is Average Current</param>
        /// <param name="oldVal">-1 to use the current sensor value (last reported value is needed) or the old value to use in calibration</param>
        /// <param name="newVal">-1 to have the sensor use the "old" value as 0 or 4mA, otherwise provide the known value used for calibration: Hysteresis is Seconds, Average Current is Seconds, 0 is 0, anything else is Current*100</param>
        /// <param name="queueID">QueueID of the hub, usually 255</param>
        /// <returns>Byte[] frame for calibrate command</returns>
        public static byte[] CalibrateFrame(Int64 sensorID, int acc, int oldVal, int newVal, int queueID, Int64? cableID)
        {
            // Only the low 4 bytes of sensorID and cableID go into the frame, so IDs above 32 bits
            // are silently truncated.
            byte[] toSend = null;
            if (cableID == null)
            {
                // Only calibration 3 carries old and new values, as two UInt16 values at bytes 6
                // and 8. Convert.ToUInt16 throws OverflowException for values outside 0-65535.
                if (acc == 3)
                {
                    toSend = new Byte[10];
                    toSend[0] = MSAPI.CMD_APPCMD_REQUEST;
                    Array.Copy(BitConverter.GetBytes(sensorID), 0, toSend, 1, 4);
                    toSend[5] = Convert.ToByte(acc);
                    Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(oldVal)), 0, toSend, 6, 2);
                    Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(newVal)), 0, toSend, 8, 2);
                }
                else
                {
                    // The short 6-byte form holds the command byte, the 4-byte sensor ID and the
                    // calibration selector.
                    toSend = new Byte[6];
                    toSend[0] = MSAPI.CMD_APPCMD_REQUEST;
                    Array.Copy(BitConverter.GetBytes(sensorID), 0, toSend, 1, 4);
                    toSend[5] = Convert.ToByte(acc);
                }
            }
            else
            {
                // With a cable, calibrations 3 and 4 both send 4 as the selector, followed by
                // queueID and the two UInt16 values. This gives a 15-byte frame.
                if (acc == 3 || acc == 4)
                {
                    toSend = new Byte[15];
                    toSend[0] = 0x86; // MP+1; where M = Cat# = 8; P = port number = 2
                    Array.Copy(BitConverter.GetBytes(sensorID), 0, toSend, 1, 4);
                    Array.Copy(BitConverter.GetBytes((long)cableID), 0, toSend, 5, 4);
                    toSend[9] = 4;
                    // The cast keeps only the low byte of queueID.
                    toSend[10] = (byte)queueID;
                    Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(oldVal)), 0, toSend, 11, 2);
                    Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(newVal)), 0, toSend, 13, 2);
                }
                else
                {
                    // Other cable calibrations send the acc value followed by a fixed 5 in byte
                    // 10. queueID is not used in this form.
                    toSend = new Byte[11];
                    toSend[0] = 0x86; // MP+1; where M = Cat# = 8; P = port number = 2
                    Array.Copy(BitConverter.GetBytes(sensorID), 0, toSend, 1, 4);
                    Array.Copy(BitConverter.GetBytes((long)cableID), 0, toSend, 5, 4);
                    toSend[9] = Convert.ToByte(acc);
                    toSend[10] = 5;
                }
            }
            return toSend;
        }

        /// <summary>
        /// Updates the heart beat within the sensor
        /// </summary>
        /// <param name="sens">This Sensor</param>
        /// <param name="heartBeat">The heartbeat to set on the sensor.  Must be greater than the CheckInInterval</param>
        /// <param name="sendSensorUpdate">Set this to true to update the sensor config</param>
        public static void UpdateSensorHeartBeat(BaseApplication.Sensor sens, Double heartBeat, bool sendSensorUpdate)
        {
            // ReportInterval is set first so the check below compares against the new heartbeat.
            sens.ReportInterval = heartBeat;
            // Sensors must always have a reportinterval (aka heartbeat) greater than or equal to the activeinterval.
            if (sens.ReportInterval < sens.ActiveStateInterval)
            {
                sens.ActiveStateInterval = sens.ReportInterval;
            }
            // The dirty flag is overwritten, not ORed, so passing false clears a pending general
            // update.
            sens.GeneralConfigDirty = sendSensorUpdate;
        }

        /// <summary>
        /// Updates the general config 1 items within the sensor
        /// </summary>
        /// <param name="sens">This Sensor</param>
        /// <param name="heartBeat">The heartbeat to set on the sensor.  Must be greater than the CheckInInterval</param>
        /// <param name="activeStateHeartBeat">The heartbeat when the sensor is in the Active monitoring state</param>
        /// <param name="transmitIntervalLink">The link mode must be set at 0-250, anything else is ignored</param>
        /// <param name="sendSensorUpdate">Set this to true to update the sensor config</param>
        [Obsolete("This method is deprecated.  Use the SensorEdit method instead.")]
        public static void UpdateSensorGeneralConfig1(BaseApplication.Sensor sens, Double heartBeat, Double activeStateHeartBeat, int transmitIntervalLink, bool sendSensorUpdate)
        {
            sens.ReportInterval = heartBeat;
            sens.ActiveStateInterval = activeStateHeartBeat;
            // The active interval is capped at the heartbeat even when the caller asked for a
            // larger one.
            if (sens.ReportInterval < sens.ActiveStateInterval)
                sens.ActiveStateInterval = sens.ReportInterval;

            // The link value is clamped to 0-250 before it is stored.
            if (transmitIntervalLink < 0)
                transmitIntervalLink = 0;
            else if (transmitIntervalLink > 250)
                transmitIntervalLink = 250;
            sens.TransmitIntervalLink = transmitIntervalLink;
            sens.GeneralConfigDirty = sendSensorUpdate;
        }

        /// <summary>
        /// Updates the General Config 2 Items within the sensor
        /// </summary>
        /// <param name="sens">This Sensor</param>
        /// <param name="recovery">How many successful transmissions before exiting link mode.  Range 0-10, any value outside of that is ignored</param>
        /// <param name="sendSensorUpdate">Set this to true to update the sensor config</param>
        [Obsolete("This method is deprecated.  Use the SensorEdit method instead.")]
        public static void UpdateSensorGeneralConfig2(BaseApplication.Sensor sens, int recovery, bool sendSensorUpdate)
        {
            // Recovery is clamped to 0-10.
            if (recovery < 0) recovery = 0;
            else if (recovery > 10) recovery = 10;
            sens.Recovery = recovery;
            sens.GeneralConfig2Dirty = sendSensorUpdate;
        }

        [Obsolete("This method is deprecated.  Use the SensorEdit method instead.")]
        // Only useable on spawn 2 and above
        public static void UpdateSensorProfileConfig1(BaseApplication.Sensor sens, int measurementsPerTransmission, bool accumulate, int hysteresis, Double minimumThreshold, Double maximumThreshold, bool sendSensorUpdate)
        {
            sens.MeasurementsPerTransmission = measurementsPerTransmission;
            // Hysteresis 0-5 is stored as 0-500 in the low 16 bits of Hysteresis. The other bytes
            // are preserved.
            if (hysteresis < 0)
                SetHystLower(sens, 0);
            else if (hysteresis > 5)
                SetHystLower(sens, 500);
            else
                SetHystLower(sens, hysteresis * 100);

            // Thresholds are stored in hundredths of an amp, so 1.75 becomes 175.
            if (minimumThreshold < 0.0)
                sens.MinimumThreshold = 0;
            else if (minimumThreshold > 120.0)
                sens.MinimumThreshold = 12000;
            else
                sens.MinimumThreshold = Convert.ToInt64(minimumThreshold * 100);

            if (maximumThreshold < 0.0)
                sens.MaximumThreshold = 0;
            else if (maximumThreshold > 225.0)
                sens.MaximumThreshold = 22500;
            else
                sens.MaximumThreshold = Convert.ToInt64(maximumThreshold * 100);

            // The accumulate flag lives in the top byte of Hysteresis. SetHystFourthByte leaves
            // the low 24 bits alone.
            short acc = (accumulate ? (short)1 : (short)0);

            SetHystFourthByte(sens, acc);

            sens.ProfileConfigDirty = sendSensorUpdate;
        }
        
        [Obsolete("This method is deprecated.  Use the SensorEdit method instead.")]
        /// <summary>
        /// Updates the Profile Config 2 Items within the sensor
        /// </summary>
        /// <param name="sens">This Sensor</param>
        /// <param name="avgInterval">The number of seconds for the current averaging interval. Only useable on Spawn2 and above.</param>
        /// <param name="currentShift">Aware state shift amount to trigger activity</param>
        /// <param name="sendSensorUpdate">Set this to true to update the sensor config</param>
        public static void UpdateSensorProfileConfig2(BaseApplication.Sensor sens, int avgInterval, int currentShift, bool sendSensorUpdate)
        {
            // The averaging interval is clamped to 1-30 s and stored in milliseconds, e.g. 5
            // becomes 5000.
            if (avgInterval < 1)
                sens.Calibration3 = 1000;
            else if (avgInterval > 30)
                sens.Calibration3 = 30000;
            else
                sens.Calibration3 = avgInterval * 1000;

            // currentShift is stored times 100. The upper clamp gives 65535 * 100 = 6553500.
            if (currentShift < 0)
                sens.Calibration4 = 0;
            else if (currentShift > 65535)
                sens.Calibration4 = 6553500;
            else
                sens.Calibration4 = currentShift * 100;

            sens.ProfileConfig2Dirty = sendSensorUpdate;
        }

        /// <summary>
        /// Wrapper for all Sensor Configuration properties.  Set any property to NULL to leave it unchanged, or set to any valid value to update.  Use this method instead of old depricated methods.
        /// </summary>
        /// <param name="sens">This Sensor</param>
        /// <param name="heartBeat">The heartbeat to set on the sensor.  Must be greater than the CheckInInterval</param>
        /// <param name="awareStateHeartBeat">The heartbeat when the sensor is in the Aware state</param>
        /// <param name="assessmentsPerHeartBeat">The assessments per heartbeat when in the Active state. Only useable on Spawn2 and above.</param>
        /// <param name="minimumThreshold">The Current at or below which an alert message is initiated.  </param>
        /// <param name="maximumThreshold">The Current at or above which an alert message is initiated.  </param>
        /// <param name="Hysteresis">Percentage value (0-5) </param>
        /// <param name="averagingInterval">The number of seconds for the current averaging interval. Only useable on Spawn2 and above.</param>
        /// <param name="currentShiftAware">Aware state shift amount percentage to trigger activity</param>
        /// <param name="accumulate">Accumulate totals on Gen 1/2</param>
        /// <param name="failedTransmissionsBeforeLinkMode">How many failed transmissions before going into link mode.  Range [0-10].   Set to 0 to disable.</param>
        public static void SensorEdit(BaseApplication.ISensor sens, Double? heartBeat, Double? awareStateHeartBeat, int? assessmentsPerHeartBeat, Double? minimumThreshold,
            Double? maximumThreshold, Double? Hysteresis, int? averagingInterval, int? currentShiftAware, bool? accumulate, int? failedTransmissionsBeforeLinkMode)
        {
            // FirmwareVersion must parse as a Version, otherwise the constructor throws before
            // anything is changed.
            var defaults = GetDefaults(new Version(sens.FirmwareVersion), sens.GenerationType);

            bool generalDirty = false;
            bool general2Dirty = false;
            bool profileDirty = false;
            bool profile2Dirty = false;

            // The heartbeat is handled before the aware heartbeat so both can be checked against
            // the final values. The aware interval may never exceed the heartbeat.
            if (heartBeat != null)
            {
                #region Heart Beat
                // The interval is in minutes, so 0.017 min is about 1 s and 720 min is 12 h.
                if (heartBeat < 0.017) heartBeat = 0.017; // not to be less than 1 sec
                if (heartBeat > 720) heartBeat = 720; //not more than 720

                if (awareStateHeartBeat != null) //if we have set an aware state heartbeat then this one should be no less
                {
                    if (heartBeat < awareStateHeartBeat) awareStateHeartBeat = heartBeat;
                }
                else if (heartBeat < sens.ActiveStateInterval) //but if we are not changing the aware value, then we need to lower it if we are under it
                {
                    // Only the stored active interval is lowered here, because the caller is not
                    // changing it.
                    sens.ActiveStateInterval = heartBeat ?? DefaultReportInterval;
                }

                sens.ReportInterval = heartBeat ?? DefaultReportInterval; generalDirty = true;
                #endregion
            }

            if (awareStateHeartBeat != null)
            {
                #region Aware State HeartBeat
                if (awareStateHeartBeat < 0.017) awareStateHeartBeat = 0.017; // 1 min not less than 1 sec
                if (awareStateHeartBeat > 720) awareStateHeartBeat = 720; //not more than 720

                // This repeats the cap after clamping, since clamping the aware value to 0.017
                // could lift it above a smaller heartbeat.
                if (heartBeat != null) // if we are changing both then they both need to have valid relationship
                {
                    if (heartBeat < awareStateHeartBeat) awareStateHeartBeat = heartBeat;
                }
                else if (sens.ReportInterval < awareStateHeartBeat) // if only one is changing then it is not to be lower than the other
                {
                    awareStateHeartBeat = sens.ReportInterval;
                }

                sens.ActiveStateInterval = awareStateHeartBeat ?? DefaultActiveStateInterval; generalDirty = true;
                #endregion
            }

            if (assessmentsPerHeartBeat != null)
            {
                #region Assessments Per Heart Beat
                if (assessmentsPerHeartBeat < 1) assessmentsPerHeartBeat = 1;
                if (assessmentsPerHeartBeat > 250) assessmentsPerHeartBeat = 250;
                // After the non-null check the fallback to the default is never reached.
                sens.MeasurementsPerTransmission = assessmentsPerHeartBeat ?? Convert.ToInt32(defaults["DefaultMeasurementsPerTransmission"]);
                profileDirty = true;
                #endregion
            }

            if (minimumThreshold != null)
            {
                #region Min Threshold
                // Amps are converted to hundredths before clamping, e.g. 12.345 A gives 1234 with
                // banker's rounding. The result is clamped to 0-2000.
                long value = Convert.ToInt64(minimumThreshold * 100); // Value is in Amps, value is divided by 100.
                if (value < Convert.ToInt64(defaults["DefaultMinimumThreshold"])) value = Convert.ToInt64(defaults["DefaultMinimumThreshold"]);
                if (value > Convert.ToInt64(defaults["DefaultMaximumThreshold"])) value = Convert.ToInt64(defaults["DefaultMaximumThreshold"]);
                sens.MinimumThreshold = value;
                profileDirty = true;
                #endregion
            }
            if (maximumThreshold != null)
            {
                #region Max Threshold
                long value = Convert.ToInt64(maximumThreshold * 100); // Value is in Amps, value is divided by 100.
                if (value < Convert.ToInt64(defaults["DefaultMinimumThreshold"])) value = Convert.ToInt64(defaults["DefaultMinimumThreshold"]);
                if (value > Convert.ToInt64(defaults["DefaultMaximumThreshold"])) value = Convert.ToInt64(defaults["DefaultMaximumThreshold"]);
                sens.MaximumThreshold = value;
                // The maximum is raised to the current minimum. A minimum set in this same call
                // has already been stored above, so the order of these blocks matters.
                if (sens.MaximumThreshold < sens.MinimumThreshold) sens.MaximumThreshold = sens.MinimumThreshold;
                profileDirty = true;
                #endregion
            }

            if (Hysteresis != null)
            {
                #region Hysteresis
                if (Hysteresis < 0) Hysteresis = 0;
                if (Hysteresis > 5) Hysteresis = 5;
                // 0-5 percent maps to 0-500 in the low 16 bits, e.g. 2.5 gives 250. The accumulate
                // byte and third byte are kept.
                int value = Convert.ToInt32(Hysteresis * 100);
                SetHystLower(sens, value); // hysteresis is lower 2 bytes;
                profileDirty = true;
                #endregion
            }
            if (averagingInterval != null)
            {
                #region Current Averaging Interval
                if (averagingInterval < 1) averagingInterval = 1;
                if (averagingInterval > 30) averagingInterval = 30;
                // Newer firmware stores the raw count of 1-30, while older firmware stores
                // milliseconds, e.g. 5 becomes 5000.
                if (new Version(sens.FirmwareVersion) >= new Version("14.26.17.10")) // If Gen 3, CurrentShift is 5 samples.
                    sens.Calibration3 = Convert.ToInt64(averagingInterval);
                else
                    sens.Calibration3 = Convert.ToInt64(averagingInterval * 1000);
                profile2Dirty = true;
                #endregion
            }

            if (currentShiftAware != null)
            {
                #region Current Shift Aware
                // The shift is stored times 100. The 65535 cap keeps the product within 6553500.
                if (currentShiftAware < 0) sens.Calibration4 = 0;
                else if (currentShiftAware > 65535) sens.Calibration4 = 6553500;
                else sens.Calibration4 = Convert.ToInt64(currentShiftAware * 100);
                profile2Dirty = true;
                #endregion
            }

            if (accumulate != null)
            {
                #region Accumulate
                // true becomes 1 and false becomes 0 in the top byte of Hysteresis.
                SetHystFourthByte(sens, Convert.ToByte(accumulate));
                profileDirty = true;
                #endregion
            }

            if (failedTransmissionsBeforeLinkMode != null)
            {
                #region Recovery
                // Recovery is clamped to 0-10, and 0 disables link mode.
                if (failedTransmissionsBeforeLinkMode < 0) failedTransmissionsBeforeLinkMode = 0;
                if (failedTransmissionsBeforeLinkMode > 10) failedTransmissionsBeforeLinkMode = 10;
                sens.Recovery = failedTransmissionsBeforeLinkMode ?? DefaultRecovery; general2Dirty = true;
                #endregion
            }
            // The flags are ORed, so earlier unsent changes to a group stay marked.
            sens.GeneralConfigDirty |= generalDirty;
            sens.GeneralConfig2Dirty |= general2Dirty;
            sens.ProfileConfigDirty |= profileDirty;
            sens.ProfileConfig2Dirty |= profile2Dirty;
        }

        #endregion

        #region Value extraction from sensor values

        /// <summary>
        /// These getters use integer division by 100, so 1250 returns 12 and fractions are lost.
        /// </summary>
        public static Int64 GetMinimumThreshold(BaseApplication.ISensor sensor)
        {
            return sensor.MinimumThreshold / 100;
        }
        public static Int64 GetMaximumThreshold(BaseApplication.ISensor sensor)
        {
            return sensor.MaximumThreshold / 100;
        }
        public static Int64 GetHysteresis(BaseApplication.ISensor sensor)
        {
            return GetHystLower(sensor) / 100;
        }
        public static Int64 GetAveragingInterval(BaseApplication.ISensor sensor)
        {
            // SensorEdit stores the count on newer firmware and milliseconds on older firmware.
            if (new Version(sensor.FirmwareVersion) >= new Version("14.26.17.10"))
                return sensor.Calibration3;
            return sensor.Calibration3 / 1000;
        }

        public static Int64 GetCurrentShiftAware(BaseApplication.ISensor sensor)
        {
            return sensor.Calibration4 / 100;
        }
        public static Int64 GetAccumulate(BaseApplication.ISensor sensor)
        {
            return GetHystFourthByte(sensor);
        }
        // The following calibration values are not used in every situation but are exposed for information only.

        public static void SetHystFourthByte(BaseApplication.ISensor sensor, short value)
        {
            // Clears the top byte and keeps the lower 24 bits. Only the low 8 bits of value are
            // used.
            Int64 start = ((UInt32)sensor.Hysteresis & 0x00FFFFFF);
            sensor.Hysteresis = start | (uint)((value & 0xFF) << 24);
        }
        public static byte GetHystFourthByte(BaseApplication.ISensor sensor)
        {
            return (byte)((sensor.Hysteresis & 0xFF000000) >> 24);
        }
        public static void SetHystThirdByte(BaseApplication.ISensor sensor, short value)
        {
            // Clears bits 16-23 and keeps the rest.
            Int64 start = ((UInt32)sensor.Hysteresis & 0xFF00FFFF);
            sensor.Hysteresis = start | (uint)((value & 0xFF) << 16);
        }
        public static byte GetHystThirdByte(BaseApplication.ISensor sensor)
        {
            return (byte)((sensor.Hysteresis & 0x00FF0000) >> 16);
        }
        /// <summary>
        /// value must fit in 16 bits. Higher bits would be ORed into the preserved upper bytes, and
        /// a negative value would set all of them.
        /// </summary>
        public static void SetHystLower(BaseApplication.ISensor sensor, Int32 value)
        {
            Int64 start = ((UInt32)sensor.Hysteresis & 0xFFFF0000);
            sensor.Hysteresis = start | (UInt32)value;
        }
        public static Int32 GetHystLower(BaseApplication.ISensor sensor)
        {
            return (int)(sensor.Hysteresis & 0x0000FFFF);
        }

        /// <summary>
        /// The shift is done in Int32, so values of 0x8000 or more overflow before the cast. value
        /// should be under 0x8000.
        /// </summary>
        public static void SetCalVal1Upper(BaseApplication.ISensor sensor, Int32 value)
        {
            Int64 start = ((UInt32)sensor.Calibration1 & 0x0000FFFF);
            sensor.Calibration1 = start | (uint)(value << 16);
        }
        public static Int32 GetCalVal1Upper(BaseApplication.ISensor sensor)
        {
            return (Int32)(sensor.Calibration1 >> 16);
        }
        public static void SetCalVal1Lower(BaseApplication.ISensor sensor, Int32 value)
        {
            // value must fit in 16 bits, or it spills into the preserved upper half.
            Int64 start = ((UInt32)sensor.Calibration1 & 0xFFFF0000);
            sensor.Calibration1 = start | (UInt32)value;
        }
        public static Int32 GetCalVal1Lower(BaseApplication.ISensor sensor)
        {
            return (Int32)(sensor.Calibration1 & 0x0000FFFF);
        }
        public static void SetCalVal3FourthByte(BaseApplication.ISensor sensor, short value)
        {
            // Replaces only the top byte of Calibration3, using the low 8 bits of value.
            Int64 start = ((UInt32)sensor.Calibration3 & 0x00FFFFFF);
            sensor.Calibration3 = start | (UInt32)((value & 0xFF) << 24);
        }
        public static short GetCalVal3FourthByte(BaseApplication.ISensor sensor)
        {
            return (Int16)((sensor.Calibration3 & 0xFF000000) >> 24);
        }
        public static void SetCalVal3ThirdByte(BaseApplication.ISensor sensor, short value)
        {
            // Replaces only bits 16-23 of Calibration3.
            Int64 start = ((UInt32)sensor.Calibration3 & 0xFF00FFFF);
            sensor.Calibration3 = start | (UInt32)((value & 0xFF) << 16);
        }
        public static short GetCalVal3ThirdByte(BaseApplication.ISensor sensor)
        {
            return (Int16)((sensor.Calibration3 & 0x00FF0000) >> 16);
        }
        public static void SetCalVal3Lower(BaseApplication.ISensor sensor, Int32 value)
        {
            // value must fit in 16 bits to leave the upper two bytes of Calibration3 intact.
            Int64 start = ((UInt32)sensor.Calibration3 & 0xFFFF0000);
            sensor.Calibration3 = start | (UInt32)value;
        }
        public static Int32 GetCalVal3Lower(BaseApplication.ISensor sensor)
        {
            return (Int32)(sensor.Calibration3 & 0x0000FFFF);
        }

        #endregion

        #endregion
    }
}
