/*
 * Tests the per-profile helpers. Create decodes a reading's state and bytes into typed properties
 * and a named Data list. GetDefaults returns a default settings dictionary. SensorEdit and the
 * Set/Update methods clamp values into a sensor's intervals, thresholds and packed calibration
 * words, and the frame builders produce 0x74 application command bytes that carry the sensor ID
 * little-endian. Sensors.New gives a fresh sensor, which these asserts show starts with a
 * heartbeat (ReportInterval) of 60 and an aware heartbeat of 30. Sensors.AssertDirty checks four
 * dirty flags in a fixed order; after Sensors.MarkSent, only the flags the next edit raises show
 * as set.
 */
using System;
using System.Linq;
using BaseApplication;
using Xunit;

namespace Belvador.Tests
{
    /// <summary>
    /// The profiles ActiveID, AdvancedVibration2, Attention, Control_1, LoggedMultiPulse,
    /// PressureNPSI, Pressure750PSI and SiteSurvey.
    /// </summary>
    public class Profiles001Tests
    {
        /// <summary>
        /// Most profiles here return the same defaults for this version; Control_1 is the one that
        /// branches on firmware.
        /// </summary>
        static readonly Version V1 = new Version("1.0.0.0");

        // ActiveIDBase

        [Fact]
        public void ActiveID_Create_ReportsPresentWhateverThePayload()
        {
            // Create ignores the payload: even an empty one yields the single "Present" datum with
            // value true.
            var datum = Assert.Single(ActiveIDBase.Create(0, new byte[0]).Data);
            Assert.Equal("Present", datum.Name);
            Assert.Equal(true, datum.Value);
        }

        [Fact]
        public void ActiveID_GetDefaults_GivesTheCommonDefaultsInANewDictionary()
        {
            // Writing into one returned dictionary must not leak into the next call, so each call
            // builds a fresh dictionary.
            ActiveIDBase.GetDefaults(V1, "GEN1")["DefaultRecovery"] = 99;

            var defaults = ActiveIDBase.GetDefaults(V1, "GEN1");
            Assert.Equal(_ApplicationBase.DefaultRecovery, defaults["DefaultRecovery"]);
            Assert.Equal(_ApplicationBase.DefaultReportInterval, defaults["DefaultReportInterval"]);
            Assert.Equal(_ApplicationBase.DefaultActiveStateInterval, defaults["DefaultActiveStateInterval"]);
        }

        [Fact]
        public void ActiveID_SensorEdit_ClampsAndMarksOnlyTheGeneralBlocks()
        {
            // The profile flag is set first to show that SensorEdit leaves a flag it does not own
            // as it was.
            var sensor = Sensors.New();
            sensor.ProfileConfigDirty = true;

            // Each value is clamped: heartbeat 1000 to the 720 maximum, aware 0.001 up to 0.017,
            // recovery 20 down to 10.
            ActiveIDBase.SensorEdit(sensor, 1000, 0.001, 20);

            Assert.Equal(720, sensor.ReportInterval);
            Assert.Equal(0.017, sensor.ActiveStateInterval);
            Assert.Equal(10, sensor.Recovery);
            // The profile flags are left as they were.
            Sensors.AssertDirty(sensor, true, true, true, false);

            // A later edit keeps the flags still pending from the first.
            ActiveIDBase.SensorEdit(sensor, null, null, -3);
            // A negative recovery clamps to 0. The flags raised by the first edit stay set; this
            // edit clears none.
            Assert.Equal(0, sensor.Recovery);
            Sensors.AssertDirty(sensor, true, true, true, false);
        }

        [Fact]
        public void ActiveID_SensorEdit_KeepsTheAwareHeartbeatAtOrBelowTheHeartbeat()
        {
            // Both given: the aware value is capped at the heartbeat.
            var sensor = Sensors.New();
            // The aware heartbeat (30) is larger than the new heartbeat (5), so it is lowered to
            // 5.
            ActiveIDBase.SensorEdit(sensor, 5, 30, null);
            Assert.Equal(5, sensor.ReportInterval);
            Assert.Equal(5, sensor.ActiveStateInterval);

            // Heartbeat alone: the stored aware value is only lowered, never raised.
            sensor = Sensors.New();
            // Heartbeat 20 is below the stored aware value 30, so aware drops to 20. With
            // heartbeat 40, the stored 30 already fits and is kept.
            ActiveIDBase.SensorEdit(sensor, 20, null, null);
            Assert.Equal(20, sensor.ActiveStateInterval);
            sensor = Sensors.New();
            ActiveIDBase.SensorEdit(sensor, 40, null, null);
            Assert.Equal(30, sensor.ActiveStateInterval);

            // Aware alone: capped at the stored heartbeat.
            sensor = Sensors.New();
            // Aware 90 is capped at the stored heartbeat 60. Only the general interval flag is
            // raised, because no profile field changed.
            ActiveIDBase.SensorEdit(sensor, null, 90, null);
            Assert.Equal(60, sensor.ReportInterval);
            Assert.Equal(60, sensor.ActiveStateInterval);
            Sensors.AssertDirty(sensor, true, false, false, false);
        }

        [Fact]
        public void ActiveID_UpdateSensorHeartBeat_LowersTheAwareHeartbeat()
        {
            var sensor = Sensors.New();
            // The last argument sets GeneralConfigDirty directly. The second call passes false and
            // the flag ends false even though the first call set it.
            ActiveIDBase.UpdateSensorHeartBeat(sensor, 20, true);
            Assert.Equal(20, sensor.ReportInterval);
            Assert.Equal(20, sensor.ActiveStateInterval);
            Assert.True(sensor.GeneralConfigDirty);

            // Heartbeat 45 is above the aware value 20, so aware keeps 20.
            ActiveIDBase.UpdateSensorHeartBeat(sensor, 45, false);
            Assert.Equal(20, sensor.ActiveStateInterval);
            Assert.False(sensor.GeneralConfigDirty);
        }

        // AdvancedVibration2Base

