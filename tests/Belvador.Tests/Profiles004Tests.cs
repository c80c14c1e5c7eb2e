/*
 * Checks the static helpers of thirteen sensor profiles: Create decodes raw payload bytes into
 * named data, GetDefaults returns a dictionary of "Default…" entries that can depend on the
 * firmware Version and platform string, and CalibrateFrame or ControlFrame build byte commands.
 * Most of each test goes through SensorEdit, which clamps the values it is given, scales and packs
 * them into the sensor's threshold, hysteresis and calibration fields, and sets dirty flags that
 * Sensors.AssertDirty checks. Within a test, edits run one after another on the same sensor, so
 * later asserts depend on state left by earlier ones; Sensors.MarkSent between edits isolates the
 * flags a single edit sets. Obsolete update methods are run with warning 618 (use of an obsolete
 * member) turned off.
 */
using System;
using System.Linq;
using BaseApplication;
using Xunit;

namespace Belvador.Tests
{
    /// <summary>
    /// The profiles Accelerometer, AccelerometerTriggered, ActiveID_REN, CurrentZeroToTwentyAmp,
    /// FiveInputDryContact, HighResolution20mA, Humidity, LatchedDualControl, LN2Level,
    /// Motion_RH_WaterDetect, RadarPeopleCounter, ResistiveBridgeMeter and TwoInputPulseCounter.
    /// </summary>
    public class Profiles004Tests
    {
        /// <summary>
        /// Firmware version for GetDefaults calls that do not vary the version; tests that do vary
        /// it build their own Version.
        /// </summary>
        static readonly Version V1 = new Version("1.0.0.0");

        /// <summary>
        /// Puts the four calibration fields, in order, into one long array so a single Assert.Equal
        /// can check them all.
        /// </summary>
        static long[] Calibrations(ISensor sensor)
        {
            return new[] { sensor.Calibration1, sensor.Calibration2, sensor.Calibration3, sensor.Calibration4 };
        }

        // AccelerometerBase

        [Fact]
        public void Accelerometer_Create_ReadsThousandthsPerAxis()
        {
            // Six bytes form three little-endian signed 16-bit words in thousandths: 0xFC2B is
            // -981, giving -0.981; 0x03E8 is 1000, giving 1.0; and 0 gives 0.0.
            var reading = AccelerometerBase.Create(0, new byte[] { 0x2B, 0xFC, 0xE8, 0x03, 0, 0 });
            Assert.Equal(new[] { "Xval", "Yval", "Zval" }, reading.Data.Select(d => d.Name));
            // The values are compared as objects, so each one must be a boxed double, not only
            // numerically equal.
            Assert.Equal(new object[] { -0.981, 1.0, 0.0 }, reading.Data.Select(d => d.Value));
            // Five bytes are one short of the three words, and Create throws ArgumentException
            // instead of reading past the end.
            Assert.Throws<ArgumentException>(() => AccelerometerBase.Create(0, new byte[5]));
        }

        /// <summary>
        /// The calibrate frame is 0x74, then the id 0x01020304 in little-endian order (4, 3, 2, 1),
        /// then the byte 3.
        /// </summary>
        [Fact]
        public void Accelerometer_CalibrateFrameAndDefaults()
        {
            Assert.Equal(new byte[] { 0x74, 4, 3, 2, 1, 3 }, AccelerometerBase.CalibrateFrame(0x01020304));
            var defaults = AccelerometerBase.GetDefaults(V1, "GEN1");
            // All four default calibrations are boxed longs equal to zero; an int zero would fail
            // the object comparison.
            Assert.Equal(new object[] { 0L, 0L, 0L, 0L }, new[] { 1, 2, 3, 4 }.Select(i => defaults["DefaultCalibration" + i]));
            Assert.Equal(_ApplicationBase.DefaultRecovery, defaults["DefaultRecovery"]);
        }

        /// <summary>
        /// One sensor takes two edits: the first checks the upper clamps and the dirty flags, the
        /// second the lower clamps with the heartbeat left alone.
        /// </summary>
        [Fact]
        public void Accelerometer_SensorEdit_ClampsAndNeverMarksProfileConfig2()
        {
            var sensor = Sensors.New();

            // Heartbeat 1000 and aware heartbeat 800 both end at 720, measurements per
            // transmission 0 is raised to 1, and recovery 11 is lowered to 10.
            AccelerometerBase.SensorEdit(sensor, 1000, 800, 0, 11);
            Assert.Equal(new[] { 720.0, 720.0 }, new[] { sensor.ReportInterval, sensor.ActiveStateInterval });
            Assert.Equal(1, sensor.MeasurementsPerTransmission);
            Assert.Equal(10, sensor.Recovery);
            // The first three flags are set and the fourth, which the test name ties to profile
            // config 2, stays clear.
            Sensors.AssertDirty(sensor, true, true, true, false);

            // A null heartbeat leaves 720 as it was; aware heartbeat 0.001 is raised to 0.017,
            // measurements per transmission 300 is lowered to 250, and recovery -1 is raised to 0.
            AccelerometerBase.SensorEdit(sensor, null, 0.001, 300, -1);
            Assert.Equal(0.017, sensor.ActiveStateInterval);
            Assert.Equal(250, sensor.MeasurementsPerTransmission);
            Assert.Equal(0, sensor.Recovery);
        }

        [Fact]
        public void Accelerometer_UpdateSensorHeartBeat_LowersTheAwareHeartbeat()
        {
            var sensor = Sensors.New();
            // On a fresh sensor, a heartbeat of 20 leaves the aware heartbeat at 20 as well, and
            // the general config is marked for sending.
            AccelerometerBase.UpdateSensorHeartBeat(sensor, 20, true);
            Assert.Equal(new[] { 20.0, 20.0 }, new[] { sensor.ReportInterval, sensor.ActiveStateInterval });
            Assert.True(sensor.GeneralConfigDirty);
        }

        // AccelerometerTriggeredBase

        [Fact]
        public void AccelerometerTriggered_Create_DecodesTheDirectionBitsOnlyWhenAForceIsDetected()
        {
            // Bit 0x40 is the force flag. In 0x43 the low two bits are binary 11, and X reads -1
            // while Y and Z read 0.
            var reading = AccelerometerTriggeredBase.Create(0, new byte[] { 0x43 });
            Assert.Equal(new[] { "ForceDetected", "Xval", "Yval", "Zval" }, reading.Data.Select(d => d.Name));
            Assert.Equal(new object[] { true, -1, 0, 0 }, reading.Data.Select(d => d.Value));

            // 0x6A has the force bit and each of its three low bit pairs is binary 10, so every
            // axis reads 1.
            Assert.Equal(new object[] { true, 1, 1, 1 }, AccelerometerTriggeredBase.Create(0, new byte[] { 0x6A }).Data.Select(d => d.Value));
            // 0x3F has all six low bits set but not 0x40, so all three axes read 0: without a
            // force the direction bits are not decoded.
            Assert.Equal(new object[] { false, 0, 0, 0 }, AccelerometerTriggeredBase.Create(0, new byte[] { 0x3F }).Data.Select(d => d.Value));
        }

        [Fact]
        public void AccelerometerTriggered_GetDefaults_OverridesTheCalibrations()
        {
            var defaults = AccelerometerTriggeredBase.GetDefaults(V1, "GEN1");
            // The first default equals Calibration1Value for Performance_Battery, and the second
            // is the 0x9E1E word that the edit test seeds; all four are boxed longs.
            Assert.Equal(new object[] { 1180457L, 0x9E1EL, 1L, 4294967295L }, new[] { 1, 2, 3, 4 }.Select(i => defaults["DefaultCalibration" + i]));
        }

        [Fact]
        public void AccelerometerTriggered_SensorEdit_EncodesPerformanceAndGForce()
        {
            var sensor = Sensors.New();
            // SensorEdit rewrites only part of Calibration2, so the word is seeded with its
            // default and the untouched low byte 0x1E can be checked after each edit.
            sensor.Calibration2 = 0x9E1E;

            // Performance true stores the Performance_Power value in Calibration1, and a g-force
            // of 1 changes only the second byte of Calibration2, from 0x9E to 0x90.
            AccelerometerTriggeredBase.SensorEdit(sensor, 1000, true, 1, null, 11);
            Assert.Equal(720, sensor.ReportInterval);
            Assert.Equal(1180417, sensor.Calibration1);
            Assert.Equal(0x901E, sensor.Calibration2);
            Assert.Equal(10, sensor.Recovery);
            // This edit leaves the third flag clear and sets the fourth, which holds the
            // calibration words.
            Sensors.AssertDirty(sensor, true, true, false, true);

            // Performance false gives the Performance_Battery value, g-force 20 gives second byte
            // 0xFF, and heartbeat 0.001 is raised to 0.017, with the aware heartbeat following it
            // down.
            AccelerometerTriggeredBase.SensorEdit(sensor, 0.001, false, 10, null, -1);
            Assert.Equal(0.017, sensor.ReportInterval);
            Assert.Equal(0.017, sensor.ActiveStateInterval);
            Assert.Equal(1180457, sensor.Calibration1);
            Assert.Equal(0xFF1E, sensor.Calibration2);
            Assert.Equal(0, sensor.Recovery);

            // The aware heartbeat is stored, held at the heartbeat.
            AccelerometerTriggeredBase.SensorEdit(sensor, 20, null, null, 45, null);
            // The aware heartbeat of 45 from the edit just above is held at the new heartbeat of
            // 20.
            Assert.Equal(new[] { 20.0, 20.0 }, new[] { sensor.ReportInterval, sensor.ActiveStateInterval });
            // An aware heartbeat below the heartbeat is stored as given.
            AccelerometerTriggeredBase.SensorEdit(sensor, null, null, null, 10, null);
            Assert.Equal(10, sensor.ActiveStateInterval);

            // Once the sensor has taken the changes, an edit marks only its own block.
            Sensors.MarkSent(sensor);
            // A g-force of 0.01 gives second byte 0x81, still above the low byte 0x1E.
            AccelerometerTriggeredBase.SensorEdit(sensor, null, null, 0.01, null, null);
            Assert.Equal(0x811E, sensor.Calibration2);
            // Only the calibration block is marked, so a g-force change on its own does not resend
            // either general config.
            Sensors.AssertDirty(sensor, false, false, false, true);
        }

