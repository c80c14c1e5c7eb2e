/*
 * Decodes a one-byte motion event into a force flag and a per-axis direction, and edits the
 * sensor's reporting, performance, g-force threshold and recovery settings. Create reads only
 * rawData[0]: bit 6 says force was detected, and for each axis one bit marks movement while the
 * bit below it gives the sign. SensorEdit clamps each setting and ORs dirty flags as the other
 * sensor types do. It writes the performance choice to Calibration1 and the g-force threshold into
 * byte 1 of Calibration2, both under ProfileConfig2Dirty. Calibration1Value and Calibration2Value
 * compute the same encodings without touching a sensor.
 */
using System;
using System.Collections.Generic;
using System.Text;
namespace Belvador
{
	public partial class AccelerometerTriggeredBase : _ApplicationBase
	{
		public static long BelvadorApplicationID { get { return 16; } }
        public static eApplicationProfileType ProfileType { get { return eApplicationProfileType.Interval; } }
        public bool ForceDetected { get; set; }
		public int Xval { get; set; }
		public int Yval { get; set; }
		public int Zval { get; set; }
        public override List<Datum> Data
        {
            get
            {
                return new List<Datum> {
					new Datum("ForceDetected", ForceDetected)
					,new Datum("Xval", Xval)
					,new Datum("Yval", Yval)
					,new Datum("Zval", Zval)					
                };
            }
        }
		public static AccelerometerTriggeredBase Create(int state, byte[] rawData)
		{
            AccelerometerTriggeredBase result = new AccelerometerTriggeredBase();
			// Bit 64 gates everything; without it all axes report 0 even if other bits are set. X
			// uses bits 1 (moved) and 0 (negative), Y uses bits 3 and 2, and Z uses bits 5 and 4.
			// For example, 0x4E = 64+8+4+2 gives ForceDetected, X=+1, Y=-1 and Z=0.
			if ((rawData[0] & 64) == 64)
			{
				result.ForceDetected = true;
				result.Xval = (rawData[0] & 2) == 2 ? ((rawData[0] & 1) == 1 ? -1 : 1) : 0;
				result.Yval = (rawData[0] & 8) == 8 ? ((rawData[0] & 4) == 4 ? -1 : 1) : 0;
				result.Zval = (rawData[0] & 32) == 32 ? ((rawData[0] & 16) == 16 ? -1 : 1) : 0;
			}
			else
			{
				result.ForceDetected = false;
				result.Xval = 0;
				result.Yval = 0;
				result.Zval = 0;
			}
			return result;
		}
		public static void SensorEdit(
				BaseApplication.ISensor sens,
				double? heartBeat,
				bool? performance,
				double? gForce,

				double? awareStateHeartBeat,

				int? failedTransmissionsBeforeLinkMode)
		{
			var d = GetDefaults(new Version(sens.FirmwareVersion), sens.GenerationType);
			var generalConfig = false;
			var generalConfig2 = false;
			var profileConfig = false;
			var profile2Config = false;
			#region 1.3.0
			if (heartBeat != null)
			{
				// The heartbeat is clamped to [0.017, 720] and then limits the aware interval, as
				// in the other sensor types.
				if (heartBeat < 0.017)
				{
					heartBeat = 0.017;//1 per second
				}
                if (heartBeat > (12 * 60)) heartBeat = 12 * 60;
				if (awareStateHeartBeat != null)
				{
					if (heartBeat < awareStateHeartBeat)
					{
						awareStateHeartBeat = heartBeat;
					}
				}
				else if (heartBeat < sens.ActiveStateInterval)
				{
                    sens.ActiveStateInterval = heartBeat ?? _ApplicationBase.DefaultReportInterval;
				}
                sens.ReportInterval = heartBeat ?? _ApplicationBase.DefaultReportInterval;
				generalConfig = true;
			}
			// The aware interval has only the lower clamp here. It is capped by ReportInterval,
			// which already holds the new heartbeat if one was passed above.
			if (awareStateHeartBeat != null)
			{
				if (awareStateHeartBeat < 0.017) awareStateHeartBeat = 0.017;//1 per second
				if (sens.ReportInterval < awareStateHeartBeat) awareStateHeartBeat = sens.ReportInterval;
				sens.ActiveStateInterval = awareStateHeartBeat ?? _ApplicationBase.DefaultActiveStateInterval;
				generalConfig = true;
			}
			if (performance != null)
			{
				// true writes 1180417 and false writes 1180457, the same values Calibration1Value
				// returns for Performance_Power and for any other value. GetDefaults uses the
				// false value.
				if (performance ?? true)
					sens.Calibration1 = 1180417;
				else
					sens.Calibration1 = 1180457;
				profile2Config = true;
			}
			if (gForce != null)
			{
				// Only byte 1 of Calibration2's bytes is replaced, and the others keep their old
				// contents. ToUInt32 reads back just the first four bytes.
				var sensCal2 = BitConverter.GetBytes(sens.Calibration2);
				// gForce is non-null inside this branch, so the fallback is not taken.
				var gForceValue = gForce ?? 40478;
				if (gForceValue > 8) gForceValue = 8;
				if (gForceValue < 0.063) gForceValue = 0.063;
				// The threshold is clamped to [0.063, 8] g and stored as steps of 0.063 plus 128.
				// For example, 2.0 / 0.063 = 31.75 rounds to 32, giving byte 160. The clamped
				// range maps to 129..255, so it fits a byte.
				sensCal2[1] = Convert.ToByte(Math.Round(gForceValue / 0.063, 0) + 128);
				sens.Calibration2 = BitConverter.ToUInt32(sensCal2, 0);
				profile2Config = true;
			}
			if (failedTransmissionsBeforeLinkMode != null)
			{
				if (failedTransmissionsBeforeLinkMode < 0)
					failedTransmissionsBeforeLinkMode = 0;
				if (failedTransmissionsBeforeLinkMode > 10)
					failedTransmissionsBeforeLinkMode = 10;
				sens.Recovery = failedTransmissionsBeforeLinkMode ?? _ApplicationBase.DefaultRecovery;
				generalConfig2 = true;
			}
			#endregion 1.3.0
			sens.GeneralConfigDirty |= generalConfig;
			sens.GeneralConfig2Dirty |= generalConfig2;
			sens.ProfileConfigDirty |= profileConfig;
			sens.ProfileConfig2Dirty |= profile2Config;
		}
		public static Dictionary<string, object> GetDefaults(Version version, string platform)
		{
			var d = _ApplicationBase.GetDefaults(version, platform);
			d["DefaultCalibration1"] = (long)1180457;
			d["DefaultCalibration2"] = (long)0x9E1E;
			d["DefaultCalibration3"] = (long)1;
			d["DefaultCalibration4"] = (long)0xFFFFFFFF;
			return d;
		}
        public static void UpdateSensorHeartBeat(BaseApplication.Sensor sens, double heartBeat, bool sendSensorUpdate)
        {
            sens.ReportInterval = heartBeat;
            if (sens.ReportInterval < sens.ActiveStateInterval)
                sens.ActiveStateInterval = sens.ReportInterval;
            // Assigned rather than ORed, so false clears a pending general-config flag.
            sens.GeneralConfigDirty = sendSensorUpdate;
        }
        /// <summary>
        /// Performance_Power is 0 and Performance_Battery is 1.
        /// </summary>
        public enum Performance
        {
            Performance_Power = 0,
            Performance_Battery,
        }


