/*
 * Decodes three-axis readings from a raw report, exposes them as named data, and edits the
 * sensor's reporting and recovery settings. Create reads three signed 16-bit counts and divides
 * each by 1000. Data packages whatever the properties hold when it is read. SensorEdit clamps each
 * supplied setting, writes it onto the sensor and ORs the matching dirty flag, so changes still
 * pending from earlier edits stay marked. UpdateSensorHeartBeat is a shorter path that sets only
 * the report interval, and GetDefaults adds zero calibration defaults on top of the shared ones.
 */
using System;
using System.Collections.Generic;
using System.Text;
namespace Belvador
{
	public partial class AccelerometerBase : _ApplicationBase
	{
		/// <summary>
		/// Fixed identifier for this application type; each class in these files returns its own
		/// value (15, 16, 17, 18, 154).
		/// </summary>
		public static long BelvadorApplicationID { get { return 15; } }
        public static eApplicationProfileType ProfileType { get { return eApplicationProfileType.Interval; } }
		public double Xval { get; set; }
		public double Yval { get; set; }
		public double Zval { get; set; }
        public override List<Datum> Data
        {
            get
            {
                // A new list is built on every read, so callers get a snapshot of the current
                // values.
                return new List<Datum> {
					new Datum("Xval", Xval)
					,new Datum("Yval", Yval)
					,new Datum("Zval", Zval)					
                };
            }
        }
		public static AccelerometerBase Create(int state, byte[] rawData)
		{
            AccelerometerBase result = new AccelerometerBase();
			// Bytes 0-1, 2-3 and 4-5 each hold a signed 16-bit count in machine byte order, so raw
			// -1000 becomes -1.0. rawData needs at least 6 bytes or BitConverter throws, and state
			// is not read.
			result.Xval = Convert.ToDouble(BitConverter.ToInt16(rawData, 0)) / 1000.0;
			result.Yval = Convert.ToDouble(BitConverter.ToInt16(rawData, 2)) / 1000.0;
			result.Zval = Convert.ToDouble(BitConverter.ToInt16(rawData, 4)) / 1000.0;
			return result;
		}
		/// <summary>
		/// The frame is the application command byte, the low 4 bytes of the little-endian sensor
		/// ID, then 0x03. IDs above 32 bits are truncated.
		/// </summary>
		public static byte[] CalibrateFrame(long sensorID)
		{
			byte[] Data = new byte[6];
			Data[0] = MSAPI.CMD_APPCMD_REQUEST;
			// For example, ID 0x01020304 puts 04 03 02 01 into positions 1-4 on a little-endian
			// machine.
			Array.Copy(BitConverter.GetBytes(sensorID), 0, Data, 1, 4);
			Data[5] = 0x03;
			return Data;
		}
		public static Dictionary<string, object> GetDefaults(Version version, string platform)
		{
			var d = _ApplicationBase.GetDefaults(version, platform);
			d["DefaultCalibration1"] = (long)0;
			d["DefaultCalibration2"] = (long)0;
			d["DefaultCalibration3"] = (long)0;
			d["DefaultCalibration4"] = (long)0;
			return d;
		}
        public static void UpdateSensorHeartBeat(BaseApplication.Sensor sens, double heartBeat, bool sendSensorUpdate)
        {
            // The aware-state interval is lowered to the new heartbeat so it never exceeds it, and
            // a larger heartbeat leaves it as is. GeneralConfigDirty is assigned rather than ORed,
            // so passing false clears a pending flag.
            sens.ReportInterval = heartBeat;
            if (sens.ReportInterval < sens.ActiveStateInterval)
                sens.ActiveStateInterval = sens.ReportInterval;
            sens.GeneralConfigDirty = sendSensorUpdate;
        }
        public static void SensorEdit(
				BaseApplication.ISensor sens,
				double? heartBeat,
				double? awareStateHeartBeat,

				int? assessmentsPerHeartBeat,

				int? failedTransmissionsBeforeLinkMode)
        {
			// new Version throws if FirmwareVersion is not a parseable version string.
			var d = GetDefaults(new Version(sens.FirmwareVersion), sens.GenerationType);
			var generalConfig = false;
			var generalConfig2 = false;
			var profileConfig = false;
			var profile2Config = false;
			#region 1.3.0
			if (heartBeat != null)
			{
				// Heartbeat is clamped to [0.017, 720]. The inline comment ties 0.017 to once per
				// second, which makes the unit minutes and the cap 12 hours.
				if (heartBeat < 0.017) heartBeat = 0.017;//1 per second
                if (heartBeat > (12 * 60)) heartBeat = 12 * 60;
				// If both intervals are given, the aware one is capped at the heartbeat. If only
				// the heartbeat is given, the stored aware interval is lowered to it: heartBeat 5,
				// aware null and ActiveStateInterval 10 leave both at 5.
				if (awareStateHeartBeat != null)
				{
					if (heartBeat < awareStateHeartBeat)
						awareStateHeartBeat = heartBeat;
				}
				else if (heartBeat < sens.ActiveStateInterval)
				{
                    sens.ActiveStateInterval = heartBeat ?? _ApplicationBase.DefaultReportInterval;
				}
                sens.ReportInterval = heartBeat ?? _ApplicationBase.DefaultReportInterval;
				generalConfig = true;
			}
			if (awareStateHeartBeat != null)
			{
				if (awareStateHeartBeat < 0.017) //better safe than sorry
					awareStateHeartBeat = 0.017;//1 per second
                if (awareStateHeartBeat > (12 * 60)) awareStateHeartBeat = 12 * 60;
				// The aware interval is capped against the new heartbeat if one was passed, else
				// against the stored ReportInterval. For example, aware 30 with a stored report of
				// 10 becomes 10.
				if (heartBeat != null)
				{
					if (heartBeat < awareStateHeartBeat)
						awareStateHeartBeat = heartBeat;
				}
				else if (sens.ReportInterval < awareStateHeartBeat)
				{
					awareStateHeartBeat = sens.ReportInterval;
				}

				sens.ActiveStateInterval = awareStateHeartBeat ?? _ApplicationBase.DefaultActiveStateInterval;
				generalConfig = true;
			}
			if (assessmentsPerHeartBeat != null)
			{
				// Measurements per transmission are kept in 1-250; the value is non-null here, so
				// the default from d is not used.
				if (assessmentsPerHeartBeat < 1)
					assessmentsPerHeartBeat = 1;
				if (assessmentsPerHeartBeat > 250)
					assessmentsPerHeartBeat = 250;
				sens.MeasurementsPerTransmission = assessmentsPerHeartBeat ?? Convert.ToInt32(d["DefaultMeasurementsPerTransmission"]);
				profileConfig = true;
			}
			if (failedTransmissionsBeforeLinkMode != null)
			{
				// The recovery count is kept in 0-10 and flagged under GeneralConfig2Dirty rather
				// than GeneralConfigDirty.
				if (failedTransmissionsBeforeLinkMode < 0)
					failedTransmissionsBeforeLinkMode = 0;
				if (failedTransmissionsBeforeLinkMode > 10)
					failedTransmissionsBeforeLinkMode = 10;
				sens.Recovery = failedTransmissionsBeforeLinkMode ?? _ApplicationBase.DefaultRecovery;
				generalConfig2 = true;
			}
			#endregion 1.3.0
			// ORing keeps flags set by earlier edits. profile2Config is never set in this method,
			// so ProfileConfig2Dirty keeps its prior value.
			sens.GeneralConfigDirty |= generalConfig;
			sens.GeneralConfig2Dirty |= generalConfig2;
			sens.ProfileConfigDirty |= profileConfig;
			sens.ProfileConfig2Dirty |= profile2Config;
		}
	}
}