        [Fact]
        public void AccelerometerTriggered_CalibrationValues_MatchSensorEdit()
        {
            // These are the two values that SensorEdit stored for performance true and false.
            Assert.Equal(1180417, AccelerometerTriggeredBase.Calibration1Value(AccelerometerTriggeredBase.Performance.Performance_Power));
            Assert.Equal(1180457, AccelerometerTriggeredBase.Calibration1Value(AccelerometerTriggeredBase.Performance.Performance_Battery));
            // The bits above 32 are dropped.
            Assert.Equal(0x901E, AccelerometerTriggeredBase.Calibration2Value(0x100009E1E, 1));
            Assert.Equal(0xFF1E, AccelerometerTriggeredBase.Calibration2Value(0x9E1E, 20));
        }

        [Fact]
        public void AccelerometerTriggered_UpdateSensorHeartBeat_LowersTheAwareHeartbeat()
        {
            var sensor = Sensors.New();
            // Same heartbeat result as the plain accelerometer: a heartbeat of 20 leaves both
            // intervals at 20.
            AccelerometerTriggeredBase.UpdateSensorHeartBeat(sensor, 20, true);
            Assert.Equal(new[] { 20.0, 20.0 }, new[] { sensor.ReportInterval, sensor.ActiveStateInterval });
            Assert.True(sensor.GeneralConfigDirty);
        }

        // ActiveID_RENBase

        [Fact]
        public void ActiveIDREN_CreateAndDefaults()
        {
            // A null payload is accepted; the one datum is named Present and carries the same
            // value as the reading's Present property.
            var reading = ActiveID_RENBase.Create(0, null);
            Assert.Equal("Present", Assert.Single(reading.Data).Name);
            Assert.Equal(reading.Present, reading.Data[0].Value);

            var defaults = ActiveID_RENBase.GetDefaults(V1, "GEN1");
            // xUnit compares the two dictionaries entry by entry, so this profile adds nothing to
            // the base application defaults and overrides nothing.
            Assert.Equal(_ApplicationBase.GetDefaults(V1, "GEN1"), defaults);
        }

        // HumidityBase

        [Fact]
        public void Humidity_Create_CorrectsTheHumidityForTheTemperature()
        {
            // The first little-endian word, 0x1964 (6500), decodes to 25.0 °C. The second, 1000,
            // is the raw humidity, which is corrected for that temperature to 33.7.
            var reading = HumidityBase.Create(0, new byte[] { 0x64, 0x19, 0xE8, 0x03 });
            Assert.Equal(new[] { "Humidity", "Temperature" }, reading.Data.Select(d => d.Name));
            // The third argument is the precision: values are compared to 10 decimal places.
            Assert.Equal(25.0, reading.Temperature, 10);
            Assert.Equal(33.7, reading.Hum, 10);

            // The same raw 1000 at 35 °C gives 34.6 instead of the 33.7 it gives at 25 °C, so the
            // temperature enters the result.
            Assert.Equal(34.6, HumidityBase.CalcHumidity(1000, 35), 10);
            // A raw 4000 is capped at 100 percent.
            Assert.Equal(100, HumidityBase.CalcHumidity(4000, 25));
            // A raw 0 is raised to a floor of 0.1 percent, not 0.
            Assert.Equal(0.1, HumidityBase.CalcHumidity(0, 25));
            // Three bytes are too few for the two words.
            Assert.Throws<ArgumentException>(() => HumidityBase.Create(0, new byte[3]));
        }

        [Fact]
        public void Humidity_GetDefaults_OverridesTheThresholds()
        {
            var defaults = HumidityBase.GetDefaults(V1, "GEN1");
            // Both thresholds are boxed longs; the test does not split them into parts.
            Assert.Equal(6488064L, defaults["DefaultMinimumThreshold"]);
            Assert.Equal(218775168L, defaults["DefaultMaximumThreshold"]);
        }

        // ResistiveBridgeMeterBase

        [Fact]
        public void ResistiveBridge_Create_ScalesTheBridgeAndTemperature()
        {
            // Bytes 0–3 are a signed 32-bit value in hundred-thousandths: 0x0003D090 is 250000,
            // giving 2.5. Bytes 4–5 are 0x00EB, 235 tenths of a degree, giving 23.5.
            var reading = ResistiveBridgeMeterBase.Create(0, new byte[] { 0x90, 0xD0, 0x03, 0x00, 0xEB, 0x00 });
            Assert.Equal(new[] { "RatiometricPercentage", "Temperature" }, reading.Data.Select(d => d.Name));
            Assert.Equal(new object[] { 2.5, 23.5 }, reading.Data.Select(d => d.Value));
            // 0xFFFC2F70 read as a signed 32-bit value is -250000, so the ratio decodes to -2.5.
            Assert.Equal(-2.5, ResistiveBridgeMeterBase.Create(0, new byte[] { 0x70, 0x2F, 0xFC, 0xFF, 0, 0 }).RatiometricPercentage);
        }

        [Fact]
        public void ResistiveBridge_GetDefaults_PacksNoiseRejectionAndGain()
        {
            var defaults = ResistiveBridgeMeterBase.GetDefaults(V1, "GEN1");
            // 65536 is 1 << 16: the upper half of Calibration1 is 1 and the lower half is 0.
            Assert.Equal(65536, defaults["DefaultCalibration1"]);
            // This is the same 100000000 to which SensorEdit clamps a maximum of 2000.
            Assert.Equal(100000000, defaults["DefaultMaximumThreshold"]);
            Assert.Equal("mV/V", defaults["DefaultLabel"]);
            // The key is present with a null value, so indexing it returns null instead of
            // throwing KeyNotFoundException.
            Assert.True(defaults.ContainsKey("DefaultScaleMax"));
            Assert.Null(defaults["DefaultScaleMax"]);
        }

        [Fact]
        public void ResistiveBridge_SensorEdit_ScalesAndClampsEachSetting()
        {
            var sensor = Sensors.New();
            // Seeding the stored maximum from the class constant keeps the first minimum, 1.5,
            // from being held down by a smaller stored maximum (see the last step).
            sensor.MaximumThreshold = ResistiveBridgeMeterBase.MaximumThreshold;

            // Arguments in order: heartbeat 5, aware heartbeat 30, minimum 1.5, maximum 0.5,
            // hysteresis 200, gain 9, noise rejection -1, averaging 40, Calibration4 value 0.25,
            // recovery 11.
            ResistiveBridgeMeterBase.SensorEdit(sensor, 5, 30, 1.5, 0.5, 200, 9, -1, 40, 0.25, 11);

            // The aware heartbeat of 30 is held at the heartbeat of 5.
            Assert.Equal(new[] { 5.0, 5.0 }, new[] { sensor.ReportInterval, sensor.ActiveStateInterval });
            // The ratio is stored in hundred-thousandths: 1.5 becomes 150000.
            Assert.Equal(150000, sensor.MinimumThreshold);
            // The maximum of 0.5 is below the minimum and is raised to 150000.
            Assert.Equal(150000, sensor.MaximumThreshold);
            // A hysteresis of 200 is capped at 100, which is 10000000 in hundred-thousandths.
            Assert.Equal(10000000, sensor.Hysteresis);
            // Gain is the low half of Calibration1 and the averaging filter is Calibration2.
            Assert.Equal(new long[] { 7, 30, 0, 25000 }, Calibrations(sensor));
            Assert.Equal(10, sensor.Recovery);
            Sensors.AssertDirty(sensor, true, true, true, true);

            // The other end of each clamp: minimum -2000 and maximum 2000 go to ±100000000,
            // hysteresis -1 to 0, gain -1 to 0, noise rejection 9 to 3, averaging 0 to 1, and
            // recovery -1 to 0.
            ResistiveBridgeMeterBase.SensorEdit(sensor, null, null, -2000, 2000, -1, -1, 9, 0, null, -1);
            Assert.Equal(-100000000, sensor.MinimumThreshold);
            Assert.Equal(100000000, sensor.MaximumThreshold);
            Assert.Equal(0, sensor.Hysteresis);
            // Noise rejection is the upper half of Calibration1; each half keeps the other.
            Assert.Equal(new long[] { 0x30000, 1, 0, 25000 }, Calibrations(sensor));
            Assert.Equal(0, sensor.Recovery);
            // Setting only the gain to 5 rewrites the lower half and keeps the noise rejection of
            // 3 in the upper half: 0x30000 + 5 = 0x30005.
            ResistiveBridgeMeterBase.SensorEdit(sensor, null, null, null, null, null, 5, null, null, null, null);
            Assert.Equal(0x30005, sensor.Calibration1);

            // A minimum above the stored maximum is held at it.
            sensor.MaximumThreshold = 500;
            // A minimum of 1 would be 100000, so it is held at the stored maximum of 500.
            ResistiveBridgeMeterBase.SensorEdit(sensor, null, null, 1, null, null, null, null, null, null, null);
            Assert.Equal(500, sensor.MinimumThreshold);
        }