        /// <summary>
        /// Power maps to 1180417 and every other value to 1180457, matching SensorEdit's true/false
        /// choice; the initial -1 is always overwritten.
        /// </summary>
        public static long Calibration1Value(Performance performance)
        {
            long result = -1;
            if (performance.Equals(Performance.Performance_Power))
                result = 1180417;
            else
                result = 1180457;
            return result;
        }
        /// <summary>
        /// Applies the same encoding as SensorEdit's gForce branch to a plain value and returns the
        /// first four bytes as unsigned, so the result is never negative. For example, calibration2
        /// 0 with 1.0 g: 1 / 0.063 = 15.87 rounds to 16, plus 128 is 0x90, giving 0x9000 on a
        /// little-endian machine.
        /// </summary>
        public static long Calibration2Value(long calibration2, double gforce)
        {
            byte[] sensCal2 = BitConverter.GetBytes(calibration2);
            double gForceValue = gforce;
            if (gForceValue > 8)
                gForceValue = 8;
            if (gForceValue < 0.063)
                gForceValue = 0.063;
            sensCal2[1] = Convert.ToByte(Convert.ToInt32(Math.Round(gForceValue / 0.063, 0)) + 128);
            return Convert.ToInt64(BitConverter.ToUInt32(sensCal2, 0));
        }
	}
}
