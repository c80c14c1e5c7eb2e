using System;
using System.Collections.Generic;

namespace Belvador
{
    /// <summary>
    /// Base of every application profile: a decoded reading lists its values in Data, and the
    /// static defaults are what a profile falls back on where it sets nothing of its own.
    /// </summary>
    public abstract class _ApplicationBase
    {
        public static readonly double DefaultReportInterval = 10;
        public static readonly double DefaultActiveStateInterval = 10;
        public static readonly int DefaultRecovery = 2;
        public static readonly long DefaultCalibration3 = 0;
        public static readonly long DefaultCalibration4 = 0;

        public abstract List<Datum> Data { get; }

        /// <summary>
        /// Returns a new dictionary on each call, so a profile can override its keys.
        /// </summary>
        public static Dictionary<string, object> GetDefaults(Version version, string platform)
        {
            return new Dictionary<string, object>
            {
                { "DefaultReportInterval", DefaultReportInterval },
                { "DefaultActiveStateInterval", DefaultActiveStateInterval },
                { "DefaultMeasurementsPerTransmission", 1 },
                { "DefaultTransmitOffset", 0L },
                { "DefaultTransmitIntervalLink", 1 },
                { "DefaultHysteresis", 0L },
                { "DefaultMinimumThreshold", 0L },
                { "DefaultMaximumThreshold", 4294967295L },
                { "DefaultCalibration1", 0L },
                { "DefaultCalibration2", 0L },
                { "DefaultCalibration3", DefaultCalibration3 },
                { "DefaultCalibration4", DefaultCalibration4 },
                { "DefaultRecovery", DefaultRecovery },
            };
        }
    }
}