        [Fact]
        public void ResistiveBridge_SensorEdit_MarksProfileConfig2OnlyForTheCalibrationBlock()
        {
            var sensor = Sensors.New();
            // A heartbeat-only edit marks only the first block.
            ResistiveBridgeMeterBase.SensorEdit(sensor, 20, null, null, null, null, null, null, null, null, null);
            Sensors.AssertDirty(sensor, true, false, false, false);

            Sensors.MarkSent(sensor);
            // Calibration4 holds a signed value: -0.5 becomes -50000, and only the calibration
            // block is marked.
            ResistiveBridgeMeterBase.SensorEdit(sensor, null, null, null, null, null, null, null, null, -0.5, null);
            Assert.Equal(-50000, sensor.Calibration4);
            Sensors.AssertDirty(sensor, false, false, false, true);
        }

        [Fact]
        public void ResistiveBridge_UpdateSensorHeartBeat_LowersTheAwareHeartbeat()
        {
            var sensor = Sensors.New();
            // A heartbeat of 20 leaves both intervals at 20, as with the other profiles.
            ResistiveBridgeMeterBase.UpdateSensorHeartBeat(sensor, 20, true);
            Assert.Equal(new[] { 20.0, 20.0 }, new[] { sensor.ReportInterval, sensor.ActiveStateInterval });
            Assert.True(sensor.GeneralConfigDirty);
        }

        // CurrentZeroToTwentyAmpBase

        [Fact]
        public void CurrentZeroToTwentyAmp_Create_ReadsHundredths()
        {
            // The payload is fourteen bytes: an 8-byte little-endian amp-hour count, 12345,
            // followed by three 16-bit words, 250, 1000 and 5. Each value is in hundredths.
            var raw = BitConverter.GetBytes(12345UL).Concat(new byte[] { 250, 0, 0xE8, 0x03, 5, 0 }).ToArray();
            var reading = CurrentZeroToTwentyAmpBase.Create(0, raw);
            Assert.Equal(new[] { "Amp Hours", "Average Current", "Maximum Current", "Minimum Current" }, reading.Data.Select(d => d.Name));
            // 12345 becomes 123.45 amp hours, and the three words become 2.5, 10.0 and 0.05 amps.
            Assert.Equal(new object[] { 123.45, 2.5, 10.0, 0.05 }, reading.Data.Select(d => d.Value));
            // Thirteen bytes are one short of the fourteen-byte layout.
            Assert.Throws<ArgumentException>(() => CurrentZeroToTwentyAmpBase.Create(0, new byte[13]));
        }

        [Fact]
        public void CurrentZeroToTwentyAmp_GetDefaults_DependOnPlatformAndFirmware()
        {
            var gen2New = CurrentZeroToTwentyAmpBase.GetDefaults(new Version("14.26.17.10"), "GEN2");
            Assert.Equal(new object[] { 762068L, 196628L, 5L, 0L }, new[] { 1, 2, 3, 4 }.Select(i => gen2New["DefaultCalibration" + i]));
            Assert.Equal(2000L, gen2New["DefaultMaximumThreshold"]);
            Assert.Equal(655360L, gen2New["DefaultHysteresis"]);

            // One build lower, with the platform in lower case, Calibration3 is 5000, the same as
            // GEN1.
            Assert.Equal(5000L, CurrentZeroToTwentyAmpBase.GetDefaults(new Version("14.26.17.9"), "gen2")["DefaultCalibration3"]);

            var gen1 = CurrentZeroToTwentyAmpBase.GetDefaults(new Version("14.26.17.10"), "GEN1");
            // On GEN1, the same firmware that gives GEN2 its own values keeps 5000 in
            // Calibration3.
            Assert.Equal(new object[] { 1138L, 20L, 5000L, 0L }, new[] { 1, 2, 3, 4 }.Select(i => gen1["DefaultCalibration" + i]));
        }

        /// <summary>
        /// The command and the number of arguments together choose one of four byte layouts.
        /// </summary>
        [Fact]
        public void CurrentZeroToTwentyAmp_CalibrateFrame_HasFourForms()
        {
            // With -1 for both extra values, the frame ends after the command byte 1.
            Assert.Equal(new byte[] { 0x74, 4, 3, 2, 1, 1 }, CurrentZeroToTwentyAmpBase.CalibrateFrame(0x01020304, 1, -1, -1));
            // Command 3 appends the two extra values as little-endian 16-bit words: 100 becomes
            // 100, 0 and 200 becomes 200, 0.
            Assert.Equal(new byte[] { 0x74, 4, 3, 2, 1, 3, 100, 0, 200, 0 }, CurrentZeroToTwentyAmpBase.CalibrateFrame(0x01020304, 3, 100, 200));
            // The six-argument form starts with 0x86 and writes the last argument as four
            // little-endian bytes after the id. It then writes the command; with command 4, more
            // bytes follow, among them 300 as 44, 1.
            Assert.Equal(new byte[] { 0x86, 4, 3, 2, 1, 0x0D, 0x0C, 0x0B, 0x0A, 4, 44, 1, 0, 2, 0 }, CurrentZeroToTwentyAmpBase.CalibrateFrame(0x01020304, 4, 1, 2, 300, 0x0A0B0C0D));
            // With command 1, the six-argument form ends with one byte after the command.
            Assert.Equal(new byte[] { 0x86, 4, 3, 2, 1, 0x0D, 0x0C, 0x0B, 0x0A, 1, 5 }, CurrentZeroToTwentyAmpBase.CalibrateFrame(0x01020304, 1, 1, 2, 300, 0x0A0B0C0D));
            // Command 3 writes its extra values, so a -1 there throws OverflowException instead of
            // being left out as it is with command 1.
            Assert.Throws<OverflowException>(() => CurrentZeroToTwentyAmpBase.CalibrateFrame(1, 3, -1, 0));
        }

        [Fact]
        public void CurrentZeroToTwentyAmp_SensorEdit_ClampsAndPacksTheHysteresisWord()
        {
            // The sensor is created with the newer firmware, so the averaging interval is stored
            // in seconds.
            var sensor = Sensors.New("14.26.17.10");

            // Arguments in order: heartbeat 1000, aware heartbeat 800, measurements per
            // transmission 0, minimum 12.345, maximum 5, hysteresis 2.5, averaging 40, current
            // shift 70000, accumulate true, recovery 11.
            CurrentZeroToTwentyAmpBase.SensorEdit(sensor, 1000, 800, 0, 12.345, 5, 2.5, 40, 70000, true, 11);

            Assert.Equal(new[] { 720.0, 720.0 }, new[] { sensor.ReportInterval, sensor.ActiveStateInterval });
            Assert.Equal(1, sensor.MeasurementsPerTransmission);
            // 12.345 amps becomes 1234 hundredths; the fraction beyond hundredths is dropped.
            Assert.Equal(1234, sensor.MinimumThreshold);
            // The maximum of 5 is below the minimum and is raised to 1234.
            Assert.Equal(1234, sensor.MaximumThreshold);
            // The low 16 bits hold the hysteresis, 0xFA = 250 (2.5 amps), and the top byte holds
            // the accumulate flag, 1.
            Assert.Equal(0x010000FA, sensor.Hysteresis);
            // Averaging 40 is capped at 30. Current shift 70000 is capped at 65535 and stored
            // times 100, giving 6553500.
            Assert.Equal(new long[] { 0, 0, 30, 6553500 }, Calibrations(sensor));
            Assert.Equal(10, sensor.Recovery);
            Sensors.AssertDirty(sensor, true, true, true, true);
            // The getters return whole units: 1234 hundredths reads as 12, 250 as 2, and 6553500
            // as 65535.
            Assert.Equal(new long[] { 12, 12, 2, 30, 65535, 1 }, new[] { CurrentZeroToTwentyAmpBase.GetMinimumThreshold(sensor), CurrentZeroToTwentyAmpBase.GetMaximumThreshold(sensor), CurrentZeroToTwentyAmpBase.GetHysteresis(sensor), CurrentZeroToTwentyAmpBase.GetAveragingInterval(sensor), CurrentZeroToTwentyAmpBase.GetCurrentShiftAware(sensor), CurrentZeroToTwentyAmpBase.GetAccumulate(sensor) });

            // Older firmware keeps the averaging interval in milliseconds.
            sensor = Sensors.New("14.26.17.9");
            // On the older firmware: measurements per transmission 300 goes to 250, minimum -1 to
            // 0, maximum 30 to 2000 hundredths, hysteresis -1 and accumulate false give a zero
            // word, averaging 0 is raised to 1 second (1000 ms), and current shift -1 goes to 0.
            CurrentZeroToTwentyAmpBase.SensorEdit(sensor, null, null, 300, -1, 30, -1, 0, -1, false, -1);
            Assert.Equal(250, sensor.MeasurementsPerTransmission);
            Assert.Equal(0, sensor.MinimumThreshold);
            Assert.Equal(2000, sensor.MaximumThreshold);
            Assert.Equal(0, sensor.Hysteresis);
            Assert.Equal(new long[] { 0, 0, 1000, 0 }, Calibrations(sensor));
            Assert.Equal(1, CurrentZeroToTwentyAmpBase.GetAveragingInterval(sensor));
            Assert.Equal(0, sensor.Recovery);
            // No heartbeat was given, so the first block stays clear.
            Sensors.AssertDirty(sensor, false, true, true, true);
        }

