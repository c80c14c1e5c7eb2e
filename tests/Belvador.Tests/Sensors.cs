using BaseApplication;

namespace Belvador.Tests
{
    static class Sensors
    {
        /// <summary>
        /// A sensor with a 60 minute heartbeat and a 30 minute aware-state heartbeat.
        /// </summary>
        public static Sensor New(string firmwareVersion = "1.0.0.0", string generationType = "GEN1")
        {
            return new Sensor
            {
                FirmwareVersion = firmwareVersion,
                GenerationType = generationType,
                ReportInterval = 60,
                ActiveStateInterval = 30,
            };
        }

        /// <summary>
        /// Clears the four dirty flags, as when the sensor has taken the pending changes.
        /// </summary>
        public static void MarkSent(ISensor sensor)
        {
            sensor.GeneralConfigDirty = sensor.GeneralConfig2Dirty = sensor.ProfileConfigDirty = sensor.ProfileConfig2Dirty = false;
        }

        public static void AssertDirty(ISensor sensor, bool general, bool general2, bool profile, bool profile2)
        {
            Xunit.Assert.Equal(new[] { general, general2, profile, profile2 },
                new[] { sensor.GeneralConfigDirty, sensor.GeneralConfig2Dirty, sensor.ProfileConfigDirty, sensor.ProfileConfig2Dirty });
        }
    }
}
