/*
 * Decodes a two-byte reading into a current value and checks edits to a sensor's report intervals,
 * thresholds, hysteresis, power mode, delay and retry count before storing them on the sensor.
 * Create builds an instance from raw bytes, and Data exposes its single Current value. The static
 * edit methods clamp each supplied value, store it (thresholds and hysteresis scaled by 1000), and
 * set the dirty flag of the configuration section that holds it. GetDefaults supplies the
 * threshold bounds that SensorEdit clamps against, and the getters divide by the same 1000 when
 * reading back.
 */
using System;
using System.Collections.Generic;
using BaseApplication;


namespace Belvador {
    public class HighResolution20mABase : _ApplicationBase {
        public static Int64 BelvadorApplicationID {
            get { return 160; }
        }
        public static eApplicationProfileType ProfileType {
            get { return eApplicationProfileType.Interval; }
        }
        public double Current { get; set; }

        public override List<Datum> Data {
            get {
                var d = new List<Datum>();
                // The list always holds exactly one entry, rebuilt from Current on each read.
                d.Add(new Datum("Current", Current));
                return d;
            }
        }

        public static HighResolution20mABase Create(int state, byte[] rawData) {
            var d = new HighResolution20mABase();
            // The first two bytes are read as an unsigned 16-bit value in the machine's byte order
            // and divided by 100, so a raw value of 1234 gives a Current of 12.34; rawData needs
            // at least two bytes.
            d.Current = Convert.ToDouble(BitConverter.ToUInt16(rawData, 0)) / 100;
            return d;
        }

        public static Dictionary<string, object> GetDefaults(Version version, string platform) {
            var d = _ApplicationBase.GetDefaults(version, platform);
            // The threshold bounds are in stored units, that is, value times 1000, so SensorEdit
            // limits thresholds to 0 through 20.
            d["DefaultMinimumThreshold"] = 0;
            d["DefaultMaximumThreshold"] = 20000;
            d["DefaultHysteresis"] = 0;
            d["DefaultCalibration1"] = 58743;
            d["DefaultCalibration2"] = 0;
            d["DefaultCalibration3"] = 4;
            return d;
        }

        public static void UpdateSensorHeartBeat(Sensor sens, double heartBeat, bool sendSensorUpdate) {
            // The aware interval is pulled down so it never exceeds the new report interval; the
            // flag is assigned rather than ORed, so passing false clears a pending general update.
            sens.ReportInterval = heartBeat;
            if (sens.ReportInterval < sens.ActiveStateInterval)
                sens.ActiveStateInterval = sens.ReportInterval;
            sens.GeneralConfigDirty = sendSensorUpdate;
        }

        public static void UpdateSensorCalibration(Sensor sensor, int observed, int actual, bool sendSensorUpdate) {
            if (new Version(sensor.FirmwareVersion) > new Version("2.0.0.0")) {
                double Observed = (double)observed;
                double Actual = (double)actual;
                // Multiplying by 100 and then dividing by 100 cancels out, so o and r are just the
                // observed and actual readings times 51.
                var o = Convert.ToInt32(((Observed * 100) * 51) / 100);
                var r = Convert.ToInt32(((Actual * 100) * 51) / 100);
                // A zero or negative reading on either side leaves Calibration1 and the dirty flag
                // untouched.
                if (o > 0 && r > 0) {
                    // Integer arithmetic: o*20470 is truncated by Calibration1 before the inverse
                    // step, so the new Calibration1 is approximately Calibration1*r/o. Example:
                    // Calibration1 58743, observed 1000, actual 1100 gives o 51000, r 56100,
                    // d 17771, new value 64620.
                    var d = Convert.ToInt32((o * 20470) / sensor.Calibration1);
                    sensor.Calibration1 = (r * 20470) / d;
                    sensor.ProfileConfig2Dirty = sendSensorUpdate;
                }
            }
        }