        [Fact]
        public void CurrentZeroToTwentyAmp_UpdateSensorHeartBeat_LowersTheAwareHeartbeat()
        {
            var sensor = Sensors.New();
            CurrentZeroToTwentyAmpBase.UpdateSensorHeartBeat(sensor, 20, true);
            Assert.Equal(new[] { 20.0, 20.0 }, new[] { sensor.ReportInterval, sensor.ActiveStateInterval });
            Assert.True(sensor.GeneralConfigDirty);
        }

#pragma warning disable 618
        /// <summary>
        /// The obsolete per-block updaters are called directly, with warning 618 turned off around
        /// the test.
        /// </summary>
        [Fact]
        public void CurrentZeroToTwentyAmp_ObsoleteUpdates_Clamp()
        {
            var sensor = Sensors.New();

            // Heartbeat 30 with aware heartbeat 60 leaves both at 30, and a link interval of 300
            // is capped at 250.
            CurrentZeroToTwentyAmpBase.UpdateSensorGeneralConfig1(sensor, 30, 60, 300, true);
            Assert.Equal(new[] { 30.0, 30.0 }, new[] { sensor.ReportInterval, sensor.ActiveStateInterval });
            Assert.Equal(250, sensor.TransmitIntervalLink);

            CurrentZeroToTwentyAmpBase.UpdateSensorGeneralConfig2(sensor, -1, true);
            Assert.Equal(0, sensor.Recovery);

            // Accumulate true sets the top byte of Hysteresis. A hysteresis of 7 lands as 500
            // hundredths in the low bits, the minimum 1.75 as 175, and the maximum 300 as 22500.
            CurrentZeroToTwentyAmpBase.UpdateSensorProfileConfig1(sensor, 5, true, 7, 1.75, 300, true);
            Assert.Equal(5, sensor.MeasurementsPerTransmission);
            Assert.Equal(0x010001F4, sensor.Hysteresis);
            Assert.Equal(175, sensor.MinimumThreshold);
            Assert.Equal(22500, sensor.MaximumThreshold);

            // Accumulate false leaves only the hysteresis, 200, in the word, and both thresholds
            // at -1 are raised to 0.
            CurrentZeroToTwentyAmpBase.UpdateSensorProfileConfig1(sensor, 5, false, 2, -1, -1, true);
            Assert.Equal(200, sensor.Hysteresis);
            Assert.Equal(new long[] { 0, 0 }, new[] { sensor.MinimumThreshold, sensor.MaximumThreshold });

            // Averaging 0 becomes 1000 and current shift 70000 becomes 6553500, the same clamps as
            // in SensorEdit on the older firmware.
            CurrentZeroToTwentyAmpBase.UpdateSensorProfileConfig2(sensor, 0, 70000, true);
            Assert.Equal(new long[] { 1000, 6553500 }, new[] { sensor.Calibration3, sensor.Calibration4 });
            // Averaging 5 is stored as 5000 and current shift 10 as 1000.
            CurrentZeroToTwentyAmpBase.UpdateSensorProfileConfig2(sensor, 5, 10, true);
            Assert.Equal(new long[] { 5000, 1000 }, new[] { sensor.Calibration3, sensor.Calibration4 });
            Sensors.AssertDirty(sensor, true, true, true, true);
        }
#pragma warning restore 618

        /// <summary>
        /// Each setter replaces only its own bytes, and each getter reads them back.
        /// </summary>
        [Fact]
        public void CurrentZeroToTwentyAmp_PackedFieldHelpers_ReplaceOnlyTheirOwnBits()
        {
            var sensor = Sensors.New();
            // Each packed word starts as 0x11223344, so any byte a setter touches by mistake shows
            // up in the asserts.
            sensor.Hysteresis = 0x11223344;
            sensor.Calibration1 = 0x11223344;
            sensor.Calibration3 = 0x11223344;

            // Only the low 8 bits of 0x1AB are kept: the third byte becomes 0xAB and the rest of
            // the word is unchanged.
            CurrentZeroToTwentyAmpBase.SetHystThirdByte(sensor, 0x1AB);
            CurrentZeroToTwentyAmpBase.SetCalVal1Upper(sensor, 0x55);
            CurrentZeroToTwentyAmpBase.SetCalVal1Lower(sensor, 0x66);
            // Calibration3 has two single-byte fields at the top and one 16-bit field at the
            // bottom, so setting the lower field to 0x99 replaces 0x3344 with 0x0099.
            CurrentZeroToTwentyAmpBase.SetCalVal3FourthByte(sensor, 0x77);
            CurrentZeroToTwentyAmpBase.SetCalVal3ThirdByte(sensor, 0x88);
            CurrentZeroToTwentyAmpBase.SetCalVal3Lower(sensor, 0x99);

            Assert.Equal(0x11AB3344, sensor.Hysteresis);
            Assert.Equal(new[] { 0x11, 0xAB, 0x3344 }, new[] { CurrentZeroToTwentyAmpBase.GetHystFourthByte(sensor), CurrentZeroToTwentyAmpBase.GetHystThirdByte(sensor), CurrentZeroToTwentyAmpBase.GetHystLower(sensor) });
            Assert.Equal(new[] { 0x55, 0x66 }, new[] { CurrentZeroToTwentyAmpBase.GetCalVal1Upper(sensor), CurrentZeroToTwentyAmpBase.GetCalVal1Lower(sensor) });
            Assert.Equal(0x77880099, sensor.Calibration3);
            Assert.Equal(new[] { 0x77, 0x88, 0x99 }, new[] { CurrentZeroToTwentyAmpBase.GetCalVal3FourthByte(sensor), CurrentZeroToTwentyAmpBase.GetCalVal3ThirdByte(sensor), CurrentZeroToTwentyAmpBase.GetCalVal3Lower(sensor) });
        }

        // FiveInputDryContactBase

        [Fact]
        public void FiveInputDryContact_Create_ReadsOneContactPerByte()
        {
            // Each of the five bytes is one contact, and any nonzero byte reads true: 2 and 0xFF
            // count the same as 1.
            var reading = FiveInputDryContactBase.Create(0, new byte[] { 1, 0, 2, 0, 0xFF });
            Assert.Equal(new[] { "Contact1", "Contact2", "Contact3", "Contact4", "Contact5" }, reading.Data.Select(d => d.Name));
            Assert.Equal(new object[] { true, false, true, false, true }, reading.Data.Select(d => d.Value));
            // Four bytes make Create throw IndexOutOfRangeException, not the ArgumentException
            // that the length-checked profiles throw.
            Assert.Throws<IndexOutOfRangeException>(() => FiveInputDryContactBase.Create(0, new byte[4]));
        }

        [Fact]
        public void FiveInputDryContact_GetDefaults_OverridesTheDefaultHysteresis()
        {
            var defaults = FiveInputDryContactBase.GetDefaults(V1, "GEN1");
            // The override uses the key DefaultHysteresis with a boxed int 0; no bare Hysteresis
            // key is added.
            Assert.Equal(0, defaults["DefaultHysteresis"]);
            Assert.False(defaults.ContainsKey("Hysteresis"));
            Assert.Equal(1, defaults["DefaultCalibration3"]);
            Assert.Equal(150, defaults["DefaultCalibration4"]);
        }

        /// <summary>
        /// Times are clamped to fixed bounds and to the aware heartbeat, and detection-type values
        /// that are not recognised leave the stored value.
        /// </summary>
        [Fact]
        public void FiveInputDryContact_SensorEdit_ClampsTimesAndIgnoresUnknownDetectionTypes()
        {
            var sensor = Sensors.New();
            // Both detection words are seeded with 9 so the test can show that the values 3 and -1
            // are ignored.
            sensor.Calibration1 = 9;
            sensor.Calibration2 = 9;

            // Arguments in order: heartbeat null, aware heartbeat null, 2000 for Calibration3,
            // 20000 for Calibration4, minimum 0, maximum 1, hysteresis 2, detection types 3 and
            // -1, recovery 11.
            FiveInputDryContactBase.SensorEdit(sensor, null, null, 2000, 20000, 0, 1, 2, 3, -1, 11);

            // 2000 is capped at 600.
            Assert.Equal(600, sensor.Calibration3);
            // 20000 is capped at 10000.
            Assert.Equal(10000, sensor.Calibration4);
            Assert.Equal(new long[] { 0, 1, 2 }, new[] { sensor.MinimumThreshold, sensor.MaximumThreshold, sensor.Hysteresis });
            Assert.Equal(new long[] { 9, 9 }, new[] { sensor.Calibration1, sensor.Calibration2 });
            Assert.Equal(10, sensor.Recovery);
            // The heartbeat was null, so the first block stays clear.
            Sensors.AssertDirty(sensor, false, true, true, true);

            // The rearm time is held to the aware heartbeat in seconds.
            FiveInputDryContactBase.SensorEdit(sensor, 5, 30, 500, 10, null, null, null, 2, 1, -1);
            // The aware heartbeat of 30 is held at the heartbeat of 5.
            Assert.Equal(new[] { 5.0, 5.0 }, new[] { sensor.ReportInterval, sensor.ActiveStateInterval });
            // 500 is cut to 300, the aware heartbeat of 5 minutes in seconds.
            Assert.Equal(300, sensor.Calibration3);
            // 10 is raised to a floor of 25.
            Assert.Equal(25, sensor.Calibration4);
            // The detection types 2 and 1 are accepted and replace the seeded 9s.
            Assert.Equal(new long[] { 2, 1 }, new[] { sensor.Calibration1, sensor.Calibration2 });
            Assert.Equal(0, sensor.Recovery);
            Sensors.AssertDirty(sensor, true, true, true, true);

            FiveInputDryContactBase.SensorEdit(sensor, null, null, 0, null, null, null, null, null, null, null);
            // A Calibration3 value of 0 is raised to 1.
            Assert.Equal(1, sensor.Calibration3);
        }

        // HighResolution20mABase

        [Fact]
        public void HighResolution20mA_CreateAndDefaults()
        {
            // 0x04D2 is 1234 hundredths, giving 12.34.
            var datum = Assert.Single(HighResolution20mABase.Create(0, new byte[] { 0xD2, 0x04 }).Data);
            Assert.Equal("Current", datum.Name);
            Assert.Equal(12.34, datum.Value);

            var defaults = HighResolution20mABase.GetDefaults(V1, "GEN1");
            // These four defaults are boxed ints, unlike the boxed longs of some other profiles.
            Assert.Equal(new object[] { 0, 20000, 58743, 4 }, new[] { "DefaultMinimumThreshold", "DefaultMaximumThreshold", "DefaultCalibration1", "DefaultCalibration3" }.Select(k => defaults[k]));
        }

