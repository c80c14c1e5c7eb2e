/*
 * Wraps one radio frame as a single byte array, either copied from received bytes or built from a
 * command-and-data block. The frame holds a start byte, a length byte, an options byte, a command
 * with its fields, and a trailing check byte computed with CRC8.AddStep2CRC. CommandIndex,
 * DataLength and the DM_ and GPS_ properties find each field by a fixed offset from the command
 * byte, and the Options byte decides where that command byte sits. TX_SHandler and RX_SHandler
 * turn a frame into a time-stamped text line, and RX_SHandler also raises the event that matches
 * the command inside a try block. APNID, MessageDate and ProtocolVersion are read while
 * RX_SHandler decodes, so any non-default values must be set before it is called.
 */
using System;
using System.Text;
using Belvador;
using System.Diagnostics.Eventing.Reader;


namespace Belvador 
{
    public class MSAPI
    {
        #region Constants

        /// <summary>
        /// Written into frame[0] by the building constructor and frameFormate, ahead of the length
        /// byte, the options and the command.
        /// </summary>
        public const byte START_FRAME_DELIMINATOR = 0xC5;

        // Options constants
        public const byte OPTIONS_NONE = 0x00;
        /// <summary>
        /// Option bits are tested with masks, so several can be set at once. With this bit set, the
        /// command byte moves from index 3 to index 10 and DataLength subtracts 10 instead of 2.
        /// Both builders throw rather than produce a frame with this bit.
        /// </summary>
        public const byte OPTIONS_ENCRYPTION = 0x01;
        public const byte OPTIONS_URGENT = 0x02;
        /// <summary>
        /// Reported by IsSensorWaiting; for a spurious message RX_SHandler shows it as Valid when
        /// set.
        /// </summary>
        public const byte OPTIONS_SENSORWAITING = 0x04;

        /// <summary>
        /// RX_SHandler checks the four power bits of a data message in the order Quiet, Low,
        /// Medium, High and names only the first one set; with none set it adds nothing.
        /// </summary>
        public const byte OPTIONS_QUIET_POWER = 0x10;
        public const byte OPTIONS_LOW_POWER = 0x20;
        public const byte OPTIONS_MED_POWER = 0x40;
        public const byte OPTIONS_FULL_POWER = 0x80;


        // Radio Commands
        public const byte CMD_FORM_NETWORK_REQUEST = 0x20;
        public const byte CMD_UPDATE_NETWORK_STATE = 0x21;
        public const byte CMD_REGISTER_SENSOR_REQUEST = 0x22;
        public const byte CMD_NETWORK_STATUS_MESSAGE = 0x23;
        public const byte CMD_MESSAGE_QUEUED_NOTIFY = 0x24;
        /// <summary>
        /// Its status byte at CommandIndex + 7 is decoded by RX_SHandler,
        /// isQueuedNotificationResponse and isUndelivered.
        /// </summary>
        public const byte CMD_SENSOR_STATUS_INTICATOR = 0x25;
        /// <summary>
        /// The request carries one index byte after the command; RX_SHandler decodes the response
        /// as that index followed by four 32-bit values.
        /// </summary>
        public const byte CMD_REGISTERED_SENSOR_REQUEST = 0x26;
        public const byte CMD_REGISTERED_SENSOR_RESPONSE = 0x27;


        public const byte CMD_READ_DATASECTOR_REQUEST = 0x70;
        public const byte CMD_READ_DATASECTOR_RESPONSE = 0x71;
        public const byte CMD_WRITE_DATASECTOR_REQUEST = 0x72;
        /// <summary>
        /// The _CONNECTABLE responses carry a 4-byte cable ID right after the device ID, which
        /// shifts the fields after it by four bytes in RX_SHandler. isAck2Command pairs each
        /// response with its request.
        /// </summary>
        public const byte CMD_READ_DATASECTOR_RESPONSE_CONNECTABLE = 0x83;
        public const byte CMD_WRITE_DATASECTOR_REQUEST_CONNECTABLE = 0x84;
        public const byte CMD_WRITE_DATASECTOR_RESPONSE = 0x73;
        public const byte CMD_WRITE_DATASECTOR_RESPONSE_CONNECTABLE = 0x85;

        public const byte CMD_APPCMD_REQUEST = 0x74;
        public const byte CMD_APPCMD_RESPONSE = 0x75;
        public const byte CMD_APPCMD_RESPONSE_CONNECTABLE = 0x87;

        /// <summary>
        /// Parent-link message: a child ID, a parent ID, then an optional payload that runs up to
        /// the check byte.
        /// </summary>
        public const byte CMD_PARENT_MSG = 0x52;
        public const byte CMD_SENSOR_STATUS_MSG = 0x53;

        public const byte CMD_SENSORFIRMWAREUPDATE_REQUEST = 0xD4;
        public const byte CMD_SENSORFIRMWAREUPDATE_RESPONSE = 0xD5;
        public const byte CMD_BOOTLOADER_REQUEST = 0xD6;
        public const byte CMD_BOOTLOADER_RESPONSE = 0xD7;
        /// <summary>
        /// In RX_SHandler's text its status byte at CommandIndex + 12 reads 0 as success, 1 as
        /// failure and 2 as a CRC error.
        /// </summary>
        public const byte CMD_BOOTLOADER_TRANSFERSTATUS = 0xDA;

        public const byte CMD_BSNFIRMWAREUPDATE_REQUEST = 0xF4;
        public const byte CMD_BSNFIRMWAREUPDATE_RESPONSE = 0xF5;

        /// <summary>
        /// There are three layouts of sensor data: plain, DL with a 32-bit time stamp, and ADL with
        /// a time stamp, a 32-bit credential and a single RSSI byte. The DM_ properties hold the
        /// offsets for each layout.
        /// </summary>
        public const byte CMD_DATA_MESSAGE = 0x55;
        public const byte CMD_DATA_MESSAGE_DL = 0x56;
        public const byte CMD_DATA_MESSAGE_ADL = 0x57;
        /// <summary>
        /// Its fields are read by the GPS_ properties and by GetGPSString.
        /// </summary>
        public const byte CMD_DATA_GATEWAY_GNSS = 0x58;

        // Spurious Message
        public const byte CMD_SPURIOUS_MESSAGE = 0x91;

        #endregion Constants

        /// <summary>
        /// The whole frame as raw bytes. Every property reads from or writes into this array at
        /// call time, so changes made to it show up in later reads, except for a DM_NodeDesc value
        /// that is already cached.
        /// </summary>
        public byte[] frame;


        /// <summary>
        /// Holds the UTC time at construction; DM_MessageDate returns it for plain data messages,
        /// which carry no time of their own.
        /// </summary>
        DateTime _MessageDate = DateTime.UtcNow;
        /// <summary>
        /// Copies a received frame into a new array, so later changes to the caller's array do not
        /// reach this object. The checks run after the copy because Length and Options read from
        /// frame. The array must hold Length + 3 bytes: delimiter, length byte, the bytes Length
        /// counts, and the check byte. Length must cover at least the options and command bytes, or
        /// 10 bytes when the encryption bit is set. Any failed check throws a plain Exception.
        /// </summary>
        public MSAPI(byte[] formatted_frame)
        {
            if (formatted_frame == null) throw new System.Exception();
            // Five bytes is the smallest frame: delimiter, length, options, command and check
            // byte.
            if (formatted_frame.Length < 5) throw new System.Exception();

            frame = new byte[formatted_frame.Length];
            Array.Copy(formatted_frame, frame, frame.Length);

            // Example: a 10-byte array with frame[1] = 7 passes, since 7 + 3 = 10; with frame[1] =
            // 8 it throws.
            if (frame.Length < Length + 3) throw new System.Exception();
            if (Length < ((Options & OPTIONS_ENCRYPTION) == OPTIONS_NONE ? 2 : 2 + 8)) throw new System.Exception();
        }