        static byte[] VibrationReading(byte modes)
        {
            // A 20-byte reading: mode byte, three 16-bit frequencies in tenths, three 16-bit
            // values for the mode's group, three crest-factor bytes, duty cycle, then a signed
            // 16-bit temperature in tenths.
            return new byte[]
            {
                modes,
                0xF4, 0x01, 0xE8, 0x03, 0x0A, 0x00, // frequencies 50.0, 100.0, 1.0
                123, 0, 1, 0, 0, 1,                 // the mode's group: 123, 1, 256
                0x0A, 0xF6, 0x00,                   // crest factors
                50,                                 // duty cycle
                0xE7, 0xFF,                         // temperature -2.5
            };
        }

        [Fact]
        public void AdvancedVibration2_Create_DecodesTheModeGroupAndTheCommonValues()
        {
            // Mode byte 0x21 gives Mode 1 from the low nibble and DataMode 2 from the high nibble.
            // Mode 1 fills acceleration RMS with each value times ten: 123, 1, 256 become 1230,
            // 10, 2560.
            var reading = AdvancedVibration2Base.Create(0, VibrationReading(0x21));

            Assert.Equal(1, reading.Mode);
            Assert.Equal(2, reading.DataMode);
            Assert.Equal(new[] { 50.0, 100.0, 1.0 }, new[] { reading.FrequencyAxisX, reading.FrequencyAxisY, reading.FrequencyAxisZ });
            // Only the group of the active mode is filled, so velocity stays 0 in mode 1.
            Assert.Equal(new long[] { 1230, 10, 2560 }, new[] { reading.AccelerationRmsAxisX, reading.AccelerationRmsAxisY, reading.AccelerationRmsAxisZ });
            Assert.Equal(0, reading.VelocityRmsAxisX);
            // Crest-factor bytes 0x0A, 0xF6 and 0x00 decode to 1.61, 1.21 and 1.41, compared to 10
            // decimal places.
            Assert.Equal(1.61, reading.CrestFactorAxisX, 10);
            Assert.Equal(1.21, reading.CrestFactorAxisY, 10);
            Assert.Equal(1.41, reading.CrestFactorAxisZ, 10);
            Assert.Equal(50, reading.DutyCycle);
            Assert.Equal(-2.5, reading.Temperature);

            // Data holds 22 named values whatever the mode; the unused groups appear as zeros.
            Assert.Equal(22, reading.Data.Count);
            Assert.Equal(2560L, reading.Data.Single(d => d.Name == "AccelerationRmsAxisZ").Value);
            Assert.Equal(-2.5, reading.Data.Single(d => d.Name == "Temperature").Value);
        }

        [Fact]
        public void AdvancedVibration2_Create_FillsOnlyTheGroupOfItsMode()
        {
            // Mode 0 divides the group by 100 (123 becomes 1.23), mode 2 multiplies by ten into
            // peak acceleration, and mode 4 divides by 100 into displacement.
            var velocity = AdvancedVibration2Base.Create(0, VibrationReading(0x00));
            Assert.Equal(new[] { 1.23, 0.01, 2.56 }, new[] { velocity.VelocityRmsAxisX, velocity.VelocityRmsAxisY, velocity.VelocityRmsAxisZ });

            var peak = AdvancedVibration2Base.Create(0, VibrationReading(0x02));
            Assert.Equal(new[] { 1230.0, 10.0, 2560.0 }, new[] { peak.AccelerationPeakAxisX, peak.AccelerationPeakAxisY, peak.AccelerationPeakAxisZ });
            Assert.Equal(0, peak.AccelerationRmsAxisX);

            var displacement = AdvancedVibration2Base.Create(0, VibrationReading(0x04));
            Assert.Equal(new[] { 1.23, 0.01, 2.56 }, new[] { displacement.DisplacementAxisX, displacement.DisplacementAxisY, displacement.DisplacementAxisZ });

            // Mode 3 fills no group, but the frequencies are decoded anyway.
            var none = AdvancedVibration2Base.Create(0, VibrationReading(0x03));
            Assert.Equal(0, none.VelocityRmsAxisX + none.AccelerationRmsAxisX + none.AccelerationPeakAxisX + none.DisplacementAxisX);
            Assert.Equal(50.0, none.FrequencyAxisX);
        }

        [Fact]
        public void AdvancedVibration2_Create_ZeroesAnUnusableReadingAndRejectsAShortOne()
        {
            // With state 0x80 and null data, Create returns every datum as zero instead of reading
            // bytes. An 18-byte reading, two short of the layout, throws ArgumentException.
            var reading = AdvancedVibration2Base.Create(0x80, null);
            Assert.All(reading.Data, d => Assert.Equal(0.0, Convert.ToDouble(d.Value)));

            Assert.Throws<ArgumentException>(() => AdvancedVibration2Base.Create(0, new byte[18]));
        }

        [Fact]
        public void AdvancedVibration2_GetDefaults_PacksTheFieldsThatTheGettersRead()
        {
            // These defaults are packed words, so the test loads them into a sensor and reads them
            // back through the getters. This checks that GetDefaults packs fields where the
            // getters look for them.
            var defaults = AdvancedVibration2Base.GetDefaults(V1, "GEN1");
            Assert.Equal(1, defaults["DefaultMeasurementsPerTransmission"]);
            Assert.Equal(33554431L, defaults["DefaultMaximumThreshold"]);
            Assert.Equal(_ApplicationBase.DefaultReportInterval, defaults["DefaultReportInterval"]);

            var sensor = Sensors.New();
            sensor.MinimumThreshold = (long)defaults["DefaultMinimumThreshold"];
            sensor.Calibration1 = (long)defaults["DefaultCalibration1"];
            sensor.Calibration2 = (long)defaults["DefaultCalibration2"];
            sensor.Calibration3 = (long)defaults["DefaultCalibration3"];
            sensor.Calibration4 = (long)defaults["DefaultCalibration4"];

            Assert.Equal(-400, AdvancedVibration2Base.GetTempThreshMin(sensor));
            Assert.Equal(1250, AdvancedVibration2Base.GetTempThreshMax(sensor));
            Assert.Equal(new[] { 10, 0, 1, 2 }, new[] { AdvancedVibration2Base.GetSampleRate(sensor), AdvancedVibration2Base.GetWindowFunction(sensor), AdvancedVibration2Base.GetVibrationMode(sensor), AdvancedVibration2Base.GetAccelerometerRange(sensor) });
            Assert.Equal(60, AdvancedVibration2Base.GetMeasurementInterval(sensor));
            Assert.Equal(new[] { 4.0, 85.0 }, new[] { AdvancedVibration2Base.GetMinFrequency(sensor), AdvancedVibration2Base.GetMaxFrequency(sensor) });
            Assert.Equal(new[] { 2, 0 }, new[] { AdvancedVibration2Base.GetPowerMode(sensor), AdvancedVibration2Base.GetDataMode(sensor) });
            Assert.Equal(new[] { 20, 80, 76, 0 }, new[] { AdvancedVibration2Base.GetBitRate(sensor), AdvancedVibration2Base.GetFIFOSize(sensor), AdvancedVibration2Base.GetReadSize(sensor), AdvancedVibration2Base.GetCompensator(sensor) });
        }

