/*
 * Decodes a six-byte payload into motion, temperature, humidity and presence readings, supplies
 * default settings, and edits the sensor's configuration by packing several settings into shared
 * integer fields. Create and Data form the read path. SensorEdit clamps each supplied value,
 * scales most of them by 100 or 60, and hands them to the helper setters, each of which rewrites
 * one 8- or 16-bit slice of Hysteresis, MinimumThreshold, MaximumThreshold, Calibration1 or
 * Calibration2 while keeping the other bits. Because maximum thresholds are checked against the
 * stored minimum, a minimum edited in the same call is applied first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BaseApplication;

namespace Belvador
{
    public class Motion_RH_WaterDetectBase : _ApplicationBase
    {
        public static long BelvadorApplicationID { get { return 150; } }

        public static eApplicationProfileType ProfileType { get { return eApplicationProfileType.Interval; } }

        public bool Motion { get; set; }
        public double Hum { get; set; }
        public double Temperature { get; set; }
        public bool Present { get; set; }

        /// <summary>
        /// Returns a new list on each read; the Hum property is reported under the name Humidity.
        /// </summary>
        public override List<Datum> Data
        {
            get
            {
                return new List<Datum>{
                    new Datum("Motion", this.Motion),
                    new Datum("Temperature", this.Temperature),
                    new Datum("Humidity", this.Hum),
                    new Datum("Present", this.Present)
                };
            }
        }

        /// <summary>
        /// The state argument is not read, and rawData must hold at least 6 bytes or the reads
        /// throw.
        /// </summary>
        public static Motion_RH_WaterDetectBase Create(Int32 state, Byte[] rawData)
        {
            Motion_RH_WaterDetectBase motion_RH_WaterDetect = new Motion_RH_WaterDetectBase();
            motion_RH_WaterDetect.Motion = Convert.ToBoolean(rawData[0]);
            // Temperature and humidity are signed 16-bit values in hundredths, read at offsets 1
            // and 3 with BitConverter in the machine's byte order; on a little-endian host bytes
            // 0x34 0x08 give 2100, that is 21.00.
            motion_RH_WaterDetect.Temperature = Convert.ToDouble(BitConverter.ToInt16(rawData, 1)) / 100;
            motion_RH_WaterDetect.Hum = Convert.ToDouble(BitConverter.ToInt16(rawData, 3)) / 100;
            // The presence flag is the byte after the humidity.
            motion_RH_WaterDetect.Present = Convert.ToBoolean(rawData[5]);
            return motion_RH_WaterDetect;
        }

        public static Dictionary<String, Object> GetDefaults(Version version, String platform)
        {
            // Starts from the base defaults and overrides the packed threshold and calibration
            // words plus the event-detection settings.
            Dictionary<String, Object> values = _ApplicationBase.GetDefaults(version, platform);

            //Override defaults
            values["DefaultHysteresis"] = 0L;
            values["DefaultMinimumThreshold"] = 60536L;
            values["DefaultMaximumThreshold"] = 655375000L;
            values["DefaultCalibration1"] = 0L;
            values["DefaultCalibration2"] = 419430460L;
            values["DefaultCalibration3"] = 32811200L;
            values["DefaultCalibration4"] = 222824800L;

            values["DefaultEventDetectionType"] = 0;
            values["DefaultEventDetectionPeriod"] = 50;
            values["DefaultEventDetectionCount"] = 30;

            values["DefaultRearmTime"] = 1;
            values["DefaultBiStable"] = 1;

            // The match is case-insensitive through ToUpper, so any platform string containing
            // GEN2 gets a detection count of 9 instead of 30.
            if (platform.ToUpper().Contains("GEN2"))
            {
                values["DefaultEventDetectionCount"] = 9;
            }

            return values;
        }

        /// <summary>
        /// Clamps each non-null setting into range, writes it into the sensor's packed fields and
        /// then marks the edited groups dirty, keeping any flag already set.
        /// </summary>
        public static void SensorEdit(ISensor sens, Double? heartBeat, Double? awareStateHeartBeat, Int32? assessmentsPerHeartBeat
                                           , Double? minimumThresholdTemperature, Double? maximumThresholdTemperature, Double? hysteresisTemperature
                                           , Double? minimumThresholdHumidity, Double? maximumThresholdHumidity, Double? hysteresisHumidity
                                           , Int32? motionSensitivity, Double? reArmTime, Boolean? enterAwareStateOnMotion, Int32? enterAwareStateWhenWaterIs
                                           )
        {
            Dictionary<String, Object> values = Motion_RH_WaterDetectBase.GetDefaults(new Version(sens.FirmwareVersion), sens.GenerationType);

            Boolean isGeneralConfigDirty = false;
            Boolean isGeneralConfig2Dirty = false;
            Boolean isProfileConfigDirty = false;
            Boolean isProfileConfig2Dirty = false;

            // Same interval rules as in FiveInputDryContactBase: the heartbeat is clamped to
            // 0.017..720, and the aware interval is kept no larger than it by lowering either the
            // argument or the stored ActiveStateInterval.
            if (heartBeat != null)
            {
                if (heartBeat < 0.017)
                    heartBeat = 0.017;

                if (heartBeat > 720)
                    heartBeat = 720;

                if (awareStateHeartBeat != null)
                {
                    if (heartBeat < awareStateHeartBeat)
                        awareStateHeartBeat = heartBeat;
                }
                else if (heartBeat < sens.ActiveStateInterval)
                    sens.ActiveStateInterval = heartBeat ?? _ApplicationBase.DefaultReportInterval;

                sens.ReportInterval = heartBeat ?? _ApplicationBase.DefaultReportInterval;

                isGeneralConfigDirty = true;
            }

            // When no heartbeat is supplied, the cap is the sensor's stored ReportInterval;
            // ReportInterval 15 and a request of 60 store 15.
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

                isGeneralConfigDirty = true;
            }

            if (assessmentsPerHeartBeat != null)
            {
                // Assessments per heartbeat are clamped to 1..250 before being stored.
                if (assessmentsPerHeartBeat < 1)
                    assessmentsPerHeartBeat = 1;

                if (assessmentsPerHeartBeat > 250)
                    assessmentsPerHeartBeat = 250;

                sens.MeasurementsPerTransmission = assessmentsPerHeartBeat ?? Convert.ToInt32(values["DefaultMeasurementsPerTransmission"]);

                isProfileConfigDirty = true;
            }

            if (hysteresisTemperature != null)
            {
                // Clamped to 0..10 so that the value in hundredths, at most 1000, fits the 16-bit
                // slice SetTemperatureAwareBuffer writes.
                if (hysteresisTemperature < 0)
                    hysteresisTemperature = 0;

                if (hysteresisTemperature > 10)
                    hysteresisTemperature = 10;

                Motion_RH_WaterDetectBase.SetTemperatureAwareBuffer(sens, (Double)hysteresisTemperature);

                isProfileConfigDirty = true;
            }

            if (minimumThresholdTemperature != null)
            {
                // Clamped to -50..150 and stored in hundredths as a two's-complement 16-bit value,
                // so negative limits survive in the packed field.
                if (minimumThresholdTemperature < -50)
                    minimumThresholdTemperature = -50;

                if (minimumThresholdTemperature > 150)
                    minimumThresholdTemperature = 150;

                SetTemperatureMinThresh(sens, minimumThresholdTemperature ?? -50);
                isProfileConfigDirty = true;
            }

            if (maximumThresholdTemperature != null)
            {
                // The stored minimum is read so the maximum can be raised to it; with a stored
                // minimum of 20 a request of 10 becomes 20. This relies on the minimum edit above
                // having run first.
                Double minThreshTemp = Motion_RH_WaterDetectBase.GetTemperatureMinThresh(sens);

                if (maximumThresholdTemperature < -50)
                    maximumThresholdTemperature = -50;

                if (maximumThresholdTemperature > 150)
                    maximumThresholdTemperature = 150;

                if (maximumThresholdTemperature < minThreshTemp)
                    maximumThresholdTemperature = minThreshTemp;

                SetTemperatureMaxThresh(sens, maximumThresholdTemperature ?? 150);
                isProfileConfigDirty = true;
            }

            if (hysteresisHumidity != null)
            {
                // Uses the same 0..10 clamp as the temperature buffer but writes the upper 16 bits
                // of Hysteresis, next to it.
                if (hysteresisHumidity < 0)
                    hysteresisHumidity = 0;

                if (hysteresisHumidity > 10)
                    hysteresisHumidity = 10;

                Motion_RH_WaterDetectBase.SetHumidityAwareBuffer(sens, (Double)hysteresisHumidity);

                isProfileConfigDirty = true;
            }

            if (minimumThresholdHumidity != null)
            {
                // Humidity limits are 0..100 and unsigned, so 45.5 is stored as 4550 in the upper
                // half of MinimumThreshold.
                if (minimumThresholdHumidity < 0)
                    minimumThresholdHumidity = 0;

                if (minimumThresholdHumidity > 100)
                    minimumThresholdHumidity = 100;

                Motion_RH_WaterDetectBase.SetHumidityMinThresh(sens, (Double)minimumThresholdHumidity);

                isProfileConfigDirty = true;
            }

            if (maximumThresholdHumidity != null)
            {
                // Humidity maximum is clamped to 0..100, like the minimum, before the minimum check.
                Double minThreshRH = Motion_RH_WaterDetectBase.GetHumidityMinThresh(sens);

                if (maximumThresholdHumidity < 0)
                    maximumThresholdHumidity = 0;

                if (maximumThresholdHumidity > 100)
                    maximumThresholdHumidity = 100;

                if (maximumThresholdHumidity < minThreshRH)
                    maximumThresholdHumidity = minThreshRH;

                Motion_RH_WaterDetectBase.SetHumidityMaxThresh(sens, maximumThresholdHumidity ?? 100);

                isProfileConfigDirty = true;
            }

            if (motionSensitivity != null)
            {
                // Sensitivity is clamped to 20..100 and written to the top byte of Calibration2.
                if (motionSensitivity < 20)
                    motionSensitivity = 20;

                if (motionSensitivity > 100)
                    motionSensitivity = 100;

                Motion_RH_WaterDetectBase.SetPIRSensitivity(sens, motionSensitivity ?? 25);

                isProfileConfig2Dirty = true;
            }

            if (reArmTime != null)
            {
                // Read after the interval edits, so an aware interval changed in this call caps
                // the re-arm time.
                Double awareInterval = sens.ActiveStateInterval;

                if (reArmTime < 0.017)
                    reArmTime = 0.017;

                if (reArmTime > 720)
                    reArmTime = 720;

                // The re-arm time is capped at the aware interval, then multiplied by 60 and
                // rounded; a request of 0.5 becomes 30, and the largest, 720, gives 43200, which
                // still fits the 16-bit slice.
                if (reArmTime > awareInterval)
                    reArmTime = awareInterval;

                reArmTime = reArmTime * 60;

                Motion_RH_WaterDetectBase.SetRearmTime(sens, Convert.ToInt32(reArmTime));

                isProfileConfig2Dirty = true;
            }

            if (enterAwareStateOnMotion != null)
            {
                // Convert.ToInt32 maps true to 1 and false to 0 for byte 2 of Calibration2.
                Motion_RH_WaterDetectBase.SetAwareOnMotion(sens, Convert.ToInt32(enterAwareStateOnMotion));

                isProfileConfig2Dirty = true;
            }

            if (enterAwareStateWhenWaterIs != null)
            {
                // The setter casts the value to a byte, so only its low 8 bits reach byte 2 of
                // Calibration1.
                Motion_RH_WaterDetectBase.SetAwareOnWater(sens, Convert.ToInt32(enterAwareStateWhenWaterIs));
                isProfileConfig2Dirty = true;
            }

            // The flags are ORed, so an earlier pending flag stays set.
            sens.GeneralConfigDirty |= isGeneralConfigDirty;
            sens.GeneralConfig2Dirty |= isGeneralConfig2Dirty;
            sens.ProfileConfigDirty |= isProfileConfigDirty;
            sens.ProfileConfig2Dirty |= isProfileConfig2Dirty;
        }

        #region Sensor Editing Helpers - Profile & Profile 2

        /// <summary>
        /// Multiplies by 100 and truncates toward zero through the Int32 cast, keeps the upper 16
        /// bits of Hysteresis and ORs the result into the lower half; hundredths above 65535 would
        /// spill into the upper half, which SensorEdit's 0..10 clamp prevents.
        /// </summary>
        public static void SetTemperatureAwareBuffer(ISensor sens, Double value)
        {
            value = value * 100;
            Int32 keptBits = Convert.ToInt32(sens.Hysteresis & 0xFFFF0000);
            sens.Hysteresis = keptBits | (Int32)value;
        }

        public static Double GetTemperatureAwareBuffer(ISensor sens)
        {
            // Reverses the setter: the low 16 bits divided by 100, so 250 reads back as 2.5.
            Double value = Convert.ToInt32(sens.Hysteresis & 0xFFFF);
            return value / 100;
        }

        public static void SetHumidityAwareBuffer(ISensor sensor, Double value)
        {
            value = value * 100;
            UInt32 keptBits = Convert.ToUInt32(sensor.Hysteresis) & 0xFFFF;
            // Keeps the low half and shifts the hundredths into bits 16..31.
            sensor.Hysteresis = keptBits | (UInt32)value << 16;
        }

        public static Double GetHumidityAwareBuffer(ISensor sensor)
        {
            Double value = Convert.ToInt32((sensor.Hysteresis & 0xFFFF0000) >> 16);
            return value / 100;
        }

        public static void SetTemperatureMinThresh(ISensor sens, Double value)
        {
            value = value * 100;
            UInt32 keptBits = Convert.ToUInt32(sens.MinimumThreshold & 0xFFFF0000);
            // The value goes through Int16 then UInt16 so a negative limit keeps its
            // two's-complement bits without sign-extending into the upper half; -20 becomes -2000,
            // stored as 63536.
            sens.MinimumThreshold = (UInt32)(keptBits | (UInt16)(Int16)value);
        }

        public static Double GetTemperatureMinThresh(ISensor sens)
        {
            // Casting the low half through Int16 restores the sign: 63536 becomes -2000, read as
            // -20.0.
            Double value = (Int16)Convert.ToUInt32(sens.MinimumThreshold & 0xFFFF);
            return value / 100;
        }

        public static void SetHumidityMinThresh(ISensor sensor, Double value)
        {
            value = value * 100;
            UInt32 keptBits = Convert.ToUInt32(sensor.MinimumThreshold) & 0xFFFF;
            sensor.MinimumThreshold = keptBits | (UInt32)value << 16;
        }

        public static Double GetHumidityMinThresh(ISensor sensor)
        {
            Double value = Convert.ToInt32((sensor.MinimumThreshold & 0xFFFF0000) >> 16);
            return value / 100;
        }

        public static void SetTemperatureMaxThresh(ISensor sens, Double value)
        {
            value = value * 100;
            Int32 keptBits = Convert.ToInt32(sens.MaximumThreshold & 0xFFFF0000);
            // Same signed 16-bit packing as the minimum, in the low half of MaximumThreshold.
            sens.MaximumThreshold = keptBits | (UInt16)(Int16)value;
        }

        public static Double GetTemperatureMaxThresh(ISensor sens)
        {
            Double value = (Int16)Convert.ToInt32(sens.MaximumThreshold & 0xFFFF);
            return value / 100;
        }

        public static void SetHumidityMaxThresh(ISensor sensor, Double value)
        {
            value = value * 100;
            Int32 keptBits = Convert.ToInt32(sensor.MaximumThreshold) & 0xFFFF;
            // The humidity maximum in hundredths goes into the upper 16 bits, keeping the
            // temperature maximum below it.
            sensor.MaximumThreshold = (Int32)(keptBits | (Int32)value << 16);
        }

        public static Double GetHumidityMaxThresh(ISensor sensor)
        {
            Double value = Convert.ToInt32((sensor.MaximumThreshold & 0xFFFF0000) >> 16);
            return value / 100;
        }


        public static void SetTemperatureOffset(ISensor sens, Double value)
        {
            value = value * 100;
            // The temperature offset occupies byte 0 of Calibration1; only the low 8 bits of the
            // hundredths are kept, so 1.5 is stored as 150 and reads back as 1.5.
            Int32 keptBits = (Int32)(Convert.ToUInt32(sens.Calibration1) & 0xFFFFFF00);
            sens.Calibration1 = (Int32)(keptBits | (Int32)(value) & 0xFF);
        }

        public static Double GetTemperatureOffset(ISensor sens)
        {
            // Reads byte 0 as unsigned, so results range from 0 to 2.55.
            Double value = Convert.ToInt32(sens.Calibration1) & 0xFF;
            return value / 100;
        }

        public static void SetHumidityOffset(ISensor sensor, Double value)
        {
            value = value * 100;
            // Clears byte 1 and shifts the hundredths of the humidity offset into it.
            Int32 keptBits = (Int32)(Convert.ToInt32(sensor.Calibration1) & 0xFFFF00FF);
            sensor.Calibration1 = (Int32)(keptBits | (Int32)value << 8);
        }

        public static Double GetHumidityOffset(ISensor sensor)
        {
            Double value = (Convert.ToInt32(sensor.Calibration1) & 0xFF00) >> 8;
            return value / 100;
        }

        public static void SetAwareOnWater(ISensor sens, Int32 value)
        {
            // Clears bits 16..23 of Calibration1 and places the low byte of value there.
            UInt32 keptBits = (UInt32)sens.Calibration1 & 0xFF00FFFF;
            sens.Calibration1 = (UInt32)(keptBits | (UInt32)((Byte)value) << 16);
        }

        public static Int32 GetAwareOnWater(ISensor sens)
        {
            UInt32 value = (UInt32)sens.Calibration1 & 0xFF0000;
            return (UInt16)((value & 0xFF0000) >> 16);
        }

        public static void SetRearmTime(ISensor sens, Int32 value)
        {
            UInt32 keptBits = (UInt32)sens.Calibration2 & 0xFFFF0000;
            // The UInt16 cast keeps only the low 16 bits of the re-arm seconds, and the upper half
            // of Calibration2, holding the aware-on-motion byte and the PIR sensitivity, is
            // preserved.
            sens.Calibration2 = Convert.ToUInt32(keptBits | (UInt16)value);
        }

        public static Int32 GetRearmTime(ISensor sens)
        {
            UInt32 value = (UInt32)sens.Calibration2 & 0xFFFF;
            return (UInt16)(value);
        }

        public static void SetAwareOnMotion(ISensor sens, Int32 value)
        {
            UInt32 keptBits = (UInt32)sens.Calibration2 & 0xFF00FFFF;
            // Writes byte 2 of Calibration2, between the re-arm time below it and the PIR
            // sensitivity above it.
            sens.Calibration2 = (UInt32)(keptBits | (UInt32)((Byte)value) << 16);
        }

        public static Int32 GetAwareOnMotion(ISensor sens)
        {
            UInt32 value = (UInt32)sens.Calibration2 & 0xFF0000;
            return (UInt16)((value & 0xFF0000) >> 16);
        }

        public static void SetPIRSensitivity(ISensor sensor, Int32 value)
        {
            // Keeps the lower 24 bits and puts the low byte of the sensitivity in bits 24..31; 50
            // gives 0x32 in the top byte.
            UInt32 keptBits = (UInt32)(Convert.ToInt32(sensor.Calibration2) & 0xFFFFFF);
            sensor.Calibration2 = (UInt32)((Int32)keptBits | ((Int32)(value) & 0xFF) << 24);
        }

        public static Int32 GetPIRSensitivity(ISensor sensor)
        {
            Int64 value = sensor.Calibration2 & 0xFF000000;
            // Shifts the top byte down, returning 0..255.
            return Convert.ToUInt16((Convert.ToUInt32(value) >> 24));
        }

        #endregion
    }
}
