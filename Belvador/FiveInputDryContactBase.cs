/*
 * Decodes a five-byte payload into five on/off contact states, exposes them as named data,
 * supplies default settings, and applies user edits to a sensor's configuration. Create and Data
 * form the read path: Create turns each byte into one flag, and Data reports the flags in contact
 * order. SensorEdit is the write path: it clamps each supplied setting, stores it on the ISensor,
 * and tracks the changed configuration groups in local flags that are ORed into the sensor's dirty
 * flags at the end.
 */
using System;
using System.Collections.Generic;
using BaseApplication;

namespace Belvador
{
    public class FiveInputDryContactBase : _ApplicationBase
    {
        public static long BelvadorApplicationID { get { return 151; } }

        public static eApplicationProfileType ProfileType { get { return eApplicationProfileType.Interval; } }

        public bool Contact1 { get; set; }
        public bool Contact2 { get; set; }
        public bool Contact3 { get; set; }
        public bool Contact4 { get; set; }
        public bool Contact5 { get; set; }

        /// <summary>
        /// Builds a new list on every read, one Datum per contact in order 1 to 5, so callers get a
        /// fresh snapshot of the current flags.
        /// </summary>
        public override List<Datum> Data
        {
            get
            {
                return new List<Datum>{
                    new Datum("Contact1", this.Contact1),
                    new Datum("Contact2", this.Contact2),
                    new Datum("Contact3", this.Contact3),
                    new Datum("Contact4", this.Contact4),
                    new Datum("Contact5", this.Contact5)
                };
            }
        }

        /// <summary>
        /// Each of the first five bytes maps to one contact, with zero giving false and any other
        /// value true; rawData must hold at least five bytes or the index reads throw, and bytes
        /// past the fifth are ignored.
        /// </summary>
        public static FiveInputDryContactBase Create(Int32 state, Byte[] rawData)
        {
            FiveInputDryContactBase Contact = new FiveInputDryContactBase();
            Contact.Contact1 = Convert.ToBoolean(rawData[0]);
            Contact.Contact2 = Convert.ToBoolean(rawData[1]);
            Contact.Contact3 = Convert.ToBoolean(rawData[2]);
            Contact.Contact4 = Convert.ToBoolean(rawData[3]);
            Contact.Contact5 = Convert.ToBoolean(rawData[4]);

            return Contact;
        }

        public static Dictionary<String, Object> GetDefaults(Version version, String platform)
        {
            // Starts from the shared base defaults and overrides only the threshold and
            // calibration entries; the 150 here matches the fallback SensorEdit uses for the
            // debounce time.
            Dictionary<String, Object> values = _ApplicationBase.GetDefaults(version, platform);

            //Override defaults
            values["DefaultHysteresis"] = 0;
            values["DefaultMinimumThreshold"] = 0;
            values["DefaultMaximumThreshold"] = 0;
            values["DefaultCalibration1"] = 0;
            values["DefaultCalibration2"] = 0;
            values["DefaultCalibration3"] = 1;
            values["DefaultCalibration4"] = 150; // Debounce time

            return values;
        }