        [Fact]
        public void HighResolution20mA_SensorEdit_ClampsAndMapsPowerOptionsToProfileConfig2()
        {
            var sensor = Sensors.New();

            // Arguments in order: heartbeat 1000, aware heartbeat 800, measurements per
            // transmission 0, minimum 5.5, maximum 30, hysteresis 9, power option 7, Calibration4
            // value 40000, recovery 11.
            HighResolution20mABase.SensorEdit(sensor, 1000, 800, 0, 5.5, 30, 9, 7, 40000, 11);

            Assert.Equal(new[] { 720.0, 720.0 }, new[] { sensor.ReportInterval, sensor.ActiveStateInterval });
            Assert.Equal(1, sensor.MeasurementsPerTransmission);
            // The values are stored in thousandths: minimum 5.5 becomes 5500, maximum 30 is capped
            // at 20000, and hysteresis 9 is capped at 5000.
            Assert.Equal(new long[] { 5500, 20000, 5000 }, new[] { sensor.MinimumThreshold, sensor.MaximumThreshold, sensor.Hysteresis });
            // The getters return whole milliamps.
            Assert.Equal(new long[] { 5, 20, 5 }, new[] { HighResolution20mABase.GetMinimumThreshold(sensor), HighResolution20mABase.GetMaximumThreshold(sensor), HighResolution20mABase.GetHysteresis(sensor) });
            // Power option 7, which is not one of the known options, gives
            // HighVoltage_10_30V_Internal4_20_mA.
            Assert.Equal((long)eAmpsPower.HighVoltage_10_30V_Internal4_20_mA, sensor.Calibration3);
            // 40000 is capped at 30000.
            Assert.Equal(30000, sensor.Calibration4);
            Assert.Equal(10, sensor.Recovery);
            Sensors.AssertDirty(sensor, true, true, true, true);

            // Once the sensor has taken the changes, an edit marks only its own block.
            Sensors.MarkSent(sensor);
            // Power option -1 gives LowVoltage_3_6V_MeasureELO, and -5 is raised to 0. Both
            // settings are in the calibration block, so only the fourth flag is set.
            HighResolution20mABase.SensorEdit(sensor, null, null, null, null, null, null, -1, -5, null);
            Assert.Equal((long)eAmpsPower.LowVoltage_3_6V_MeasureELO, sensor.Calibration3);
            Assert.Equal(0, sensor.Calibration4);
            Sensors.AssertDirty(sensor, false, false, false, true);

            // Minimum 10 becomes 10000, maximum 2 is raised to the minimum, hysteresis -1 goes to
            // 0, and power option 1 maps to HighVoltage_10_30V_MeasureELO.
            HighResolution20mABase.SensorEdit(sensor, null, null, 300, 10, 2, -1, 1, 1500, -1);
            Assert.Equal(250, sensor.MeasurementsPerTransmission);
            Assert.Equal(new long[] { 10000, 10000, 0 }, new[] { sensor.MinimumThreshold, sensor.MaximumThreshold, sensor.Hysteresis });
            Assert.Equal((long)eAmpsPower.HighVoltage_10_30V_MeasureELO, sensor.Calibration3);
            Assert.Equal(1500, sensor.Calibration4);
            Assert.Equal(0, sensor.Recovery);
            Sensors.AssertDirty(sensor, false, true, true, true);

            // Minimum -1 goes to 0, and power option 2 maps to LowVoltage_3_6V_Internal4_20_mA.
            HighResolution20mABase.SensorEdit(sensor, null, null, null, -1, null, null, 2, null, null);
            Assert.Equal(0, sensor.MinimumThreshold);
            Assert.Equal((long)eAmpsPower.LowVoltage_3_6V_Internal4_20_mA, sensor.Calibration3);
        }

        [Fact]
        public void HighResolution20mA_UpdateSensorCalibration_ScalesCalibration1OnNewerFirmware()
        {
            var sensor = Sensors.New("2.0.0.1");
            sensor.Calibration1 = 58743;
            // The profile flag is set beforehand so the test can check that the calibration update
            // does not clear it.
            sensor.ProfileConfigDirty = true;

            // With the pair 1000 and 1100, Calibration1 moves from 58743 to 64620.
            HighResolution20mABase.UpdateSensorCalibration(sensor, 1000, 1100, true);
            Assert.Equal(64620, sensor.Calibration1);
            // A pending profile change stays marked.
            Sensors.AssertDirty(sensor, false, false, true, true);

            // A first argument of 0 leaves Calibration1 at 64620.
            HighResolution20mABase.UpdateSensorCalibration(sensor, 0, 1100, true);
            Assert.Equal(64620, sensor.Calibration1);

            sensor = Sensors.New("2.0.0.0");
            sensor.Calibration1 = 58743;
            HighResolution20mABase.UpdateSensorCalibration(sensor, 1000, 1100, true);
            Assert.Equal(58743, sensor.Calibration1);
        }

        [Fact]
        public void HighResolution20mA_UpdateSensorHeartBeat_LowersTheAwareHeartbeat()
        {
            var sensor = Sensors.New();
            HighResolution20mABase.UpdateSensorHeartBeat(sensor, 20, true);
            Assert.Equal(new[] { 20.0, 20.0 }, new[] { sensor.ReportInterval, sensor.ActiveStateInterval });
            Assert.True(sensor.GeneralConfigDirty);
        }

        // LN2LevelBase

        [Fact]
        public void LN2Level_Create_ReadsLevelAndCapacitance()
        {
            // 0xFF83 is a signed -125, giving -12.5, and the next four bytes, 0x01020304 =
            // 16909060, are the capacitance, returned as a double.
            var reading = LN2LevelBase.Create(0, new byte[] { 0x83, 0xFF, 0x04, 0x03, 0x02, 0x01 });
            Assert.Equal(new[] { "Level", "Capacitance" }, reading.Data.Select(d => d.Name));
            Assert.Equal(new object[] { -12.5, 16909060.0 }, reading.Data.Select(d => d.Value));
            Assert.Throws<ArgumentException>(() => LN2LevelBase.Create(0, new byte[5]));
        }

        [Fact]
        public void LN2Level_CalibrateFrame_AndCalibrationHelpers()
        {
            // After 0x74, the id and command 4 come two little-endian 32-bit values: the third
            // argument, 1000, then the second, 95, in hundredths (0x251C = 9500).
            Assert.Equal(new byte[] { 0x74, 4, 3, 2, 1, 4, 0xE8, 0x03, 0, 0, 0x1C, 0x25, 0, 0 }, LN2LevelBase.CalibrateFrame(0x01020304, 95, 1000));
            // 12.5 becomes 1250 (0x04E2) in the last four bytes.
            Assert.Equal(new byte[] { 0xE2, 0x04, 0, 0 }, LN2LevelBase.CalibrateFrame(1, 12.5, 0).Skip(10));

            var sensor = Sensors.New();
            // 5 is raised to a floor of 10, and the setter marks profile config 2.
            LN2LevelBase.SetEmptyCalibration(sensor, 5);
            Assert.Equal(10, LN2LevelBase.GetEmptyCalibration(sensor));
            Assert.True(sensor.ProfileConfig2Dirty);
            // 7000000 is capped at 6000000.
            LN2LevelBase.SetEmptyCalibration(sensor, 7000000);
            Assert.Equal(6000000, LN2LevelBase.GetEmptyCalibration(sensor));
            LN2LevelBase.SetEmptyCalibration(sensor, 500);
            Assert.Equal(500, LN2LevelBase.GetEmptyCalibration(sensor));

            Assert.True(LN2LevelBase.UseInternalCalibration(new Version("14.26.17.7"), "GEN1"));
            Assert.True(LN2LevelBase.UseInternalCalibration(null, "gen2poe"));
            // One build lower on GEN2 does not use internal calibration.
            Assert.False(LN2LevelBase.UseInternalCalibration(new Version("14.26.17.6"), "GEN2"));
        }

        [Fact]
        public void LN2Level_GetDefaults_OverridesTheProfileValues()
        {
            var defaults = LN2LevelBase.GetDefaults(V1, "GEN1");
            Assert.Equal(10000L, defaults["DefaultMaximumThreshold"]);
            // These defaults are boxed longs.
            Assert.Equal(new object[] { 0L, 950L, 10L, 0L }, new[] { 1, 2, 3, 4 }.Select(i => defaults["DefaultCalibration" + i]));
        }