        [Fact]
        public void AdvancedVibration2_SensorEdit_ClampsAndPacksTheProfileWords()
        {
            var sensor = Sensors.New("10.23.13.9");

            AdvancedVibration2Base.SensorEdit(sensor, null, null, 50000, 1.5, 3, 20, 5, 1, -1, 90.7, 127, 100, 1, 3, null);

            Assert.Equal(43200, sensor.Hysteresis);
            Assert.Equal(0xFF000096L, sensor.MaximumThreshold);
            Assert.Equal(2.55, AdvancedVibration2Base.GetVibrationSensitivityThreshold(sensor));
            Assert.Equal(0x00010210L, sensor.Calibration1);
            Assert.Equal(90, AdvancedVibration2Base.GetMeasurementInterval(sensor));
            // min 127 and max 100 end 3 apart at the top of the range: 125 and 128.
            Assert.Equal(0x0102807DL, sensor.Calibration3);
            // This edit changes only profile words, so only the last two flags are raised.
            Sensors.AssertDirty(sensor, false, false, true, true);

            // With heartbeat 5 and aware 30, aware is capped at 5, and recovery 20 clamps to 10.
            // The general flags are added to the profile flags already set.
            AdvancedVibration2Base.SensorEdit(sensor, 5, 30, null, null, null, null, null, null, null, null, null, null, null, null, 20);
            Assert.Equal(5, sensor.ReportInterval);
            Assert.Equal(5, sensor.ActiveStateInterval);
            Assert.Equal(10, sensor.Recovery);
            Sensors.AssertDirty(sensor, true, true, true, true);
        }

        [Fact]
        public void AdvancedVibration2_SensorEdit_ClampsTheLowEnds()
        {
            var sensor = Sensors.New();
            // Every value at or below its floor: the heartbeat rises to 0.017 and the aware value
            // follows it. The frequency range comes out as 2 to 5, and the modes and recovery drop
            // to 0.
            AdvancedVibration2Base.SensorEdit(sensor, 0.001, null, -1, -1, -1, -1, -1, -1, 5, 0, 1, 2, -1, -1, -1);

            Assert.Equal(0.017, sensor.ReportInterval);
            Assert.Equal(0.017, sensor.ActiveStateInterval);
            Assert.Equal(0, sensor.Hysteresis);
            Assert.Equal(0, sensor.MaximumThreshold);
            Assert.Equal(0x02000000L, sensor.Calibration1);
            Assert.Equal(1, AdvancedVibration2Base.GetMeasurementInterval(sensor));
            Assert.Equal(new[] { 2.0, 5.0 }, new[] { AdvancedVibration2Base.GetMinFrequency(sensor), AdvancedVibration2Base.GetMaxFrequency(sensor) });
            Assert.Equal(new[] { 0, 0 }, new[] { AdvancedVibration2Base.GetPowerMode(sensor), AdvancedVibration2Base.GetDataMode(sensor) });
            Assert.Equal(0, sensor.Recovery);
        }

        [Fact]
        public void AdvancedVibration2_SetMinFrequency_KeepsTheMaxFrequencyAndModes()
        {
            var sensor = Sensors.New();
            // The preset upper bytes 0x0102 stand for the modes, so the test can see that the
            // frequency setters leave them alone.
            sensor.Calibration3 = 0x01020000;

            AdvancedVibration2Base.SetMaxFrequency(sensor, 100);
            AdvancedVibration2Base.SetMinFrequency(sensor, 10);

            Assert.Equal(10.0, AdvancedVibration2Base.GetMinFrequency(sensor));
            Assert.Equal(100.0, AdvancedVibration2Base.GetMaxFrequency(sensor));
            // Worked result: 0x01020000 with max 100 (0x64) in the second byte and min 10 (0x0A)
            // in the low byte gives 0x0102640A. Setting the min second did not erase the max.
            Assert.Equal(0x0102640AL, sensor.Calibration3);
        }

        [Fact]
        public void AdvancedVibration2_ThresholdGetters_ReadByModeAndFirmware()
        {
            var sensor = Sensors.New("10.23.13.9");
            AdvancedVibration2Base.SetVibrationHysteresis(sensor, 15);
            AdvancedVibration2Base.SetVibrationAwareThreshold(sensor, 150);

            AdvancedVibration2Base.SetVibrationMode(sensor, 1);
            Assert.Equal(150, AdvancedVibration2Base.GetVibrationHysteresis(sensor));
            Assert.Equal(1500.0, AdvancedVibration2Base.GetVibrationAwareThreshold(sensor));

            sensor.FirmwareVersion = "10.23.13.8";
            Assert.Equal(15, AdvancedVibration2Base.GetVibrationHysteresis(sensor));
            Assert.Equal(150.0, AdvancedVibration2Base.GetVibrationAwareThreshold(sensor));

            // In mode 0 the aware threshold reads as a hundredth of the raw value: 150 gives 1.5.
            AdvancedVibration2Base.SetVibrationMode(sensor, 0);
            Assert.Equal(1.5, AdvancedVibration2Base.GetVibrationAwareThreshold(sensor));

            AdvancedVibration2Base.SetTempThreshMin(sensor, -10);
            AdvancedVibration2Base.SetTempThreshMax(sensor, 85);
            Assert.Equal(-10, AdvancedVibration2Base.GetTempThreshMin(sensor));
            Assert.Equal(85, AdvancedVibration2Base.GetTempThreshMax(sensor));
        }

