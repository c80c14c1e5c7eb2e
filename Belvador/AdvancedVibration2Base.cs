/*
 * Holds one decoded reading from a three-axis vibration sensor, along with static helpers that
 * build command frames, parse incoming payloads, and read or write the sensor's packed settings.
 * Create turns a state value and raw payload bytes into an instance, and Data flattens its
 * properties into named Datum entries. SensorEdit clamps each requested setting and passes it to a
 * Set method. Each Set method rewrites one byte or half-word inside a shared integer field
 * (Hysteresis, MinimumThreshold, MaximumThreshold or Calibration1 to Calibration4) and keeps the
 * other bits. The matching Get methods read the same bit positions back, so each Set/Get pair must
 * agree on mask and shift, and SensorEdit finally ORs the dirty flags for the blocks it touched.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Belvador
{
	public class AdvancedVibration2Base : _ApplicationBase
	{
		/// <summary>
		/// Fixed application identifier and profile type, exposed statically so they can be read
		/// without an instance.
		/// </summary>
		public static long BelvadorApplicationID { get { return 142; } }
		public static eApplicationProfileType ProfileType { get { return eApplicationProfileType.Interval; } }

		//Received Values
		public int Mode { get; set; }
		public int DataMode { get; set; }
		public double FrequencyAxisX { get; set; }
		public double FrequencyAxisY { get; set; }
		public double FrequencyAxisZ { get; set; }
		/// <summary>
		/// Create fills only one of the four per-axis groups (velocity RMS, acceleration RMS,
		/// acceleration peak, displacement), chosen by Mode; the other groups keep their default of
		/// 0.
		/// </summary>
		public double VelocityRmsAxisX { get; set; }
		public double VelocityRmsAxisY { get; set; }
		public double VelocityRmsAxisZ { get; set; }
		/// <summary>
		/// Acceleration RMS and peak values are always whole numbers, because Create multiplies the
		/// raw 16-bit reading by 10 instead of dividing it.
		/// </summary>
		public long AccelerationRmsAxisX { get; set; }
		public long AccelerationRmsAxisY { get; set; }
		public long AccelerationRmsAxisZ { get; set; }
		public double AccelerationPeakAxisX { get; set; }
		public double AccelerationPeakAxisY { get; set; }
		public double AccelerationPeakAxisZ { get; set; }
		public double DisplacementAxisX { get; set; }
		public double DisplacementAxisY { get; set; }
		public double DisplacementAxisZ { get; set; }
		public double CrestFactorAxisX { get; set; }
		public double CrestFactorAxisY { get; set; }
		public double CrestFactorAxisZ { get; set; }
		public int DutyCycle { get; set; }
		public double Temperature { get; set; }

		public override List<Datum> Data
		{
			get
			{
				// A new list is built on every read: 22 entries in a fixed order, with names
				// matching the properties, so a new property needs its own Datum here to be
				// reported.
				return new List<Datum>()
				{
					new Datum("Mode",Mode),
					new Datum("DataMode",DataMode),
					new Datum("FrequencyAxisX",FrequencyAxisX),
					new Datum("FrequencyAxisY",FrequencyAxisY),
					new Datum("FrequencyAxisZ",FrequencyAxisZ),
					new Datum("VelocityRmsAxisX",VelocityRmsAxisX),
					new Datum("VelocityRmsAxisY",VelocityRmsAxisY),
					new Datum("VelocityRmsAxisZ",VelocityRmsAxisZ),
					new Datum("AccelerationRmsAxisX",AccelerationRmsAxisX),
					new Datum("AccelerationRmsAxisY",AccelerationRmsAxisY),
					new Datum("AccelerationRmsAxisZ",AccelerationRmsAxisZ),
					new Datum("AccelerationPeakAxisX",AccelerationPeakAxisX),
					new Datum("AccelerationPeakAxisY",AccelerationPeakAxisY),
					new Datum("AccelerationPeakAxisZ",AccelerationPeakAxisZ),
					new Datum("DisplacementAxisX",DisplacementAxisX),
					new Datum("DisplacementAxisY",DisplacementAxisY),
					new Datum("DisplacementAxisZ",DisplacementAxisZ),
					new Datum("CrestFactorAxisX",CrestFactorAxisX),
					new Datum("CrestFactorAxisY",CrestFactorAxisY),
					new Datum("CrestFactorAxisZ",CrestFactorAxisZ),
					new Datum("DutyCycle",DutyCycle),
					new Datum("Temperature",Temperature),
				};
			}
		}


		/// <summary>
		/// Builds a 6-byte command. Byte 0 is the application-command request code, bytes 1 to 4
		/// are the sensor ID and byte 5 is the sub-command 0x04. The ID is cast to uint, which
		/// keeps its low 32 bits in the default unchecked context, and BitConverter writes it in
		/// machine byte order, little-endian on common platforms; for ID 0x01020304, bytes 1 to 4
		/// are 04 03 02 01.
		/// </summary>
		public static byte[] BaselinesCalibrateFrame(long sensorID)
		{
			int len = 1 + sizeof(uint) + 1; //Command + sensorID + 0x04

			byte[] ret = new byte[len];

			ret[0] = MSAPI.CMD_APPCMD_REQUEST;
			Array.Copy(BitConverter.GetBytes((uint)sensorID), 0, ret, 1, sizeof(uint));
			ret[5] = 0x04;

			return ret;
		}

		/// <summary>
		/// Uses the same header as BaselinesCalibrateFrame with sub-command 0x03, plus the
		/// temperature as a signed 16-bit integer in bytes 6 and 7, for 8 bytes in all.
		/// Convert.ToInt16 rounds halves to even, so 22.5 becomes 22 and 23.5 becomes 24. A
		/// temperature outside the short range throws OverflowException instead of producing a
		/// frame.
		/// </summary>
		public static byte[] CalibrateFrame(long sensorID, double temp)
		{
			int len = 1 + sizeof(uint) + 1 + sizeof(short); //Command + sensorID + 0x3 + temp

			byte[] ret = new byte[len];

			ret[0] = MSAPI.CMD_APPCMD_REQUEST;
			Array.Copy(BitConverter.GetBytes((uint)sensorID), 0, ret, 1, sizeof(uint));
			ret[5] = 0x03;
			Array.Copy(BitConverter.GetBytes(Convert.ToInt16(temp)), 0, ret, 6, sizeof(short));

			return ret;
		}

		/// <summary>
		/// Decodes one reading. When bit 7 of state (value 128) is set, every property is zeroed
		/// and rawData is never read, so it may be empty or null in that case. Otherwise bytes 0 to
		/// 18 are read, so rawData must hold at least 19 bytes or the indexer or BitConverter
		/// throws.
		/// </summary>
		public static AdvancedVibration2Base Create(int state, byte[] rawData)
		{
			AdvancedVibration2Base ret = new AdvancedVibration2Base();

			if ((state & 128) == 128)
			{
				ret.Mode = 0;
				ret.DataMode = 0;
				ret.FrequencyAxisX = 0;
				ret.FrequencyAxisY = 0;
				ret.FrequencyAxisZ = 0;
				ret.VelocityRmsAxisX = 0;
				ret.VelocityRmsAxisY = 0;
				ret.VelocityRmsAxisZ = 0;
				ret.AccelerationRmsAxisX = 0;
				ret.AccelerationRmsAxisY = 0;
				ret.AccelerationRmsAxisZ = 0;
				ret.AccelerationPeakAxisX = 0;
				ret.AccelerationPeakAxisY = 0;
				ret.AccelerationPeakAxisZ = 0;
				ret.DisplacementAxisX = 0;
				ret.DisplacementAxisY = 0;
				ret.DisplacementAxisZ = 0;
				ret.CrestFactorAxisX = 0;
				ret.CrestFactorAxisY = 0;
				ret.CrestFactorAxisZ = 0;
				ret.DutyCycle = 0;
				ret.Temperature = 0;
			}
			else
			{
				// Byte 0 packs two 4-bit fields: the low nibble is the vibration mode and the high
				// nibble is the data mode, so 0x21 gives Mode 1 and DataMode 2.
				ret.Mode = GetVibrationMode(rawData[0]);
				ret.DataMode = GetDataMode(rawData[0]);
				// Frequencies are unsigned 16-bit values in tenths at offsets 1, 3 and 5; bytes B0
				// 04 give 1200, which becomes 120.0.
				ret.FrequencyAxisX = Convert.ToDouble(BitConverter.ToUInt16(rawData, 1)) / 10.0;
				ret.FrequencyAxisY = Convert.ToDouble(BitConverter.ToUInt16(rawData, 3)) / 10.0;
				ret.FrequencyAxisZ = Convert.ToDouble(BitConverter.ToUInt16(rawData, 5)) / 10.0;
				// Bytes 7 to 12 are read as three axis values whose meaning depends on Mode: 0 is
				// velocity RMS in hundredths, 1 and 2 are acceleration RMS or peak times 10, and 4
				// is displacement in hundredths. Mode 3 or any other value leaves all four groups
				// at 0, while the crest factor, duty cycle and temperature bytes are still
				// decoded.
				switch (ret.Mode)
				{
					case 0:
						ret.VelocityRmsAxisX = Convert.ToDouble(BitConverter.ToUInt16(rawData, 7)) / 100.0;
						ret.VelocityRmsAxisY = Convert.ToDouble(BitConverter.ToUInt16(rawData, 9)) / 100.0;
						ret.VelocityRmsAxisZ = Convert.ToDouble(BitConverter.ToUInt16(rawData, 11)) / 100.0;
						break;
					case 1:
						ret.AccelerationRmsAxisX = Convert.ToInt64(BitConverter.ToUInt16(rawData, 7)) * 10;
						ret.AccelerationRmsAxisY = Convert.ToInt64(BitConverter.ToUInt16(rawData, 9)) * 10;
						ret.AccelerationRmsAxisZ = Convert.ToInt64(BitConverter.ToUInt16(rawData, 11)) * 10;
						break;
					case 2:
						ret.AccelerationPeakAxisX = Convert.ToInt64(BitConverter.ToUInt16(rawData, 7)) * 10;
						ret.AccelerationPeakAxisY = Convert.ToInt64(BitConverter.ToUInt16(rawData, 9)) * 10;
						ret.AccelerationPeakAxisZ = Convert.ToInt64(BitConverter.ToUInt16(rawData, 11)) * 10;
						break;
					case 4:
						ret.DisplacementAxisX = Convert.ToDouble(BitConverter.ToUInt16(rawData, 7)) / 100.0;
						ret.DisplacementAxisY = Convert.ToDouble(BitConverter.ToUInt16(rawData, 9)) / 100.0;
						ret.DisplacementAxisZ = Convert.ToDouble(BitConverter.ToUInt16(rawData, 11)) / 100.0;
						break;

				}
				// Each crest factor byte is a signed offset from 1.41 in steps of 1/50: 0x32 (50)
				// gives 2.41 and 0xF6 (-10) gives 1.21, so the result ranges from -1.15 to 3.95.
				ret.CrestFactorAxisX = Convert.ToDouble(unchecked((sbyte)rawData[13])) / 50.0 + 1.41;
				ret.CrestFactorAxisY = Convert.ToDouble(unchecked((sbyte)rawData[14])) / 50.0 + 1.41;
				ret.CrestFactorAxisZ = Convert.ToDouble(unchecked((sbyte)rawData[15])) / 50.0 + 1.41;
				// Duty cycle is the raw unsigned byte, from 0 to 255.
				ret.DutyCycle = Convert.ToInt32(rawData[16]);
				// Temperature is a signed 16-bit value in tenths at offsets 17 and 18; bytes 9C FF
				// give -100, which becomes -10.0. Dividing by the integer 10 is still
				// floating-point because the left side is a double.
				ret.Temperature = Convert.ToDouble(BitConverter.ToInt16(rawData, 17)) / 10;
			}

			return ret;
		}

		// Dictionary For Sensor Create
		public static Dictionary<string, object> GetDefaults(Version version, string platform)
		{
			// Starts from the base dictionary for this firmware version and platform and
			// overwrites only the keys below. Each is stored as a long except
			// DefaultMeasurementsPerTransmission, which is an int; every other key passes through
			// unchanged.
			var ret = _ApplicationBase.GetDefaults(version, platform);
			ret["DefaultMeasurementsPerTransmission"] = 1;
			ret["DefaultTransmitOffset"] = (long)0x0;
			ret["DefaultHysteresis"] = (long)0x0;
			ret["DefaultMinimumThreshold"] = (long)0x04E2FE70;
			ret["DefaultMaximumThreshold"] = (long)33554431;
			ret["DefaultCalibration1"] = (long)33619978;
			ret["DefaultCalibration2"] = (long)60;
			ret["DefaultCalibration3"] = (long)152836;
			ret["DefaultCalibration4"] = (long)5001236;

			return ret;
		}

		//Set or edit Sensor Settings
		public static void SensorEdit(BaseApplication.ISensor sens,
			double? heartBeat,
			double? awareStateHeartBeat,
			double? VibrationHysteresis,
			double? VibrationAwareThreshold,
			double? VibrationSensitivityThreshold,
			int? SampleRate,
			int? WindowFunction,
			int? VibrationMode,
			int? AccelerometerRange,
			double? MeasurementInterval,
			double? FrequencyMin,
			double? FrequencyMax,
			int? DataMode,
			int? PowerMode,
			int? failedTransmissionsBeforeLinkMode)
		{
			// new Version throws if FirmwareVersion is not a dotted numeric string, so a malformed
			// version stops the edit before any setting is changed.
			Dictionary<string, object> defaults = GetDefaults(new Version(sens.FirmwareVersion),sens.GenerationType);
			// Each flag tracks one configuration block: general for the two report intervals,
			// general2 for Recovery, profile for Hysteresis and MaximumThreshold, and profile2 for
			// the Calibration fields.
			bool generalDirty = false;
			bool general2Dirty = false;
			bool profileDirty = false;
			bool profile2Dirty = false;

			// Every parameter is optional; a null skips that setting and leaves its bits and its
			// dirty flag untouched. The heartbeat is clamped to 0.017..720, and the ?? operators
			// below only unwrap the nullable, since the value is known to be non-null there.
			if (heartBeat != null)
			{
				if (heartBeat < 0.017)
					heartBeat = 0.017;

				if (heartBeat > 720)
					heartBeat = 720;

				// When both intervals are given, the aware interval is capped to the heartbeat
				// here, and again in the next block after its own clamp. For heartBeat 10 and
				// awareStateHeartBeat 30, both ReportInterval and ActiveStateInterval end up as
				// 10. Without an aware value, the stored ActiveStateInterval is lowered only if it
				// exceeds the new heartbeat.
				if (awareStateHeartBeat != null)
				{
					if (heartBeat < awareStateHeartBeat)
						awareStateHeartBeat = heartBeat;
				}
				else if (heartBeat < sens.ActiveStateInterval)
					sens.ActiveStateInterval = heartBeat ?? _ApplicationBase.DefaultReportInterval;

				sens.ReportInterval = heartBeat ?? _ApplicationBase.DefaultReportInterval;
				generalDirty = true;
			}

			// Without a new heartbeat, the aware interval is capped to the stored ReportInterval
			// instead, so an edited aware interval does not exceed the report interval.
			if (awareStateHeartBeat != null)
			{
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
				generalDirty = true;
			}

			if (VibrationHysteresis != null)
			{
				if (VibrationHysteresis < 0)
					VibrationHysteresis = 0;

				if (VibrationHysteresis > 43200)
					VibrationHysteresis = 43200;

				// 43200 fits in the 16 bits SetVibrationHysteresis keeps, so the clamp, not
				// truncation, decides the stored value.
				SetVibrationHysteresis(sens,Convert.ToInt32(VibrationHysteresis));
				profileDirty = true;
			}

			if (VibrationAwareThreshold != null)
			{
				// The aware threshold is stored in hundredths, so 1.25 becomes 125, and the 65535
				// cap matches its 16-bit field. Convert.ToInt32 rounds the scaled value to a whole
				// number before the setter stores it.
				VibrationAwareThreshold = VibrationAwareThreshold * 100;

				if (VibrationAwareThreshold < 0)
					VibrationAwareThreshold = 0;

				if (VibrationAwareThreshold > 65535)
					VibrationAwareThreshold = 65535;

				SetVibrationAwareThreshold(sens,Convert.ToInt32(VibrationAwareThreshold));
				profileDirty = true;
			}

			if (VibrationSensitivityThreshold != null)
			{
				// The sensitivity threshold must fit in one byte of hundredths, so inputs are
				// effectively capped at 2.55. The value is rounded to whole hundredths, divided
				// back, and multiplied by 100 again in the setter: 1.234 becomes 123.4, then 123,
				// then 1.23, and 123 is stored.
				VibrationSensitivityThreshold = VibrationSensitivityThreshold * 100;

				if (VibrationSensitivityThreshold < 0)
					VibrationSensitivityThreshold = 0;

				if (VibrationSensitivityThreshold > 255)
					VibrationSensitivityThreshold = 255;

				SetVibrationSensitivityThreshold(sens,Convert.ToInt32(VibrationSensitivityThreshold) / 100.0);
				profileDirty = true;
			}

			if (SampleRate != null)
			{
				// SampleRate, WindowFunction, VibrationMode and AccelerometerRange each occupy one
				// byte of Calibration1, and each clamp range here fits within that byte.
				if (SampleRate < 0)
					SampleRate = 0;

				if (SampleRate > 16)
					SampleRate = 16;

				SetSampleRate(sens,Convert.ToInt32(SampleRate));
				profile2Dirty = true;
			}

			if (WindowFunction != null)
			{
				if (WindowFunction < 0)
					WindowFunction = 0;

				if (WindowFunction > 2)
					WindowFunction = 2;

				SetWindowFunction(sens,Convert.ToInt32(WindowFunction));
				profile2Dirty = true;
			}

			if (VibrationMode != null)
			{
				if (VibrationMode < 0)
					VibrationMode = 0;

				if (VibrationMode > 4)
					VibrationMode = 4;

				SetVibrationMode(sens,Convert.ToInt32(VibrationMode));
				profile2Dirty = true;
			}

			if (AccelerometerRange != null)
			{
				if (AccelerometerRange < 0)
					AccelerometerRange = 0;

				if (AccelerometerRange > 2)
					AccelerometerRange = 2;

				SetAccelerometerRange(sens,Convert.ToInt32(AccelerometerRange));
				profile2Dirty = true;
			}

			if (MeasurementInterval != null)
			{
				// The interval is clamped to 1..43200 and stored in the low 16 bits of
				// Calibration2. The ushort cast in SetMeasurementInterval drops any fraction, so
				// 90.7 is stored as 90.
				if (MeasurementInterval < 1)
					MeasurementInterval = 1;

				if (MeasurementInterval > 43200)
					MeasurementInterval = 43200;

				SetMeasurementInterval(sens,Convert.ToDouble(MeasurementInterval));
				profile2Dirty = true;
			}

			// Both bounds must be supplied; with only one, neither is changed. Each bound is
			// clamped to 2..128 while leaving room for a gap of at least 3, and then the maximum
			// is raised if the gap is too small. Min 60 with max 61 gives 60 and 63, and min 127
			// with max 50 gives 125 and 128.
			if (FrequencyMin != null && FrequencyMax != null)
			{
				double minimum = 2.0;
				double maximum = 128.0;

				double FrequencyMinIn = ((double)FrequencyMin);
				double FrequencyMaxIn = ((double)FrequencyMax);

				if (FrequencyMinIn < minimum)
					FrequencyMinIn = minimum;

				if (FrequencyMinIn > maximum - 3)
					FrequencyMinIn = maximum - 3;

				if (FrequencyMaxIn < minimum + 3)
					FrequencyMaxIn = minimum + 3;

				if (FrequencyMaxIn > maximum)
					FrequencyMaxIn = maximum;

				if (FrequencyMaxIn - 3 < FrequencyMinIn)
					FrequencyMaxIn = FrequencyMinIn + 3;

				if (FrequencyMinIn + 3 > FrequencyMaxIn)
					FrequencyMinIn = FrequencyMaxIn - 3;

				// Both setters drop any fraction when narrowing, so 10.7 Hz is stored as 10.
				SetMinFrequency(sens,FrequencyMinIn);
				SetMaxFrequency(sens,FrequencyMaxIn);
				profile2Dirty = true;
			}

			if (PowerMode != null)
			{
				// PowerMode and DataMode are clamped to 0..2 and written to bytes 2 and 3 of
				// Calibration3.
				int newValue = (int)PowerMode;
				if (newValue < 0) newValue = 0;
				if (newValue > 2) newValue = 2;

				SetPowerMode(sens, newValue);
				profile2Dirty = true;
			}

			if (DataMode != null)
			{
				int newValue = (int)DataMode;
				if (newValue < 0) newValue = 0;
				if (newValue > 2) newValue = 2;

				SetDataMode(sens, newValue);
				profile2Dirty = true;
			}

			// Recovery is clamped to 0..10 and marks the general2 block dirty rather than a
			// profile block.
			if (failedTransmissionsBeforeLinkMode != null)
			{
				if (failedTransmissionsBeforeLinkMode < 0)
					failedTransmissionsBeforeLinkMode = 0;

				if (failedTransmissionsBeforeLinkMode > 10)
					failedTransmissionsBeforeLinkMode = 10;

				sens.Recovery = failedTransmissionsBeforeLinkMode ?? _ApplicationBase.DefaultRecovery;
				general2Dirty = true;
			}

			// The flags are ORed, so a block left dirty by an earlier edit stays dirty.
			sens.GeneralConfigDirty |= generalDirty;
			sens.GeneralConfig2Dirty |= general2Dirty;
			sens.ProfileConfigDirty |= profileDirty;
			sens.ProfileConfig2Dirty |= profile2Dirty;
		}

		/// <summary>
		/// These two byte helpers split the first payload byte of a reading. The ISensor overloads
		/// of GetDataMode and GetVibrationMode instead read the configured values from Calibration3
		/// and Calibration1.
		/// </summary>
		public static int GetDataMode(byte firstByte)
		{
			return firstByte >> 4;
		}

		public static int GetVibrationMode(byte firstByte)
		{
			return firstByte & 0x0F;
		}

		public static void SetVibrationHysteresis(BaseApplication.ISensor sens, int value)
		{
			// Replaces the low 16 bits of Hysteresis and keeps the high 16. A value above 65535 or
			// below 0 is reduced to its low 16 bits by the ushort cast.
			uint newValue = ((uint)sens.Hysteresis & 0xFFFF0000);
			sens.Hysteresis = (newValue | (ushort)value);
		}
		public static int GetVibrationHysteresis(BaseApplication.ISensor sens)
		{
			// The scaling depends on the configured vibration mode in Calibration1 and on the
			// firmware version, so changing either changes what the same stored bits read back as;
			// a stored 25 in mode 1 reads as 250 on newer firmware.
			int mode = GetVibrationMode(sens);
			int returnValue = Convert.ToInt32(sens.Hysteresis & 0xFFFF);
			switch (mode)
			{
				case 1:
				case 2:
					if (new Version(sens.FirmwareVersion) >= new Version("10.23.13.9"))
						return returnValue * 10; // Convert from the .1 resolution used in firmware version 10.23.13.9 and above
					else
						return returnValue; // But display back at old resolution if devices are not upgraded for backwards compatibility
				case 0:
				case 4:
					return returnValue;
				default:
					return returnValue;
			}
		}

		public static void SetTempThreshMin(BaseApplication.ISensor sens, int value)
		{
			// The minimum and maximum temperature thresholds share MinimumThreshold: the minimum
			// is the low 16 bits and the maximum the high 16, each a signed 16-bit value.
			int newValue = ((int)sens.MinimumThreshold & unchecked((int)0xFFFF0000));
			sens.MinimumThreshold = newValue | (ushort)value;
		}
		public static int GetTempThreshMin(BaseApplication.ISensor sens)
		{
			// The short cast sign-extends, so a stored 0xFFF6 reads back as -10.
			return (short)((uint)sens.MinimumThreshold & 0xFFFF);
		}

		public static void SetTempThreshMax(BaseApplication.ISensor sens, int value)
		{
			int newValue = ((int)sens.MinimumThreshold & 0xFFFF);
			// The ushort cast turns a negative value into its two's-complement bits before the
			// shift, so -5 is stored as 0xFFFB in the high half and GetTempThreshMax returns -5.
			sens.MinimumThreshold = newValue | ((ushort)value << 16);
		}
		public static int GetTempThreshMax(BaseApplication.ISensor sens)
		{
			return (short)((uint)sens.MinimumThreshold >> 16);
		}

		public static void SetVibrationAwareThreshold(BaseApplication.ISensor sens, double value)
		{
			// The aware threshold is the low 16 bits of MaximumThreshold. The high 16 bits are
			// kept, including the sensitivity byte at the top, and the double is truncated by the
			// ushort cast.
			int newValue = ((int)sens.MaximumThreshold & unchecked((int)0xFFFF0000));
			sens.MaximumThreshold = newValue | ((ushort)value);
		}
		public static double GetVibrationAwareThreshold(BaseApplication.ISensor sens)
		{
			// Modes 0 and 4 divide by 100, undoing the scaling SensorEdit applies, so a stored 125
			// reads as 1.25. Modes 1 and 2 follow the same firmware rule as
			// GetVibrationHysteresis.
			int mode = GetVibrationMode(sens);
			int returnValue = Convert.ToInt32((uint)sens.MaximumThreshold & 0xFFFF);
			switch (mode)
			{
				case 1:
				case 2:
					if (new Version(sens.FirmwareVersion) >= new Version("10.23.13.9"))
						return Math.Truncate(Convert.ToDouble(returnValue * 10)); // Convert from the .1 resolution used in firmware version 10.23.13.9 and above
					else
						return Convert.ToDouble(returnValue); // But display back at old resolution if devices are not upgraded for backwards compatibility
				case 0:
				case 4:
					return Convert.ToDouble(returnValue / 100.0);
				default:
					return Convert.ToDouble(returnValue);
			}
		}

		public static void SetVibrationSensitivityThreshold(BaseApplication.ISensor sens, double value)
		{
			// The value arrives in whole units and is stored in hundredths in the top byte of
			// MaximumThreshold. The shift binds tighter than the mask, so 0.5 becomes 50 and then
			// 0x32000000, and bits 0 to 23 are kept unchanged.
			value = Math.Round(value * 100);
			uint newValue = ((uint)sens.MaximumThreshold & 0x00FFFFFF);
			sens.MaximumThreshold = (newValue | ((uint)value << 24 & 0xFF000000));
		}
		public static double GetVibrationSensitivityThreshold(BaseApplication.ISensor sens)
		{
			uint tempValue = Convert.ToUInt32(sens.MaximumThreshold & 0xFF000000);
			int value = (int)(tempValue >> 24);
			return value / 100.0;
		}
		/// <summary>
		/// Calibration1 holds four one-byte settings: sample rate in bits 0 to 7, window function
		/// in 8 to 15, vibration mode in 16 to 23 and accelerometer range in 24 to 31. Only
		/// SetSampleRate masks its value; the other three shift it as given, so it must already fit
		/// in a byte.
		/// </summary>
		public static void SetSampleRate(BaseApplication.ISensor sensor, int value)
		{
			uint newValue = (Convert.ToUInt32(sensor.Calibration1) & 0xFFFFFF00);
			sensor.Calibration1 = newValue | ((uint)value & 0xFF);
		}
		public static int GetSampleRate(BaseApplication.ISensor sensor)
		{
			return (int)Convert.ToUInt32(sensor.Calibration1) & 0xFF;
		}

		public static void SetWindowFunction(BaseApplication.ISensor sensor, int value)
		{
			uint newValue = (Convert.ToUInt32(sensor.Calibration1) & 0xFFFF00FF);
			sensor.Calibration1 = newValue | ((uint)value << 8);
		}
		public static int GetWindowFunction(BaseApplication.ISensor sensor)
		{
			return (int)(Convert.ToUInt32(sensor.Calibration1) & 0xFF00) >> 8;
		}

		public static void SetVibrationMode(BaseApplication.ISensor sensor, int value)
		{
			uint newValue = (Convert.ToUInt32(sensor.Calibration1) & 0xFF00FFFF);
			sensor.Calibration1 = newValue | ((uint)value << 16);
		}
		public static int GetVibrationMode(BaseApplication.ISensor sensor)
		{
			return (int)(Convert.ToUInt32(sensor.Calibration1) & 0x00ff0000) >> 16;
		}

		public static void SetAccelerometerRange(BaseApplication.ISensor sensor, int value)
		{
			uint newValue = (Convert.ToUInt32(sensor.Calibration1) & 0x00FFFFFF);
			sensor.Calibration1 = newValue | ((uint)value << 24);
		}
		public static int GetAccelerometerRange(BaseApplication.ISensor sensor)
		{
			return (int)((Convert.ToUInt32(sensor.Calibration1) & 0xFF000000) >> 24);
		}

		public static void SetMeasurementInterval(BaseApplication.ISensor sens, double value)
		{
			uint newValue = ((uint)sens.Calibration2 & 0xFFFF0000);
			sens.Calibration2 = newValue | ((ushort)value);
		}
		public static int GetMeasurementInterval(BaseApplication.ISensor sens)
		{
			return Convert.ToInt32(sens.Calibration2 & 0x0000ffff);
		}


		/// <summary>
		/// Calibration3 holds the minimum frequency in bits 0 to 7, the maximum frequency in 8 to
		/// 15, the power mode in 16 to 23 and the data mode in 24 to 31, so a frequency above 255
		/// cannot be stored.
		/// </summary>
		public static void SetMinFrequency(BaseApplication.ISensor sens, double value)
		{
			uint newValue= ((uint)sens.Calibration3 & 0xFFFFFF00);
			sens.Calibration3 = newValue | ((byte)value);
		}
		/// <summary>
		/// Frequencies are stored as whole numbers, so the double returned here has no fraction.
		/// </summary>
		public static double GetMinFrequency(BaseApplication.ISensor sens)
		{
			uint value=Convert.ToUInt32(sens.Calibration3);
			return ((int)(value & 0x000000ff));
		}

		public static void SetMaxFrequency(BaseApplication.ISensor sens, double value)
		{
			uint newValue = (Convert.ToUInt32(sens.Calibration3) & 0xFFFF00FF);
			sens.Calibration3 = (newValue | ((uint)value << 8));
		}
		public static double GetMaxFrequency(BaseApplication.ISensor sens)
		{
			uint value=Convert.ToUInt32(sens.Calibration3);
			return ((int)((value & 0x0000FF00) >> 8));
		}

		public static void SetPowerMode(BaseApplication.ISensor sensor, int value)
		{
			uint newValue = (Convert.ToUInt32(sensor.Calibration3) & 0xFF00FFFF);
			sensor.Calibration3 = newValue | ((uint)value << 16);
		}
		public static int GetPowerMode(BaseApplication.ISensor sensor)
		{
			return (int)(Convert.ToUInt32(sensor.Calibration3) & 0x00ff0000) >> 16;
		}

		public static void SetDataMode(BaseApplication.ISensor sensor, int value)
		{
			uint newValue = (Convert.ToUInt32(sensor.Calibration3) & 0x00FFFFFF);
			sensor.Calibration3 = newValue | ((uint)value << 24);
		}
		public static int GetDataMode(BaseApplication.ISensor sensor)
		{
			return (int)((Convert.ToUInt32(sensor.Calibration3) & 0xFF000000) >> 24);
		}

		/// <summary>
		/// Calibration4 uses the same four-byte layout for bit rate, FIFO size, read size and
		/// compensator; SensorEdit does not set any of these.
		/// </summary>
		public static void SetBitRate(BaseApplication.ISensor sensor, int value)
		{
			uint newValue = (Convert.ToUInt32(sensor.Calibration4) & 0xFFFFFF00);
			sensor.Calibration4 = newValue | ((uint)value & 0xFF);
		}
		public static int GetBitRate(BaseApplication.ISensor sensor)
		{
			return (int)Convert.ToUInt32(sensor.Calibration4) & 0xFF;
		}

		public static void SetFIFOSize(BaseApplication.ISensor sensor, int value)
		{
			uint newValue = (Convert.ToUInt32(sensor.Calibration4) & 0xFFFF00FF);
			sensor.Calibration4 = newValue | ((uint)value << 8);
		}
		public static int GetFIFOSize(BaseApplication.ISensor sensor)
		{
			return (int)(Convert.ToUInt32(sensor.Calibration4) & 0xFF00) >> 8;
		}

		public static void SetReadSize(BaseApplication.ISensor sensor, int value)
		{
			uint newValue = (Convert.ToUInt32(sensor.Calibration4) & 0xFF00FFFF);
			sensor.Calibration4 = newValue | ((uint)value << 16);
		}
		public static int GetReadSize(BaseApplication.ISensor sensor)
		{
			return (int)(Convert.ToUInt32(sensor.Calibration4) & 0x00ff0000) >> 16;
		}

		public static void SetCompensator(BaseApplication.ISensor sensor, int value)
		{
			uint newValue = (Convert.ToUInt32(sensor.Calibration4) & 0x00FFFFFF);
			sensor.Calibration4 = newValue | ((uint)value << 24);
		}
		public static int GetCompensator(BaseApplication.ISensor sensor)
		{
			return (int)((Convert.ToUInt32(sensor.Calibration4) & 0xFF000000) >> 24);
		}

		/// <summary>
		/// Maps a sample-rate code to a resolution value. Code 10 and every code not listed,
		/// including 0 to 4, 15 and 16, which SensorEdit allows, return 3.1.
		/// </summary>
		public static double GetResolutionValue(int sampleRate)
		{
			switch (sampleRate)
			{
				case 5:
					return 0.1;
				case 6:
					return 0.2;
				case 7:
					return 0.4;
				case 8:
					return 0.8;
				case 9:
					return 1.6;
				case 11:
					return 6.3;
				case 12:
					return 12.5;
				case 13:
					return 25.0;
				case 14:
					return 50.0;
				default:
					return 3.1; //case 10
			}
		}
	}
}
