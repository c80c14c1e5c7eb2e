/*
 * Decodes a two-byte pressure reading in tenths, supplies defaults with a 750 ceiling, builds
 * calibration frames whose layout depends on firmware version, and applies clamped setting changes
 * to a sensor. The stabilization delay lives in the low 16 bits of Calibration3: SensorEdit writes
 * it through SetStabilizationDelay, which keeps the upper bits, and GetStabilizationDelay reads it
 * back. SensorEdit applies the report interval before the aware-state interval and the minimum
 * threshold before the maximum, so each later check sees the earlier value. The class derives from
 * the other pressure base but hides its Create, GetDefaults and SensorEdit with its own versions.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using BaseApplication;


namespace Belvador
{
    #region Pressure750PSIBase
    public class Pressure750PSIBase : PressureNPSIBase
    {
        public static new long BelvadorApplicationID { get { return 144L; } }
        public static new Belvador.eApplicationProfileType ProfileType { get { return eApplicationProfileType.Interval; } }


        #region Properties


        public double Pressure { get; set; }


        /// <summary>
        /// Gets the list of data values from the Sensor Message
        /// </summary>
        public override List<Belvador.Datum> Data
        {
            get
            {
                return new List<Datum>()
                {
                    new Datum("Pressure", this.Pressure),
                };

            }
        }

        #endregion

        #region Create


        public static new Pressure750PSIBase Create(int state, byte[] rawData)
        {
            Pressure750PSIBase returnSensorMessage = new Pressure750PSIBase();


            // The raw value is in tenths, so 7500 becomes 750.0. An unsigned 16-bit value caps the
            // result at 6553.5.
            returnSensorMessage.Pressure = (double)BitConverter.ToUInt16(rawData, 0) / 10;

            return returnSensorMessage;
        }

        public static new Dictionary<string, object> GetDefaults(Version version, string platform)
        {
            Dictionary<string, object> defaults = _ApplicationBase.GetDefaults(version, platform);

            defaults["DefaultHysteresis"] = 0L;
            // Threshold defaults are in tenths, matching SensorEdit's ×10 scaling, so 7500
            // corresponds to a threshold of 750.
            defaults["DefaultMinimumThreshold"] = 0L;
            defaults["DefaultMaximumThreshold"] = 7500L;
            defaults["DefaultCalibration1"] = 500L;
            defaults["DefaultCalibration2"] = 4500L;
            defaults["DefaultCalibration4"] = 7500L;   

            // The check ignores case because the platform is upper-cased first, and a null
            // platform throws. The low 16 bits of the GEN2 value are 0x02EE, which is 750, the
            // same delay GetStabilizationDelay would read from the plain 750.
            if (platform.ToUpper().Contains("GEN2"))
            {
                defaults["DefaultCalibration3"] = 0b0011_0000_0010_1110_1110L;
            }
            else
            {
                defaults["DefaultCalibration3"] = 750L;
            }

            return defaults;
        }
        #endregion
        #region CalibrateFrame
        public static byte[] CalibrateFrame(long sensorID, int actualValue, int measuredValue, int queueID, Version sensorVersion)
        {
            byte[] returnValue = null;
            if (sensorVersion < new Version("25.46.42.8"))
            {
                returnValue = new byte[8];
                returnValue[0] = MSAPI.CMD_APPCMD_REQUEST;
                Array.Copy(BitConverter.GetBytes(sensorID), 0, returnValue, 1, 4);
                returnValue[5] = (byte)(actualValue == 0 ? 3 : 4);
                Array.Copy(BitConverter.GetBytes(Convert.ToInt16(actualValue)), 0, returnValue, 6, 2);
            }
            else
            {
                // The 11-byte frame has code 5 or 6 in byte 5, queueID truncated to one byte in
                // byte 6, actualValue in bytes 7-8 and measuredValue in bytes 9-10.
                // Convert.ToInt16 throws OverflowException for values outside -32768 to 32767.
                returnValue = new byte[11];
                returnValue[0] = MSAPI.CMD_APPCMD_REQUEST;
                Array.Copy(BitConverter.GetBytes(sensorID), 0, returnValue, 1, 4);
                returnValue[5] = (byte)(actualValue == 0 ? 5 : 6);
                returnValue[6] = (byte)queueID;
                Array.Copy(BitConverter.GetBytes(Convert.ToInt16(actualValue)), 0, returnValue, 7, 2);
                Array.Copy(BitConverter.GetBytes(Convert.ToInt16(measuredValue)), 0, returnValue, 9, 2);
            }
            return returnValue;
        }
        #endregion

        #region UpdateSensorHeartBeat

        public static void UpdateSensorHeartBeat(Sensor sens, double heartBeat, bool sendSensorUpdate)
        {

            // The aware-state interval is pulled down so it never exceeds the report interval. For
            // example, a heartbeat of 5 with an active interval of 10 leaves both at 5.
            sens.ReportInterval = heartBeat;
            if (sens.ReportInterval < sens.ActiveStateInterval)
                sens.ActiveStateInterval = sens.ReportInterval;

            // This is an assignment, not an OR, so passing false clears a flag that was set
            // earlier.
            sens.GeneralConfigDirty = sendSensorUpdate;
        }
        #endregion

        /// <summary>
        /// Each argument is optional. A null leaves that setting and its dirty flag untouched.
        /// The dirty flags are then ORed, so flags set before this call stay set.
        /// </summary>
        public static new void SensorEdit(ISensor sens, double? heartBeat, double? awareStateHeartBeat, int? assessmentsPerHeartBeat, double? minimumThreshold, double? maximumThreshold, double? awareStateBuffer, int? stabilizationDelay, int? failedTransmissionsBeforeLinkMode)
        {
            // new Version throws if FirmwareVersion is not a parseable version string. The
            // defaults are only consulted for the measurement count.
            Dictionary<string, object> defaults = GetDefaults(new Version(sens.FirmwareVersion), sens.GenerationType);

            bool generalConfigDirty = false;
            bool generalConfig2Dirty = false;
            bool profileConfigDirty = false;
            bool profileConfig2Dirty = false;

            if (heartBeat != null)
            {
                // The heartbeat is clamped to 0.017–720. If an aware-state value is also given, it
                // is capped to this heartbeat before its own clamp below. Otherwise the sensor's
                // current aware-state interval is lowered directly.
                if (heartBeat < 0.017)
                    heartBeat = 0.017;
                if (heartBeat > 720)
                    heartBeat = 720;
                if (awareStateHeartBeat != null)
                {
                    if (heartBeat < awareStateHeartBeat)
                        awareStateHeartBeat = heartBeat;
                }
                else if (heartBeat < sens.ActiveStateInterval) sens.ActiveStateInterval = heartBeat ?? _ApplicationBase.DefaultReportInterval;

                sens.ReportInterval = heartBeat ?? _ApplicationBase.DefaultReportInterval;
                generalConfigDirty = true;
            }
            if (awareStateHeartBeat != null)
            {
                if (awareStateHeartBeat < 0.017)
                    awareStateHeartBeat = 0.017;
                if (awareStateHeartBeat > 720)
                    awareStateHeartBeat = 720;
                // The comparison is repeated because the clamp above can change
                // awareStateHeartBeat. When no heartbeat is given, the sensor's stored
                // ReportInterval is the cap: for example, a ReportInterval of 10 and a request of
                // 30 give 10.
                if (heartBeat != null)
                {
                    if (heartBeat < awareStateHeartBeat)
                        awareStateHeartBeat = heartBeat;
                }
                else if (sens.ReportInterval < awareStateHeartBeat)
                    awareStateHeartBeat = sens.ReportInterval;

                sens.ActiveStateInterval = awareStateHeartBeat ?? _ApplicationBase.DefaultActiveStateInterval;
                generalConfigDirty = true;
            }
            if (assessmentsPerHeartBeat != null)
            {
                // The count is clamped to 1–250 and belongs to the profile config group.
                if (assessmentsPerHeartBeat < 1)
                    assessmentsPerHeartBeat = 1;
                if (assessmentsPerHeartBeat > 250)
                    assessmentsPerHeartBeat = 250;
                sens.MeasurementsPerTransmission = assessmentsPerHeartBeat ?? Convert.ToInt32(defaults["DefaultMeasurementsPerTransmission"]);
                profileConfigDirty = true;
            }
            if (minimumThreshold != null)
            {
                // Thresholds are clamped to 0–750 and stored in tenths. Convert.ToInt64 rounds to
                // the nearest whole number, so 12.34 becomes 123.
                if (minimumThreshold < 0)
                    minimumThreshold = 0;
                if (minimumThreshold > 750)
                    minimumThreshold = 750;
                sens.MinimumThreshold = Convert.ToInt64(minimumThreshold * 10);
                profileConfigDirty = true;
            }
            if (maximumThreshold != null)
            {
                if (maximumThreshold < 0)
                    maximumThreshold = 0;
                if (maximumThreshold > 750)
                    maximumThreshold = 750;
                sens.MaximumThreshold = Convert.ToInt64(maximumThreshold * 10);
                // Because the minimum is written first, a call that sets both values compares
                // against the new minimum. For example, min 50 and max 20 store 500 for both.
                if (sens.MaximumThreshold < sens.MinimumThreshold)
                    sens.MaximumThreshold = sens.MinimumThreshold;
                profileConfigDirty = true;
            }
            if (awareStateBuffer != null)
            {
                if (awareStateBuffer < 0)
                    awareStateBuffer = 0;
                if (awareStateBuffer > 5)
                    awareStateBuffer = 5;

                // The buffer is clamped to 0–5 and stored in tenths, so 2.5 becomes 25.
                sens.Hysteresis = Convert.ToInt64(awareStateBuffer * 10);
                profileConfigDirty = true;
            }

            if (stabilizationDelay != null)
            {
                // Clamping to 60000 keeps the value within the 16 bits that SetStabilizationDelay
                // reserves for it.
                if (stabilizationDelay < 0)
                {
                    stabilizationDelay = 0;
                }
                else if (stabilizationDelay > 60000)
                {
                    stabilizationDelay = 60000;
                }
                SetStabilizationDelay(sens, stabilizationDelay ?? 750);
                profileConfig2Dirty = true;
            }

            if (failedTransmissionsBeforeLinkMode != null)
            {
                // The retry count is clamped to 0–10 and marks the second general config group,
                // not the first.
                if (failedTransmissionsBeforeLinkMode < 0)
                    failedTransmissionsBeforeLinkMode = 0;
                if (failedTransmissionsBeforeLinkMode > 10)
                    failedTransmissionsBeforeLinkMode = 10;
                sens.Recovery = failedTransmissionsBeforeLinkMode ?? _ApplicationBase.DefaultRecovery;
                generalConfig2Dirty = true;
            }

            sens.GeneralConfigDirty |= generalConfigDirty;
            sens.GeneralConfig2Dirty |= generalConfig2Dirty;
            sens.ProfileConfigDirty |= profileConfigDirty;
            sens.ProfileConfig2Dirty |= profileConfig2Dirty;
        }

        public static int GetStabilizationDelay(ISensor sensor)
        {
            // This returns the low 16 bits only. For example, 0x302EE gives 0x02EE, which is 750.
            return (int)(sensor.Calibration3 & 0xFFFF);
        }

        public static void SetStabilizationDelay(ISensor sensor, int value)
        {
            // The mask 4294901760 is 0xFFFF0000. Casting Calibration3 to uint drops anything above
            // bit 31, and the mask then keeps bits 16–31. For example, 0x302EE with a value of
            // 1000 gives 0x30000 | 0x3E8 = 0x303E8. Values above 65535 would spill into the kept
            // bits, which SensorEdit's 60000 cap prevents.
            long mask = 4294901760;
            long cal3 = (uint)sensor.Calibration3 & mask;
            sensor.Calibration3 = cal3 | (uint)value;
        }
    }
    #endregion
}