        [Fact]
        public void AdvancedVibration2_Frames_CarryTheLow32BitsOfTheIDAndTheSubCommand()
        {
            // Bytes: 0x74, then the low 32 bits of the ID little-endian (0x100000102 gives 02 01
            // 00 00, the high bit dropped), then sub-command 4 for baselines.
            Assert.Equal(new byte[] { 0x74, 0x02, 0x01, 0, 0, 0x04 }, AdvancedVibration2Base.BaselinesCalibrateFrame(0x100000102));
            // 21.5 rounds to the even 22.
            Assert.Equal(new byte[] { 0x74, 0x02, 0x01, 0, 0, 0x03, 22, 0 }, AdvancedVibration2Base.CalibrateFrame(0x102, 21.5));
            // The calibration value is a signed 16-bit little-endian number after sub-command 3,
            // so -10 becomes F6 FF.
            Assert.Equal(new byte[] { 0x74, 0x02, 0x01, 0, 0, 0x03, 0xF6, 0xFF }, AdvancedVibration2Base.CalibrateFrame(0x102, -10));
        }

        // AttentionBase

        [Fact]
        public void Attention_Create_ReadsTheTwoCountsAndRejectsAShortReading()
        {
            // The two bytes are the counts, stored as bytes. A reading of one byte throws
            // IndexOutOfRangeException, not ArgumentException.
            var reading = AttentionBase.Create(0, new byte[] { 3, 7 });
            Assert.Equal(new object[] { (byte)3, (byte)7 }, reading.Data.Select(d => d.Value));
            Assert.Equal(new[] { "Notifications", "Sensor Readings" }, reading.Data.Select(d => d.Name));

            Assert.Throws<IndexOutOfRangeException>(() => AttentionBase.Create(0, new byte[] { 3 }));
        }

        [Fact]
        public void Attention_GetDefaults_OverridesTheCommonValues()
        {
            var defaults = AttentionBase.GetDefaults(V1, "GEN1");
            // Attention replaces recovery, hysteresis, Calibration1 and MaximumThreshold, while
            // the report interval keeps the common default.
            Assert.Equal(10, defaults["DefaultRecovery"]);
            Assert.Equal(60L, defaults["DefaultHysteresis"]);
            Assert.Equal(0x02580078L, defaults["DefaultCalibration1"]);
            Assert.Equal(0xFFFFFFFFL, defaults["DefaultMaximumThreshold"]);
            Assert.Equal(_ApplicationBase.DefaultReportInterval, defaults["DefaultReportInterval"]);
        }

        [Fact]
        public void Attention_SensorEdit_StoresDisplaySettings()
        {
            var sensor = Sensors.New();

            // Heartbeat 1000 clamps to 720 and the aware value ends at 720 as well. Recovery -1
            // clamps to 0. The four booleans set Calibration2 bits 0x800, 0x400, 0x200 and 0x100
            // in argument order, so true,false,true,false gives 2048 + 512.
            AttentionBase.SensorEdit(sensor, 1000, 0.1, 2, 10, true, false, true, false, null, 70, 300, -1);

            Assert.Equal(720, sensor.ReportInterval);
            Assert.Equal(720, sensor.ActiveStateInterval);
            Assert.Equal(15, sensor.Hysteresis);
            Assert.Equal(0x02580078L, sensor.Calibration1);
            Assert.Equal(2048 + 512, sensor.Calibration2);
            Assert.Equal(63, sensor.Calibration4);
            // 300 is no volume level, so the threshold stays.
            Assert.Equal(0, sensor.MinimumThreshold);
            Assert.Equal(0, sensor.Recovery);
            Sensors.AssertDirty(sensor, true, true, true, true);

            // The opposite booleans give 1024 + 256. Here 256 is accepted as the volume level and
            // stored in MinimumThreshold, while 300 in the previous edit was not.
            AttentionBase.SensorEdit(sensor, 0.001, 5, null, null, false, true, false, true, null, -1, 256, null);
            Assert.Equal(0.017, sensor.ReportInterval);
            Assert.Equal(300, sensor.Hysteresis);
            Assert.Equal(1024 + 256, sensor.Calibration2);
            Assert.Equal(0, sensor.Calibration4);
            Assert.Equal(256, sensor.MinimumThreshold);
            Sensors.AssertDirty(sensor, true, true, true, true);

            // The scroll speed takes the low byte; the other bits of the word keep their values.
            sensor.Calibration2 = 0x13880601;
            // Worked case: 0x13880601 has its flag bits 0x0600 cleared and 0x800 set, and the low
            // byte becomes the scroll speed 3. The result is 0x13880803, with 0x1388 untouched.
            AttentionBase.SensorEdit(sensor, null, null, null, null, true, false, false, false, 3, null, null, null);
            Assert.Equal(0x13880803L, sensor.Calibration2);
            AttentionBase.SensorEdit(sensor, null, null, null, null, false, false, false, true, null, null, null, null);
            Assert.Equal(0x13880103L, sensor.Calibration2);
        }

        [Fact]
        public void Attention_UpdateSensorHeartBeat_LowersTheAwareHeartbeat()
        {
            var sensor = Sensors.New();
            AttentionBase.UpdateSensorHeartBeat(sensor, 20, true);
            Assert.Equal(new[] { 20.0, 20.0 }, new[] { sensor.ReportInterval, sensor.ActiveStateInterval });
            Assert.True(sensor.GeneralConfigDirty);
        }

        [Fact]
        public void Attention_Message_BuildsAHeaderAndFiveTextPackets()
        {
            // The header packet is: 0x74 and the ID, sub-command 0xC8, the second ID
            // little-endian, the byte 7, the flag byte, and the date as month, day, year less
            // 2000, hour and minute. Then come 5 and four 0xFF bytes.
            var packets = AttentionBase.Message(0x01020304, 0x0A0B0C0D, "Hub", 7, true, true, false, true, false, new DateTime(2024, 3, 5, 14, 30, 0), "Hello");

            Assert.Equal(6, packets.Count);
            Assert.Equal(new byte[] { 0x74, 4, 3, 2, 1, 0xC8, 0x0D, 0x0C, 0x0B, 0x0A, 7, 128 + 4 + 1, 3, 5, 24, 14, 30, 5, 0xFF, 0xFF, 0xFF, 0xFF }, packets[0]);
            // The five packets after the header use sub-commands 201 to 205.
            Assert.Equal(new[] { 201, 202, 203, 204, 205 }, packets.Skip(1).Select(p => (int)p[5]));

            var name = packets[1];
            Assert.Equal(29, name.Length);
            // Each text packet is 29 bytes: 0x74, ID, sub-command, the byte 7, then characters
            // from index 7. The name is followed by zeros and the rest is filled with 162.
            Assert.Equal(new byte[] { 0x74, 4, 3, 2, 1, 201, 7, (byte)'H', (byte)'u', (byte)'b', 0, 0 }, name.Take(12));
            Assert.All(name.Skip(12), b => Assert.Equal(162, b));
            Assert.Equal(0, packets[2][7]);
            Assert.All(packets[2].Skip(8), b => Assert.Equal(162, b));
        }

