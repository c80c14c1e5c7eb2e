/*
 * Defines a sensor application that reports only that it is present, with static members for its
 * application ID and interval profile. Create turns any reading into an instance whose Data list
 * holds a single Present value. The static edit methods write heartbeat and recovery settings onto
 * a sensor object, then raise the dirty flags for the general configuration sets they changed.
 */
using System;
using System.Collections.Generic;

namespace Belvador
{
    public class ActiveIDBase : _ApplicationBase
    {
        public static long BelvadorApplicationID
        {
            get { return 14; }
        }

        public static eApplicationProfileType ProfileType
        {
            get { return eApplicationProfileType.Interval; }
        }

        public override List<Datum> Data
        {
            get
            {
                return new List<Datum>() 
				{
					new Datum("Present", Present),
				};
            }
        }

        public bool Present { get; set; }

        /// <summary>
        /// Neither state nor rawData is read, so any reading, even a null or empty array, gives an
        /// instance with Present set to true.
        /// </summary>
        public static ActiveIDBase Create(int state, byte[] rawData)
        {
            ActiveIDBase t = new ActiveIDBase();
            t.Present = true;

            return t;
        }

        /// <summary>
        /// Adds nothing of its own and returns the shared _ApplicationBase defaults for this
        /// firmware version and platform.
        /// </summary>
        public static Dictionary<string, object> GetDefaults(Version version, string platform)
        {
            Dictionary<string, object> defaults = _ApplicationBase.GetDefaults(version, platform);

            return defaults;
        }

        public static void UpdateSensorHeartBeat(BaseApplication.Sensor sens, double heartBeat, bool sendSensorUpdate)
        {
            sens.ReportInterval = heartBeat;
            // Keeps the active-state interval no larger than the report interval: a heartbeat of 5
            // with an active interval of 10 lowers both to 5.
            if (sens.ReportInterval < sens.ActiveStateInterval) sens.ActiveStateInterval = sens.ReportInterval;

            // The flag is assigned, not ORed, so passing false clears a general-config update that
            // is still pending.
            sens.GeneralConfigDirty = sendSensorUpdate;
        }

        public static void SensorEdit(BaseApplication.ISensor sens, double? heartBeat, double? awareStateHeartBeat, int? failedTransmissionsBeforeLinkMode)
        {
            Dictionary<string, object> defaults = GetDefaults(new Version(sens.FirmwareVersion), sens.GenerationType);

            bool updateConfig1 = false;
            bool updateConfig2 = false;

            if (heartBeat != null)
            {
                // Intervals are clamped to 0.017 to 720 minutes, about one second to twelve hours;
                // a heartbeat of 1000 becomes 720.
                if (heartBeat < 0.017) heartBeat = 0.017;
                if (heartBeat > (12 * 60)) heartBeat = (double)(12 * 60);

                if (awareStateHeartBeat != null)
                {
                    // When both values are given, the aware interval is capped to the new
                    // heartbeat before its own clamp runs; heartbeat 2 with aware 5 yields aware
                    // 2.
                    if (heartBeat < awareStateHeartBeat) awareStateHeartBeat = heartBeat;
                }
                else
                {
                    // With no aware value, an active-state interval above the new heartbeat is
                    // pulled down to it.
                    if (heartBeat < sens.ActiveStateInterval) sens.ActiveStateInterval = heartBeat ?? DefaultReportInterval;
                }

                sens.ReportInterval = heartBeat ?? DefaultReportInterval;
                updateConfig1 = true;
            }

            //Aware State Heartbeat.
            //this will allow us to report more frequently during an active alert. Sency Active State and Report interval have to be edited in
            //the system Limited to sending once every 12hr
            if (awareStateHeartBeat != null)
            {
                if (awareStateHeartBeat < 0.017) awareStateHeartBeat = 0.017;
                if (awareStateHeartBeat > (12 * 60)) awareStateHeartBeat = (double)(12 * 60);

                if (heartBeat != null)
                {
                    if (heartBeat < awareStateHeartBeat) awareStateHeartBeat = heartBeat;
                }
                else
                {
                    // With only the aware value given, it is capped to the sensor's current report
                    // interval instead.
                    if (sens.ReportInterval < awareStateHeartBeat) awareStateHeartBeat = sens.ReportInterval;
                }

                sens.ActiveStateInterval = awareStateHeartBeat ?? DefaultActiveStateInterval;
                updateConfig1 = true;
            }

            //Failed Transmission Attemps before changing radio frequency
            if (failedTransmissionsBeforeLinkMode != null)
            {
                // The failed-transmission count is clamped to 0 to 10.
                if (failedTransmissionsBeforeLinkMode < 0) failedTransmissionsBeforeLinkMode = 0;
                if (failedTransmissionsBeforeLinkMode > 10) failedTransmissionsBeforeLinkMode = 10;
				sens.Recovery = failedTransmissionsBeforeLinkMode ?? DefaultRecovery;
                updateConfig2 = true;
            }

            // Flags are ORed, so a change pending from an earlier edit stays marked; interval
            // edits mark the first general set, recovery the second.
            sens.GeneralConfigDirty |= updateConfig1;
            sens.GeneralConfig2Dirty |= updateConfig2;
        }
    }
}
