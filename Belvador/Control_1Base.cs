using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;

namespace Belvador
{
    /// <summary>
    /// Device profile for the two-relay controller: decodes relay states, builds relay command
    /// frames and clamps edited settings into the sensor's config fields.
    /// </summary>
    public class Control_1Base : _ApplicationBase
    {
        public static long BelvadorApplicationID
        {
            get { return 12; }
        }

        public static eApplicationProfileType ProfileType
        {
            get { return eApplicationProfileType.Interval; }
        }


        public bool RelayState1;
        public bool RelayState2;


        public override List<Datum> Data
        {
            get
            {
                return new List<Datum>() 
				{
					new Datum("RelayState1", RelayState1),
					new Datum("RelayState2", RelayState2)
				};
            }
        }

        public static Control_1Base Create(int state, byte[] rawData)
        {
            Control_1Base t = new Control_1Base();
            // Only bits 0 and 1 of the first byte are read; any other bits are ignored, and an
            // empty rawData throws.
            t.RelayState1 = (rawData[0] & 0x01) != 0;
            t.RelayState2 = (rawData[0] & 0x02) != 0;

            return t;
        }


        /// <summary>
        /// Creates a byte array for sending a command.
        /// </summary>
        /// <param name="sensorID">The Sensor ID of the device you wish to send this command to.</param>
        /// <param name="state1">The desired state (toggle/pulse/off/on) of relay 1</param>
        /// <param name="state2">The desired state (toggle/pulse/off/on) of relay 2</param>
        /// <param name="time1">The amount of time relay 1 should be in the pulsed state, before returning back to its pre-pulsed state.</param>
        /// <param name="time2">The amount of time relay 2 should be in the pulsed state, before returning back to its pre-pulsed state.</param>
        /// <param name="queueID">Random byte generated from 0 to 255.  This value is returned to you during the ACK process, which is how you will be able to match up an acknowledgement to the message you sent.</param>
        /// <returns>Returns the command frame.</returns>
        public static byte[] ControlFrame(long sensorID, Int32 state1, Int32 state2, UInt16 time1, UInt16 time2, Int32 queueID)
        {
            // Layout: application command, 4-byte sensor ID, type byte, two relay states, two 2-byte
            // pulse times, queue ID = 13 bytes.
            byte[] retVal = new byte[13];
            retVal[0] = MSAPI.CMD_APPCMD_REQUEST;
            // BitConverter is little-endian on the usual platforms, so this copies the low 4 bytes
            // of the 8-byte long; IDs above 32 bits are truncated.
            Array.Copy(BitConverter.GetBytes(sensorID), 0, retVal, 1, 4);
            retVal[5] = 0x03; //Control_1Base
            // The state is cast to a byte, so values above 255 keep only their low 8 bits.
            retVal[6] = (byte)state1; //Relay 1 (2^0) .. 
            retVal[7] = (byte)state2; //Relay 2 (2^1)
            //Pulse
            if (time1 < 0) time1 = 0;
            if (time1 > 0xA8C0) time1 = 0xA8C0; //43200 max
            if (time2 < 0) time2 = 0;
            if (time2 > 0xA8C0) time2 = 0xA8C0; //43200 max
            // Each UInt16 gives exactly 2 bytes, which fill offsets 8-9 and 10-11.
            Array.Copy(BitConverter.GetBytes(time1), 0, retVal, 8, 2);
            Array.Copy(BitConverter.GetBytes(time2), 0, retVal, 10, 2);

            // Only the low byte of queueID is sent; for example 300 goes out as 44.
            retVal[12] = (byte)queueID;
            
            return retVal;
        }

        public static Dictionary<string, object> GetDefaults(Version version, string platform)
        {
            Dictionary<string, object> defaults = _ApplicationBase.GetDefaults(version, platform);

            defaults["DefaultTransmitIntervalLink"] = (version < new Version("2.5.2.0")) ? 101 : 1;
            defaults["DefaultHysteresis"] = Convert.ToInt64(60);
            defaults["DefaultCalibration1"] = Convert.ToInt64(0);
			defaults["DefaultCalibration2"] = Convert.ToInt64(0);
			defaults["DefaultCalibration3"] = Convert.ToInt64(0);
			defaults["DefaultCalibration4"] = Convert.ToInt64(0);

            return defaults;
        }