        [Fact]
        public void Attention_Message_BlanksUnsupportedCharactersAndSplitsTheTextIn21CharacterLines()
        {
            // The text is 7 + 14 + 21 + 21 characters and fills three 21-character lines, so the
            // trailing "dropped" is not sent.
            string text = "abc[def" + new string('x', 14) + new string('y', 21) + new string('z', 21) + "dropped";

            // All five flags false leave the flag byte (index 11) at 0, which the first assert
            // checks.
            var packets = AttentionBase.Message(1, 2, "A\tB", 0, false, false, false, false, false, new DateTime(2024, 1, 1), text);

            Assert.Equal(0, packets[0][11]);
            // Characters outside the supported set, the tab here and "[" below, become spaces.
            Assert.Equal("A B", System.Text.Encoding.ASCII.GetString(packets[1], 7, 3));
            Assert.Equal("abc def" + new string('x', 14), System.Text.Encoding.ASCII.GetString(packets[3], 7, 21));
            Assert.Equal(new string('y', 21), System.Text.Encoding.ASCII.GetString(packets[4], 7, 21));
            Assert.Equal(new string('z', 21), System.Text.Encoding.ASCII.GetString(packets[5], 7, 21));
            // Index 28 is still the fill byte after a full 21-character line, since characters
            // occupy indexes 7 to 27.
            Assert.Equal(162, packets[5][28]);
        }

        // Control_1Base

        [Fact]
        public void Control1_Create_ReadsTheTwoRelayBits()
        {
            // 0xFE has bit 0 clear and bit 1 set, so relay 1 reads false and relay 2 true.
            var reading = Control_1Base.Create(0, new byte[] { 0xFE });
            Assert.False(reading.RelayState1);
            Assert.True(reading.RelayState2);
            Assert.Equal(new[] { "RelayState1", "RelayState2" }, reading.Data.Select(d => d.Name));
            Assert.Equal(new object[] { false, true }, reading.Data.Select(d => d.Value));
        }

        [Fact]
        public void Control1_ControlFrame_ClampsThePulseTimesAndTruncatesTheBytes()
        {
            // Sub-command 3, then the relay byte and only the low byte of 258 (2). The pulse time
            // 50000 is clamped to 43200 (C0 A8), 7 is written as 16 bits (07 00), and 300 is cut
            // to its low byte 44.
            Assert.Equal(new byte[] { 0x74, 4, 3, 2, 1, 0x03, 1, 2, 0xC0, 0xA8, 7, 0, 44 },
                Control_1Base.ControlFrame(0x01020304, 1, 258, 50000, 7, 300));
        }

        [Fact]
        public void Control1_GetDefaults_DependsOnTheFirmwareVersion()
        {
            Assert.Equal(101, Control_1Base.GetDefaults(new Version("2.5.1.9"), "GEN1")["DefaultTransmitIntervalLink"]);
            var defaults = Control_1Base.GetDefaults(new Version("2.5.2.0"), "GEN1");
            Assert.Equal(1, defaults["DefaultTransmitIntervalLink"]);
            Assert.Equal(60L, defaults["DefaultHysteresis"]);
            Assert.Equal(0L, defaults["DefaultCalibration3"]);
        }

        [Fact]
        public void Control1_SensorEdit_StoresRelaySettingsAndCapsThePollAtTheHeartbeat()
        {
            var sensor = Sensors.New();

            // Heartbeat and aware clamp to 720. The poll 900 is capped at the heartbeat and stored
            // in seconds, 720 * 60 = 43200. The relay booleans become 1 and 0, and recovery 11
            // clamps to 10.
            Control_1Base.SensorEdit(sensor, 1000, 900, true, 555, false, 777, 11);

            Assert.Equal(new[] { 720.0, 720.0 }, new[] { sensor.ReportInterval, sensor.ActiveStateInterval });
            Assert.Equal(720 * 60, sensor.Hysteresis);
            Assert.Equal(new long[] { 1, 0, 555, 777 }, new[] { sensor.Calibration1, sensor.Calibration2, sensor.Calibration3, sensor.Calibration4 });
            Assert.Equal(10, sensor.Recovery);
            Sensors.AssertDirty(sensor, true, true, true, true);

            sensor = Sensors.New();
            sensor.ReportInterval = 10;
            // Poll 60 is above heartbeat 10, so it becomes 10 * 60 = 600 seconds. No interval
            // changed, so the first flag stays clear.
            Control_1Base.SensorEdit(sensor, null, 60, null, null, null, null, -1);
            Assert.Equal(600, sensor.Hysteresis);
            Assert.Equal(0, sensor.Recovery);
            Sensors.AssertDirty(sensor, false, true, true, false);

            // Heartbeat 0.001 rises to 0.017. Poll 1 is capped at it: 0.017 * 60 gives 1 second.
            Control_1Base.SensorEdit(sensor, 0.001, 1, null, null, null, null, null);
            Assert.Equal(0.017, sensor.ReportInterval);
            Assert.Equal(1, sensor.Hysteresis);
        }