        /// <summary>
        /// Applies clamped, non-null edits and then marks their groups dirty, keeping any flag
        /// already set.
        /// </summary>
        public static void SensorEdit(ISensor sens, Double? heartBeat, Double? awareStateHeartBeat, Int64? timeToReArm, Int64? debounceResponseTime
                                       , Int64? eventDetectionType1, Int64? eventDetectionType2, Int64? eventDetectionType3, Int64? eventDetectionType4
                                       , Int64? eventDetectionType5, Int32? failedTransmissionsBeforeLinkMode
                                       )
        {
            // GeneralConfig covers both intervals, GeneralConfig2 the recovery count,
            // ProfileConfig detection types 1 to 3, and ProfileConfig2 re-arm, debounce and
            // detection types 4 and 5.
            Boolean isGeneralConfigDirty = false;
            Boolean isGeneralConfig2Dirty = false;
            Boolean isProfileConfigDirty = false;
            Boolean isProfileConfig2Dirty = false;

            Dictionary<String, Object> values = FiveInputDryContactBase.GetDefaults(new Version(sens.FirmwareVersion), sens.GenerationType);

            if (heartBeat != null)
            {
                // The heartbeat is clamped to 0.017..720, and the aware interval may not exceed
                // it: a supplied awareStateHeartBeat is lowered in the argument, otherwise the
                // stored ActiveStateInterval is lowered directly. Example: heartBeat 5 with
                // awareStateHeartBeat 10 leaves 5 for both.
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

            // Clamped to the same 0.017..720 range, then capped by the heartbeat supplied in this
            // call or, when none was given, by the sensor's current ReportInterval; ReportInterval
            // 10 and a request of 30 store 10.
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

            if (timeToReArm != null)
            {
                // Read after the interval edits above, so a new aware interval set in the same
                // call already caps the re-arm time; it is scaled by 60 to compare with
                // timeToReArm.
                Double awareSeconds = sens.ActiveStateInterval * 60;

                // Bounds apply in order 1, the scaled aware interval, then 600, so the last cap
                // wins: an aware interval of 20 gives 1200, and a request of 900 ends at 600. An
                // interval of 0.017 gives 1.02, which Convert.ToInt32 rounds to 1.
                if (timeToReArm < 1)
                    timeToReArm = 1;

                if (timeToReArm > awareSeconds)
                    timeToReArm = Convert.ToInt32(awareSeconds);

                if (timeToReArm > 600)
                    timeToReArm = 600;

                sens.Calibration3 = timeToReArm ?? 1;

                isProfileConfig2Dirty = true;
            }

            if (debounceResponseTime != null)
            {
                if (debounceResponseTime < 25)
                    debounceResponseTime = 25;

                if (debounceResponseTime > 10000)
                    debounceResponseTime = 10000;

                sens.Calibration4 = debounceResponseTime ?? 150;

                isProfileConfig2Dirty = true;
            }

            // Detection types outside 0..2 are ignored rather than clamped, leaving the stored
            // value and dirty flag untouched; types 1 to 3 land in the threshold and hysteresis
            // fields, types 4 and 5 in Calibration1 and Calibration2.
            if (eventDetectionType1 != null && (eventDetectionType1 >= 0 && eventDetectionType1 <= 2))
            {
                sens.MinimumThreshold = (UInt32)(eventDetectionType1 ?? 0);

                isProfileConfigDirty = true;
            }

            if (eventDetectionType2 != null && (eventDetectionType2 >= 0 && eventDetectionType2 <= 2))
            {
                sens.MaximumThreshold = (UInt32)(eventDetectionType2 ?? 0);

                isProfileConfigDirty = true;
            }

            if (eventDetectionType3 != null && (eventDetectionType3 >= 0 && eventDetectionType3 <= 2))
            {
                sens.Hysteresis = (Int32)(eventDetectionType3 ?? 0);

                isProfileConfigDirty = true;
            }

            if (eventDetectionType4 != null && (eventDetectionType4 >= 0 && eventDetectionType4 <= 2))
            {
                sens.Calibration1 = (Int32)(eventDetectionType4 ?? 0);

                isProfileConfig2Dirty = true;
            }

            if (eventDetectionType5 != null && (eventDetectionType5 >= 0 && eventDetectionType5 <= 2))
            {
                sens.Calibration2 = (Int32)(eventDetectionType5 ?? 0);

                isProfileConfig2Dirty = true;
            }

            if (failedTransmissionsBeforeLinkMode != null)
            {
                if (failedTransmissionsBeforeLinkMode < 0)
                    failedTransmissionsBeforeLinkMode = 0;

                if (failedTransmissionsBeforeLinkMode > 10)
                    failedTransmissionsBeforeLinkMode = 10;

                sens.Recovery = failedTransmissionsBeforeLinkMode ?? _ApplicationBase.DefaultRecovery;

                isGeneralConfig2Dirty = true;
            }


            sens.GeneralConfigDirty |= isGeneralConfigDirty;
            sens.GeneralConfig2Dirty |= isGeneralConfig2Dirty;
            sens.ProfileConfigDirty |= isProfileConfigDirty;
            sens.ProfileConfig2Dirty |= isProfileConfig2Dirty;
        }
    }
}