        /// <summary>
        /// Used General Config 1 frame.
        /// </summary>
        /// <param name="sens"></param>
        /// <param name="heartBeat"></param>
        /// <param name="sendSensorUpdate"></param>
		public static void UpdateSensorHeartBeat(BaseApplication.Sensor sens, double heartBeat, bool sendSensorUpdate)
		{
			sens.ReportInterval = heartBeat;

			// Hysteresis is held in seconds and the interval in minutes, so it is divided by 60
			// before comparing. Integer division applies, so 90 s counts as 1 minute.
			if (sens.ReportInterval < (sens.Hysteresis / 60))
			{
				// The poll takes the heartbeat, converted from minutes to seconds.
				sens.Hysteresis = Convert.ToInt64(sens.ReportInterval * 60);
				sens.ProfileConfigDirty = sendSensorUpdate;
			}
			// The active-state interval always tracks the report interval on this device.
			sens.ActiveStateInterval = sens.ReportInterval;
			sens.GeneralConfigDirty = sendSensorUpdate;
		}

        [Obsolete("This method is deprecated.  Use the SensorEdit method instead.")]
        public static void UpdateSensorGeneralConfig1(BaseApplication.Sensor sens, double heartBeat, Int32 transmitIntervalLink, bool sendSensorUpdate)
        {
            sens.ReportInterval = heartBeat;
            sens.ActiveStateInterval = sens.ReportInterval;

            if (sens.ReportInterval < (sens.Hysteresis / 60))
            {
                sens.Hysteresis = Convert.ToInt64(sens.ReportInterval * 60);
                sens.ProfileConfigDirty = sendSensorUpdate;
            }

            // The link setting is clamped to 0..250.
            if (transmitIntervalLink < 0) transmitIntervalLink = 0;
            else if (transmitIntervalLink > 250) transmitIntervalLink = 250;

            sens.TransmitIntervalLink = transmitIntervalLink;
            sens.GeneralConfigDirty = sendSensorUpdate;
        }

        /// <summary>
        /// Use General Config 2 Frame.
        /// </summary>
        /// <param name="sens"></param>
        /// <param name="recovery"></param>
        /// <param name="sendSensorUpdate"></param>
        [Obsolete("This method is deprecated.  Use the SensorEdit method instead.")]
        public static void UpdateSensorGeneralConfig2(BaseApplication.Sensor sens, Int32 recovery, bool sendSensorUpdate)
        {
			if (recovery < 0) recovery = 0;
			else if (recovery > 10) recovery = 10;

            sens.Recovery = recovery;
            sens.GeneralConfig2Dirty = sendSensorUpdate;
        }

        /// <summary>
        /// Use Profile Config 1 Frame.
        /// </summary>
        /// <param name="sens"></param>
        /// <param name="pollrate"></param>
        /// <param name="sendSensorUpdate"></param>
        [Obsolete("This method is deprecated.  Use the SensorEdit method instead.")]
        public static void UpdateSensorProfileConfig1(BaseApplication.Sensor sens, double pollrate, bool sendSensorUpdate)
        {
            // Poll rate is in minutes and hysteresis in seconds; 2.5 minutes becomes 150.
            sens.Hysteresis = (long)(pollrate * 60);

            // The poll is capped so it never exceeds the heartbeat, both compared in minutes.
            if (sens.ReportInterval < (sens.Hysteresis / 60))
                sens.Hysteresis = Convert.ToInt64(sens.ReportInterval * 60);

            sens.ProfileConfigDirty = sendSensorUpdate;
        }

        /// <summary>
        /// Use Profile Config 2 Frame.
        /// </summary>
        /// <param name="sens"></param>
        /// <param name="defaultState1"></param>
        /// <param name="defaultState2"></param>
        /// <param name="pairedSensorID1"></param>
        /// <param name="pairedSensorID2"></param>
        /// <param name="sendSensorUpdate"></param>
        [Obsolete("This method is deprecated.  Use the SensorEdit method instead.")]
        public static void UpdateSensorProfileConfig2(BaseApplication.Sensor sens, bool defaultState1, bool defaultState2, long pairedSensorID1, long pairedSensorID2, bool sendSensorUpdate)
        {
            Int64 ds1 = Int64.MinValue;
            Int64 ds2 = Int64.MinValue;

            if (defaultState1) ds1 = 1; else ds1 = 0;
            if (defaultState2) ds2 = 1; else ds2 = 0;

			// A zero, negative or long.MaxValue ID counts as "no pairing" and falls back to the
			// default pairing value.
			if (pairedSensorID1 < 1 || pairedSensorID1 == long.MaxValue) pairedSensorID1 = DefaultCalibration3;
			if (pairedSensorID2 < 1 || pairedSensorID2 == long.MaxValue) pairedSensorID2 = DefaultCalibration4;

            // Calibration1 and Calibration2 carry the relay default states as 1 or 0; Calibration3
            // and Calibration4 carry the paired sensor IDs.
            sens.Calibration1 = ds1;
            sens.Calibration2 = ds2;
            sens.Calibration3 = pairedSensorID1;
            sens.Calibration4 = pairedSensorID2;
            sens.ProfileConfig2Dirty = sendSensorUpdate;
        }