        [Fact]
        public void Control1_UpdateSensorHeartBeat_LowersAPollAboveTheHeartbeat()
        {
            var sensor = Sensors.New();
            sensor.Hysteresis = 600;

            // Heartbeat 20 is 1200 seconds, above the 600-second poll, so the poll is kept.
            // Heartbeat 5 is 300 seconds, so the poll drops to 300 and its profile flag is raised
            // as well.
            Control_1Base.UpdateSensorHeartBeat(sensor, 20, true);
            Assert.Equal(600, sensor.Hysteresis);
            Assert.Equal(20, sensor.ActiveStateInterval);
            Sensors.AssertDirty(sensor, true, false, false, false);

            Control_1Base.UpdateSensorHeartBeat(sensor, 5, true);
            Assert.Equal(300, sensor.Hysteresis);
            Assert.Equal(5, sensor.ActiveStateInterval);
            Sensors.AssertDirty(sensor, true, false, true, false);
        }

#pragma warning disable 618
        [Fact]
        public void Control1_ObsoleteUpdates_ClampAndFallBackOnTheDefaults()
        {
            var sensor = Sensors.New();

            // The link interval 300 clamps to 250 and -1 to 0. Heartbeat and aware are both set to
            // 30.
            Control_1Base.UpdateSensorGeneralConfig1(sensor, 30, 300, true);
            Assert.Equal(new[] { 30.0, 30.0 }, new[] { sensor.ReportInterval, sensor.ActiveStateInterval });
            Assert.Equal(250, sensor.TransmitIntervalLink);
            Control_1Base.UpdateSensorGeneralConfig1(sensor, 30, -1, true);
            Assert.Equal(0, sensor.TransmitIntervalLink);
            // A heartbeat below the poll becomes the poll, in seconds.
            sensor.Hysteresis = 600;
            Control_1Base.UpdateSensorGeneralConfig1(sensor, 5, 0, true);
            Assert.Equal(300, sensor.Hysteresis);

            Control_1Base.UpdateSensorGeneralConfig2(sensor, 11, true);
            Assert.Equal(10, sensor.Recovery);

            sensor.ReportInterval = 720;
            // Poll 2.5 minutes becomes 150 seconds, under the 720-minute heartbeat.
            Control_1Base.UpdateSensorProfileConfig1(sensor, 2.5, true);
            Assert.Equal(150, sensor.Hysteresis);
            // Both are compared in minutes; a poll above the heartbeat takes the heartbeat in seconds.
            sensor.ReportInterval = 10;
            Control_1Base.UpdateSensorProfileConfig1(sensor, 5, true);
            Assert.Equal(300, sensor.Hysteresis);
            Control_1Base.UpdateSensorProfileConfig1(sensor, 20, true);
            Assert.Equal(600, sensor.Hysteresis);

            // Calibration3 values of 0 and long.MaxValue are out of range and fall back on the
            // common defaults, while 55 and 66 in the next call are kept.
            Control_1Base.UpdateSensorProfileConfig2(sensor, true, false, 0, long.MaxValue, true);
            Assert.Equal(new[] { 1, 0, _ApplicationBase.DefaultCalibration3, _ApplicationBase.DefaultCalibration4 }, new[] { sensor.Calibration1, sensor.Calibration2, sensor.Calibration3, sensor.Calibration4 });
            Control_1Base.UpdateSensorProfileConfig2(sensor, false, true, 55, 66, true);
            Assert.Equal(new long[] { 0, 1, 55, 66 }, new[] { sensor.Calibration1, sensor.Calibration2, sensor.Calibration3, sensor.Calibration4 });
            Sensors.AssertDirty(sensor, true, true, true, true);
        }
#pragma warning restore 618

        // LoggedMultiPulseBase

        [Fact]
        public void LoggedMultiPulse_Create_ReadsFourCounters()
        {
            // Four 16-bit little-endian counters: FF FF reads as 65535. Seven bytes, one short,
            // throws ArgumentException.
            var reading = LoggedMultiPulseBase.Create(0, new byte[] { 1, 0, 2, 0, 3, 0, 0xFF, 0xFF });
            Assert.Equal(new[] { "Count1", "Count2", "Count3", "Count4" }, reading.Data.Select(d => d.Name));
            Assert.Equal(new object[] { 1, 2, 3, 65535 }, reading.Data.Select(d => d.Value));

            Assert.Throws<ArgumentException>(() => LoggedMultiPulseBase.Create(0, new byte[7]));
        }

        [Fact]
        public void LoggedMultiPulse_GetDefaultsAndCalibrationValue()
        {
            var defaults = LoggedMultiPulseBase.GetDefaults(V1, "GEN1");
            Assert.Equal(0, defaults["DefaultRecovery"]);
            Assert.Equal(4294967295L, defaults["DefaultMinimumThreshold"]);
            Assert.Equal(5000L, defaults["DefaultCalibration4"]);

            // Sub-command 3 followed by two zero bytes, after 0x74 and the ID.
            Assert.Equal(new byte[] { 0x74, 4, 3, 2, 1, 3, 0, 0 }, LoggedMultiPulseBase.getCalibrationValue(0x01020304));
        }

        // Pressure750PSIBase

        [Fact]
        public void Pressure750_Create_ReadsTenths()
        {
            // 0x1D4C is 7500 tenths, so Pressure reads 750.0. One byte is too short to read.
            var datum = Assert.Single(Pressure750PSIBase.Create(0, new byte[] { 0x4C, 0x1D }).Data);
            Assert.Equal("Pressure", datum.Name);
            Assert.Equal(750.0, datum.Value);
            Assert.Throws<ArgumentException>(() => Pressure750PSIBase.Create(0, new byte[1]));
        }

        [Fact]
        public void Pressure750_GetDefaults_HasAGen2StabilizationWord()
        {
            var gen2 = Pressure750PSIBase.GetDefaults(V1, "Gen2Lte");
            // 197358 is 0x302EE. Its low 16 bits, 0x02EE = 750, are what GetStabilizationDelay
            // reads. GEN1 stores 750 directly.
            Assert.Equal(197358L, gen2["DefaultCalibration3"]);
            Assert.Equal(7500L, gen2["DefaultMaximumThreshold"]);
            var sensor = Sensors.New();
            sensor.Calibration3 = (long)gen2["DefaultCalibration3"];
            Assert.Equal(750, Pressure750PSIBase.GetStabilizationDelay(sensor));

            Assert.Equal(750L, Pressure750PSIBase.GetDefaults(V1, "GEN1")["DefaultCalibration3"]);
        }