        public static void SensorEdit(ISensor sens,
                                                                double? heartBeat,
                                                                double? awareStateHeartBeat,
                                                                int? assessmentsPerHeartBeat,
                                                                double? minimumThreshold,
                                                                double? maximumThreshold,
                                                                double? Hysteresis,
                                                                int? powerOptions,
                                                                int? delayInMilliseconds,
                                                                int? failedTransmissionsBeforeLinkMode) {
            // Only the threshold bounds and the measurement-count fallback are read from these
            // defaults.
            var d = HighResolution20mABase.GetDefaults(new Version(sens.FirmwareVersion), sens.GenerationType);
            bool generalDirty = false;
            bool general2Dirty = false;
            bool profileDirty = false;
            bool profile2Dirty = false;

            // A null argument leaves that setting as it is; only supplied values are clamped,
            // stored and flagged.
            if (heartBeat != null) {
                // The heartbeat is clamped to 0.017 through 720 before it is compared with the
                // aware interval, so heartBeat 1000 with aware 900 gives 720 for both.
                if (heartBeat < 0.017) heartBeat = 0.017;
                if (heartBeat > 720) heartBeat = 720;
                if (awareStateHeartBeat != null) {
                    if (heartBeat < awareStateHeartBeat) awareStateHeartBeat = heartBeat;
                } else {
                    // With no new aware interval, the stored one is lowered instead: heartBeat 10
                    // against a stored aware interval of 30 sets both to 10.
                    if (heartBeat < sens.ActiveStateInterval)
                        sens.ActiveStateInterval = heartBeat ?? DefaultReportInterval;
                }
                sens.ReportInterval = heartBeat ?? DefaultReportInterval;
                generalDirty = true;
            }

            if (awareStateHeartBeat != null) {
                if (awareStateHeartBeat < 0.017) awareStateHeartBeat = 0.017;
                if (awareStateHeartBeat > 720) awareStateHeartBeat = 720;
                if (heartBeat != null) {
                    // Repeats the ordering rule against the clamped heartbeat above so the
                    // aware interval never exceeds the report interval.
                    if (heartBeat < awareStateHeartBeat) awareStateHeartBeat = heartBeat;
                } else {
                    // Without a new heartbeat, the aware interval is capped by the sensor's
                    // current report interval.
                    if (sens.ReportInterval < awareStateHeartBeat)
                        awareStateHeartBeat = sens.ReportInterval;
                }
                sens.ActiveStateInterval = awareStateHeartBeat ?? DefaultActiveStateInterval;
                generalDirty = true;
            }

            if (assessmentsPerHeartBeat != null) {
                // The count is clamped to 1 through 250.
                if (assessmentsPerHeartBeat < 1) assessmentsPerHeartBeat = 1;
                if (assessmentsPerHeartBeat > 250) assessmentsPerHeartBeat = 250;
                sens.MeasurementsPerTransmission = assessmentsPerHeartBeat ?? Convert.ToInt32(d["DefaultMeasurementsPerTransmission"]);
                profileDirty = true;
            }

            if (minimumThreshold != null) {
                // The value is scaled by 1000, rounded, and clamped to the default bounds: 4.5 is
                // stored as 4500, and 25 becomes 25000 and is then capped at 20000.
                long min = Convert.ToInt64(minimumThreshold * 1000);
                if (min < Convert.ToInt64(d["DefaultMinimumThreshold"]))
                    min = Convert.ToInt64(d["DefaultMinimumThreshold"]);
                if (min > Convert.ToInt64(d["DefaultMaximumThreshold"]))
                    min = Convert.ToInt64(d["DefaultMaximumThreshold"]);

                sens.MinimumThreshold = min;
                profileDirty = true;
            }

            if (maximumThreshold != null) {
                long max = Convert.ToInt64(maximumThreshold * 1000);
                if (max < Convert.ToInt64(d["DefaultMinimumThreshold"]))
                    max = Convert.ToInt64(d["DefaultMinimumThreshold"]);
                if (max > Convert.ToInt64(d["DefaultMaximumThreshold"]))
                    max = Convert.ToInt64(d["DefaultMaximumThreshold"]);
                sens.MaximumThreshold = max;
                // Runs after MinimumThreshold may have been set above, so the maximum is never
                // left below the minimum when both are set here.
                if (sens.MaximumThreshold < sens.MinimumThreshold)
                    sens.MaximumThreshold = sens.MinimumThreshold;
                profileDirty = true;
            }

            if (Hysteresis != null) {
                if (Hysteresis < 0) Hysteresis = 0;
                if (Hysteresis > 5) Hysteresis = 5;
                // Hysteresis is clamped to 0 through 5 and stored times 1000, so 2.5 becomes 2500.
                sens.Hysteresis = Convert.ToInt32(Hysteresis * 1000);
                profileDirty = true;
            }

            if (powerOptions != null) {
                if (powerOptions < 0) powerOptions = 0;
                // Out-of-range options are clamped, so 7 selects the same power mode as 3; each
                // option index becomes an eAmpsPower value stored in Calibration3.
                if (powerOptions > 3) powerOptions = 3;

                if (powerOptions == 0) {
                    sens.Calibration3 = (int)eAmpsPower.LowVoltage_3_6V_MeasureELO;
                    profile2Dirty = true;
                } else if (powerOptions == 1) {
                    sens.Calibration3 = (int)eAmpsPower.HighVoltage_10_30V_MeasureELO;
                    profile2Dirty = true;
                } else if (powerOptions == 2) {
                    sens.Calibration3 = (int)eAmpsPower.LowVoltage_3_6V_Internal4_20_mA;
                    profile2Dirty = true;
                } else if (powerOptions == 3) {
                    sens.Calibration3 = (int)eAmpsPower.HighVoltage_10_30V_Internal4_20_mA;
                    profile2Dirty = true;
                }
            }

            if (delayInMilliseconds != null) {
                // The delay is kept in milliseconds without scaling and limited to 0 through
                // 30000.
                if (delayInMilliseconds < 0)
                    sens.Calibration4 = 0;
                else if (delayInMilliseconds > 30000)
                    sens.Calibration4 = 30000;
                else
                    sens.Calibration4 = delayInMilliseconds ?? Convert.ToInt64(d["DefaultCalibration4"]);
                profile2Dirty = true;
            }

            if (failedTransmissionsBeforeLinkMode != null) {
                // The count is clamped to 0 through 10 and stored in Recovery, which belongs to
                // the second general section.
                if (failedTransmissionsBeforeLinkMode < 0) failedTransmissionsBeforeLinkMode = 0;
                if (failedTransmissionsBeforeLinkMode > 10) failedTransmissionsBeforeLinkMode = 10;
                sens.Recovery = failedTransmissionsBeforeLinkMode ?? DefaultRecovery;
                general2Dirty = true;
            }

            // Each flag is ORed, so a section left dirty by an earlier edit stays dirty.
            sens.GeneralConfigDirty |= generalDirty;
            // General flags cover intervals and recovery, profile flags cover measurements,
            // thresholds and hysteresis, and the second profile flag covers Calibration3 and
            // Calibration4.
            sens.GeneralConfig2Dirty |= general2Dirty;
            sens.ProfileConfigDirty |= profileDirty;
            sens.ProfileConfig2Dirty |= profile2Dirty;
        }

        public static Int64 GetMinimumThreshold(Sensor sensor) {
            // Stored thresholds were scaled by 1000 on edit, so 20000 reads back as 20.
            return sensor.MinimumThreshold / 1000;
        }

        /// <summary>
        /// Integer division truncates, so a stored 4500 reads back as 4.
        /// </summary>
        public static Int64 GetMaximumThreshold(Sensor sensor) {
            return sensor.MaximumThreshold / 1000;
        }

        /// <summary>
        /// A stored 2500 reads back as 2, since the fraction is dropped.
        /// </summary>
        public static Int64 GetHysteresis(Sensor sensor) {
            return sensor.Hysteresis / 1000;
        }

        /// <summary>
        /// This returns the stored eAmpsPower value, not the 0 to 3 option index that SensorEdit
        /// accepts.
        /// </summary>
        public static Int64 GetPowerOption(Sensor sensor) {
            return sensor.Calibration3;
        }

        public static Int64 GetDelayInMilliseconds(Sensor sensor) {
            // Returned in milliseconds, matching the unscaled value SensorEdit stores.
            return sensor.Calibration4;
        }
    }
}