        /// <summary>
        /// Builds a new unencrypted frame around cmdNdata, whose first byte becomes the command.
        /// The frame is cmdNdata.Length + 4 bytes: delimiter, length, options, the given bytes and
        /// a check byte.
        /// </summary>
        public MSAPI(byte[] cmdNdata, byte options)
        {
            if (cmdNdata == null) throw new System.Exception();
            if (cmdNdata.Length < 1) throw new System.Exception();

            // Only the unencrypted layout is built; options with the encryption bit set throw.
            if ((options & OPTIONS_ENCRYPTION) == OPTIONS_NONE)
            {
                frame = new byte[cmdNdata.Length + 4];
                frame[0] = START_FRAME_DELIMINATOR;
                // Length counts the options byte plus cmdNdata. Convert.ToByte throws
                // OverflowException once that exceeds 255, so cmdNdata may hold at most 254 bytes.
                // Example: 6 bytes give Length 7 and a 10-byte frame.
                frame[1] = Convert.ToByte(cmdNdata.Length + 1);
                frame[2] = options;
                Array.Copy(cmdNdata, 0, frame, 3, cmdNdata.Length);
                // Length must be stored first, because FrameCRC uses it to find the last byte at
                // index Length + 2.
                FrameCRC = CalcFrameCRC();
            }
            else throw new System.Exception();
        }

        /// <summary>
        /// Static form of the building constructor that returns only the bytes. It uses the same
        /// layout and limits and computes the same check byte inline, so the two must be changed
        /// together.
        /// </summary>
        public static byte[] frameFormate(byte[] cmdNdata, byte options)
        {
            if (cmdNdata == null) throw new System.Exception();
            if (cmdNdata.Length < 1) throw new System.Exception();

            if ((options & OPTIONS_ENCRYPTION) == OPTIONS_NONE)
            {
                byte[] lFrame = new byte[cmdNdata.Length + 4];
                lFrame[0] = START_FRAME_DELIMINATOR;
                lFrame[1] = Convert.ToByte(cmdNdata.Length + 1);
                lFrame[2] = options;
                Array.Copy(cmdNdata, 0, lFrame, 3, cmdNdata.Length);
                byte crc = 0;
                // Covers indices 2 through Length + 1, which are the options, command and data
                // bytes. The delimiter, the length byte and the check byte itself are left out;
                // CalcFrameCRC walks the same range.
                for (int i = 2; i < lFrame[1] + 2; i++)
                {
                    crc = CRC8.AddStep2CRC(crc, lFrame[i]);
                }
                lFrame[lFrame.Length - 1] = crc;
                return lFrame;
            }
            else throw new System.Exception();
        }

        /// <summary>
        /// Defaults to the construction time in UTC; a caller can replace it with the real
        /// reception time before RX_SHandler reports a plain data message.
        /// </summary>
        public DateTime MessageDate
        {
            get
            {
                return _MessageDate;
            }
            set
            {
               _MessageDate = value;
            }
        }

        /// <summary>
        /// Starts at long.MinValue and is only set by callers. RX_SHandler passes it as the gateway
        /// ID of data events and as the device of GPS reports.
        /// </summary>
        long _APNID = long.MinValue;
        public long APNID
        {
            get
            {
                return _APNID;
            }
            set
            {
                _APNID = value;
            }
        }

        /// <summary>
        /// int.MinValue means unset, and the getter then falls back to GlobalAPN.ProtocolVersion on
        /// every read. A value stored here overrides that for this frame only. Below version 2,
        /// read-sector responses carry 32 data bytes; from version 2 on they carry 16.
        /// </summary>
        int _ProtocolVersion = int.MinValue;
        public int ProtocolVersion
        {
            get
            {
                if (_ProtocolVersion == int.MinValue)
                    return GlobalAPN.ProtocolVersion;
                else
                    return _ProtocolVersion;
            }
            set
            {
                _ProtocolVersion = value;
            }
        }

        /// <summary>
        /// Cache for DM_NodeDesc; ushort.MaxValue (65535) marks it as not yet read.
        /// </summary>
        int _DM_NodeDesc = ushort.MaxValue;

        /// <summary>
        /// The count of bytes from the options byte to the last data byte, stored at frame[1]. The
        /// setter changes only that byte; it neither resizes frame nor moves the check byte.
        /// </summary>
        public byte Length
        {
            get
            {
                return frame[1];
            }
            set
            {
                frame[1] = value;
            }
        }

        /// <summary>
        /// Bytes after the command byte: Length minus the options and command bytes (2), or minus
        /// 10 when the encryption bit is set. Example: an unencrypted frame with Length 7 gives 5.
        /// The parsing constructor keeps Length at or above the amount subtracted, so the cast does
        /// not wrap for frames it accepts.
        /// </summary>
        public byte DataLength
        {
            get
            {
                int iLength = Length;
                iLength -= (Options & OPTIONS_ENCRYPTION) == OPTIONS_NONE ? 2 : 2 + 8;

                return (byte)iLength;
            }
        }

        public byte Options
        {
            get
            {
                return frame[2];
            }
        }

        public bool IsSensorWaiting
        {
            get
            {
                return (Options & OPTIONS_SENSORWAITING) != 0;
            }
        }

        /// <summary>
        /// Index of the command byte: 3 (after delimiter, length and options) for plain frames, 10
        /// when the encryption bit is set. Every field offset in this class is relative to it.
        /// </summary>
        public int CommandIndex
        {
            get
            {
                return (Options & OPTIONS_ENCRYPTION) == OPTIONS_NONE ? 3 : 3 + 7;
            }
        }

        public byte Command
        {
            get
            {
                return frame[CommandIndex];
            }
        }
        
        /// <summary>
        /// The check byte sits right after the bytes Length counts, at index Length + 2; for a
        /// 10-byte frame with Length 7 that is index 9.
        /// </summary>
        public byte FrameCRC
        {
            get
            {
                return frame[Length + 2];
            }
            set
            {
                frame[Length + 2] = value;
            }
        }

        /// <summary>
        /// Recomputes the check byte from the current contents, starting from 0 and feeding each
        /// byte through CRC8.AddStep2CRC. Comparing the result with FrameCRC tells whether the
        /// bytes still match their stored check.
        /// </summary>
        public byte CalcFrameCRC()
        {
            byte crc = 0;
            for (int i = 2; i < frame[1] + 2; i++)
                crc = CRC8.AddStep2CRC(crc, frame[i]);

            return crc;
        }

