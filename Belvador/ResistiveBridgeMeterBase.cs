/*
 * Decodes bridge reports into a ratiometric value and a temperature, and converts user-facing
 * settings into the scaled integers the sensor stores. ConversionFactor is the shared scale:
 * readings are divided by it, while thresholds, hysteresis and offset are multiplied by it before
 * being clamped against the Minimum/Maximum constants. Calibration1 packs noise rejection into
 * bits 16 and up and ADC gain into the low 16 bits; Calibration2 holds the averaging filter and
 * Calibration4 the offset. GetDefaults publishes the constants under string keys, and SensorEdit
 * clamps each supplied setting, writes it and ORs the matching dirty flag.
 */
using System;
using System.Collections.Generic;
namespace Belvador
{
	public partial class ResistiveBridgeMeterBase : _ApplicationBase
	{
        /// <summary>
        /// Scale between user units and stored integers: 1.5 is stored as 150000, and a raw 150000
        /// reads back as 1.5.
        /// </summary>
        public static readonly double ConversionFactor = 100000;
        public static readonly int DefaultHysteresis = 0;
        public static readonly int DefaultMaximumThreshold = 100000000;
        public static readonly int DefaultMinimumThreshold = -100000000;
        public static readonly int DefaultNoiseRejection = 1;
        public static readonly int DefaultADCGain = 0;
        public static readonly int DefaultAveragingFilter = 1;
        public static readonly int DefaultSpanCalibration = 100000;
        public static readonly int DefaultOffsetCalibration = 0;
        public static readonly int HysteresisMinimum = 0;
        /// <summary>
        /// Hysteresis limits are in scaled units, so 10000000 is 100 in user units.
        /// </summary>
        public static readonly int HysteresisMaximum = 10000000;
        /// <summary>
        /// Threshold limits are in scaled units, so ±100000000 is ±1000 in user units.
        /// </summary>
        public static readonly int MaximumThreshold = 100000000;
        public static readonly int MinimumThreshold = -100000000;
        public static readonly int NoiseRejectionMinimum = 0;
        public static readonly int NoiseRejectionMaximum = 3;
        public static readonly int ADCGainMinimum = 0;
        public static readonly int ADCGainMaximum = 7;
        public static readonly int AveragingFilterMinimum = 1;
        public static readonly int AveragingFilterMaximum = 30;
        /// <summary>
        /// GetDefaults publishes RatedOutput, Label, Precision, ScaleMax, ScaleMin and CorF, but
        /// not TypeOfBridge, Capacity, ManualCorrection or ManualOffset.
        /// </summary>
        public static readonly double DefaultRatedOutput = 1;
        public static readonly string DefaultLabel = "mV/V";
        public static readonly int DefaultPrecision = 6;
        public static readonly double? DefaultScaleMax = null;
        public static readonly double? DefaultScaleMin = null;
        public static readonly string DefaultCorF = "F";
        public static readonly string DefaultTypeOfBridge = null;
        public static readonly double DefaultCapacity = 1;
        public static readonly double DefaultManualCorrection = 1;
        public static readonly double DefaultManualOffset = 0;
		public static long BelvadorApplicationID { get { return 154; } }
        public static eApplicationProfileType ProfileType { get { return eApplicationProfileType.Interval; } }
		public double RatiometricPercentage { get; set; }
		public double Temperature { get; set; }
        public override List<Datum> Data
        {
            get
            {
                return new List<Datum> {
					new Datum("RatiometricPercentage", RatiometricPercentage)
					,new Datum("Temperature", Temperature)					
                };
            }
        }
		public static ResistiveBridgeMeterBase Create(int state, byte[] rawData)
		{
            ResistiveBridgeMeterBase result = new ResistiveBridgeMeterBase();
			// Bytes 0-3 are a signed 32-bit count divided by ConversionFactor (250000 gives 2.5),
			// and bytes 4-5 are a signed 16-bit count in tenths (235 gives 23.5). rawData needs at
			// least 6 bytes.
			result.RatiometricPercentage = Convert.ToDouble(BitConverter.ToInt32(rawData, 0) / ResistiveBridgeMeterBase.ConversionFactor);
			result.Temperature = Convert.ToDouble(BitConverter.ToInt16(rawData, 4) / 10.0);
			return result;
		}

