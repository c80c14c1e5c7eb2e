/*
 * Decodes a two-byte pressure reading in tenths, supplies defaults with a 500 ceiling, builds
 * version-dependent calibration frames, and applies clamped setting changes to a sensor.
 * SensorEdit takes the threshold ceiling from its caller rather than a fixed limit, and it
 * collects per-group dirty flags that are ORed into the sensor at the end. Heartbeat handling runs
 * before aware-state handling so the aware-state interval can be capped by the heartbeat just
 * applied.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using BaseApplication;


namespace Belvador
{
	#region PressureNPSIBase
	public class PressureNPSIBase : _ApplicationBase
	{
		public static new long BelvadorApplicationID { get { return 83L; } }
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


		public static new PressureNPSIBase Create(int state, byte[] rawData)
		{
			PressureNPSIBase returnSensorMessage = new PressureNPSIBase();


			// The two bytes at offset 0 are an unsigned count of tenths, so a raw 5000 gives
			// 500.0. rawData needs at least two bytes.
			returnSensorMessage.Pressure = (double)BitConverter.ToUInt16(rawData, 0) / 10;

			return returnSensorMessage;
		}

		public static new Dictionary<string, object> GetDefaults(Version version, string platform)
		{
			Dictionary<string, object> defaults = _ApplicationBase.GetDefaults(version, platform);

			defaults["DefaultHysteresis"] = 0L;
			defaults["DefaultMinimumThreshold"] = 0L;
			// Thresholds are kept in tenths, the same scale SensorEdit writes, so 500 here
			// corresponds to an input of 50.
			defaults["DefaultMaximumThreshold"] = 500L;
			defaults["DefaultCalibration1"] = 500L;
			defaults["DefaultCalibration2"] = 4500L;
			defaults["DefaultCalibration4"] = 500L;

            // The low 16 bits of the GEN2 value are 0x03E8, which is 1000, the same delay as the
            // non-GEN2 default.
            if (platform.ToUpper().Contains("GEN2"))
            {
                defaults["DefaultCalibration3"] = 0b0011_0000_0011_1110_1000L;
            }
            else
            {
                defaults["DefaultCalibration3"] = 1000L;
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
			
			// The active interval is capped at the new report interval. The dirty flag is
			// overwritten, so false cancels a pending general config update.
			sens.ReportInterval = heartBeat;
			if (sens.ReportInterval < sens.ActiveStateInterval)
				sens.ActiveStateInterval = sens.ReportInterval;

			sens.GeneralConfigDirty = sendSensorUpdate;
		}
		#endregion

		/// <summary>
		/// Unlike the other pressure base, the threshold ceiling comes from maxTransducerValue and
		/// the stabilisation delay replaces all of Calibration3. Any other bits in Calibration3 are
		/// lost. Null arguments leave their settings and dirty flags alone.
		/// </summary>
		public static void SensorEdit(ISensor sens, int maxTransducerValue, double? heartBeat, double? awareStateHeartBeat, int? assessmentsPerHeartBeat, double? minimumThreshold, double? maximumThreshold, double? awareStateBuffer, int? stabilizationDelay, int? failedTransmissionsBeforeLinkMode)
		{
			// Parsing FirmwareVersion throws on a malformed string. The defaults are read only for
			// the measurement count.
			Dictionary<string, object> defaults = GetDefaults(new Version(sens.FirmwareVersion), sens.GenerationType);

			bool generalConfigDirty = false;
			bool generalConfig2Dirty = false;
			bool profileConfigDirty = false;
			bool profileConfig2Dirty = false;

			if (heartBeat != null)
			{
				// The heartbeat is clamped to 0.017–720. A given aware-state value is capped to it
				// here, and otherwise the stored aware-state interval is lowered when it is
				// larger.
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
				// When no heartbeat was passed, the stored ReportInterval caps the aware-state
				// value, so both interval settings end up with the aware-state no larger than the
				// report interval.
				if (awareStateHeartBeat < 0.017)
					awareStateHeartBeat = 0.017;
				if (awareStateHeartBeat > 720)
					awareStateHeartBeat = 720;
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
				if (assessmentsPerHeartBeat < 1)
					assessmentsPerHeartBeat = 1;
				if (assessmentsPerHeartBeat > 250)
					assessmentsPerHeartBeat = 250;
				sens.MeasurementsPerTransmission = assessmentsPerHeartBeat ?? Convert.ToInt32(defaults["DefaultMeasurementsPerTransmission"]);
				profileConfigDirty = true;
			}
			if (minimumThreshold != null)
			{
				if (minimumThreshold < 0)
					minimumThreshold = 0;
				// The ceiling is maxTransducerValue in input units and is stored ×10. With 500, an
				// input of 600 is clamped and stored as 5000.
				if (minimumThreshold > maxTransducerValue)
					minimumThreshold = maxTransducerValue;
				sens.MinimumThreshold = Convert.ToInt64(minimumThreshold * 10);
				profileConfigDirty = true;
			}
			if (maximumThreshold != null)
			{
				if (maximumThreshold < 0)
					maximumThreshold = 0;
				if (maximumThreshold > maxTransducerValue)
					maximumThreshold = maxTransducerValue;
				sens.MaximumThreshold = Convert.ToInt64(maximumThreshold * 10);
				// The maximum is raised to the stored minimum when it falls below it, and the
				// minimum was already written above when both are given.
				if (sens.MaximumThreshold < sens.MinimumThreshold)
					sens.MaximumThreshold = sens.MinimumThreshold;
				profileConfigDirty = true;
			}
			if (awareStateBuffer != null)
			{
				// The buffer is clamped to 0–5 and stored in tenths, so 3.2 becomes 32.
				if (awareStateBuffer < 0)
					awareStateBuffer = 0;
				if (awareStateBuffer > 5)
					awareStateBuffer = 5;

					sens.Hysteresis = Convert.ToInt64(awareStateBuffer * 10);
				profileConfigDirty = true;
			}

            if (stabilizationDelay != null)
            {
                // Out-of-range delays are written as 0 or 60000. Any write replaces the packed
                // GEN2 default: 0x303E8 with a delay of 500 becomes plain 500.
                if (stabilizationDelay < 0)
                {
                    sens.Calibration3 = 0;
                    profileConfig2Dirty = true;
                }
                else if (stabilizationDelay > 60000)
                {
                    sens.Calibration3 = 60000;
                    profileConfig2Dirty = true;
                }
                else
                {
                    sens.Calibration3 = stabilizationDelay ?? Convert.ToInt64(defaults["DefaultCalibration3"]);
                    profileConfig2Dirty = true;
                }
            }

            if (failedTransmissionsBeforeLinkMode != null)
            {
                // The retry count is clamped to 0–10 and marks the second general config group.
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
	}
	#endregion
}