        [Fact]
        public void LN2Level_SensorEdit_ClampsIntoTheDefaultRangeAndStoresTheCalibrations()
        {
            var sensor = Sensors.New();

            // Arguments in order: heartbeat 1000, aware heartbeat 800, measurements per
            // transmission 0, minimum -1, maximum 1, hysteresis 2.5, then three calibrations, 20,
            // -20 and 30.
            LN2LevelBase.SensorEdit(sensor, 1000, 800, 0, -1, 1, 2.5, 20, -20, 30);

            Assert.Equal(new[] { 720.0, 720.0 }, new[] { sensor.ReportInterval, sensor.ActiveStateInterval });
            Assert.Equal(1, sensor.MeasurementsPerTransmission);
            // Each level, clamped to 0..10000 hundredths, sits in the upper 16 bits.
            Assert.Equal(new long[] { 60536, (100 << 16) + 15000, 250 << 16 }, new[] { sensor.MinimumThreshold, sensor.MaximumThreshold, sensor.Hysteresis });
            // The calibrations are stored as given, with -20 kept negative.
            Assert.Equal(new long[] { 20, -20, 30, 0 }, Calibrations(sensor));
            // The calibrations mark profile config 2.
            Sensors.AssertDirty(sensor, true, false, true, true);

            // Aware heartbeat 0.001 is raised to 0.017, measurements per transmission 300 goes to
            // 250, minimum 25.5 becomes 2550, maximum 200 is capped at 10000, hysteresis 9 is
            // capped at 500, and Calibration3 60 is capped at 50.
            LN2LevelBase.SensorEdit(sensor, null, 0.001, 300, 25.5, 200, 9, null, null, 60);
            Assert.Equal(0.017, sensor.ActiveStateInterval);
            Assert.Equal(250, sensor.MeasurementsPerTransmission);
            Assert.Equal(500 << 16, sensor.Hysteresis);
            Assert.Equal(new long[] { (2550 << 16) + 60536, (10000L << 16) + 15000 }, new[] { sensor.MinimumThreshold, sensor.MaximumThreshold });
            // The getters read the upper bits back as whole units: 2550 becomes 25.
            Assert.Equal(new long[] { 25, 100, 5 }, new[] { LN2LevelBase.GetMinimumThreshold(sensor), LN2LevelBase.GetMaximumThreshold(sensor), LN2LevelBase.GetHysteresis(sensor) });
            Assert.Equal(50, sensor.Calibration3);
        }

        [Fact]
        public void LN2Level_UpdateSensorHeartBeat_LowersTheAwareHeartbeat()
        {
            var sensor = Sensors.New();
            // A heartbeat of 20 leaves both intervals at 20.
            LN2LevelBase.UpdateSensorHeartBeat(sensor, 20, true);
            Assert.Equal(new[] { 20.0, 20.0 }, new[] { sensor.ReportInterval, sensor.ActiveStateInterval });
            Assert.True(sensor.GeneralConfigDirty);
        }

        // LatchedDualControlBase

        [Fact]
        public void LatchedDualControl_CreateAndControlFrame()
        {
            // 0xFD has bit 0 set and bit 1 clear, so RelayState1 is true and RelayState2 false.
            var reading = LatchedDualControlBase.Create(0, new byte[] { 0xFD });
            Assert.Equal(new[] { "RelayState1", "RelayState2" }, reading.Data.Select(d => d.Name));
            Assert.Equal(new object[] { true, false }, reading.Data.Select(d => d.Value));

            // After 0x74, the id and command 3, the next two values take one byte each: 513 lands
            // as 1 and 0 as 0. Then come two little-endian 16-bit words: 43201 lands as 0xA8C0
            // (43200), the same as the next word. The last value, 255, takes one byte.
            Assert.Equal(new byte[] { 0x74, 4, 3, 2, 1, 3, 1, 0, 0xC0, 0xA8, 0xC0, 0xA8, 255 },
                LatchedDualControlBase.ControlFrame(0x01020304, 513, 0, 43201, 43200, 255));
        }

        [Fact]
        public void LatchedDualControl_GetDefaults_DependsOnTheFirmwareVersion()
        {
            Assert.Equal(101, LatchedDualControlBase.GetDefaults(new Version("2.5.1.0"), "GEN1")["DefaultTransmitIntervalLink"]);
            var defaults = LatchedDualControlBase.GetDefaults(new Version("2.5.2.0"), "GEN1");
            Assert.Equal(5, defaults["DefaultTransmitIntervalLink"]);
            Assert.Equal(1L, defaults["DefaultMaximumThreshold"]);
            Assert.Equal(60L, defaults["DefaultHysteresis"]);
        }

        [Fact]
        public void LatchedDualControl_SensorEdit_StoresRelaySettingsAndCapsThePollAtTheHeartbeat()
        {
            var sensor = Sensors.New();

            // Arguments in order: heartbeat 1000, aware heartbeat 900, two relay flags with their
            // settings (false 12, true 34), recovery -2. The poll in Hysteresis ends at 43200
            // seconds, the 720-minute heartbeat times 60.
            LatchedDualControlBase.SensorEdit(sensor, 1000, 900, false, 12, true, 34, -2);

            Assert.Equal(new[] { 720.0, 720.0 }, new[] { sensor.ReportInterval, sensor.ActiveStateInterval });
            Assert.Equal(43200, sensor.Hysteresis);
            // Flag false is stored as 0 in Calibration1 and true as 1 in Calibration2, and the
            // settings 12 and 34 go into Calibration3 and Calibration4.
            Assert.Equal(new long[] { 0, 1, 12, 34 }, Calibrations(sensor));
            Assert.Equal(0, sensor.Recovery);
            Sensors.AssertDirty(sensor, true, true, true, true);

            // With a heartbeat of 3, the poll is 3 × 60 = 180 seconds, and recovery 12 is capped
            // at 10.
            LatchedDualControlBase.SensorEdit(sensor, 3, 1, true, null, null, null, 12);
            Assert.Equal(3 * 60, sensor.Hysteresis);
            Assert.Equal(1, sensor.Calibration1);
            Assert.Equal(10, sensor.Recovery);

            // Once the sensor has taken the changes, an edit marks only its own block.
            Sensors.MarkSent(sensor);
            // A heartbeat of 0.001 is raised to 0.017, the aware heartbeat follows it, and only
            // the first block is marked.
            LatchedDualControlBase.SensorEdit(sensor, 0.001, null, null, null, null, null, null);
            Assert.Equal(new[] { 0.017, 0.017 }, new[] { sensor.ReportInterval, sensor.ActiveStateInterval });
            Sensors.AssertDirty(sensor, true, false, false, false);
        }

        [Fact]
        public void LatchedDualControl_UpdateSensorHeartBeat_LowersAPollAboveTheHeartbeat()
        {
            var sensor = Sensors.New();
            // A poll of 600 seconds (10 minutes).
            sensor.Hysteresis = 600;

            // A 20-minute heartbeat is not below the 10-minute poll, so the poll and the profile
            // flag are left alone.
            LatchedDualControlBase.UpdateSensorHeartBeat(sensor, 20, true);
            Assert.Equal(600, sensor.Hysteresis);
            Sensors.AssertDirty(sensor, true, false, false, false);

            // A 5-minute heartbeat is below the poll, so the poll drops to 300 seconds and the
            // profile block is marked.
            LatchedDualControlBase.UpdateSensorHeartBeat(sensor, 5, true);
            Assert.Equal(300, sensor.Hysteresis);
            Assert.Equal(5, sensor.ActiveStateInterval);
            Sensors.AssertDirty(sensor, true, false, true, false);
        }

#pragma warning disable 618
        [Fact]
        public void LatchedDualControl_ObsoleteUpdates_ClampAndFallBackOnTheDefaults()
        {
            var sensor = Sensors.New();

            // A link interval of 251 is capped at 250.
            LatchedDualControlBase.UpdateSensorGeneralConfig1(sensor, 30, 251, true);
            Assert.Equal(new[] { 30.0, 30.0 }, new[] { sensor.ReportInterval, sensor.ActiveStateInterval });
            Assert.Equal(250, sensor.TransmitIntervalLink);
            // A heartbeat below the poll becomes the poll, in seconds.
            sensor.Hysteresis = 600;
            LatchedDualControlBase.UpdateSensorGeneralConfig1(sensor, 5, 0, true);
            Assert.Equal(300, sensor.Hysteresis);

            // Recovery -1 is raised to 0.
            LatchedDualControlBase.UpdateSensorGeneralConfig2(sensor, -1, true);
            Assert.Equal(0, sensor.Recovery);

            sensor.ReportInterval = 720;
            // A poll of 2.5 minutes under a 720-minute heartbeat is stored as 150 seconds.
            LatchedDualControlBase.UpdateSensorProfileConfig1(sensor, 2.5, true);
            Assert.Equal(150, sensor.Hysteresis);
            // Both are compared in minutes; a poll above the heartbeat takes the heartbeat in seconds.
            sensor.ReportInterval = 120;
            // A poll of 10 minutes, under a 120-minute heartbeat, gives 600 seconds.
            LatchedDualControlBase.UpdateSensorProfileConfig1(sensor, 10, true);
            Assert.Equal(600, sensor.Hysteresis);
            sensor.ReportInterval = 10;
            // A poll of 20 minutes is above the 10-minute heartbeat, so it takes 10 × 60 = 600
            // seconds.
            LatchedDualControlBase.UpdateSensorProfileConfig1(sensor, 20, true);
            Assert.Equal(600, sensor.Hysteresis);

            // The flags give 0 and 1, an out-of-range -5 for Calibration3 falls back to the base
            // application's DefaultCalibration3, and 42 is stored as given.
            LatchedDualControlBase.UpdateSensorProfileConfig2(sensor, false, true, -5, 42, true);
            Assert.Equal(new[] { 0, 1, _ApplicationBase.DefaultCalibration3, 42 }, Calibrations(sensor));
            Sensors.AssertDirty(sensor, true, true, true, true);
        }
#pragma warning restore 618

        // Motion_RH_WaterDetectBase

        [Fact]
        public void MotionRHWater_Create_ReadsMotionTemperatureHumidityAndPresence()
        {
            // Byte 0 is motion, bytes 1–2 are temperature in hundredths (0x0866 = 2150, giving
            // 21.5), bytes 3–4 are humidity in hundredths (0x11C6 = 4550, giving 45.5), and byte 5
            // is presence.
            var reading = Motion_RH_WaterDetectBase.Create(0, new byte[] { 1, 0x66, 0x08, 0xC6, 0x11, 1 });
            Assert.Equal(new[] { "Motion", "Temperature", "Humidity", "Present" }, reading.Data.Select(d => d.Name));
            Assert.Equal(new object[] { true, 21.5, 45.5, true }, reading.Data.Select(d => d.Value));

            // The presence flag is its own byte, not the humidity's high byte.
            var dry = Motion_RH_WaterDetectBase.Create(0, new byte[] { 0, 0x18, 0xFC, 0x00, 0x01, 0 });
            // 0xFC18 is a signed -1000, giving -10.0; 0x0100 is 256, giving 2.56; and presence
            // byte 0 reads false even though the byte before it is 1.
            Assert.Equal(new object[] { false, -10.0, 2.56, false }, dry.Data.Select(d => d.Value));

            // Five bytes throw IndexOutOfRangeException, not ArgumentException.
            Assert.Throws<IndexOutOfRangeException>(() => Motion_RH_WaterDetectBase.Create(0, new byte[5]));
        }