		public static Dictionary<string, object> GetDefaults(Version version, string platform)
		{
			var d = _ApplicationBase.GetDefaults(version, platform);
			d["DefaultHysteresis"] = DefaultHysteresis;
			d["DefaultMaximumThreshold"] = DefaultMaximumThreshold;
			d["DefaultMinimumThreshold"] = DefaultMinimumThreshold;
			// (1 << 16) | 0 = 65536 encodes noise rejection 1 and gain 0 in the same layout
			// SensorEdit writes.
			d["DefaultCalibration1"] = (DefaultNoiseRejection << 16) | DefaultADCGain;
			d["DefaultCalibration2"] = DefaultAveragingFilter;
			d["DefaultCalibration3"] = DefaultSpanCalibration;
			d["DefaultCalibration4"] = DefaultOffsetCalibration;
			d["DefaultRatedOutput"] = DefaultRatedOutput;
			d["DefaultLabel"] = DefaultLabel;
			d["DefaultPrecision"] = DefaultPrecision;
			d["DefaultScaleMax"] = DefaultScaleMax;
			d["DefaultScaleMin"] = DefaultScaleMin;
			d["DefaultCorF"] = DefaultCorF;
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
		public static void SensorEdit(
				BaseApplication.ISensor sens,
				double? heartBeat,
				double? awareStateHeartBeat,

				double? minimumThreshold,
				double? maximumThreshold,

				int? hysteresis,

				int? gain,
				int? noiseRejection,
				int? averagingFilter,

				double? offset,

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
				// The heartbeat and aware interval follow the same clamps and cross-limits as the
				// accelerometer types.
				if (heartBeat < 0.017) heartBeat = 0.017;//1 per second
                if (heartBeat > (12 * 60)) heartBeat = 12 * 60;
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
			if (minimumThreshold != null)
			{
				// The value is scaled, clamped to ±100000000, then kept no higher than the
				// sensor's current maximum. Because min is handled before max, a call setting both
				// checks the new min against the old max. For example, with old max 1000, min 0.5
				// and max 1.0 store min 1000 and max 100000.
				long min = Convert.ToInt64(minimumThreshold * ResistiveBridgeMeterBase.ConversionFactor);
				if (min < ResistiveBridgeMeterBase.MinimumThreshold)
					min = ResistiveBridgeMeterBase.MinimumThreshold;
				if (min > ResistiveBridgeMeterBase.MaximumThreshold)
					min = ResistiveBridgeMeterBase.MaximumThreshold;
				if (min > sens.MaximumThreshold)
				{
					min = sens.MaximumThreshold;
				}
				sens.MinimumThreshold = min;
				profileConfig = true;
			}
			if (maximumThreshold != null)
			{
				// The maximum is kept no lower than MinimumThreshold, which already holds any new
				// minimum written just above.
				long max = Convert.ToInt64(maximumThreshold * ResistiveBridgeMeterBase.ConversionFactor);
				if (max < ResistiveBridgeMeterBase.MinimumThreshold)
					max = ResistiveBridgeMeterBase.MinimumThreshold;
				if (max > ResistiveBridgeMeterBase.MaximumThreshold)
					max = ResistiveBridgeMeterBase.MaximumThreshold;
				if (max < sens.MinimumThreshold)
					max = sens.MinimumThreshold;
				sens.MaximumThreshold = max;
				profileConfig = true;
			}
			if (hysteresis != null)
			{
				// Integer hysteresis is scaled like the thresholds, so 1 becomes 100000, then
				// clamped to [0, 10000000].
				var hyst = Convert.ToInt64((double?)hysteresis * ResistiveBridgeMeterBase.ConversionFactor);
				if (hyst > ResistiveBridgeMeterBase.HysteresisMaximum)
					hyst = ResistiveBridgeMeterBase.HysteresisMaximum;
				if (hyst < ResistiveBridgeMeterBase.HysteresisMinimum)
					hyst = ResistiveBridgeMeterBase.HysteresisMinimum;

				sens.Hysteresis = hyst;
				profileConfig = true;
			}
			if (gain != null)
			{
				long g = Convert.ToInt64(gain);
				if (g < ADCGainMinimum)
					g = ADCGainMinimum;
				if (g > ADCGainMaximum)
					g = ADCGainMaximum;
				// Gain goes into the lower 16 bits of Calibration1, as packed in DefaultCalibration1.
				sens.Calibration1 = (sens.Calibration1 & 0xFFFF0000) | g;
				profile2Config = true;
			}
			if (noiseRejection != null)
			{
				long g = Convert.ToInt64(noiseRejection);
				if (g < NoiseRejectionMinimum)
					g = NoiseRejectionMinimum;
				if (g > NoiseRejectionMaximum)
					g = NoiseRejectionMaximum;
				// Noise rejection (0-3) goes into bits 16 and up, keeping the gain bits. For
				// example, noise 2 with gain 5 gives (2 << 16) | 5 = 131077.
				sens.Calibration1 = (g << 16) | (sens.Calibration1 & 0xFFFF);
				profile2Config = true;
			}
			if (averagingFilter != null)
			{
				long g = Convert.ToInt64(averagingFilter);
				if (g < AveragingFilterMinimum)
					g = AveragingFilterMinimum;
				if (g > AveragingFilterMaximum)
					g = AveragingFilterMaximum;
				// The averaging filter (1-30) replaces Calibration2 entirely.
				sens.Calibration2 = g;
				profile2Config = true;
			}
			if (offset != null)
			{
				// The offset is scaled but not clamped; Convert.ToInt64 throws OverflowException
				// if the product exceeds the long range.
				sens.Calibration4 = Convert.ToInt64(offset * ResistiveBridgeMeterBase.ConversionFactor);
				profile2Config = true;
			}
			if (failedTransmissionsBeforeLinkMode != null)
			{
				if (failedTransmissionsBeforeLinkMode < 0)
					failedTransmissionsBeforeLinkMode = 0;
				if (failedTransmissionsBeforeLinkMode > 10)
					failedTransmissionsBeforeLinkMode = 10;
				// The recovery count is kept in 0-10 and flagged under GeneralConfig2Dirty.
				sens.Recovery = failedTransmissionsBeforeLinkMode ?? _ApplicationBase.DefaultRecovery;
				generalConfig2 = true;
			}
			#endregion 1.3.0
			// Thresholds and hysteresis are flagged under ProfileConfigDirty and calibration
			// fields under ProfileConfig2Dirty. ORing keeps flags set by earlier edits.
			sens.GeneralConfigDirty |= generalConfig;
			sens.GeneralConfig2Dirty |= generalConfig2;
			sens.ProfileConfigDirty |= profileConfig;
			sens.ProfileConfig2Dirty |= profile2Config;
		}
	}
}
