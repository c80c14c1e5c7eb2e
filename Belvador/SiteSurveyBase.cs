/*
 * Decodes raw site-survey sensor payloads into typed properties, exposes them as named datums,
 * maps numeric mode and result codes to labels, and validates edits to the sensor's settings.
 * Create reads fixed byte offsets into a new instance, whose Data getter then reports those values
 * in a fixed order. SensorEdit clamps each supplied setting into its range, stores it in one of
 * the sensor's calibration, threshold or hysteresis fields, and marks the matching configuration
 * block dirty. The auto-shutoff time is applied before the signal test duration because the
 * duration is capped against it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belvador
{
    public class SiteSurveyBase : _ApplicationBase
    {

        #region Constants
        public static long BelvadorApplicationID { get { return 143; } }
        public static eApplicationProfileType ProfileType { get { return eApplicationProfileType.Interval; } }
        #endregion


        #region Class Properties
        //Variables used for Get Data method
        public int TestMode { get; set; }
        public string TestResult { get; set; }
        public int TrueSignal { get; set; }
        public int AverageMargin { get; set; }
        public int TotalTestCount { get; set; }
        public int SuccessfulTestCount { get; set; }
        public long GatewayID { get; set; }
        #endregion


        #region Class Properties
        /// <summary>
        /// Returns the data for a sensor message that was sent in raw from the sensor.  
        /// Call this funcion to get all of the datums associated to a message.
        /// </summary>
        public override List<Datum> Data
        {
            get
            {
                // TestResult is reported as its label string, as Create stored it, while TestMode
                // stays the raw numeric code.
                return new List<Datum>() { 
                    new Datum("TestMode", TestMode),
                new Datum("TestResult", TestResult),
                new Datum("TrueSignal", TrueSignal),
                new Datum("AverageMargin", AverageMargin),
                new Datum("TotalTestCount", TotalTestCount),
                new Datum("SuccessfulTestCount", SuccessfulTestCount),
                new Datum("GatewayID", GatewayID) 
                };
            }
        }
        #endregion


        #region Messaging
        /// <summary>
        /// Takes incoming data from the sensor and builds it into a managed SiteSurveyBase object
        /// </summary>
        /// <param name="state"></param>
        /// <param name="rawData"></param>
        /// <returns></returns>
        public static SiteSurveyBase Create(int state, byte[] rawData)
        {
            SiteSurveyBase app = new SiteSurveyBase();

            // The payload must hold at least 8 bytes: mode, result code, signal, signed margin,
            // then two 16-bit counts at offsets 4 and 6 in the machine's byte order.
            app.TestMode = rawData[0];
            app.TestResult = ResultStringValue(rawData[1]);
            app.TrueSignal = rawData[2];
            // The byte is reinterpreted as signed, so 0xFB gives a margin of -5 rather than 251.
            app.AverageMargin = (sbyte)rawData[3];
            app.TotalTestCount = BitConverter.ToUInt16(rawData, 4);
            app.SuccessfulTestCount = BitConverter.ToUInt16(rawData, 6);
            // Any payload longer than 8 bytes must carry the full 4-byte gateway ID at offset 8;
            // an 8-byte payload yields a gateway ID of 0.
            if (rawData.Length > 8) app.GatewayID = BitConverter.ToUInt32(rawData, 8); else app.GatewayID = 0;

            return app;
        }

        /// <summary>
        /// Converts an integer to a string value used by the Site Survey sensor
        /// </summary>
        /// <param name="result">Integer representing the test result</param>
        /// <returns></returns>
        public static string ResultStringValue(int result)
        {
            // Codes outside 0 to 3 give an empty string rather than an error.
            string retval = "";

            //Values
            switch (result)
            {
                case 0:
                    retval = "Pass";
                    break;

                case 1:
                    retval = "Poor";
                    break;

                case 2:
                    retval = "Fail";
                    break;

                case 3:
                    retval = "Aborted";
                    break;

                default:
                    retval = "";
                    break;
            }
            return retval;
        }

        /// <summary>
        /// Converts an integer to a string value used by the Site Survey sensor
        /// </summary>
        /// <param name="mode">Integer value representing the test mode</param>
        /// <returns></returns>
        public static string ModeStringValue(int mode)
        {
            // Codes outside 0 to 2 give an empty string.
            string retval = "";

            //Values
            switch (mode)
            {
                case 0:
                    retval = "Functional";
                    break;

                case 1:
                    retval = "Strong";
                    break;

                case 2:
                    retval = "Mission-Critical";
                    break;

                default:
                    retval = "";
                    break;
            }
            return retval;
        }

        /// <summary>
        /// Generates a dictionary object of the default values 
        /// </summary>
        /// <param name="version">Firmware Version of the sensor</param>
        /// <param name="platform">Platform/Generation of the sensor</param>
        /// <returns>A dictionary object of the default values. The dictionary <key>.ToString() will give the value of the <value> object.</returns>
        public static Dictionary<string, Object> GetDefaults(Version version, String platform)
        {
            // Starts from the shared base defaults and overrides only these keys, so any other
            // base keys pass through unchanged.
            Dictionary<string, Object> Defaults = _ApplicationBase.GetDefaults(version, platform);
            Defaults["DefaultHysteresis"] = 20;
            Defaults["DefaultMinimumThreshold"] = 250;
            Defaults["DefaultMaximumThreshold"] = 1;
            Defaults["DefaultCalibration1"] = 10;
            Defaults["DefaultCalibration2"] = 300;
            Defaults["DefaultCalibration3"] = 10;
            Defaults["DefaultCalibration4"] = 40;
            Defaults["DefaultRecovery"] = 0;
            return Defaults;
        }

        /// <summary>
        /// A null argument leaves that setting and its dirty flag untouched; only supplied values
        /// are clamped, written and flagged.
        /// </summary>
        public static void SensorEdit(BaseApplication.ISensor sens, int? signalTestDuration, int? autoShutoffTime, int? packetTestPassThreshold, int? signalTestMargin, int? rfNoiseDuration, int? rfChannelDelay, int? findGatewayTimeout)
        {
            Dictionary<String, Object> Defaults = GetDefaults(new Version(sens.FirmwareVersion), sens.GenerationType);

            bool generalconfig = false, generalconfig2 = false, profileconfig = false, profileconfig2 = false;

            if (autoShutoffTime != null)
            {
                // Clamped to 60 through 3600, so 30 becomes 60 and 5000 becomes 3600.
                if (autoShutoffTime < 60) autoShutoffTime = 60;
                if (autoShutoffTime > 3600) autoShutoffTime = 3600;
                sens.Calibration2 = autoShutoffTime ?? 300;
                profileconfig2 = true;
            }

            if (signalTestDuration != null)
            {
                // Reads Calibration2 after the auto-shutoff block above, so a shutoff time passed
                // in this same call is the one enforced.
                int standardReadShutoffTime = Convert.ToInt32(sens.Calibration2);
                if (signalTestDuration < 5) signalTestDuration = 5;
                if (signalTestDuration > 240) signalTestDuration = 240;
                // Keeps the duration at least 5 below the shutoff time: with shutoff 60 and
                // duration 120, the clamp leaves 120, then 120 >= 60 sets it to 55.
                if (signalTestDuration >= standardReadShutoffTime) signalTestDuration = standardReadShutoffTime - 5;
                sens.Calibration1 = signalTestDuration ?? 10;
                profileconfig2 = true;
            }

            if (packetTestPassThreshold != null)
            {
                // Clamped to 0 through 100, the same range used for the signal test margin below.
                if (packetTestPassThreshold < 0) packetTestPassThreshold = 0;
                if (packetTestPassThreshold > 100) packetTestPassThreshold = 100;
                sens.Calibration3 = packetTestPassThreshold ?? 75;
                profileconfig2 = true;
            }

            if (signalTestMargin != null)
            {
                if (signalTestMargin < 0) signalTestMargin = 0;
                if (signalTestMargin > 100) signalTestMargin = 100;
                sens.Calibration4 = signalTestMargin ?? 10;
                profileconfig2 = true;
            }

            if (rfNoiseDuration != null)
            {
                // Clamped to 10 through 2000 and stored in MinimumThreshold; this and the next two
                // settings mark the profile block dirty, while the four above mark the second
                // profile block.
                if (rfNoiseDuration < 10) rfNoiseDuration = 10;
                if (rfNoiseDuration > 2000) rfNoiseDuration = 2000;
                sens.MinimumThreshold = rfNoiseDuration ?? 250;
                profileconfig = true;
            }

            if (rfChannelDelay != null)
            {
                // Clamped to 0 through 10 and stored in MaximumThreshold.
                if (rfChannelDelay < 0) rfChannelDelay = 0;
                if (rfChannelDelay > 10) rfChannelDelay = 10;
                sens.MaximumThreshold = rfChannelDelay ?? 1;
                profileconfig = true;
            }

            if (findGatewayTimeout != null)
            {
                // Clamped to 0 through 60 and stored in Hysteresis.
                if (findGatewayTimeout < 0) findGatewayTimeout = 0;
                if (findGatewayTimeout > 60) findGatewayTimeout = 60;
                sens.Hysteresis = findGatewayTimeout ?? 30;
                profileconfig = true;
            }

            //Write the dirty flags back to the sensor
            sens.GeneralConfigDirty |= generalconfig;
            // OR-assignment keeps a flag already set by an earlier edit; a call that touches no
            // field in a block never clears that block's flag.
            sens.GeneralConfig2Dirty |= generalconfig2;
            sens.ProfileConfigDirty |= profileconfig;
            sens.ProfileConfig2Dirty |= profileconfig2;
        }
        #endregion
    }
}