        [Fact]
        public void MotionRHWater_GetDefaults_HasAGen2DetectionCount()
        {
            // The platform match ignores case: "gen2" gets 9, while GEN1 keeps 30.
            Assert.Equal(9, Motion_RH_WaterDetectBase.GetDefaults(V1, "gen2")["DefaultEventDetectionCount"]);
            var defaults = Motion_RH_WaterDetectBase.GetDefaults(V1, "GEN1");
            Assert.Equal(30, defaults["DefaultEventDetectionCount"]);
            Assert.Equal(60536L, defaults["DefaultMinimumThreshold"]);
            Assert.Equal(419430460L, defaults["DefaultCalibration2"]);
        }

        [Fact]
        public void MotionRHWater_SensorEdit_PacksBothThresholdPairsAndTheProfile2Word()
        {
            var sensor = Sensors.New();

            // Arguments in order: heartbeat 1000, aware heartbeat 800, measurements per
            // transmission 0, temperature minimum -10 and maximum -20, temperature buffer 12,
            // humidity minimum 20 and maximum 120, humidity buffer 12, PIR sensitivity 10, rearm 5
            // minutes, aware on motion true, aware on water 1.
            Motion_RH_WaterDetectBase.SensorEdit(sensor, 1000, 800, 0, -10, -20, 12, 20, 120, 12, 10, 5, true, 1);

            Assert.Equal(new[] { 720.0, 720.0 }, new[] { sensor.ReportInterval, sensor.ActiveStateInterval });
            Assert.Equal(1, sensor.MeasurementsPerTransmission);
            // Both buffers of 12 are capped at 10.
            Assert.Equal(new[] { 10.0, 10.0 }, new[] { Motion_RH_WaterDetectBase.GetTemperatureAwareBuffer(sensor), Motion_RH_WaterDetectBase.GetHumidityAwareBuffer(sensor) });
            // The temperature maximum is raised to the minimum.
            Assert.Equal(new[] { -10.0, -10.0 }, new[] { Motion_RH_WaterDetectBase.GetTemperatureMinThresh(sensor), Motion_RH_WaterDetectBase.GetTemperatureMaxThresh(sensor) });
            // Humidity is 0..100.
            Assert.Equal(new[] { 20.0, 100.0 }, new[] { Motion_RH_WaterDetectBase.GetHumidityMinThresh(sensor), Motion_RH_WaterDetectBase.GetHumidityMaxThresh(sensor) });
            // PIR sensitivity 10 is raised to 20, and a rearm of 5 minutes becomes 300 seconds.
            Assert.Equal(new[] { 20, 300, 1, 1 }, new[] { Motion_RH_WaterDetectBase.GetPIRSensitivity(sensor), Motion_RH_WaterDetectBase.GetRearmTime(sensor), Motion_RH_WaterDetectBase.GetAwareOnMotion(sensor), Motion_RH_WaterDetectBase.GetAwareOnWater(sensor) });
            // In this word, the top byte 0x14 is the PIR sensitivity of 20 and the low 16 bits
            // 0x012C are the rearm time of 300.
            Assert.Equal(0x1401012C, sensor.Calibration2);
            Sensors.AssertDirty(sensor, true, false, true, true);
        }

        [Fact]
        public void MotionRHWater_SensorEdit_ClampsTheOtherEnds()
        {
            var sensor = Sensors.New();
            // An aware heartbeat of 2 sets the limit that the rearm time is held to.
            sensor.ActiveStateInterval = 2;

            // Buffers -1 go to 0, temperature 200 is capped at 150, humidity -5 and -10 go to 0,
            // and PIR sensitivity 150 is capped at 100.
            Motion_RH_WaterDetectBase.SensorEdit(sensor, null, null, 300, 200, 200, -1, -5, -10, -1, 150, 5, false, 0);

            Assert.Equal(250, sensor.MeasurementsPerTransmission);
            Assert.Equal(new[] { 0.0, 0.0 }, new[] { Motion_RH_WaterDetectBase.GetTemperatureAwareBuffer(sensor), Motion_RH_WaterDetectBase.GetHumidityAwareBuffer(sensor) });
            Assert.Equal(new[] { 150.0, 150.0 }, new[] { Motion_RH_WaterDetectBase.GetTemperatureMinThresh(sensor), Motion_RH_WaterDetectBase.GetTemperatureMaxThresh(sensor) });
            Assert.Equal(new[] { 0.0, 0.0 }, new[] { Motion_RH_WaterDetectBase.GetHumidityMinThresh(sensor), Motion_RH_WaterDetectBase.GetHumidityMaxThresh(sensor) });
            // The rearm time is held to the aware heartbeat: 2 minutes.
            Assert.Equal(new[] { 100, 120, 0, 0 }, new[] { Motion_RH_WaterDetectBase.GetPIRSensitivity(sensor), Motion_RH_WaterDetectBase.GetRearmTime(sensor), Motion_RH_WaterDetectBase.GetAwareOnMotion(sensor), Motion_RH_WaterDetectBase.GetAwareOnWater(sensor) });
            // The heartbeat was null, so the first block stays clear.
            Sensors.AssertDirty(sensor, false, false, true, true);

            // Heartbeat 5 holds the aware heartbeat of 30 at 5, and a humidity maximum of 30 is
            // raised to the new minimum of 50.
            Motion_RH_WaterDetectBase.SensorEdit(sensor, 5, 30, null, null, null, null, 50, 30, null, null, null, null, null);
            Assert.Equal(new[] { 5.0, 5.0 }, new[] { sensor.ReportInterval, sensor.ActiveStateInterval });
            Assert.Equal(new[] { 50.0, 50.0 }, new[] { Motion_RH_WaterDetectBase.GetHumidityMinThresh(sensor), Motion_RH_WaterDetectBase.GetHumidityMaxThresh(sensor) });
            // The profile config 2 change of the first edit is still pending.
            Sensors.AssertDirty(sensor, true, false, true, true);
        }

        [Fact]
        public void MotionRHWater_OffsetHelpers_ReadBackWhatTheyWrote()
        {
            var sensor = Sensors.New();
            // The water flag is set first, so the test can check that writing the two offsets does
            // not disturb it.
            Motion_RH_WaterDetectBase.SetAwareOnWater(sensor, 1);
            Motion_RH_WaterDetectBase.SetTemperatureOffset(sensor, 1.5);
            Motion_RH_WaterDetectBase.SetHumidityOffset(sensor, 2);

            Assert.Equal(1.5, Motion_RH_WaterDetectBase.GetTemperatureOffset(sensor));
            Assert.Equal(2.0, Motion_RH_WaterDetectBase.GetHumidityOffset(sensor));
            Assert.Equal(1, Motion_RH_WaterDetectBase.GetAwareOnWater(sensor));
        }

        // RadarPeopleCounterBase

        [Fact]
        public void RadarPeopleCounter_CreateAndCalibrateFrame()
        {
            // Bytes 0–3 are a signed count (0xFFFFFFFD gives -3). The next two 32-bit words are
            // unsigned (0xFFFFFFFF gives 4294967295). All three are boxed longs.
            var reading = RadarPeopleCounterBase.Create(0, new byte[] { 0xFD, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 7, 0, 0, 0 });
            Assert.Equal(new[] { "Occupancy Count", "In Count", "Out Count" }, reading.Data.Select(d => d.Name));
            Assert.Equal(new object[] { -3L, 4294967295L, 7L }, reading.Data.Select(d => d.Value));
            // Eleven bytes are one short of the twelve that the three counts need.
            Assert.Throws<ArgumentException>(() => RadarPeopleCounterBase.Create(0, new byte[11]));

            // 0x74, then the id, then command 3.
            Assert.Equal(new byte[] { 0x74, 4, 3, 2, 1, 3 }, RadarPeopleCounterBase.CalibrateFrame(0x01020304));
        }

        [Fact]
        public void RadarPeopleCounter_GetDefaults_PackTheByteSettings()
        {
            var defaults = RadarPeopleCounterBase.GetDefaults(V1, "GEN1");
            var sensor = Sensors.New();
            // The defaults are boxed ints, so they are unboxed as int before being stored.
            sensor.Hysteresis = (int)defaults["DefaultHysteresis"];
            sensor.Calibration3 = (int)defaults["DefaultCalibration3"];

            // The first byte is the lowest: the default Hysteresis word holds 0x78 at the bottom
            // and 0x1E at the top.
            Assert.Equal(new byte[] { 0x78, 0, 0, 0x1E }, new[] { RadarPeopleCounterBase.GetHystFirstByte(sensor), RadarPeopleCounterBase.GetHystSecondByte(sensor), RadarPeopleCounterBase.GetHystThirdByte(sensor), RadarPeopleCounterBase.GetHystFourthByte(sensor) });
            Assert.Equal(1440, sensor.Calibration3);
            // Unlike the other defaults, DefaultCalibration4 is a boxed uint.
            Assert.Equal(0xFFFFFFFFu, defaults["DefaultCalibration4"]);
        }