        /// <summary>
        /// True for six network-level commands; ExtractCMDAddress returns 0 for these instead of
        /// reading the bytes after the command.
        /// </summary>
        public bool isAPNCommand()
        {
            switch (Command)
            {
                case CMD_UPDATE_NETWORK_STATE:
                    return true;
                case CMD_NETWORK_STATUS_MESSAGE:
                    return true;
                case CMD_FORM_NETWORK_REQUEST:
                    return true;
                case CMD_REGISTER_SENSOR_REQUEST:
                    return true;
                case CMD_MESSAGE_QUEUED_NOTIFY:
                    return true;
                case CMD_REGISTERED_SENSOR_REQUEST:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Called on a response to test whether it answers the request cmdmsg. Read responses match
        /// only a plain read request, write responses match either kind of write request, and
        /// application responses match only a plain application request. The device address is not
        /// compared here.
        /// </summary>
        public bool isAck2Command(MSAPI cmdmsg)
        {
            switch (Command)
            {
                case CMD_READ_DATASECTOR_RESPONSE:
                case CMD_READ_DATASECTOR_RESPONSE_CONNECTABLE:
                if (cmdmsg.Command == CMD_READ_DATASECTOR_REQUEST)
                        return true;
                    else
                        return false;
                case CMD_WRITE_DATASECTOR_RESPONSE:
                case CMD_WRITE_DATASECTOR_RESPONSE_CONNECTABLE:
                    if (cmdmsg.Command == CMD_WRITE_DATASECTOR_REQUEST || cmdmsg.Command == CMD_WRITE_DATASECTOR_REQUEST_CONNECTABLE)
                        return true;
                    else
                        return false;
                case CMD_APPCMD_RESPONSE:
                case CMD_APPCMD_RESPONSE_CONNECTABLE:
                    if (cmdmsg.Command == CMD_APPCMD_REQUEST)
                        return true;
                    else
                        return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// True for a status indication whose status byte at CommandIndex + 7 is 2, which
        /// RX_SHandler shows as a handled queued message notification.
        /// </summary>
        public bool isQueuedNotificationResponse()
        {
            if ((Command == CMD_SENSOR_STATUS_INTICATOR) && (frame[CommandIndex + 7] == 0x02)) return true;
            return false;
        }

        /// <summary>
        /// The same test for status 4, which RX_SHandler shows as message not delivered.
        /// </summary>
        public bool isUndelivered()
        {
            if ((Command == CMD_SENSOR_STATUS_INTICATOR) && (frame[CommandIndex + 7] == 0x04)) return true;
            return false;
        }

        /// <summary>
        /// Reads the four bytes after the command as an unsigned 32-bit value in the machine's byte
        /// order, as BitConverter does, which is little-endian on common platforms.
        /// </summary>
        public UInt32 ExtractCMDAddress()
        {
            if (isAPNCommand()) return 0;
            return BitConverter.ToUInt32(frame, CommandIndex + 1);
        }

        /// <summary>
        /// Uses local time, although MessageDate defaults to UTC. The prefix is month/day/year and
        /// hours:minutes:seconds.milliseconds, followed by a colon and then TX or RX.
        /// </summary>
        string StartNaming(bool isTX)
        {
            string s = System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss.fff: ");
            if (isTX)
                s += "TX: ";
            else
                s += "RX: ";

            return s;
        }

        /// <summary>
        /// Maps the mode byte values 0, 1 and 2 to quoted names; any other value gives the quoted
        /// unknown-state text, so the result is never empty.
        /// </summary>
        public string NetworkStateDecode(Int32 State)
        {
            string msg = string.Empty;
            if (State == 0x00)
                msg += "\"RESET/IDLE\"";
            else if (State == 0x01)
                msg += "\"ACTIVE/RESUME\"";
            else if (State == 0x02)
                msg += "\"FACTORY/FULLFILLMENT\"";
            else
                msg += "\"!!!UNKNOWN STATE!!!\"";

            return msg;
        }

        /// <summary>
        /// Prints the bytes from idx up to but not including end, each as two upper-case hex digits
        /// and a trailing space, after a single 0x prefix. Example: bytes 0x0A and 0xFF give "0x0A
        /// FF ", and an empty range gives "0x".
        /// </summary>
        public string HexPrint(int idx, int end)
        {
            string s = "0x";
            while (idx < end)
            {
                // Dividing by 16 and taking the remainder yield the high and low nibbles, so
                // values below 16 keep a leading zero.
                s += (frame[idx] / 16).ToString("X1") + (frame[idx] % 16).ToString("X1") + " ";
                idx++;
            }
            return s;
        }


        /// <summary>
        /// Describes an outgoing frame as text. Commands without a case here, including every
        /// response, return an empty string instead of the bare prefix.
        /// </summary>
        public string TX_SHandler()
        {
            string s = StartNaming(true);

            switch (Command)
            {
                case CMD_UPDATE_NETWORK_STATE:
                    s += "Set Network State to " + NetworkStateDecode(frame[CommandIndex + 1]);
                    break;

                case CMD_FORM_NETWORK_REQUEST:
                    // A 32-bit channel mask sits at CommandIndex + 1 and the requested network ID
                    // at + 5, where 0 is shown as Random.
                    s += "Form Network Request: ChanMask: 0x" + BitConverter.ToUInt32(frame, CommandIndex + 1).ToString("X8");
                    s += " Requested Network ID: ";
                    if (frame[CommandIndex + 5] == 0x00)
                        s += "Random";
                    else
                        s += frame[CommandIndex + 5];
                    
                    break;

                case CMD_REGISTER_SENSOR_REQUEST:
                    s += "Add Device to Network: " + (BitConverter.ToUInt32(frame, CommandIndex + 1)).ToString();
                    break;

                case CMD_MESSAGE_QUEUED_NOTIFY:
                    // The flag byte at + 5: 1 means a message is waiting for the device whose
                    // address comes before it, and any other value is shown as no message waiting.
                    if(frame[CommandIndex + 5] == 0x01)
                        s += "Sending Waiting Message for "+ (BitConverter.ToUInt32(frame, CommandIndex + 1)).ToString();
                    else
                        s += "Sending No Waiting Message for " + (BitConverter.ToUInt32(frame, CommandIndex + 1)).ToString();
                    break;

                case CMD_REGISTERED_SENSOR_REQUEST:
                    s += "Sending RSL Request to Index "+ (frame[CommandIndex + 1]).ToString();
                    break;

                case CMD_READ_DATASECTOR_REQUEST:
                    s += "Request Read (Device: " + (BitConverter.ToUInt32(frame, CommandIndex + 1)).ToString();
                    s += " Sector: " + frame[CommandIndex + 5].ToString() + ")";
                    break;

                case CMD_WRITE_DATASECTOR_REQUEST:
                    s += "Request Write (Device: " + (BitConverter.ToUInt32(frame, CommandIndex + 1)).ToString();
                    s += " Sector: " + frame[CommandIndex + 5].ToString() + ")";
                    break;

                // The device (4 bytes) and type (1 byte) take 5 of the DataLength bytes, so
                // DataLength - 5 payload bytes follow from CommandIndex + 6. Example: DataLength 8
                // prints 3 bytes, at + 6 through + 8.
                case CMD_APPCMD_REQUEST:
                    s += "Application Command Request (Device: " + (BitConverter.ToUInt32(frame, CommandIndex + 1)).ToString();
                    s += " Type: " + frame[CommandIndex + 5].ToString() + ")";
                    if (DataLength > 5)
                        s += " Data: " + HexPrint(CommandIndex + 6, CommandIndex + 6 + (DataLength - 5));
                    break;

                // Same layout as the gateway request below: device at + 1, firmware ID at + 5 and
                // size at + 9 (32 bits each), then a flag byte at + 13.
                case CMD_SENSORFIRMWAREUPDATE_REQUEST:
                    s += "Sensor Firmware upgrage Command Request (Device: " + (BitConverter.ToUInt32(frame, CommandIndex + 1)).ToString();
                    s += " FirmwareID: " + (BitConverter.ToUInt32(frame, CommandIndex + 5)).ToString();
                    s += " FirmwareSize: " + (BitConverter.ToUInt32(frame, CommandIndex + 9)).ToString();
                    s += " Flag: " + frame[CommandIndex + 13].ToString() + ")";
                    break;
                
                case CMD_BSNFIRMWAREUPDATE_REQUEST:
                    s += "Gateway BSN Firmware upgrage Command Request (Device: " + (BitConverter.ToUInt32(frame, CommandIndex + 1)).ToString();
                    s += " FirmwareID: " + (BitConverter.ToUInt32(frame, CommandIndex + 5)).ToString();
                    s += " FirmwareSize: " + (BitConverter.ToUInt32(frame, CommandIndex + 9)).ToString();
                    s += " Flag: " + frame[CommandIndex + 13].ToString() + ")";
                    break;

                // Device at + 1, a command byte at + 5 and a 16-bit sector at + 6.
                case CMD_BOOTLOADER_REQUEST:
                    s += "Bootloader Command Request (Device: " + (BitConverter.ToUInt32(frame, CommandIndex + 1)).ToString();
                    s += " Command: " + frame[CommandIndex + 5].ToString();
                    s += " Sector: " + (BitConverter.ToUInt16(frame, CommandIndex + 6)).ToString() + ")";
                    break;

                default:
                    s = string.Empty;
                    break;
            }
            return s;
        }

        /// <summary>
        /// Describes an incoming frame and raises the event that matches its command, so each call
        /// fires that event again. Each event call sits in a try block. Exceptions from a
        /// subscriber, or from reading the fields passed as arguments, are added to the text and
        /// handed to RendaDex.WriteExceptionToLog instead of being thrown. Commands without a case
        /// return an empty string and raise nothing.
        /// </summary>
        public string RX_SHandler()
        {
            string s = StartNaming(false);

            switch (Command)
            {
                case CMD_NETWORK_STATUS_MESSAGE:
                    // The low nibble of the status byte at + 10 picks the branch; the high nibble
                    // is ignored here but is passed on in the event.
                    if ((frame[CommandIndex + 10] & 0x0F) == 0x01)
                    {
                        // This assignment drops the time-stamp prefix, and only NoNetworkFound
                        // fires; NetworkStatus is not raised for this status.
                        s = "Network Status: No network found, forming new network";
                        OnNoNetworkFound();
                    }
                    else
                    {
                        s += "Network Status: ";
                        if ((frame[CommandIndex + 10] & 0x0F) == 0x00)
                        {
                            // Status 0 layout after the command: gateway ID (4 bytes), device
                            // count (2), then channel, network ID and mode (1 byte each).
                            s += "APN: " + BitConverter.ToUInt32(frame, CommandIndex + 1);
                            s += ", NetCNT: " + BitConverter.ToUInt16(frame, CommandIndex + 5);
                            s += ", Channel: " + frame[CommandIndex + 7].ToString();
                            s += ", NetID: " + frame[CommandIndex + 8].ToString();
                            s += ", MODE: " + NetworkStateDecode(frame[CommandIndex + 9]);
                        }
                        else
                        {
                            s += "ERROR [" + (frame[(CommandIndex + 10)] & 0x0F) + "]";
                        }
                        try
                        {
                            // Raised for status 0 and for error statuses alike, with the raw
                            // status byte high nibble included, so subscribers must check the
                            // status argument.
                            OnNetworkStatus(Convert.ToInt64(BitConverter.ToUInt32(frame, CommandIndex + 1)), Convert.ToInt32(BitConverter.ToUInt16(frame, CommandIndex + 5)), Convert.ToInt32(frame[CommandIndex + 7]), Convert.ToInt32(frame[CommandIndex + 8]), Convert.ToInt32(frame[CommandIndex + 9]), Convert.ToInt32(frame[CommandIndex + 10]));
                        }
                        catch (Exception ex)
                        {
                            s += string.Format("\r\nError Reporting Network Status - SID:{0} Status:{1}",BitConverter.ToUInt32(frame, CommandIndex + 1).ToString(), frame[CommandIndex + 10].ToString());
                            RendaDex.WriteExceptionToLog(this, ex);
                        }
                    }
                    break;

                case CMD_SENSOR_STATUS_INTICATOR:
                    {
                    s += "Status Indication: ";
                    // Device at + 1, a 16-bit value at + 5 passed as sensorType, and the status
                    // byte at + 7. Status values above 4 add no text but still reach the event.
                    s += "Device: " + BitConverter.ToUInt32(frame, CommandIndex + 1).ToString();
                    if (frame[CommandIndex + 7] == 0)
                        s += " has joined network";
                    else if (frame[CommandIndex + 7] == 1)
                        s += " has failed to join network";
                    else if (frame[CommandIndex + 7] == 2)
                        s += " has handled queued message notification";
                    else if (frame[CommandIndex + 7] == 3)
                        s += " address not found in network";
                    else if(frame[CommandIndex + 7] == 4)
                        s += " message not delivered";

                    Int64 cableID = -1;
                    int majorRev = 0;
                    int minorRev = 0;
                    // The cable fields are read only when the whole frame is longer than 13 bytes:
                    // a 4-byte cable ID at + 8, then the major and minor revision bytes. Otherwise
                    // the event gets cable ID -1 and revisions 0 and 0.
                    if (frame.Length > 13)
                    {
                        cableID = BitConverter.ToUInt32(frame, CommandIndex + 8);
                        majorRev = frame[CommandIndex + 12];
                        minorRev = frame[CommandIndex + 13];

                        s += " Attached Cable: " + cableID.ToString();
                        s += " Version: " + majorRev.ToString() + "." + minorRev.ToString();
                    }


                    try
                    {
                        OnSensorStatus(Convert.ToInt64(BitConverter.ToUInt32(frame, CommandIndex + 1)), BitConverter.ToUInt16(frame, CommandIndex + 5), Convert.ToInt32(frame[CommandIndex + 7]), cableID, majorRev, minorRev);
                    }
                    catch (Exception ex)
                    {
                        s += string.Format("\r\nError Reporting Sensor Status - SID:{0} Status:{1}", BitConverter.ToUInt32(frame, CommandIndex + 1).ToString(), frame[CommandIndex + 7].ToString());
                        RendaDex.WriteExceptionToLog(this, ex);
                    }

                    }
                    break;

                case CMD_REGISTERED_SENSOR_RESPONSE:
                    // Echoes the requested index at + 1, then four 32-bit entries at + 2, + 6, +
                    // 10 and + 14. Each entry is followed by a comma, the last one included.
                    s += "RSL Response Index["+ frame[CommandIndex + 1].ToString()+"]: ";
                    s += BitConverter.ToUInt32(frame, CommandIndex + 2).ToString() + ", ";
                    s += BitConverter.ToUInt32(frame, CommandIndex + 6).ToString() + ", ";
                    s += BitConverter.ToUInt32(frame, CommandIndex + 10).ToString() + ", ";
                    s += BitConverter.ToUInt32(frame, CommandIndex + 14).ToString() + ", ";
                    break;

                case CMD_READ_DATASECTOR_RESPONSE:
                case CMD_READ_DATASECTOR_RESPONSE_CONNECTABLE:
                    {
                        Int64 lsensorID = Convert.ToInt64(BitConverter.ToUInt32(frame, CommandIndex + 1));
                        Int64? cableID = null;
                        Int32 cableIDLen = 0;
                        // The connectable response inserts a cable ID at + 5, so cableIDLen shifts
                        // sector, status and data by four bytes. Example with CommandIndex 3: in
                        // the plain response the sector is at 8, the status at 9 and the data
                        // starts at 10. In the connectable response the cable ID is at 8 to 11,
                        // the sector at 12, the status at 13 and the data starts at 14.
                        if (Command == CMD_READ_DATASECTOR_RESPONSE_CONNECTABLE)
                        {
                            cableIDLen = 4;
                            cableID = Convert.ToInt64(BitConverter.ToUInt32(frame, CommandIndex + 5));
                        }
                        // In the frame the sector comes before the status, although the status is
                        // read first here.
                        Int32 lstatus = frame[CommandIndex + 6 + cableIDLen];
                        Int32 lsectorRead = frame[CommandIndex + 5 + cableIDLen];
                        int index = CommandIndex + 7 + cableIDLen;
                        s += "Read: Device: " + lsensorID.ToString();
                        s += ", Sector: " + lsectorRead.ToString();
                        s += ", Status: ";
                        if (lstatus != 0x00)
                            s += "Failed!";
                        else
                        {
                            // Sector size depends on ProtocolVersion: 32 bytes below version 2, 16
                            // from version 2 on. Sectors 0 to 3 are shown as ASCII text and all
                            // others as hex.
                            if (ProtocolVersion < 2)
                            {
                                s += "Success, Data: ";
                                if (lsectorRead == 0 || lsectorRead == 1 || lsectorRead == 2 || lsectorRead == 3)
                                    s += System.Text.Encoding.ASCII.GetString(frame, index, 32);
                                else
                                    s += HexPrint(index, index + 32);

                                // Sector 10 under the older protocol, or sector 20 under the newer
                                // one, writes data bytes 4 to 7 into GlobalAPN.CID. This happens
                                // on every decode and outside the event's try block.
                                if (lsectorRead == 10) GlobalAPN.CID = BitConverter.ToUInt32(frame, index + 4);
                            }
                            else
                            {
                                s += "Success, Data: ";
                                if (lsectorRead == 0 || lsectorRead == 1 || lsectorRead == 2 || lsectorRead == 3)
                                    s += System.Text.Encoding.ASCII.GetString(frame, index, 16);
                                else
                                    s += HexPrint(index, index + 16);

                                if (lsectorRead == 20) GlobalAPN.CID = BitConverter.ToUInt32(frame, index + 4);
                            }
                        }

                        try
                        {
                            // ReadDataAck fires only on status 0. It receives a fresh copy of the
                            // sector bytes and the cable ID, which stays null for the plain
                            // response.
                            if (lstatus == 0x00)
                            {
                                byte[] lsectorData = null;
                                if (ProtocolVersion < 2)
                                {
                                    lsectorData = new byte[32];
                                    System.Array.Copy(frame, index, lsectorData, 0, 32);
                                }
                                else
                                {
                                    lsectorData = new byte[16];
                                    System.Array.Copy(frame, index, lsectorData, 0, 16);
                                }

                                OnReadDataAck(lsensorID, lsectorRead, lsectorData, cableID);
                            }
                        }
                        catch (Exception ex)
                        {
                            s += string.Format("\r\nError Reporting Sector Read - SID:{0} Sector:{1}", lsensorID, lsectorRead.ToString());
                            RendaDex.WriteExceptionToLog(this, ex);
                        }
                    }
                    break;

                case CMD_WRITE_DATASECTOR_RESPONSE:
                case CMD_WRITE_DATASECTOR_RESPONSE_CONNECTABLE:
                    {
                        UInt32 ldeviceID = BitConverter.ToUInt32(frame, CommandIndex + 1);
                        int sectorWr = frame[CommandIndex + 5];
                        int istatus = frame[CommandIndex + 6];

                        // In the connectable write response the four cable-ID bytes at + 5 push
                        // the sector to + 9 and the status to + 10. The cable ID itself is not
                        // passed on.
                        if (Command == CMD_WRITE_DATASECTOR_RESPONSE_CONNECTABLE)
                        {
                            sectorWr = frame[CommandIndex + 9];
                            istatus = frame[CommandIndex + 10];
                        }

                        s += "Write: Device: " + ldeviceID.ToString();
                        s += " Sector: " + sectorWr.ToString();
                        if (istatus == 0)
                            s += " Status: Success";
                        else
                            s += " Status: Failed (" + istatus.ToString() + ")";

                        try
                        {
                            // WriteDataAck fires only for a successful write; a failure appears
                            // only in the text.
                            if (istatus == 0)
                            {
                                OnWriteDataAck(ldeviceID, sectorWr);
                            }
                        }
                        catch (Exception ex)
                        {
                            s += string.Format("\r\nError Reporting Sector Written - SID:{0} Sector:{1}", BitConverter.ToUInt32(frame, CommandIndex + 1).ToString(), sectorWr.ToString());
                            RendaDex.WriteExceptionToLog(this, ex);
                        }
                    }

                    break;

                case CMD_APPCMD_RESPONSE:
                case CMD_APPCMD_RESPONSE_CONNECTABLE:
                    {
                        UInt32 lsensorID = BitConverter.ToUInt32(frame, CommandIndex + 1);
                        Int64? cableID = null;
                        int cableIDLen = 0;
                        // Same four-byte cable shift as the read response: the command is at + 5,
                        // the status at + 6 and the extra data starts at + 7, each plus
                        // cableIDLen.
                        if (Command == CMD_APPCMD_RESPONSE_CONNECTABLE)
                        {
                            cableIDLen = 4;
                            cableID = Convert.ToInt64(BitConverter.ToUInt32(frame, CommandIndex + 5));
                        }

                        s += "AppCommand: Device: " + lsensorID.ToString();
                        s += " Command: " + frame[CommandIndex + 5 + cableIDLen].ToString();
                        if (frame[CommandIndex + 6 + cableIDLen] == 0)
                            s += " Status: Success ";
                        else
                            s += " Status: Failed (" + frame[CommandIndex + 6 + cableIDLen].ToString() + ") ";


                        // The extra data is whatever DataLength leaves after the device ID, the
                        // optional cable ID, the command and the status. Example: a connectable
                        // response with DataLength 13 has 13 - 10 = 3 extra bytes. When DataLength
                        // equals 6 + cableIDLen, the array is empty but is still passed.
                        if (DataLength > (6 + cableIDLen))
                            s += "Data: " + HexPrint(CommandIndex + 7 + cableIDLen, CommandIndex + 7 + cableIDLen + (DataLength - (6 + cableIDLen)));

                        byte[] extraData = new byte[DataLength - (6 + cableIDLen)];
                        Array.Copy(frame, CommandIndex + 7 + cableIDLen, extraData, 0, extraData.Length);


                        try
                        {
                            // ACTLAck fires whether or not the command succeeded; success means
                            // the status byte is 0.
                            OnACTLAck(lsensorID, frame[CommandIndex + 5 + cableIDLen], frame[CommandIndex + 6 + cableIDLen] == 0, cableID, extraData);
                        }
                        catch (Exception ex)
                        {
                            s += string.Format("\r\nError Reporting Action/Control Command - SID:{0}", BitConverter.ToUInt32(frame, CommandIndex + 1).ToString());
                            RendaDex.WriteExceptionToLog(this, ex);
                        }
                    }

                    break;

                case CMD_SENSORFIRMWAREUPDATE_RESPONSE:
                    // Device at + 1, firmware ID at + 5 and a 16-bit length at + 9; the gateway
                    // response below uses the same layout.
                    s += "sensor firmware update command: Device: " + (BitConverter.ToUInt32(frame, CommandIndex + 1)).ToString();
                    s += " FirmwareID: " + (BitConverter.ToUInt32(frame, CommandIndex + 5)).ToString();
                    s += " FW-LEN: " + (BitConverter.ToUInt16(frame, CommandIndex + 9)).ToString();

                    try
                    {
                        OnSensorFirmwareUpdateAck(BitConverter.ToUInt32(frame, CommandIndex + 1), BitConverter.ToUInt32(frame, CommandIndex + 5), BitConverter.ToUInt16(frame, CommandIndex + 9));
                    }
                    catch (Exception ex)
                    {
                        s += string.Format("\r\nError Reporting sensor firmware update Command - SID:{0}", BitConverter.ToUInt32(frame, CommandIndex + 1).ToString());
                        RendaDex.WriteExceptionToLog(this, ex);
                    }
                    break;
                case CMD_BSNFIRMWAREUPDATE_RESPONSE:
                    s += "gateway BSN Firmware update command: Device: " + (BitConverter.ToUInt32(frame, CommandIndex + 1)).ToString();
                    s += " FirmwareID: " + (BitConverter.ToUInt32(frame, CommandIndex + 5)).ToString();
                    s += " FW-LEN: " + (BitConverter.ToUInt16(frame, CommandIndex + 9)).ToString();

                    try
                    {
                        OnBSNFirmwareUpdatedAck(BitConverter.ToUInt32(frame, CommandIndex + 1), BitConverter.ToUInt32(frame, CommandIndex + 5), BitConverter.ToUInt16(frame, CommandIndex + 9));
                    }
                    catch (Exception ex)
                    {
                        s += string.Format("\r\nError Reporting BSN firmware update Command - GID:{0}", BitConverter.ToUInt32(frame, CommandIndex + 1).ToString());
                        RendaDex.WriteExceptionToLog(this, ex);
                    }
                    break;

                case CMD_BOOTLOADER_RESPONSE:
                    // Device at + 1, command at + 5, 16-bit sector at + 6 and status at + 8.
                    // BLoaderAck fires whatever the status.
                    s += "BLCommand: Device: " + (BitConverter.ToUInt32(frame, CommandIndex + 1)).ToString();
                    s += " Command: " + frame[CommandIndex + 5].ToString();
                    s += " Sector: " + (BitConverter.ToUInt16(frame, CommandIndex + 6)).ToString();
                    if (frame[CommandIndex + 8] == 0)
                        s += " Status: Success ";
                    else
                        s += " Status: Failed (" + frame[CommandIndex + 8].ToString() + ") ";


                    try
                    {
                        OnBootloaderAck(System.Convert.ToInt64(BitConverter.ToUInt32(frame, CommandIndex + 1)), frame[CommandIndex + 5], BitConverter.ToUInt16(frame, CommandIndex + 6), frame[CommandIndex + 8]);
                    }
                    catch (Exception ex)
                    {
                        s += string.Format("\r\nError Reporting Bootloader Command - SID:{0}", BitConverter.ToUInt32(frame, CommandIndex + 1).ToString());
                        RendaDex.WriteExceptionToLog(this, ex);
                    }
                    break;

                case CMD_BOOTLOADER_TRANSFERSTATUS:
                    s += "sensor firmware transfer status : Device: " + (BitConverter.ToUInt32(frame, CommandIndex + 1)).ToString();
                    
                    // The status byte at + 12 goes to fwTransferStatus unchanged, including values
                    // the text shows as Unknown.
                    switch(frame[CommandIndex + 12])
                    {
                        case 0:
                            s += " Status: Transfer Success";
                            break;
                        case 1:
                            s += " Status: Transfer Failed";
                            break;
                        case 2:
                            s += " Status: CRC Error";
                            break;
                        default:
                            s += " Status: Unknown";
                            break;
                    }

                    try
                    {
                        OnSensorFirmwareTransferStatus(BitConverter.ToUInt32(frame, CommandIndex + 1), frame[CommandIndex + 12]);
                    }
                    catch (Exception ex)
                    {
                        s += string.Format("\r\nError Reporting sensor firmware transfer status - SID:{0}", BitConverter.ToUInt32(frame, CommandIndex + 1).ToString());
                        RendaDex.WriteExceptionToLog(this, ex);
                    }
                    break;

                case CMD_PARENT_MSG:
                    // Child ID at + 1 and parent ID at + 5; any bytes between the parent ID and
                    // the check byte form the payload.
                    s += "Parent-Link: " + BitConverter.ToUInt32(frame, CommandIndex + 1).ToString() + " --> " + BitConverter.ToUInt32(frame, CommandIndex + 5).ToString();
                    try
                    {
                        byte[] payload = null;
                        // In an unencrypted frame the fixed part is 12 bytes plus the check byte,
                        // hence frame.Length - 13. Example: a 20-byte frame gives a 7-byte payload
                        // from index 12 to 18, with the check byte at 19. A 13-byte frame passes a
                        // null payload.
                        if (frame.Length > 13)
                        {
                            payload = new byte[frame.Length - 13];
                            Array.Copy(frame, CommandIndex + 9, payload, 0, payload.Length);
                        }
                        OnParentMsg(Convert.ToInt64(BitConverter.ToUInt32(frame, CommandIndex + 1)), Convert.ToInt64(BitConverter.ToUInt32(frame, CommandIndex + 5)), payload);
                    }
                    catch (Exception ex)
                    {
                        s += string.Format("\r\nError Reporting Parent Message - SID:{0} PID:{1}",BitConverter.ToUInt32(frame, CommandIndex + 1).ToString(), BitConverter.ToUInt32(frame, CommandIndex + 5).ToString());
                        RendaDex.WriteExceptionToLog(this, ex);
                    }
                    break;

                case CMD_SENSOR_STATUS_MSG:
                    s += "sensor status : Device: " + (BitConverter.ToUInt32(frame, CommandIndex + 1)).ToString();
                    // The reset status sits at + 22. The value 0x0F raises fwTransferStatus with
                    // status 0, the same as a successful transfer status message. Other values
                    // only add their hex code to the text.
                    switch(frame[CommandIndex + 22])
                    {
                        case 0x0F:// 0x0F : complete firmware transfer success
                            s += " ResetStatus: Firmware Transfer Success";
                            try
                            {
                                OnSensorFirmwareTransferStatus(BitConverter.ToUInt32(frame, CommandIndex + 1), 0);
                            }
                            catch (Exception ex)
                            {
                                s += string.Format("\r\nError Reporting sensor reset status - SID:{0}", BitConverter.ToUInt32(frame, CommandIndex + 1).ToString());
                                RendaDex.WriteExceptionToLog(this, ex);
                            }
                            break;
                        default:
                            s += " ResetStatus: "+ frame[CommandIndex + 22].ToString("X2");
                            break;
                    }
                    
                    break;

                case CMD_DATA_MESSAGE:
                case CMD_DATA_MESSAGE_DL:
                case CMD_DATA_MESSAGE_ADL:
                    // GetMessageString runs outside the try block, so a field it cannot read
                    // throws from here; the DM_ arguments below are evaluated inside the block.
                    s = GetMessageString(s);

                    if((Options & OPTIONS_QUIET_POWER) != 0)
                        s += " Quiet";
                    else if ((Options & OPTIONS_LOW_POWER) != 0)
                        s += " Low";
                    else if ((Options & OPTIONS_MED_POWER) != 0)
                        s += " Medium";
                    else if ((Options & OPTIONS_FULL_POWER) != 0)
                        s += " High";

                    try
                    {
                        // The inbound and outbound RSSI values go to the signalStrength and
                        // linkQuality parameters in that order, and APNID serves as the gateway
                        // ID.
                        OnProcessData(DM_SensorID, DM_Voltage, DM_RssiInbound, DM_RssiOutbound, DM_State, this.APNID, this.DM_RawData, this.DM_MessageDate, this.DM_AuthCred, this.DM_AuthMsg);
                    }
                    catch (Exception ex)
                    {
                        s += string.Format("\r\nError Reporting Sensor Data - SID:{0}", DM_SensorID);
                        RendaDex.WriteExceptionToLog(this, ex);
                    }
                    break;

                case CMD_DATA_GATEWAY_GNSS:
                    // The device shown and passed on is APNID, not a value read from the frame.
                    s = GetGPSString(s);

                    try
                    {
                        OnProcessGPSData(this.APNID, this.GPS_State, this.GPS_RawData, this.GPS_MessageDate);
                    }
                    catch (Exception ex)
                    {
                        s += string.Format("\r\nError Reporting GPS Data - APNID:{0}", this.APNID);
                        RendaDex.WriteExceptionToLog(this, ex);
                    }

                    break;

                case CMD_SPURIOUS_MESSAGE:
                    // The sensor-waiting option bit is shown here as a validity flag.
                    s += "Spurious Message Detected!: " + (IsSensorWaiting ? "Valid" : "InValid");
                    break;
                default:
                    s = string.Empty;
                    break;
            }
            return s;
        }

        /// <summary>
        /// Reads the device ID from the four bytes after the command for the three data message
        /// commands and the GNSS command; all other commands give 0.
        /// </summary>
        public Int64 DM_SensorID
        {
            get
            {
                if (!(Command != CMD_DATA_MESSAGE && Command != CMD_DATA_MESSAGE_DL && Command != CMD_DATA_MESSAGE_ADL) || (Command == CMD_DATA_GATEWAY_GNSS))
                    return BitConverter.ToUInt32(frame, CommandIndex + 1);
                else
                    return 0;
            }
        }

        /// <summary>
        /// The received signal byte sits at + 5, + 9 or + 13 depending on the data layout. Bytes
        /// above 128 become negative by subtracting 256, so 0xC4 (196) becomes -60. The value 128
        /// is kept as is, and GetMessageString treats it as having no inbound reading.
        /// </summary>
        public Int32 DM_RssiInbound
        {
            get
            {
                Int32 lrssiIn = 0;
                if (Command == CMD_DATA_MESSAGE)
                    lrssiIn = Convert.ToInt32(frame[CommandIndex + 5]);
                else if (Command == CMD_DATA_MESSAGE_DL)
                    lrssiIn = Convert.ToInt32(frame[CommandIndex + 9]);
                else if (Command == CMD_DATA_MESSAGE_ADL)
                    lrssiIn = Convert.ToInt32(frame[CommandIndex + 13]);

                if (lrssiIn > 128)
                    lrssiIn -= 256;

                return lrssiIn;
            }
        }

        /// <summary>
        /// Same conversion for the outbound byte at + 6 or + 10. The ADL layout has a single RSSI
        /// byte, so both properties report that byte.
        /// </summary>
        public Int32 DM_RssiOutbound
        {
            get
            {
                Int32 lrssiOut = 0;
                if (Command == CMD_DATA_MESSAGE)
                    lrssiOut = Convert.ToInt32(frame[CommandIndex + 6]);
                else if (Command == CMD_DATA_MESSAGE_DL)
                    lrssiOut = Convert.ToInt32(frame[CommandIndex + 10]);
                else if (Command == CMD_DATA_MESSAGE_ADL)
                    lrssiOut = DM_RssiInbound; // ADL only has 1 byte for RSSI . Going to set from inbound. 

                if (lrssiOut > 128)
                    lrssiOut -= 256;

                return lrssiOut;
            }
        }

        /// <summary>
        /// The voltage byte sits at + 7, + 11 or + 14 and is scaled as (raw + 150) / 100 volts.
        /// Example: 150 gives 3.0 V and 1 gives 1.51 V. A raw 0, or any non-data command, gives 0.
        /// </summary>
        public double DM_Voltage
        {
            get
            {
                Int32 lvoltage = 0;
                if (Command == CMD_DATA_MESSAGE)
                    lvoltage = frame[CommandIndex + 7];
                else if (Command == CMD_DATA_MESSAGE_DL)
                    lvoltage = frame[CommandIndex + 11];
                else if (Command == CMD_DATA_MESSAGE_ADL)
                    lvoltage = frame[CommandIndex + 14];

                if (lvoltage == 0)
                    return 0;
                else
                    return Convert.ToDouble(lvoltage + 150) / 100;
            }
        }

        /// <summary>
        /// Reads the 16-bit node descriptor at + 8, + 12 or + 15 once and caches it. A read value
        /// of 65535, or a non-data command, leaves the sentinel, so the next call reads again. The
        /// setter replaces the frame's value for later reads and for the text.
        /// </summary>
        public int DM_NodeDesc
        {
            get
            {
                if (_DM_NodeDesc == ushort.MaxValue)
                {
                    if (Command == CMD_DATA_MESSAGE)
                        _DM_NodeDesc = Convert.ToInt32(BitConverter.ToUInt16(frame, CommandIndex + 8));
                    else if (Command == CMD_DATA_MESSAGE_DL)
                        _DM_NodeDesc = Convert.ToInt32(BitConverter.ToUInt16(frame, CommandIndex + 12));
                    else if (Command == CMD_DATA_MESSAGE_ADL)
                        _DM_NodeDesc = Convert.ToInt32(BitConverter.ToUInt16(frame, CommandIndex + 15));
                }

                return _DM_NodeDesc;
            }
            set
            {
                _DM_NodeDesc = value;
            }
        }

        /// <summary>
        /// The state byte sits at + 10, + 14 or + 17; commands without one give 0.
        /// </summary>
        public int DM_State
        {
            get
            {
                if (Command == CMD_DATA_MESSAGE)
                    return Convert.ToInt32(frame[CommandIndex + 10]);
                else if (Command == CMD_DATA_MESSAGE_DL)
                    return Convert.ToInt32(frame[CommandIndex + 14]);
                else if (Command == CMD_DATA_MESSAGE_ADL)
                    return Convert.ToInt32(frame[CommandIndex + 17]);

                return 0;
            }
        }

        /// <summary>
        /// The plain layout has no time stamp and uses MessageDate. DL and ADL store a 32-bit count
        /// of seconds at + 5, added to the fixed epoch built below. Example: 86400 gives one day
        /// after that epoch. The result has DateTimeKind.Unspecified, and other commands give
        /// DateTime.MinValue.
        /// </summary>
        public DateTime DM_MessageDate
        {
            get
            {
                if (Command == CMD_DATA_MESSAGE)
                    return MessageDate;
                else if (Command == CMD_DATA_MESSAGE_DL || Command == CMD_DATA_MESSAGE_ADL)
                    return new DateTime(2010, 1, 1, 0, 0, 0).AddSeconds(Convert.ToDouble(BitConverter.ToUInt32(frame, CommandIndex + 5)));

                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// The sensor payload follows the fixed header: from + 11 for plain (10 header bytes), + 15
        /// for DL (14) and + 18 for ADL (17), up to DataLength. Example: a plain message with
        /// DataLength 16 yields 6 bytes. Each call allocates a new array, and other commands give
        /// null.
        /// </summary>
        public byte[] DM_RawData
        {
            get
            {
                byte[] lData = null;
                if (Command == CMD_DATA_MESSAGE) // old DM
                {
                    lData = new byte[DataLength - 10];
                    Array.Copy(frame, CommandIndex + 11, lData, 0, lData.Length);
                }
                else if (Command == CMD_DATA_MESSAGE_DL)
                {
                    lData = new byte[DataLength - 14]; 
                    Array.Copy(frame, CommandIndex + 15, lData, 0, lData.Length);
                }
                else if (Command == CMD_DATA_MESSAGE_ADL)
                {
                    lData = new byte[DataLength - 17];
                    Array.Copy(frame, CommandIndex + 18, lData, 0, lData.Length);
                }

                return lData;
            }
        }

        /// <summary>
        /// The 32-bit credential at + 9 exists only in the ADL layout; other commands give 0.
        /// </summary>
        public UInt32 DM_AuthCred
        {
            get
            {
                if (Command == CMD_DATA_MESSAGE_ADL)
                {
                    return BitConverter.ToUInt32(frame, CommandIndex + 9);
                }

                return UInt32.MinValue;
            }
        }

        /// <summary>
        /// For ADL frames, builds a 12-byte header followed by the payload. The header holds the
        /// device ID (4), time stamp (4), node descriptor (2), voltage byte and state byte; the
        /// credential and RSSI are left out. Example: a 5-byte payload gives 17 bytes. Other
        /// commands give null.
        /// </summary>
        public byte[] DM_AuthMsg
        {
            get
            {
                if (Command == CMD_DATA_MESSAGE_ADL)
                {
                    int msgLen = 4 + 4 + 2 + 1 + 1;
                    msgLen += DM_RawData.Length;

                    byte[] lmsg = new byte[msgLen];
                    Array.Copy(frame, CommandIndex + 1, lmsg, 0, 4);
                    Array.Copy(frame, CommandIndex + 5, lmsg, 4, 4);
                    Array.Copy(frame, CommandIndex + 15, lmsg, 8, 2);

                    lmsg[10] = frame[CommandIndex + 14];
                    lmsg[11] = frame[CommandIndex + 17];

                    Array.Copy(this.DM_RawData, 0, lmsg, 12, this.DM_RawData.Length);

                    return lmsg;
                }
                else
                {
                    return null;
                }
            }
        }


        /// <summary>
        /// GNSS layout after the command: an ID at + 1 (read by DM_SensorID), a time stamp at + 5,
        /// a 16-bit application ID at + 9, the state at + 11 and raw data from + 12. These getters
        /// read the same offsets whatever the command is.
        /// </summary>
        public Int32 GPS_State
        {
            get
            {
                return Convert.ToInt32(frame[CommandIndex + 11]);
            }
        }

        public byte[] GPS_RawData
        {
            get
            {
                // DataLength minus the 11 header bytes. GetGPSString reads two 4-byte floats from
                // the result, so it throws on fewer than 8 bytes.
                byte[] lData = new byte[DataLength - 11];
                Array.Copy(frame, CommandIndex + 12, lData, 0, lData.Length);

                return lData;
            }
        }

        public DateTime GPS_MessageDate
        {
            get
            {
                // Same seconds-from-epoch conversion as DM_MessageDate.
                return new DateTime(2010, 1, 1, 0, 0, 0).AddSeconds(Convert.ToDouble(BitConverter.ToUInt32(frame, CommandIndex + 5)));
            }
        }

        public int GPS_ApplicationID
        {
            get
            {
                return Convert.ToInt32(BitConverter.ToUInt16(frame, CommandIndex + 9));
            }
        }

        /// <summary>
        /// Appends the data message summary to s and returns it. Each DM_ property is read again
        /// from the frame where it is used, and each DM_RawData use allocates a new copy.
        /// </summary>
        public string GetMessageString(string s)
        {
            s += "Sensor Data: Device: " + DM_SensorID.ToString();
            s += ", SensorType: " + DM_NodeDesc.ToString();
            // An inbound RSSI of 128 counts as no reading, so the outbound value is shown instead.
            s += ", RSSI: " + (DM_RssiInbound == 128 ? DM_RssiOutbound.ToString() : DM_RssiInbound.ToString());
            s += "dBm, Volts: " + DM_Voltage.ToString();
            s += "V, STS: 0x" + DM_State.ToString("X2");
            // Node descriptor 34 is shown as three signed 16-bit values from the payload: the
            // first divided by 10 as degrees Celsius, the other two as ppm. This needs at least 6
            // payload bytes. Any other type prints the payload as unbroken hex.
            if (DM_NodeDesc == 34)
                s += string.Format(", Data: {0:#0.#° C}, {1} ppm, {2} ppm-TWA", Convert.ToDouble(BitConverter.ToInt16(DM_RawData, 0)) / 10, BitConverter.ToInt16(DM_RawData, 2), BitConverter.ToInt16(DM_RawData, 4));
            else
                s += ", Data: " + BitConverter.ToString(DM_RawData).Replace("-", string.Empty);

            // Only the DL layout adds its time stamp to the text; ADL adds its credential instead.
            if(Command == CMD_DATA_MESSAGE_DL)
                s += ", DLTIME: " + DM_MessageDate.ToString("MM/dd/yyyy HH:mm:ss");

            if (Command == CMD_DATA_MESSAGE_ADL)
                s += ", AuthCred: " + DM_AuthCred.ToString();

            return s;
        }

        /// <summary>
        /// Uses APNID as the device. Latitude and longitude are single-precision floats at payload
        /// bytes 0 and 4, in the machine's byte order.
        /// </summary>
        public string GetGPSString(string s)
        {
            s += "GPS/GNSS Data: Device: " + this.APNID.ToString();
            s += ", DLTIME: " + this.GPS_MessageDate.ToString("MM/dd/yyyy HH:mm:ss");
            s += ", Lat: " + BitConverter.ToSingle(GPS_RawData, 0).ToString();
            s += ", Lon: " + BitConverter.ToSingle(GPS_RawData, 4).ToString();

            return s;
        }

        #region Event Declarations

        /// <summary>
        /// Each of these events is raised by RX_SHandler through the On methods below, once per
        /// call on a matching frame.
        /// </summary>
        public event EventHandler<DataMessageEventArgs> ProcessData;

        public event EventHandler<GPSMessageEventArgs> ProcessGPSData;

        public event EventHandler<ParentMessageEventArgs> ParentMsg;

        public event EventHandler<WriteConfigEventArgs> WriteDataAck;

        public event EventHandler<ReadConfigEventArgs> ReadDataAck;

        public event EventHandler<ActionCtrlEventArgs> ACTLAck;

        public event EventHandler<BootloaderEventArgs> BLoaderAck;

        public event EventHandler<SensorStatusEventArgs> SensorStatus;

        public event EventHandler<NetworkStatusEventArgs> NetworkStatus;

        public event EventHandler<SensorFirmwareUpdateEventArgs> fwLoaderAck;
        public event EventHandler<BSNFirmwareUpdateEventArgs> bsnFwLoaderAck;
        /// <summary>
        /// Raised by the transfer status message and also by a sensor status message with reset
        /// status 0x0F.
        /// </summary>
        public event EventHandler<SensorFirmwareTransferStatusEventArgs> fwTransferStatus;
        #endregion Event Declarations

        /// <summary>
        /// Each On method is protected virtual, so a subclass can intercept a decoded result; with
        /// no handler attached it does nothing.
        /// </summary>
        protected virtual void OnProcessData(Int64 sensorID, double voltage, Int32 signalStrength, Int32 linkQuality, Int32 state, Int64 gatewayID,byte[] data, DateTime messageDate, UInt32 authCred, byte[] authMessage)
        {
            if (ProcessData != null)
                ProcessData(this, new DataMessageEventArgs(sensorID, voltage, signalStrength, linkQuality, state, gatewayID, data, messageDate, authCred, authMessage));
        }

        protected virtual void OnProcessGPSData(Int64 gatewayID, int state, byte[] rawData, DateTime messageDate)
        {
            if (ProcessGPSData != null)
                ProcessGPSData(this, new GPSMessageEventArgs(gatewayID, state, rawData, messageDate));
        }

        protected virtual void OnParentMsg(Int64 sensorID, Int64 parentID, byte[] payload)
        {
            if (ParentMsg != null)
                ParentMsg(this, new ParentMessageEventArgs(sensorID, parentID, payload));
        }

        protected virtual void OnWriteDataAck(Int64 sensorID, Int32 configSection)
        {
            if (WriteDataAck != null)
                WriteDataAck(this, new WriteConfigEventArgs(sensorID, configSection));
        }

        protected virtual void OnReadDataAck(Int64 sensorID, Int32 configSection, byte[] data, Int64? cableID)
        {
            if (ReadDataAck != null)
                ReadDataAck(this, new ReadConfigEventArgs(sensorID, configSection, data, cableID));
        }

        /// <summary>
        /// The cable ID is passed to ActionCtrlEventArgs before the command, unlike the parameter
        /// order here.
        /// </summary>
        protected virtual void OnACTLAck(Int64 sensorID, Int32 actionCommand, bool isSuccess, Int64? CableID, byte[] data)
        {
            if (ACTLAck != null)
                ACTLAck(this, new ActionCtrlEventArgs(sensorID, CableID, actionCommand, isSuccess, data));
        }

        /// <summary>
        /// The command byte arrives widened to ushort.
        /// </summary>
        protected virtual void OnBootloaderAck(Int64 sid, ushort cmd, ushort sector, int status)
        {
            if (BLoaderAck != null)
                BLoaderAck(this, new BootloaderEventArgs(sid, cmd, sector, status));
        }

        protected virtual void OnSensorFirmwareUpdateAck(Int64 sid, Int64 fwID, int fwLen)
        {
            if (fwLoaderAck != null)
                fwLoaderAck(this, new SensorFirmwareUpdateEventArgs(sid, fwID, fwLen));
        }

        protected virtual void OnBSNFirmwareUpdatedAck(Int64 gid, Int64 fwID, int fwLen)
        {
            if (bsnFwLoaderAck != null)
                bsnFwLoaderAck(this, new BSNFirmwareUpdateEventArgs(gid, fwID, fwLen));
        }

        protected virtual void OnSensorFirmwareTransferStatus(Int64 sid, int status)
        {
            if (fwTransferStatus != null)
                fwTransferStatus(this, new SensorFirmwareTransferStatusEventArgs(sid, status));
        }

        protected virtual void OnSensorStatus(Int64 sensorID, UInt16 sensorType, Int32 status, Int64 cableID, int cableMajorRevision, int cableMinorRevision)
        {
            if (SensorStatus != null)
                SensorStatus(this, new SensorStatusEventArgs(sensorID, sensorType, status, cableID, cableMajorRevision, cableMinorRevision));
        }

        protected virtual void OnNetworkStatus(Int64 apsid, Int32 devcount, Int32 chan, Int32 nid, Int32 mode, Int32 status)
        {
            if (NetworkStatus != null)
                NetworkStatus(this, new NetworkStatusEventArgs(apsid, devcount, chan, nid, mode, status));
        }

        /// <summary>
        /// Raised with a plain EventArgs when a network status message reports status 1.
        /// </summary>
        protected virtual void OnNoNetworkFound()
        {
            if (NoNetworkFound != null)
                NoNetworkFound(this, new EventArgs());
        }

        public event EventHandler<EventArgs> NoNetworkFound;
    }
}
