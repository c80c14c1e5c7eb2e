/*
 * Builds on the presence application to model a display sensor with two counters, and packs its
 * settings and outgoing text into device frames. Create reads the counters from the first two raw
 * bytes, and GetDefaults overlays fixed thresholds and calibration words on the shared defaults.
 * SensorEdit maps heartbeat, poll, alarm timing, display flags, contrast, volume and recovery onto
 * sensor fields and dirty flags. Message builds one header frame and then five text frames, two
 * for the device name and three for the message, through CreateMsg and FormateDisplay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Belvador
{
    public class AttentionBase : ActiveIDBase
    {
        /// <summary>
        /// These static members hide the ActiveIDBase members of the same name, so lookups through
        /// this type give 13.
        /// </summary>
        public static long BelvadorApplicationID
        {
            get { return 13; }
        }

        public static eApplicationProfileType ProfileType
        {
            get { return eApplicationProfileType.Interval; }
        }

        public byte Notifications { get; set; }
        public byte SensorReadings { get; set; }

        public override List<Datum> Data
        {
            get
            {
                return new List<Datum>() 
				{
					new Datum("Notifications", Notifications),
					new Datum("Sensor Readings", SensorReadings)
				};
            }
        }

        /// <summary>
        /// rawData needs at least two bytes; a shorter array throws IndexOutOfRangeException. The
        /// state argument is not read.
        /// </summary>
        public static AttentionBase Create(int state, byte[] rawData)
        {
            AttentionBase t = new AttentionBase();

            t.Notifications = rawData[0];
            t.SensorReadings = rawData[1];

            return t;
        }

        /// <summary>
        /// Starts from the _ApplicationBase defaults, not the ActiveIDBase ones, and overwrites the
        /// listed keys with fixed values.
        /// </summary>
        public static Dictionary<string, object> GetDefaults(Version version, string platform)
        {
            Dictionary<string, object> defaults = _ApplicationBase.GetDefaults(version, platform);

            defaults["DefaultRecovery"] = 10;
            defaults["DefaultHysteresis"] = Convert.ToInt64(60);
            defaults["DefaultMinimumThreshold"] = Convert.ToInt64(0x00000004);
            defaults["DefaultMaximumThreshold"] = Convert.ToInt64(0xFFFFFFFF);
            defaults["DefaultCalibration1"] = Convert.ToInt64(0x02580078);
            defaults["DefaultCalibration2"] = Convert.ToInt64(0x13880601);
            defaults["DefaultCalibration3"] = Convert.ToInt64(0xFFFFFFFF);
            defaults["DefaultCalibration4"] = Convert.ToInt64(0x00000020);
            return defaults;
        }

        public static void UpdateSensorHeartBeat(BaseApplication.Sensor sens, double heartBeat, bool sendSensorUpdate)
        {
            sens.ReportInterval = heartBeat;
            if (sens.ReportInterval < sens.ActiveStateInterval) sens.ActiveStateInterval = sens.ReportInterval;
            
            sens.GeneralConfigDirty = sendSensorUpdate;
        }


        public static void SensorEdit(BaseApplication.ISensor sens, double? heartBeat, double? pollRate, double? alarmTime, double? snoozeTime, bool enableBackLight, bool enableLEDAlarm, bool enableBuzzerAlarm, bool enableScrollingDisplayAlarm, int? messageScrollSpeed, int? lcdContrast, int? volumeControl, int? failedTransmissionsBeforeLinkMode)
        {
            Dictionary<string, object> defaults = GetDefaults(new Version(sens.FirmwareVersion), sens.GenerationType);

            bool updateConfig1 = false;
            bool updateConfig2 = false;
            bool updateProfile1 = false;
            bool updateProfile2 = false;

            //ActiveStateInterval, ReportInterval (mins)
            //      .017(1s)   -   12 * 60 (12 hrs)

            if (heartBeat != null)
            {
                // Unlike the parent class, a heartbeat sets the active-state and report intervals
                // to the same clamped value.
                if (heartBeat < 0.017) heartBeat = 0.017;
                if (heartBeat > (12 * 60)) heartBeat = (double)(12 * 60);

				sens.ActiveStateInterval = heartBeat ?? DefaultReportInterval;
				sens.ReportInterval = heartBeat ?? DefaultReportInterval;
                updateConfig1 = true;
            }

            //Poll Rate(mins)
            if (pollRate != null)
            {
                // Minutes become seconds rounded to an integer; 0.1 minutes gives 6 seconds, which
                // the next line raises to 15.
                sens.Hysteresis = Convert.ToInt32(pollRate * 60); //Converting minutes to seconds
                if (sens.Hysteresis < 15) sens.Hysteresis = 15; //must be set to minimum of 15 seconds
                updateProfile1 = true;
            }

            // Long 1
            //  Snooze,     Alarm
            //  0x0000,     0x0000
            //  2 Bytes     2 Bytes
            //  Seconds     Seconds
            //  0-XXXXXXXX, 0-XXXXXXXX
            if (alarmTime != null && snoozeTime != null)
            {
                // Snooze seconds go in the upper 16 bits and alarm seconds in the lower 16: snooze
                // 5 and alarm 2 minutes give (300 << 16) + 120 = 19660920. The word changes only
                // when both times are given, and alarm seconds must stay below 65536 to leave the
                // snooze bits intact.
                sens.Calibration1 = ((long)(snoozeTime * 60) << 16) + (long)(alarmTime * 60);
                updateProfile2 = true;
            }

            // Long 2
            //  Value   Bit     Setting
            //  0-255   0-7     Message scroll speed
            //  256     8       Scrolling display alarm
            //  512     9       Buzzer alarm
            //  1024    10      LED alarm
            //  2048    11      BackLight
            long s;

            // The flags are rebuilt on every call from the non-nullable booleans, so
            // ProfileConfig2 is always marked dirty; the other bits keep their stored values.
            s = sens.Calibration2 & ~0xF00L;
            // A scroll speed replaces only the low byte and is masked to eight bits, so 300 is
            // stored as 44; without one, the stored speed is kept.
            if (messageScrollSpeed != null) s = (s & ~0xFFL) + (messageScrollSpeed.Value & 0xFF);
            // Bits 8 to 11 were just cleared, so adding each flag value sets its own bit without
            // carrying into the others.
            if (enableBackLight == true) s = s + 2048;
            if (enableLEDAlarm == true) s = s + 1024;
            if (enableBuzzerAlarm == true) s = s + 512;
            if (enableScrollingDisplayAlarm == true) s = s + 256;
            sens.Calibration2 = s;
            updateProfile2 = true;

            //LCD Contrast (0-63)
            if (lcdContrast != null)
            {
                // Contrast is clamped to 0 to 63; a value of 80 is stored as 63.
                if (lcdContrast < 0) lcdContrast = 0;
                if (lcdContrast > 63) lcdContrast = 63;
                sens.Calibration4 = lcdContrast ?? 31;
                updateProfile2 = true;
            }

            //Volume, Minimum Threshold (4, 256, 512)
            if (volumeControl != null)
            {
                // Only the three listed volume values are accepted; any other value leaves the
                // threshold unchanged and marks nothing dirty.
                if (volumeControl == 4)
                {
                    sens.MinimumThreshold = 4;
                    updateProfile1 = true;
                }
                else if (volumeControl == 256)
                {
                    sens.MinimumThreshold = 256;
                    updateProfile1 = true;
                }
                else if (volumeControl == 512)
                {
                    sens.MinimumThreshold = 512;
                    updateProfile1 = true;
                }
            }

            //Failed Transmission Attemps before changing radio frequency
            if (failedTransmissionsBeforeLinkMode != null)
            {
                // The failed-transmission count is clamped to 0 to 10, as in the parent class.
                if (failedTransmissionsBeforeLinkMode < 0) failedTransmissionsBeforeLinkMode = 0;
                if (failedTransmissionsBeforeLinkMode > 10) failedTransmissionsBeforeLinkMode = 10;
				sens.Recovery = failedTransmissionsBeforeLinkMode ?? DefaultRecovery;
                updateConfig2 = true;
            }

            sens.GeneralConfigDirty |= updateConfig1;
            sens.GeneralConfig2Dirty |= updateConfig2;
            sens.ProfileConfigDirty |= updateProfile1;
            sens.ProfileConfig2Dirty |= updateProfile2;
        }


        /// <summary>
        /// Create a single message to send to BaseStation, the message can be displayed more than one approx 42 size is reccommended
        /// </summary>
        /// <param name="sensorID"></param>
        /// <param name="deviceID">The device the message is addressed to.</param>
        /// <param name="deviceName">Display gateway name in the header</param>
        /// <param name="queID"></param>
        /// <param name="isNotification">A normal message or display message</param>
        /// <param name="message"></param>
        /// <returns></returns>
        public static List<byte[]> Message(long sensorID, long deviceID, string deviceName, Int32 queID, bool isNotification, bool led, bool buzzer, bool scroll, bool backlight, DateTime Time, string message)        
        {
            // Frames are returned in send order: header first, then the two name frames, then the
            // three message frames.
            List<byte[]> messageList = new List<byte[]>();

            // Header frame: application command, sensor ID, 0xC8, 4-byte device ID, queue ID, flag
            // byte, M/D/YY/H/M, packet count at 17, then 0xFF padding.
            byte[] headerMessage = new byte[22];
            headerMessage[0] = MSAPI.CMD_APPCMD_REQUEST;
            // Only the first four bytes of the sensor ID's BitConverter encoding are kept, which
            // are the low-order bytes on a little-endian machine.
            Array.Copy(BitConverter.GetBytes(sensorID), 0, headerMessage, 1, 4);
            headerMessage[5] = 0xC8; //Header
            // Convert.ToUInt32 throws OverflowException when deviceID is negative or above
            // uint.MaxValue. Convert.ToByte on the next line throws for a queue ID outside 0 to
            // 255.
            Array.Copy(BitConverter.GetBytes(Convert.ToUInt32(deviceID)), 0, headerMessage, 6, 4);
            headerMessage[10] = Convert.ToByte(queID); //RandID value
            // Byte 11 starts at zero and each option adds a distinct bit: notification 0x80,
            // backlight 0x08, LED 0x04, buzzer 0x02 and scroll 0x01, so all five together give
            // 0x8F.
            if (isNotification == true)
                headerMessage[11] += 128;

            if (backlight == true) //8
                headerMessage[11] += 0x08;
            if (led == true) //4
                headerMessage[11] += 0x04;
            if (buzzer == true) //2
                headerMessage[11] += 0x02;
            if (scroll == true) //1
                headerMessage[11]++;

            // The year byte is taken from the third and fourth characters of the year text, so the
            // year must be written with four digits; a shorter year throws
            // ArgumentOutOfRangeException.
            string strYear = Time.Year.ToString().Substring(2, 2);
            headerMessage[12] = Convert.ToByte(Time.Month);
            headerMessage[13] = Convert.ToByte(Time.Day);
            headerMessage[14] = Convert.ToByte(Convert.ToInt32(strYear));
            headerMessage[15] = Convert.ToByte(Time.Hour);
            headerMessage[16] = Convert.ToByte(Time.Minute);
            headerMessage[18] = 0xFF;
            headerMessage[19] = 0xFF;
            headerMessage[20] = 0xFF;
            headerMessage[21] = 0xFF;

            byte bTextPacketCount = 0;
            // The header is added before its count byte is known. The list holds this same array,
            // so writing byte 17 afterwards still reaches it.
            messageList.Add(headerMessage); //Count the header
            bTextPacketCount = CreateMsg(sensorID, queID, deviceName, messageList, bTextPacketCount, new int[]{ 201, 202 });
            bTextPacketCount = CreateMsg(sensorID, queID, message, messageList, bTextPacketCount, new int[] { 203, 204, 205 });
         
            // Each CreateMsg call adds one frame per command code, so the count is always 5 and
            // does not include the header.
            headerMessage[17] = bTextPacketCount;

            return messageList;
        }

        private static byte CreateMsg(long sensorID, int queID, string message, List<byte[]> messagelists, byte TextPacketCount, int[] commandList)
        {
            // commandList.Length sets how many lines are produced, and each command code labels
            // the frame for one line.
            string[] lines = FormateDisplay(message, commandList.Length);

            for (int i = 0; i < commandList.Length; i++)
            {
                byte[] textMessage = new byte[29];
                textMessage[0] = MSAPI.CMD_APPCMD_REQUEST;
                Array.Copy(BitConverter.GetBytes(sensorID), 0, textMessage, 1, 4);
                textMessage[5] = (byte)commandList[i];
                textMessage[6] = Convert.ToByte(queID);

                // This assumes one byte per character. Non-ASCII characters were already blanked
                // except 167 and 248, which Latin-1 keeps as those bytes.
                Array.Copy(Encoding.GetEncoding(28591).GetBytes(lines[i]), 0, textMessage, 7, lines[i].Length);

                // FormateDisplay returns lines of at most 21 characters, so the remainder is
                // always positive and every byte from the end of the text through index 28 is
                // filled with 162.
                int remainder = 22 - lines[i].Length;

                if (remainder > 0)
                {
                    for (int j = (lines[i].Length + 7); j < 29; j++)
                    {
                        //Invisable char
                        textMessage[j] = 162;
                    }
                }

                messagelists.Add(textMessage);
                // The running count is returned so that the second call continues from the first
                // call's total.
                TextPacketCount++;
            }
          
            return TextPacketCount;         
        }

        private static string[] FormateDisplay(string message, int maxLength)
        {
            // A null message throws NullReferenceException here. Line breaks become two spaces,
            // and the loop blanks any control characters that remain.
            string tmpMessage = message.Replace(Environment.NewLine, "  ");
            StringBuilder sb = new StringBuilder(tmpMessage);

            for (int i = 0; i < tmpMessage.Length; i++)
            {
                int c = (int)sb[i];

                // Each test uses the character's original code: below 32, above 122 except 167 and
                // 248, and 91 to 96 all become spaces, so digits, both letter cases and most
                // punctuation remain.
                if (c < 32)
                    sb[i] = ' ';

                if (c > 122 && c != 167 && c != 248)
                    sb[i] = ' ';

                if (c > 90 && c < 97)
                    sb[i] = ' ';
            }

            // A message shorter than ten characters gets a trailing NUL: nine characters become
            // ten, and the first line then gets another NUL, giving eleven.
            if (sb.ToString().Length < 10) sb.Append('\0');
            string newMessage = sb.ToString();

            // maxLength is the number of lines, two or three here. Each line holds up to 21
            // characters, so text beyond 42 or 63 characters is dropped.
            string[] lines = new string[maxLength];

            // A 50-character message split over three lines gives lines of 21, 21 and 8
            // characters, with a NUL appended to the last.
            if (newMessage.Length > 21)
            {
                lines[0] = newMessage.Substring(0, 21);
            }
            else
            {
                lines[0] = newMessage;

                if (lines[0].Length < 21)
                {
                    lines[0] = lines[0] + "\0"; //So last character does not get chomped
                }
            }

            // A line that receives no text is sent as a single NUL.
            if (newMessage.Length > 42)
            {
                lines[1] = newMessage.Substring(21, 21);
            }
            else
            {
                if (newMessage.Length > 21)
                {
                    lines[1] = newMessage.Substring(21, (newMessage.Length - 21));

                    if (lines[1].Length < 21)
                    {
                        lines[1] = lines[1] + "\0"; //So last character does not get chomped
                    }
                }
                else
                    lines[1] = "\0";
            }

            // The third line is built only when three lines are requested; with two, the array has
            // no third slot.
            if (maxLength > 2)
            {
                if (newMessage.Length > 63)
                {
                    lines[2] = newMessage.Substring(42, 21);
                }
                else
                {
                    if (newMessage.Length > 42)
                    {
                        lines[2] = newMessage.Substring(42, (newMessage.Length - 42));

                        if (lines[2].Length < 21)
                        {
                            lines[2] = lines[2] + "\0"; //So last character does not get chomped
                        }
                    }
                    else
                        lines[2] = "\0";
                }
            }

            return lines;        
        }
    }
}