        [Fact]
        public void Pressure750_CalibrateFrame_HasAShortAndALongForm()
        {
            Assert.Equal(new byte[] { 0x74, 4, 3, 2, 1, 3, 0, 0 }, Pressure750PSIBase.CalibrateFrame(0x01020304, 0, 5, 1, new Version("25.46.42.7")));
            Assert.Equal(new byte[] { 0x74, 4, 3, 2, 1, 4, 12, 0 }, Pressure750PSIBase.CalibrateFrame(0x01020304, 12, 5, 1, new Version("25.46.42.7")));
            Assert.Equal(new byte[] { 0x74, 4, 3, 2, 1, 6, 0, 12, 0, 0xFE, 0xFF }, Pressure750PSIBase.CalibrateFrame(0x01020304, 12, -2, 256, new Version("25.46.42.8")));
            Assert.Equal(5, Pressure750PSIBase.CalibrateFrame(0x01020304, 0, 0, 0, new Version("25.46.42.8"))[5]);
            Assert.Throws<OverflowException>(() => Pressure750PSIBase.CalibrateFrame(1, 40000, 0, 0, new Version("25.46.42.8")));
        }

        [Fact]
        public void Pressure750_SensorEdit_ClampsThresholdsInTenthsAndKeepsTheUpperCalibrationBits()
        {
            var sensor = Sensors.New();
            sensor.Calibration3 = 0x30000;

            // Thresholds are stored in tenths: minimum 500 becomes 5000, and the lower maximum 300
            // is raised to match. The measurement count 0 rises to 1, and 70000 clamps to 60000,
            // ORed below the existing 0x30000.
            Pressure750PSIBase.SensorEdit(sensor, 1000, 800, 0, 500, 300, 9, 70000, 11);

            Assert.Equal(new[] { 720.0, 720.0 }, new[] { sensor.ReportInterval, sensor.ActiveStateInterval });
            Assert.Equal(1, sensor.MeasurementsPerTransmission);
            Assert.Equal(5000, sensor.MinimumThreshold);
            Assert.Equal(5000, sensor.MaximumThreshold);
            Assert.Equal(50, sensor.Hysteresis);
            Assert.Equal(0x30000 | 60000, sensor.Calibration3);
            Assert.Equal(10, sensor.Recovery);
            Sensors.AssertDirty(sensor, true, true, true, true);

            // Aware 30 is capped at heartbeat 5 and 300 measurements clamp to 250. Maximum 12.34
            // becomes 123 tenths with the fraction dropped. Negatives clamp to 0 and leave the
            // upper 0x30000 bits of Calibration3 in place.
            Pressure750PSIBase.SensorEdit(sensor, 5, 30, 300, -5, 12.34, -1, -1, -1);
            Assert.Equal(new[] { 5.0, 5.0 }, new[] { sensor.ReportInterval, sensor.ActiveStateInterval });
            Assert.Equal(250, sensor.MeasurementsPerTransmission);
            Assert.Equal(0, sensor.MinimumThreshold);
            Assert.Equal(123, sensor.MaximumThreshold);
            Assert.Equal(0, sensor.Hysteresis);
            Assert.Equal(0x30000, sensor.Calibration3);
            Assert.Equal(0, sensor.Recovery);

            // Once the sensor has taken the changes, an edit marks only its own block.
            Sensors.MarkSent(sensor);
            Pressure750PSIBase.SensorEdit(sensor, null, null, null, null, 1000, null, null, null);
            // A maximum of 1000 clamps to 7500 tenths, the 750 limit.
            Assert.Equal(7500, sensor.MaximumThreshold);
            Sensors.AssertDirty(sensor, false, false, true, false);
        }

        [Fact]
        public void Pressure750_UpdateSensorHeartBeat_LowersTheAwareHeartbeat()
        {
            var sensor = Sensors.New();
            Pressure750PSIBase.UpdateSensorHeartBeat(sensor, 20, true);
            Assert.Equal(new[] { 20.0, 20.0 }, new[] { sensor.ReportInterval, sensor.ActiveStateInterval });
            Assert.True(sensor.GeneralConfigDirty);
        }

        // PressureNPSIBase

        [Fact]
        public void PressureNPSI_Create_ReadsTenths()
        {
            // 0x1388 is 5000 tenths, so Pressure reads 500.0.
            Assert.Equal(500.0, PressureNPSIBase.Create(0, new byte[] { 0x88, 0x13 }).Pressure);
            Assert.Equal("Pressure", Assert.Single(PressureNPSIBase.Create(0, new byte[2]).Data).Name);
        }

        [Fact]
        public void PressureNPSI_GetDefaults_HasAGen2StabilizationWord()
        {
            // 197608 is 0x303E8, whose low 16 bits are 1000, the same stabilization value GEN1
            // stores as a plain 1000.
            Assert.Equal(197608L, PressureNPSIBase.GetDefaults(V1, "GEN2")["DefaultCalibration3"]);
            var defaults = PressureNPSIBase.GetDefaults(V1, "GEN1");
            Assert.Equal(1000L, defaults["DefaultCalibration3"]);
            Assert.Equal(500L, defaults["DefaultMaximumThreshold"]);
        }

        [Fact]
        public void PressureNPSI_CalibrateFrame_HasAShortAndALongForm()
        {
            Assert.Equal(new byte[] { 0x74, 4, 3, 2, 1, 4, 12, 0 }, PressureNPSIBase.CalibrateFrame(0x01020304, 12, 5, 1, new Version("1.0")));
            // From firmware 26.0, sub-command 5 carries 9 as one byte, then 0 and 5 as 16-bit
            // values.
            Assert.Equal(new byte[] { 0x74, 4, 3, 2, 1, 5, 9, 0, 0, 5, 0 }, PressureNPSIBase.CalibrateFrame(0x01020304, 0, 5, 9, new Version("26.0")));
        }