        [Fact]
        public void RadarPeopleCounter_SensorEdit_PacksOneByteSettingsAndCornerPoints()
        {
            var sensor = Sensors.New();

            // Arguments in order: heartbeat 1000, aware heartbeat 800, minimum 1, maximum 3, four
            // one-byte settings (30, 1, 0, 60), Calibration3 value 2000, then eight corner points,
            // 10 to 80.
            RadarPeopleCounterBase.SensorEdit(sensor, 1000, 800, 1, 3, 30, 1, 0, 60, 2000, 10, 20, 30, 40, 50, 60, 70, 80);

            Assert.Equal(new[] { 720.0, 720.0 }, new[] { sensor.ReportInterval, sensor.ActiveStateInterval });
            // Both thresholds are clamped into the range the defaults give.
            Assert.Equal(new long[] { 0x91, 0xC1 }, new[] { sensor.MinimumThreshold, sensor.MaximumThreshold });
            // The one-byte settings fill Hysteresis from the lowest byte up: 30 is 0x1E, then 1,
            // then 0, then 60, which is 0x3C.
            Assert.Equal(0x3C00011E, sensor.Hysteresis);
            // The corner points fill Calibration1 and Calibration2 from the lowest byte up, so 10
            // is 0x0A at the bottom of 0x281E140A. Calibration3 2000 is capped at 1440.
            Assert.Equal(new long[] { 0x281E140A, 0x50463C32, 1440, 0 }, Calibrations(sensor));
            Assert.Equal(new byte[] { 10, 20, 30, 40, 50, 60, 70, 80 }, new[] {
                RadarPeopleCounterBase.GetCalibration1FirstByte(sensor), RadarPeopleCounterBase.GetCalibration1SecondByte(sensor), RadarPeopleCounterBase.GetCalibration1ThirdByte(sensor), RadarPeopleCounterBase.GetCalibration1FourthByte(sensor),
                RadarPeopleCounterBase.GetCalibration2FirstByte(sensor), RadarPeopleCounterBase.GetCalibration2SecondByte(sensor), RadarPeopleCounterBase.GetCalibration2ThirdByte(sensor), RadarPeopleCounterBase.GetCalibration2FourthByte(sensor) });
            Sensors.AssertDirty(sensor, true, false, true, true);

            // The aware heartbeat of 900 is held at 720, thresholds 1.6 and 1.8 become 160 and
            // 180, and Calibration3 5 is raised to 10.
            RadarPeopleCounterBase.SensorEdit(sensor, null, 900, 1.6, 1.8, null, null, null, null, 5, null, null, null, null, null, null, null, null);
            Assert.Equal(720, sensor.ActiveStateInterval);
            Assert.Equal(new long[] { 160, 180 }, new[] { sensor.MinimumThreshold, sensor.MaximumThreshold });
            Assert.Equal(10, sensor.Calibration3);

            // A maximum below the stored minimum goes 100 above it.
            sensor.MinimumThreshold = 200;
            RadarPeopleCounterBase.SensorEdit(sensor, null, null, null, 0, null, null, null, null, null, null, null, null, null, null, null, null, null);
            Assert.Equal(300, sensor.MaximumThreshold);

            // 300 does not fit in a one-byte setting, and the conversion throws OverflowException
            // instead of wrapping.
            Assert.Throws<OverflowException>(() => RadarPeopleCounterBase.SensorEdit(sensor, null, null, null, null, 300, null, null, null, null, null, null, null, null, null, null, null, null));
        }

        [Fact]
        public void RadarPeopleCounter_UpdateSensorHeartBeat_LowersTheAwareHeartbeat()
        {
            var sensor = Sensors.New();
            // A heartbeat of 20 leaves both intervals at 20.
            RadarPeopleCounterBase.UpdateSensorHeartBeat(sensor, 20, true);
            Assert.Equal(new[] { 20.0, 20.0 }, new[] { sensor.ReportInterval, sensor.ActiveStateInterval });
            Assert.True(sensor.GeneralConfigDirty);
        }

        // TwoInputPulseCounterBase

        [Fact]
        public void TwoInputPulseCounter_CreateAndCalibrateFrame()
        {
            // Sixteen bytes hold two little-endian 64-bit counts, and the all-ones second count is
            // returned as ulong.MaxValue, not as a negative number.
            var raw = BitConverter.GetBytes(0x0102030405060708UL).Concat(BitConverter.GetBytes(ulong.MaxValue)).ToArray();
            var reading = TwoInputPulseCounterBase.Create(0, raw);
            Assert.Equal(new[] { "Channel1", "Channel2" }, reading.Data.Select(d => d.Name));
            Assert.Equal(new object[] { 0x0102030405060708UL, ulong.MaxValue }, reading.Data.Select(d => d.Value));
            // Fifteen bytes are one short of the two counts.
            Assert.Throws<ArgumentException>(() => TwoInputPulseCounterBase.Create(0, new byte[15]));

            // 116 is 0x74, followed by the id and the channel argument 2.
            Assert.Equal(new byte[] { 116, 4, 3, 2, 1, 2 }, TwoInputPulseCounterBase.CalibrateFrame(0x01020304, 2));
        }

        [Fact]
        public void TwoInputPulseCounter_GetDefaults_PackTheChannelSettings()
        {
            var defaults = TwoInputPulseCounterBase.GetDefaults(V1, "GEN1");
            var sensor = Sensors.New();
            // The channel defaults are boxed ints.
            sensor.Calibration1 = (int)defaults["DefaultCalibration1"];
            sensor.Calibration2 = (int)defaults["DefaultCalibration2"];

            Assert.Equal(1, defaults["DefaultMeasurementsPerTransmission"]);
            // Channel 1 starts with accumulate 0, trigger 0 and a filter frequency of 400.
            Assert.Equal(new[] { 0, 0, 400 }, new[] { TwoInputPulseCounterBase.GetAccumulate_channel1(sensor), TwoInputPulseCounterBase.GetTriggerType_channel1(sensor), TwoInputPulseCounterBase.GetFilterFrequency_channel1(sensor) });
            Assert.Equal(new[] { 60, 1, 0, 1 }, new[] { TwoInputPulseCounterBase.GetReArmTime_channel1(sensor), TwoInputPulseCounterBase.GetOverflowControl_channel1(sensor), TwoInputPulseCounterBase.GetReportImmediatelyOnOverflow_channel1(sensor), TwoInputPulseCounterBase.GetGoAwareOnOverflow_channel1(sensor) });
        }

        [Fact]
        public void TwoInputPulseCounter_SensorEdit_PacksEachChannel()
        {
            var sensor = Sensors.New();

            // The threshold 5000000000 is capped at 4294967295, the largest unsigned 32-bit value.
            // Trigger type 3 is capped at 2, filter frequency 2500 at 2000 (0x07D0 in the top of
            // Calibration1), and the rearm time of 5000 (0x1388) sits in the low 16 bits of
            // Calibration2.
            TwoInputPulseCounterBase.SensorEdit(sensor, 1000, 800, true, true, false, 5000000000, true, 3, 2500, 5000, false, false, true, -1, false, -1, -1, 0, 11);

            Assert.Equal(new[] { 720.0, 720.0 }, new[] { sensor.ReportInterval, sensor.ActiveStateInterval });
            Assert.Equal(new long[] { 4294967295, 0 }, new[] { sensor.MinimumThreshold, sensor.MaximumThreshold });
            Assert.Equal(new long[] { 0x07D00201, 0x01011388, 0, 0x02000001 }, Calibrations(sensor));
            Assert.Equal(new[] { 1, 2, 2000, 5000, 1, 1, 0 }, new[] {
                TwoInputPulseCounterBase.GetAccumulate_channel1(sensor), TwoInputPulseCounterBase.GetTriggerType_channel1(sensor), TwoInputPulseCounterBase.GetFilterFrequency_channel1(sensor),
                TwoInputPulseCounterBase.GetReArmTime_channel1(sensor), TwoInputPulseCounterBase.GetOverflowControl_channel1(sensor), TwoInputPulseCounterBase.GetReportImmediatelyOnOverflow_channel1(sensor), TwoInputPulseCounterBase.GetGoAwareOnOverflow_channel1(sensor) });
            // Channel 2, given -1 and 0 for its values, reads back 0 for accumulate, trigger and
            // filter and a rearm of 1, with go-aware-on-overflow 1.
            Assert.Equal(new[] { 0, 0, 0, 1, 0, 0, 1 }, new[] {
                TwoInputPulseCounterBase.GetAccumulate_channel2(sensor), TwoInputPulseCounterBase.GetTriggerType_channel2(sensor), TwoInputPulseCounterBase.GetFilterFrequency_channel2(sensor),
                TwoInputPulseCounterBase.GetReArmTime_channel2(sensor), TwoInputPulseCounterBase.GetOverflowControl_channel2(sensor), TwoInputPulseCounterBase.GetReportImmediatelyOnOverflow_channel2(sensor), TwoInputPulseCounterBase.GetGoAwareOnOverflow_channel2(sensor) });
            Assert.Equal(10, sensor.Recovery);
            Sensors.AssertDirty(sensor, true, true, true, true);

            // Clearing a flag bit keeps the rest of the word; the rearm time is held to the aware heartbeat.
            TwoInputPulseCounterBase.SensorEdit(sensor, null, 1, null, false, true, null, null, null, null, 100, null, null, null, null, null, null, null, null, -1);
            Assert.Equal(60, TwoInputPulseCounterBase.GetReArmTime_channel1(sensor));
            // The low 16 bits change from 0x1388 to 0x003C, and the flag byte above them goes from
            // 0x01 to 0x02.
            Assert.Equal(0x0201003C, sensor.Calibration2);
            Assert.Equal(0, sensor.Recovery);
            // The first edit's profile config change is still pending.
            Sensors.AssertDirty(sensor, true, true, true, true);
        }
    }
}