        /// <summary>
        /// Edits the sensor's configuration.
        /// </summary>
        /// <param name="sens"></param>
        /// <param name="heartBeat"></param>
        /// <param name="pollInterval"></param>
        /// <param name="defaultStateRelay1"></param>
        /// <param name="pairedSensorIDRelay1"></param>
        /// <param name="defaultStateRelay2"></param>
        /// <param name="pairedSensorIDRelay2"></param>
        /// <param name="failedTransmissionsBeforeLinkMode"></param>
        public static void SensorEdit(BaseApplication.ISensor sens, double? heartBeat, double? pollInterval, bool? defaultStateRelay1, long? pairedSensorIDRelay1, bool? defaultStateRelay2, long? pairedSensorIDRelay2, int? failedTransmissionsBeforeLinkMode)
        {
            // The result is computed but not used below; later fallbacks use the Default* members
            // instead.
            Dictionary<string, object> defaults = GetDefaults(new Version(sens.FirmwareVersion), sens.GenerationType);

            bool updateConfig1 = false;
            bool updateConfig2 = false;
            bool updateProfile1 = false;
            bool updateProfile2 = false;

            if (heartBeat != null)
            {
                // The heartbeat is in minutes: 0.017 is about 1 second and 720 is 12 hours.
                if (heartBeat < 0.017) heartBeat = 0.017;
                if (heartBeat > (12 * 60)) heartBeat = (double)(12 * 60);

				sens.ActiveStateInterval = heartBeat ?? DefaultReportInterval;
				sens.ReportInterval = heartBeat ?? DefaultReportInterval;
                updateConfig1 = true;
            }
            if (pollInterval != null)
            {
                if (pollInterval < 5) pollInterval = 5;
                // The poll interval is limited to 5..720 minutes.
                if (pollInterval > ((double)(24 * 60) / (double)2)) pollInterval = ((double)(24 * 60) / (double)2);
                // The poll may not exceed the heartbeat; when it does, the heartbeat minutes are
                // used instead, converted to seconds.
                if (sens.ReportInterval < pollInterval) sens.Hysteresis = Convert.ToInt64(sens.ReportInterval * 60);
                else sens.Hysteresis = Convert.ToInt64(pollInterval * 60);
                updateProfile1 = true;
            }
            if (defaultStateRelay1 != null)
            {
                if (defaultStateRelay1 == true) sens.Calibration1 = 0x00000001;
                else sens.Calibration1 = 0x00000000;
                updateProfile2 = true;
            }
            if (pairedSensorIDRelay1 != null)
            {
				// The value is non-null here, so it is stored unchanged with no range check,
				// unlike the obsolete path.
				sens.Calibration3 = pairedSensorIDRelay1 ?? long.MinValue;
                updateProfile2 = true;
            }
            if (defaultStateRelay2 != null)
            {
                if (defaultStateRelay2 == true) sens.Calibration2 = 0x00000001;
                else sens.Calibration2 = 0x00000000;
                updateProfile2 = true;
            }
            if (pairedSensorIDRelay2 != null)
            {
				sens.Calibration4 = pairedSensorIDRelay2 ?? long.MinValue;
                updateProfile2 = true;
            }
            if (failedTransmissionsBeforeLinkMode != null)
            {
                if (failedTransmissionsBeforeLinkMode < 0) failedTransmissionsBeforeLinkMode = 0;
                if (failedTransmissionsBeforeLinkMode > 10) failedTransmissionsBeforeLinkMode = 10;
				sens.Recovery = failedTransmissionsBeforeLinkMode ?? DefaultRecovery;
                updateConfig2 = true;
            }

            // The flags are ORed, so a pending change from an earlier edit stays marked.
            sens.GeneralConfigDirty |= updateConfig1;
            sens.GeneralConfig2Dirty |= updateConfig2;
            sens.ProfileConfigDirty |= updateProfile1;
            sens.ProfileConfig2Dirty |= updateProfile2;
        }
    }
}