        [Fact]
        public void PressureNPSI_SensorEdit_ClampsToTheTransducerAndReplacesTheStabilizationWord()
        {
            var sensor = Sensors.New();
            sensor.Calibration3 = 0x30000;

            // The first argument, 300, caps the thresholds at 3000 tenths, so minimum 400 and
            // maximum 100 both end at 3000. Unlike Pressure750, Calibration3 is replaced outright:
            // 70000 clamps to 60000 and the 0x30000 bits are lost.
            PressureNPSIBase.SensorEdit(sensor, 300, 1000, 800, 0, 400, 100, 9, 70000, 11);

            Assert.Equal(new[] { 720.0, 720.0 }, new[] { sensor.ReportInterval, sensor.ActiveStateInterval });
            Assert.Equal(1, sensor.MeasurementsPerTransmission);
            Assert.Equal(3000, sensor.MinimumThreshold);
            Assert.Equal(3000, sensor.MaximumThreshold);
            Assert.Equal(50, sensor.Hysteresis);
            Assert.Equal(60000, sensor.Calibration3);
            Assert.Equal(10, sensor.Recovery);
            Sensors.AssertDirty(sensor, true, true, true, true);

            // The aware value stays at 720, 900 measurements clamp to 250, and negatives clamp to
            // 0.
            PressureNPSIBase.SensorEdit(sensor, 300, null, 900, 300, -1, null, -1, -1, null);
            Assert.Equal(720, sensor.ActiveStateInterval);
            Assert.Equal(250, sensor.MeasurementsPerTransmission);
            Assert.Equal(0, sensor.MinimumThreshold);
            Assert.Equal(0, sensor.Hysteresis);
            Assert.Equal(0, sensor.Calibration3);
            Sensors.AssertDirty(sensor, true, true, true, true);

            PressureNPSIBase.SensorEdit(sensor, 300, null, null, null, null, null, null, 500, null);
            Assert.Equal(500, sensor.Calibration3);
        }

        [Fact]
        public void PressureNPSI_UpdateSensorHeartBeat_LowersTheAwareHeartbeat()
        {
            var sensor = Sensors.New();
            PressureNPSIBase.UpdateSensorHeartBeat(sensor, 45, true);
            // Heartbeat 45 leaves aware at 30. Heartbeat 20 then lowers it to 20, and a false
            // argument leaves GeneralConfigDirty false.
            Assert.Equal(new[] { 45.0, 30.0 }, new[] { sensor.ReportInterval, sensor.ActiveStateInterval });
            PressureNPSIBase.UpdateSensorHeartBeat(sensor, 20, false);
            Assert.Equal(20, sensor.ActiveStateInterval);
            Assert.False(sensor.GeneralConfigDirty);
        }

        // SiteSurveyBase

        [Fact]
        public void SiteSurvey_Create_DecodesTheSurveyAndAnOptionalGateway()
        {
            // Twelve bytes: mode, result code (2 reads "Fail"), TrueSignal, the signed margin 0xF6
            // = -10, two 16-bit counts (16 and 15), and a 32-bit gateway ID.
            var reading = SiteSurveyBase.Create(0, new byte[] { 1, 2, 40, 0xF6, 0x10, 0x00, 0x0F, 0x00, 0x04, 0x03, 0x02, 0x01 });
            Assert.Equal(new[] { "TestMode", "TestResult", "TrueSignal", "AverageMargin", "TotalTestCount", "SuccessfulTestCount", "GatewayID" }, reading.Data.Select(d => d.Name));
            Assert.Equal(new object[] { 1, "Fail", 40, -10, 16, 15, 0x01020304L }, reading.Data.Select(d => d.Value));

            // An 8-byte reading omits the gateway and gives GatewayID 0. Ten bytes throw
            // ArgumentException.
            Assert.Equal(0, SiteSurveyBase.Create(0, new byte[8]).GatewayID);
            Assert.Throws<ArgumentException>(() => SiteSurveyBase.Create(0, new byte[10]));
        }

        [Fact]
        public void SiteSurvey_StringValues_NameKnownCodesOnly()
        {
            // Codes outside the named ones map to an empty string rather than throwing.
            Assert.Equal(new[] { "Pass", "Poor", "Fail", "Aborted", "" }, new[] { 0, 1, 2, 3, 4 }.Select(SiteSurveyBase.ResultStringValue));
            Assert.Equal(new[] { "Functional", "Strong", "Mission-Critical", "" }, new[] { 0, 1, 2, 3 }.Select(SiteSurveyBase.ModeStringValue));
        }

        [Fact]
        public void SiteSurvey_GetDefaults_OverridesTheCommonValues()
        {
            var defaults = SiteSurveyBase.GetDefaults(V1, "GEN1");
            Assert.Equal(new object[] { 20, 250, 1, 10, 300, 10, 40, 0 },
                new[] { "DefaultHysteresis", "DefaultMinimumThreshold", "DefaultMaximumThreshold", "DefaultCalibration1", "DefaultCalibration2", "DefaultCalibration3", "DefaultCalibration4", "DefaultRecovery" }.Select(k => defaults[k]));
        }

        [Fact]
        public void SiteSurvey_SensorEdit_ClampsAndKeepsTheTestShorterThanTheShutoff()
        {
            var sensor = Sensors.New();

            // With the shutoff at 60, the requested test length 100 is cut to 55, below the
            // shutoff. The negative value clamps to 0, and 11 and 70 clamp to 10 and 60.
            SiteSurveyBase.SensorEdit(sensor, 100, 30, 120, -5, 5, 11, 70);

            Assert.Equal(new long[] { 55, 60, 100, 0 }, new[] { sensor.Calibration1, sensor.Calibration2, sensor.Calibration3, sensor.Calibration4 });
            Assert.Equal(new long[] { 10, 10, 60 }, new[] { sensor.MinimumThreshold, sensor.MaximumThreshold, sensor.Hysteresis });
            Sensors.AssertDirty(sensor, false, false, true, true);

            // Values at the limits: 1 rises to 5, 4000 clamps to 3600, and 101 clamps to 100. The
            // thresholds come out as 2000, 0 and 0.
            SiteSurveyBase.SensorEdit(sensor, 1, 4000, -1, 101, 3000, -1, -1);
            Assert.Equal(new long[] { 5, 3600, 0, 100 }, new[] { sensor.Calibration1, sensor.Calibration2, sensor.Calibration3, sensor.Calibration4 });
            Assert.Equal(new long[] { 2000, 0, 0 }, new[] { sensor.MinimumThreshold, sensor.MaximumThreshold, sensor.Hysteresis });

            // Once the sensor has taken the changes, an edit marks only its own block.
            Sensors.MarkSent(sensor);
            SiteSurveyBase.SensorEdit(sensor, 300, null, null, null, null, null, null);
            // With the shutoff at 3600, a test length of 300 stores 240. Only the last dirty flag
            // is raised.
            Assert.Equal(240, sensor.Calibration1);
            Sensors.AssertDirty(sensor, false, false, false, true);
        }
    }
}
