/*
 * Tests MSAPI, which wraps command bytes into radio frames and parses received frames into a
 * command, a text description and a typed event. The helpers build command bytes from
 * little-endian pieces. Rx passes them through MSAPI.frameFormate and then the parsing
 * constructor, so each frame is checked in the form it arrives in. TX_SHandler and RX_SHandler
 * return a description; Body cuts it at the "TX: " or "RX: " marker so the rest can be compared
 * exactly. Handlers subscribed to each event capture its arguments. Shared statics
 * (GlobalAPN.ProtocolVersion, GlobalAPN.CID, Trace.Listeners) are put back in finally blocks so
 * that other tests keep the defaults.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Xunit;

namespace Belvador.Tests
{
    /// <summary>
    /// MSAPI, the radio frame API. One class, so the tests that change GlobalAPN or
    /// listen to Trace do not run at the same time.
    /// </summary>
    public class MsapiTests
    {
        /// <summary>
        /// Decoded text prints this ID as the decimal 16909060, which is why that number appears in
        /// the expected strings below.
        /// </summary>
        const uint Sid = 16909060; // 04 03 02 01 on the wire
        /// <summary>
        /// Decoded text shows this cable ID in decimal as 168496141.
        /// </summary>
        const uint Cable = 0x0A0B0C0D;

        /// <summary>
        /// BitConverter uses host byte order. The expected bytes and the "on the wire" note assume
        /// a little-endian host, where U32(Sid) gives 04 03 02 01.
        /// </summary>
        static byte[] U32(uint value) { return BitConverter.GetBytes(value); }
        static byte[] U16(ushort value) { return BitConverter.GetBytes(value); }
        /// <summary>
        /// B wraps a byte list as one part, and Cat joins parts in order. Together they let a frame
        /// read like its wire layout: command byte, ID, then fields.
        /// </summary>
        static byte[] B(params byte[] bytes) { return bytes; }
        static byte[] Cat(params byte[][] parts) { return parts.SelectMany(p => p).ToArray(); }

        /// <summary>
        /// A received frame: the command bytes wrapped by MSAPI.frameFormate.
        /// </summary>
        static MSAPI Rx(byte options, params byte[][] parts)
        {
            // Wraps and then re-parses the bytes, so the CRC and length checks in the constructor
            // run on a real frame. APNID 777 is the gateway ID that data and GPS frames report in
            // their event arguments and text.
            return new MSAPI(MSAPI.frameFormate(Cat(parts), options)) { APNID = 777 };
        }

        /// <summary>
        /// Both handlers put some text before the direction marker, so the match must be past index
        /// 0. A missing marker fails the test with the whole text as the message.
        /// </summary>
        static string Body(string text, string direction)
        {
            int at = text.IndexOf(direction + ": ");
            Assert.True(at > 0, text);
            // Skips the marker and its ": " (direction length plus 2), so only the decoded body is
            // compared.
            return text.Substring(at + direction.Length + 2);
        }

        static string RxText(MSAPI msapi) { return Body(msapi.RX_SHandler(), "RX"); }

        static string Hex(IEnumerable<byte> bytes)
        {
            // Each byte becomes two upper-case hex digits and a space, trailing space included.
            // This matches how the read-sector text prints binary data, e.g. { 0, 1 } gives "0x00
            // 01 ".
            return "0x" + string.Concat(bytes.Select(b => b.ToString("X2") + " "));
        }

        // 1. Build a frame

        [Fact]
        public void BuildFrame_WrapsTheBytesWithLengthOptionsAndCrc()
        {
            byte[] cmd = { 0x22, 4, 3, 2, 1 };

            // OPTIONS_URGENT appears as 0x02 in the options byte of the expected frame.
            byte[] frame = new MSAPI(cmd, MSAPI.OPTIONS_URGENT).frame;

            // Layout traced here: 0xC5, then a length byte of 6 (one options byte plus the five
            // command bytes), then options, then the command.
            Assert.Equal(new byte[] { 0xC5, 6, 0x02, 0x22, 4, 3, 2, 1 }, frame.Take(8));
            Assert.Equal(9, frame.Length);
            // The CRC byte comes last and covers the six bytes counted by the length byte,
            // starting at index 2, so 0xC5 and the length byte are not in it.
            Assert.Equal(CRC8.ReturnCRC(frame.Skip(2).Take(6).ToArray(), 6), frame[8]);
            // The constructor and the static frameFormate give the same bytes, which is why Rx can
            // use frameFormate to build received frames.
            Assert.Equal(frame, MSAPI.frameFormate(cmd, MSAPI.OPTIONS_URGENT));

            // The checksum register starts at 0 and shifts with 0x97.
            Assert.Equal(0x97, CRC8.AddStep2CRC(0, 0x01));
            Assert.Equal(0, CRC8.ReturnCRC(new byte[4], 4));

            // Building with OPTIONS_ENCRYPTION throws, as do an empty or null command.
            Assert.Throws<Exception>(() => new MSAPI(cmd, MSAPI.OPTIONS_ENCRYPTION));
            Assert.Throws<Exception>(() => MSAPI.frameFormate(cmd, MSAPI.OPTIONS_ENCRYPTION));
            Assert.Throws<Exception>(() => new MSAPI(new byte[0], MSAPI.OPTIONS_NONE));
            Assert.Throws<Exception>(() => MSAPI.frameFormate(null, MSAPI.OPTIONS_NONE));
        }

        // 2. Read a frame

        [Fact]
        public void ReadFrame_ChecksItsInput()
        {
            // Each frame below has a length byte that does not fit its byte count or leaves no
            // command byte. For example, a length of 2 needs 2 header bytes + 2 + 1 CRC = 5 bytes
            // but only 4 are given; a length of 5 needs 8 but only 7 are given.
            Assert.Throws<Exception>(() => new MSAPI((byte[])null));
            Assert.Throws<Exception>(() => new MSAPI(new byte[] { 0xC5, 2, 0, 0x22 }));
            Assert.Throws<Exception>(() => new MSAPI(new byte[] { 0xC5, 5, 0, 0x22, 0, 0, 0 }));
            Assert.Throws<Exception>(() => new MSAPI(new byte[] { 0xC5, 1, 0, 0x22, 0 }));
            // Encrypted frames need 8 more bytes.
            Assert.Throws<Exception>(() => new MSAPI(new byte[] { 0xC5, 9, MSAPI.OPTIONS_ENCRYPTION, 0, 0, 0, 0, 0, 0, 0, 0, 0 }));
        }

        [Fact]
        public void ReadFrame_GivesTheCommandItsDataAndItsKind()
        {
            // Read request 0x70: the command byte sits at index 3 of a plain frame. DataLength 5
            // is the four ID bytes plus the sector byte, so the options and command bytes are not
            // counted.
            var read = Rx(MSAPI.OPTIONS_SENSORWAITING, B(0x70), U32(Sid), B(10));
            Assert.Equal(MSAPI.CMD_READ_DATASECTOR_REQUEST, read.Command);
            Assert.Equal(3, read.CommandIndex);
            Assert.Equal(5, read.DataLength);
            Assert.True(read.IsSensorWaiting);
            // A sector request is addressed to a device, so isAPNCommand is false and
            // ExtractCMDAddress returns the device ID taken from the data.
            Assert.False(read.isAPNCommand());
            Assert.Equal(Sid, read.ExtractCMDAddress());
            Assert.Equal(read.CalcFrameCRC(), read.FrameCRC);

            // Registering a device (0x22) counts as an APN command. ExtractCMDAddress gives 0 for
            // it even though the same ID bytes follow.
            var register = Rx(MSAPI.OPTIONS_NONE, B(0x22), U32(Sid));
            Assert.False(register.IsSensorWaiting);
            Assert.True(register.isAPNCommand());
            Assert.Equal(0u, register.ExtractCMDAddress());

            // With the encryption option the command is found at index 10 rather than 3. The data
            // length drops to 2 here because the extra encrypted bytes inside the length are not
            // counted.
            var encrypted = new MSAPI(new byte[] { 0xC5, 12, MSAPI.OPTIONS_ENCRYPTION, 0, 0, 0, 0, 0, 0, 0, 0x22, 1, 2, 0, 0 });
            Assert.Equal(10, encrypted.CommandIndex);
            Assert.Equal(2, encrypted.DataLength);
            Assert.Equal(0x22, encrypted.Command);
        }

        [Fact]
        public void ReadFrame_MatchesResponsesToTheirRequestsAndStatusIndications()
        {
            // Requests 0x70, 0x72 and 0x74 are matched against responses by command byte. A
            // response only acknowledges its own request, and the status indication 0x25
            // acknowledges none.
            var readRequest = Rx(0, B(0x70), U32(Sid), B(1));
            var writeRequest = Rx(0, B(0x72), U32(Sid), B(1));
            var appRequest = Rx(0, B(0x74), U32(Sid), B(1));

            Assert.True(Rx(0, B(0x71), U32(Sid)).isAck2Command(readRequest));
            Assert.False(Rx(0, B(0x71), U32(Sid)).isAck2Command(writeRequest));
            Assert.True(Rx(0, B(0x73), U32(Sid)).isAck2Command(writeRequest));
            Assert.True(Rx(0, B(0x75), U32(Sid)).isAck2Command(appRequest));
            Assert.False(Rx(0, B(0x75), U32(Sid)).isAck2Command(readRequest));
            Assert.False(Rx(0, B(0x25), U32(Sid)).isAck2Command(readRequest));

            // The connectable responses acknowledge the same requests.
            Assert.True(Rx(0, B(0x83), U32(Sid), U32(Cable)).isAck2Command(readRequest));
            // The connectable write response 0x85 also acknowledges the connectable write request
            // 0x84, which carries a cable ID before its data.
            Assert.True(Rx(0, B(0x85), U32(Sid), U32(Cable)).isAck2Command(writeRequest));
            Assert.True(Rx(0, B(0x85), U32(Sid), U32(Cable)).isAck2Command(Rx(0, B(0x84), U32(Sid), U32(Cable), B(1))));
            Assert.True(Rx(0, B(0x87), U32(Sid), U32(Cable)).isAck2Command(appRequest));
            Assert.False(Rx(0, B(0x87), U32(Sid), U32(Cable)).isAck2Command(readRequest));

            // The last byte of a 0x25 indication is its status: 2 marks a queued-notification
            // response, and 4 marks an undelivered message. Each byte answers only one of the two
            // checks.
            var handled = Rx(0, B(0x25), U32(Sid), U16(18), B(2));
            Assert.True(handled.isQueuedNotificationResponse());
            Assert.False(handled.isUndelivered());
            var undelivered = Rx(0, B(0x25), U32(Sid), U16(18), B(4));
            Assert.False(undelivered.isQueuedNotificationResponse());
            Assert.True(undelivered.isUndelivered());
        }

        // 3. Describe a sent frame

        static string Tx(params byte[][] parts)
        {
            // The frame is built with no options, and only the text after "TX: " is compared.
            return Body(new MSAPI(Cat(parts), MSAPI.OPTIONS_NONE).TX_SHandler(), "TX");
        }

        [Fact]
        public void TxText_DescribesEachRequest()
        {
            // For 0x20 the last byte is the requested network ID, and 0 prints as "Random". The
            // channel mask prints as eight hex digits.
            Assert.Equal("Form Network Request: ChanMask: 0x0000FFFF Requested Network ID: Random", Tx(B(0x20), U32(0xFFFF), B(0)));
            Assert.Equal("Form Network Request: ChanMask: 0x0000FFFF Requested Network ID: 5", Tx(B(0x20), U32(0xFFFF), B(5)));
            Assert.Equal("Set Network State to \"ACTIVE/RESUME\"", Tx(B(0x21, 1)));
            // A network state byte with no known name prints the unknown-state marker rather than
            // throwing.
            Assert.Equal("Set Network State to \"!!!UNKNOWN STATE!!!\"", Tx(B(0x21, 7)));
            Assert.Equal("Add Device to Network: 16909060", Tx(B(0x22), U32(Sid)));
            Assert.Equal("Sending Waiting Message for 16909060", Tx(B(0x24), U32(Sid), B(1)));
            Assert.Equal("Sending No Waiting Message for 16909060", Tx(B(0x24), U32(Sid), B(0)));
            Assert.Equal("Sending RSL Request to Index 3", Tx(B(0x26, 3)));
            Assert.Equal("Request Read (Device: 16909060 Sector: 10)", Tx(B(0x70), U32(Sid), B(10)));
            Assert.Equal("Request Write (Device: 16909060 Sector: 4)", Tx(B(0x72), U32(Sid), B(4)));
            // The firmware request prints four fields read in order: ID, firmware ID and size as
            // 32-bit values, then a one-byte flag. 0xF4 prints the same fields under the gateway
            // label.
            Assert.Equal("Sensor Firmware upgrage Command Request (Device: 16909060 FirmwareID: 77 FirmwareSize: 65536 Flag: 1)", Tx(B(0xD4), U32(Sid), U32(77), U32(65536), B(1)));
            Assert.Equal("Gateway BSN Firmware upgrage Command Request (Device: 16909060 FirmwareID: 77 FirmwareSize: 1024 Flag: 0)", Tx(B(0xF4), U32(Sid), U32(77), U32(1024), B(0)));
            // For 0xD6 the bootloader command is one byte and the sector a 16-bit value, so
            // U16(258) prints 258.
            Assert.Equal("Bootloader Command Request (Device: 16909060 Command: 2 Sector: 258)", Tx(B(0xD6), U32(Sid), B(2), U16(258)));
            // An unknown command byte gives an empty string, with no "TX:" prefix at all.
            Assert.Equal(string.Empty, new MSAPI(B(0x99), MSAPI.OPTIONS_NONE).TX_SHandler());
        }

        [Fact]
        public void TxText_ListsEveryDataByteOfAProfilesCommand()
        {
            // Application commands (0x74) print the device and the sub-command type. A "Data:"
            // list is added only when bytes follow the type, so a frame with none ends after the
            // type.
            Assert.Equal("Application Command Request (Device: 16909060 Type: 3)", Tx(AccelerometerBase.CalibrateFrame(Sid)));
            Assert.Equal("Application Command Request (Device: 16909060 Type: 3) Data: 0x16 00 ", Tx(AdvancedVibration2Base.CalibrateFrame(Sid, 21.5)));
            // The five data bytes come from the profile's frame builder, so this line depends on
            // Pressure750PSIBase keeping its byte order (one byte, then 12 and -2 as 16-bit
            // values).
            Assert.Equal("Application Command Request (Device: 16909060 Type: 6) Data: 0x09 0C 00 FE FF ", Tx(Pressure750PSIBase.CalibrateFrame(Sid, 12, -2, 9, new Version("25.46.42.8"))));
        }

        // 4. Decode a received frame and raise its event

        [Fact]
        public void RxNetworkStatus_ReportsTheNetworkOrItsError()
        {
            // Network status 0x23 fields in order: APN ID, a 16-bit device count, then channel,
            // network ID, mode and status bytes. A status of 0 prints the mode name.
            var msapi = Rx(0, B(0x23), U32(Sid), U16(3), B(7, 9, 1, 0));
            NetworkStatusEventArgs args = null;
            msapi.NetworkStatus += (s, e) => args = e;
            Assert.Equal("Network Status: APN: 16909060, NetCNT: 3, Channel: 7, NetID: 9, MODE: \"ACTIVE/RESUME\"", RxText(msapi));
            // Every field is cast to long so the six values can be compared in one array.
            Assert.Equal(new long[] { Sid, 3, 7, 9, 1, 0 }, new long[] { args.APSID, args.NetDevCount, args.SelectedChannel, args.NetworkID, args.CurrentMode, args.Status });

            // A non-zero status replaces the normal text with an error line. The event still fires
            // and carries the raw status 0x12.
            msapi = Rx(0, B(0x23), U32(Sid), U16(3), B(7, 9, 1, 0x12));
            msapi.NetworkStatus += (s, e) => args = e;
            Assert.Equal("Network Status: ERROR [2]", RxText(msapi));
            Assert.Equal(0x12, args.Status);

            // With a zero count and a status of 1, the frame raises NoNetworkFound instead of
            // NetworkStatus. The whole RX_SHandler output is only that line, with no "RX:" prefix,
            // so RxText would fail here.
            msapi = Rx(0, B(0x23), U32(Sid), U16(0), B(0, 0, 0, 1));
            bool noNetwork = false;
            args = null;
            msapi.NoNetworkFound += (s, e) => noNetwork = true;
            msapi.NetworkStatus += (s, e) => args = e;
            Assert.Equal("Network Status: No network found, forming new network", msapi.RX_SHandler());
            Assert.True(noNetwork);
            Assert.Null(args);
        }

        [Fact]
        public void RxSensorStatus_ReportsTheStatusAndAnAttachedCable()
        {
            // Status indication 0x25 with status 0 prints "has joined network". Without cable
            // bytes, the event's CableID is -1 and the revisions are 0.
            var msapi = Rx(0, B(0x25), U32(Sid), U16(18), B(0));
            SensorStatusEventArgs args = null;
            msapi.SensorStatus += (s, e) => args = e;
            Assert.Equal("Status Indication: Device: 16909060 has joined network", RxText(msapi));
            Assert.Equal(new long[] { Sid, 18, 0, -1, 0, 0 }, new long[] { args.ID, args.SensorType, args.Status, args.CableID, args.CableMajorRevision, args.CableMinorRevision });

            // When a cable ID and two version bytes follow the status, the text adds the cable as
            // a decimal number and a major.minor version.
            msapi = Rx(0, B(0x25), U32(Sid), U16(18), B(4), U32(Cable), B(1, 2));
            msapi.SensorStatus += (s, e) => args = e;
            Assert.Equal("Status Indication: Device: 16909060 message not delivered Attached Cable: 168496141 Version: 1.2", RxText(msapi));
            Assert.Equal(new long[] { Sid, 18, 4, Cable, 1, 2 }, new long[] { args.ID, args.SensorType, args.Status, args.CableID, args.CableMajorRevision, args.CableMinorRevision });
        }

        [Fact]
        public void RxRegisteredSensorResponse_ListsFourSensors()
        {
            // The index byte comes first, then four 32-bit IDs, each printed followed by ", ", the
            // last one included.
            Assert.Equal("RSL Response Index[2]: 1, 2, 3, 16909060, ", RxText(Rx(0, B(0x27, 2), U32(1), U32(2), U32(3), U32(Sid))));
        }

        [Fact]
        public void RxReadSector_DecodesBySectorSizeAndKeepsTheCid()
        {
            // The bytes 0..31 make every position visible, so the CID read from bytes 4 to 7 gives
            // 0x07060504.
            byte[] data32 = Enumerable.Range(0, 32).Select(i => (byte)i).ToArray();
            try
            {
                // Protocol version is a shared static. It is set here and reset in finally, so the
                // other tests always read version 0.
                GlobalAPN.ProtocolVersion = 0;
                // The two bytes after the ID are the sector and a status of 0 (success). The read
                // also stores a CID in GlobalAPN from bytes 4 to 7 of the data, read
                // little-endian.
                var msapi = Rx(0, B(0x71), U32(Sid), B(10, 0), data32);
                ReadConfigEventArgs args = null;
                msapi.ReadDataAck += (s, e) => args = e;
                Assert.Equal("Read: Device: 16909060, Sector: 10, Status: Success, Data: " + Hex(data32), RxText(msapi));
                Assert.Equal(0x07060504u, GlobalAPN.CID);
                // A plain read response has no cable, so CableID is null. The object array
                // compares it with the long SensorID and the int section.
                Assert.Equal(new object[] { (long)Sid, 10, null }, new object[] { args.SensorID, args.ConfigSection, args.CableID });
                Assert.Equal(data32, args.Data);

                byte[] text = Encoding.ASCII.GetBytes("Belvador gateway, sector zero..!");
                // Sector 0 data is printed as ASCII text instead of hex.
                Assert.Equal("Read: Device: 16909060, Sector: 0, Status: Success, Data: Belvador gateway, sector zero..!", RxText(Rx(0, B(0x71), U32(Sid), B(0, 0), text)));

                GlobalAPN.ProtocolVersion = 2;
                byte[] data16 = data32.Skip(16).ToArray();
                // Under protocol 2 the connectable response 0x83 carries the cable ID before the
                // sector and 16 data bytes. The CID comes from bytes 20..23 here, giving
                // 0x17161514.
                msapi = Rx(0, B(0x83), U32(Sid), U32(Cable), B(20, 0), data16);
                msapi.ReadDataAck += (s, e) => args = e;
                Assert.Equal("Read: Device: 16909060, Sector: 20, Status: Success, Data: " + Hex(data16), RxText(msapi));
                Assert.Equal(0x17161514u, GlobalAPN.CID);
                Assert.Equal((long?)Cable, args.CableID);
                Assert.Equal(data16, args.Data);

                // The frame's own protocol version comes before the shared one.
                msapi = Rx(0, B(0x71), U32(Sid), B(5, 0), data32);
                // Setting the frame's own ProtocolVersion to 1 while GlobalAPN is 0 still yields
                // all 32 data bytes.
                msapi.ProtocolVersion = 1;
                msapi.ReadDataAck += (s, e) => args = e;
                msapi.RX_SHandler();
                Assert.Equal(32, args.Data.Length);

                args = null;
                // A non-zero status byte (1) prints "Failed!" and raises no ReadDataAck, so args
                // stays null.
                msapi = Rx(0, B(0x71), U32(Sid), B(5, 1), data32);
                msapi.ReadDataAck += (s, e) => args = e;
                Assert.Equal("Read: Device: 16909060, Sector: 5, Status: Failed!", RxText(msapi));
                Assert.Null(args);
            }
            finally
            {
                // Restores the shared default even when an assert above fails.
                GlobalAPN.ProtocolVersion = 0;
            }
        }

        [Fact]
        public void RxWriteSector_ReportsTheSectorWritten()
        {
            // Write response 0x73: sector 4, status 0. The event carries the sensor ID and the
            // section written.
            var msapi = Rx(0, B(0x73), U32(Sid), B(4, 0));
            WriteConfigEventArgs args = null;
            msapi.WriteDataAck += (s, e) => args = e;
            Assert.Equal("Write: Device: 16909060 Sector: 4 Status: Success", RxText(msapi));
            Assert.Equal(new long[] { Sid, 4 }, new long[] { args.SensorID, args.ConfigSection });

            // The connectable write response 0x85 skips the cable ID and reports the sector that
            // follows it.
            msapi = Rx(0, B(0x85), U32(Sid), U32(Cable), B(6, 0));
            msapi.WriteDataAck += (s, e) => args = e;
            Assert.Equal("Write: Device: 16909060 Sector: 6 Status: Success", RxText(msapi));
            Assert.Equal(6, args.ConfigSection);

            args = null;
            // A failing write prints its status code in parentheses and raises no WriteDataAck.
            msapi = Rx(0, B(0x73), U32(Sid), B(4, 3));
            msapi.WriteDataAck += (s, e) => args = e;
            Assert.Equal("Write: Device: 16909060 Sector: 4 Status: Failed (3)", RxText(msapi));
            Assert.Null(args);
        }

        [Fact]
        public void RxAppCommand_ReportsTheResultAndExtraData()
        {
            // After the command byte (3) and status (0), any remaining bytes become the event's
            // Data and are printed as hex.
            var msapi = Rx(0, B(0x75), U32(Sid), B(3, 0, 0xAA, 0xBB));
            ActionCtrlEventArgs args = null;
            msapi.ACTLAck += (s, e) => args = e;
            Assert.Equal("AppCommand: Device: 16909060 Command: 3 Status: Success Data: 0xAA BB ", RxText(msapi));
            // A plain 0x75 response has no cable, so CableID is null. isSuccess follows the status
            // byte.
            Assert.Equal(new object[] { (long)Sid, null, 3, true }, new object[] { args.SID, args.CableID, args.ActionCommand, args.isSuccess });
            Assert.Equal(new byte[] { 0xAA, 0xBB }, args.Data);

            // A connectable 0x87 response fills CableID. With no bytes after the status, Data is
            // empty rather than null.
            msapi = Rx(0, B(0x87), U32(Sid), U32(Cable), B(3, 1));
            msapi.ACTLAck += (s, e) => args = e;
            Assert.Equal("AppCommand: Device: 16909060 Command: 3 Status: Failed (1) ", RxText(msapi));
            Assert.Equal(new object[] { (long)Sid, (long?)Cable, 3, false }, new object[] { args.SID, args.CableID, args.ActionCommand, args.isSuccess });
            Assert.Empty(args.Data);
        }

        [Fact]
        public void RxFirmwareAndBootloader_ReportTheirAcknowledgements()
        {
            // Sensor firmware ack 0xD5: a 32-bit firmware ID, then a 16-bit length. The gateway
            // form 0xF5 has the same layout and raises bsnFwLoaderAck.
            var msapi = Rx(0, B(0xD5), U32(Sid), U32(77), U16(512));
            SensorFirmwareUpdateEventArgs sensorArgs = null;
            msapi.fwLoaderAck += (s, e) => sensorArgs = e;
            Assert.Equal("sensor firmware update command: Device: 16909060 FirmwareID: 77 FW-LEN: 512", RxText(msapi));
            Assert.Equal(new long[] { Sid, 77, 512 }, new long[] { sensorArgs.SensorID, sensorArgs.FirmwareID, sensorArgs.FirmwareSize });

            msapi = Rx(0, B(0xF5), U32(Sid), U32(78), U16(1024));
            BSNFirmwareUpdateEventArgs gatewayArgs = null;
            msapi.bsnFwLoaderAck += (s, e) => gatewayArgs = e;
            Assert.Equal("gateway BSN Firmware update command: Device: 16909060 FirmwareID: 78 FW-LEN: 1024", RxText(msapi));
            Assert.Equal(new long[] { Sid, 78, 1024 }, new long[] { gatewayArgs.GatewayID, gatewayArgs.FirmwareID, gatewayArgs.FirmwareSize });

            // Bootloader ack 0xD7: command byte, 16-bit sector, status byte. Status 0 prints
            // "Success" and any other value "Failed (n)", each with a trailing space.
            msapi = Rx(0, B(0xD7), U32(Sid), B(2), U16(258), B(0));
            BootloaderEventArgs bootArgs = null;
            msapi.BLoaderAck += (s, e) => bootArgs = e;
            Assert.Equal("BLCommand: Device: 16909060 Command: 2 Sector: 258 Status: Success ", RxText(msapi));
            Assert.Equal(new long[] { Sid, 2, 258, 0 }, new long[] { bootArgs.SID, bootArgs.Command, bootArgs.Sector, bootArgs.Status });
            Assert.Equal("BLCommand: Device: 16909060 Command: 2 Sector: 258 Status: Failed (5) ", RxText(Rx(0, B(0xD7), U32(Sid), B(2), U16(258), B(5))));
        }

        [Fact]
        public void RxTransferStatus_ReportsTheTransferResult()
        {
            var results = new List<SensorFirmwareTransferStatusEventArgs>();
            foreach (byte status in new byte[] { 0, 1, 2, 9 })
            {
                // Seven unused bytes sit between the ID and the status byte of a 0xDA transfer
                // status. Each of the four status values still raises fwTransferStatus.
                var msapi = Rx(0, B(0xDA), U32(Sid), new byte[7], B(status));
                msapi.fwTransferStatus += (s, e) => results.Add(e);
                Assert.StartsWith("sensor firmware transfer status : Device: 16909060 Status: ", RxText(msapi));
            }
            Assert.Equal(new[] { 0, 1, 2, 9 }, results.Select(r => r.Status));
            Assert.All(results, r => Assert.Equal(Sid, r.SensorID));
            // Status 2 prints "CRC Error" and 9 prints "Unknown". The raw status in the event is
            // not mapped.
            Assert.Equal("sensor firmware transfer status : Device: 16909060 Status: CRC Error", RxText(Rx(0, B(0xDA), U32(Sid), new byte[7], B(2))));
            Assert.Equal("sensor firmware transfer status : Device: 16909060 Status: Unknown", RxText(Rx(0, B(0xDA), U32(Sid), new byte[7], B(9))));
        }

        [Fact]
        public void RxParentMessage_CarriesAnOptionalPayload()
        {
            // Parent message 0x52: sensor ID, then parent ID. With nothing after them, Payload
            // stays null rather than empty.
            var msapi = Rx(0, B(0x52), U32(Sid), U32(5));
            ParentMessageEventArgs args = null;
            msapi.ParentMsg += (s, e) => args = e;
            Assert.Equal("Parent-Link: 16909060 --> 5", RxText(msapi));
            Assert.Equal(new long[] { Sid, 5 }, new long[] { args.SensorID, args.ParentID });
            Assert.Null(args.Payload);

            // Any bytes after the parent ID are passed through as Payload.
            msapi = Rx(0, B(0x52), U32(Sid), U32(5), B(7, 8, 9));
            msapi.ParentMsg += (s, e) => args = e;
            msapi.RX_SHandler();
            Assert.Equal(new byte[] { 7, 8, 9 }, args.Payload);
        }

        [Fact]
        public void RxSensorStatusMessage_ReportsACompletedTransfer()
        {
            // 17 bytes precede the reset status of a 0x53 frame. 0x0F prints the transfer-success
            // text and raises fwTransferStatus with status 0.
            var msapi = Rx(0, B(0x53), U32(Sid), new byte[17], B(0x0F));
            SensorFirmwareTransferStatusEventArgs args = null;
            msapi.fwTransferStatus += (s, e) => args = e;
            Assert.Equal("sensor status : Device: 16909060 ResetStatus: Firmware Transfer Success", RxText(msapi));
            Assert.Equal(new long[] { Sid, 0 }, new long[] { args.SensorID, args.Status });

            args = null;
            // Any other reset status prints as two hex digits and raises no event.
            msapi = Rx(0, B(0x53), U32(Sid), new byte[17], B(0x05));
            msapi.fwTransferStatus += (s, e) => args = e;
            Assert.Equal("sensor status : Device: 16909060 ResetStatus: 05", RxText(msapi));
            Assert.Null(args);
        }

        [Fact]
        public void RxDataMessage_DecodesAReadingAndRaisesProcessData()
        {
            byte[] raw = { 0x64, 0x19, 0xE8, 0x03 };
            // Data message 0x55: ID, then the inbound RSSI, the link quality and a voltage byte.
            // Then come the 16-bit sensor type, the state byte and the raw reading.
            // OPTIONS_LOW_POWER adds " Low" at the end of the text.
            var msapi = Rx(MSAPI.OPTIONS_LOW_POWER, B(0x55), U32(Sid), B(0xC4, 0xBA, 150), U16(18), B(2), raw);
            DataMessageEventArgs args = null;
            msapi.ProcessData += (s, e) => args = e;

            // 0xC4 and 0xBA read as signed bytes give -60 and -70; the voltage byte 150 shows as
            // 3V. Raw data prints as hex with no spaces.
            Assert.Equal("Sensor Data: Device: 16909060, SensorType: 18, RSSI: -60dBm, Volts: 3V, STS: 0x02, Data: 6419E803 Low", RxText(msapi));
            // With no date field, MessageDate is the frame's own MessageDate (next line). AuthCred
            // is 0 and AuthMessage null because this form carries neither.
            Assert.Equal(new object[] { (long)Sid, 3.0, -60, -70, 2, 777L, 0u, null }, new object[] { args.SensorID, args.Voltage, args.SignalStrength, args.LinkQuality, args.State, args.GatewayID, args.AuthCred, args.AuthMessage });
            Assert.Equal(raw, args.Data);
            Assert.Equal(msapi.MessageDate, args.MessageDate);
            // Sensor type 18 maps to the humidity application, so the raw bytes can be decoded by
            // HumidityBase.Create: the first two bytes 0x64 0x19 give 25.0 degrees.
            Assert.Equal(HumidityBase.BelvadorApplicationID, msapi.DM_NodeDesc);
            Assert.Equal(25.0, HumidityBase.Create(args.State, args.Data).Temperature, 10);

            // An inbound RSSI of 128 shows the outbound one.
            Assert.Equal("Sensor Data: Device: 16909060, SensorType: 18, RSSI: -70dBm, Volts: 0V, STS: 0x00, Data: 01 High", RxText(Rx(MSAPI.OPTIONS_FULL_POWER, B(0x55), U32(Sid), B(128, 0xBA, 0), U16(18), B(0, 1))));
        }

        [Fact]
        public void RxDataMessage_DecodesTheDatedAndAuthenticatedForms()
        {
            // Dated form 0x56 puts a 32-bit seconds count after the ID. 3600 seconds from
            // 2010-01-01 00:00 gives 01:00. Type 34 prints its reading as decoded units, and
            // OPTIONS_QUIET_POWER adds " Quiet".
            var msapi = Rx(MSAPI.OPTIONS_QUIET_POWER, B(0x56), U32(Sid), U32(3600), B(0xC4, 0xBA, 150), U16(34), B(0), B(230, 0, 12, 0, 5, 0));
            DataMessageEventArgs args = null;
            msapi.ProcessData += (s, e) => args = e;
            var date = new DateTime(2010, 1, 1, 1, 0, 0);
            Assert.Equal("Sensor Data: Device: 16909060, SensorType: 34, RSSI: -60dBm, Volts: 3V, STS: 0x00, Data: 23° C, 12 ppm, 5 ppm-TWA, DLTIME: " + date.ToString("MM/dd/yyyy HH:mm:ss") + " Quiet", RxText(msapi));
            Assert.Equal(date, args.MessageDate);
            Assert.Equal(-70, args.LinkQuality);

            // Authenticated form 0x57: time, then a 32-bit AuthCred, then RSSI and voltage with no
            // link quality byte. So LinkQuality equals SignalStrength (-60), and 7200 seconds
            // gives 02:00.
            msapi = Rx(MSAPI.OPTIONS_MED_POWER, B(0x57), U32(Sid), U32(7200), U32(0xAABBCCDD), B(0xC4, 150), U16(18), B(1), B(9, 8));
            msapi.ProcessData += (s, e) => args = e;
            Assert.Equal("Sensor Data: Device: 16909060, SensorType: 18, RSSI: -60dBm, Volts: 3V, STS: 0x01, Data: 0908, AuthCred: 2864434397 Medium", RxText(msapi));
            Assert.Equal(new object[] { -60, -60, 1, 0xAABBCCDDu, new DateTime(2010, 1, 1, 2, 0, 0) }, new object[] { args.SignalStrength, args.LinkQuality, args.State, args.AuthCred, args.MessageDate });
            Assert.Equal(new byte[] { 9, 8 }, args.Data);
            // AuthMessage rebuilds ID, time, type, voltage byte, state and data in that order. It
            // leaves out RSSI and AuthCred, so changing the frame layout changes what a credential
            // check receives.
            Assert.Equal(Cat(U32(Sid), U32(7200), U16(18), B(150, 1), B(9, 8)), args.AuthMessage);
        }

        [Fact]
        public void RxGnss_DecodesThePosition()
        {
            // GNSS 0x58: seconds (60, so 00:01), a 16-bit application ID, a state byte, then
            // latitude and longitude as 32-bit floats.
            var msapi = Rx(0, B(0x58), U32(Sid), U32(60), U16(7), B(3), BitConverter.GetBytes(45.5f), BitConverter.GetBytes(-122.25f));
            GPSMessageEventArgs args = null;
            msapi.ProcessGPSData += (s, e) => args = e;
            var date = new DateTime(2010, 1, 1, 0, 1, 0);

            // The device shown is the gateway's APNID (777), not the sensor ID in the frame. The
            // floats are formatted by the current culture on both sides.
            Assert.Equal("GPS/GNSS Data: Device: 777, DLTIME: " + date.ToString("MM/dd/yyyy HH:mm:ss") + ", Lat: " + 45.5f + ", Lon: " + (-122.25f), RxText(msapi));
            Assert.Equal(new object[] { 777L, 3, date }, new object[] { args.GatewayID, args.State, args.MessageDate });
            Assert.Equal(8, args.Data.Length);
            // The 16-bit field after the time is exposed as GPS_ApplicationID. Data keeps the 8
            // float bytes.
            Assert.Equal(7, msapi.GPS_ApplicationID);
        }

        [Fact]
        public void RxOtherFrames_SpuriousAndUnknown()
        {
            // A spurious 0x91 frame is "Valid" only when the sensor-waiting option is set on it.
            Assert.Equal("Spurious Message Detected!: Valid", RxText(Rx(MSAPI.OPTIONS_SENSORWAITING, B(0x91, 0))));
            Assert.Equal("Spurious Message Detected!: InValid", RxText(Rx(0, B(0x91, 0))));
            // An unknown received command gives an empty string, with no prefix.
            Assert.Equal(string.Empty, Rx(0, B(0x99, 0)).RX_SHandler());
        }

        // 5. A handler that throws

        class Recorder : TraceListener
        {
            /// <summary>
            /// Captures everything written to Trace, so the test can count the logged exceptions.
            /// </summary>
            public readonly StringBuilder Text = new StringBuilder();
            public override void Write(string message) { Text.Append(message); }
            public override void WriteLine(string message) { Text.AppendLine(message); }
        }

        [Fact]
        public void RxHandlerThatThrows_AddsAnErrorLineAndLogsTheException()
        {
            // Each key is the exact suffix RX_SHandler adds when that frame's event handler
            // throws. The frame is the one that raises that event.
            var frames = new Dictionary<string, MSAPI>
            {
                { "Network Status - SID:16909060 Status:0", Rx(0, B(0x23), U32(Sid), U16(3), B(7, 9, 1, 0)) },
                { "Sensor Status - SID:16909060 Status:0", Rx(0, B(0x25), U32(Sid), U16(18), B(0)) },
                { "Sector Read - SID:16909060 Sector:10", Rx(0, B(0x71), U32(Sid), B(10, 0), new byte[32]) },
                { "Sector Written - SID:16909060 Sector:6", Rx(0, B(0x85), U32(Sid), U32(Cable), B(6, 0)) },
                { "Action/Control Command - SID:16909060", Rx(0, B(0x75), U32(Sid), B(3, 0)) },
                { "sensor firmware update Command - SID:16909060", Rx(0, B(0xD5), U32(Sid), U32(77), U16(512)) },
                { "BSN firmware update Command - GID:16909060", Rx(0, B(0xF5), U32(Sid), U32(77), U16(512)) },
                { "Bootloader Command - SID:16909060", Rx(0, B(0xD7), U32(Sid), B(2), U16(258), B(0)) },
                { "sensor firmware transfer status - SID:16909060", Rx(0, B(0xDA), U32(Sid), new byte[7], B(0)) },
                { "Parent Message - SID:16909060 PID:5", Rx(0, B(0x52), U32(Sid), U32(5)) },
                { "sensor reset status - SID:16909060", Rx(0, B(0x53), U32(Sid), new byte[17], B(0x0F)) },
            };
            var recorder = new Recorder();
            // Trace.Listeners is process-wide, so the listener is removed in finally to keep the
            // recorder from catching output of other tests.
            Trace.Listeners.Add(recorder);
            try
            {
                foreach (var frame in frames)
                {
                    var msapi = frame.Value;
                    // Each typed event forwards to one handler that throws. Every frame has all
                    // ten subscribed, but it raises only its own event.
                    EventHandler<EventArgs> fail = (s, e) => { throw new InvalidOperationException("handler failed"); };
                    msapi.NetworkStatus += (s, e) => fail(s, e);
                    msapi.SensorStatus += (s, e) => fail(s, e);
                    msapi.ReadDataAck += (s, e) => fail(s, e);
                    msapi.WriteDataAck += (s, e) => fail(s, e);
                    msapi.ACTLAck += (s, e) => fail(s, e);
                    msapi.fwLoaderAck += (s, e) => fail(s, e);
                    msapi.bsnFwLoaderAck += (s, e) => fail(s, e);
                    msapi.BLoaderAck += (s, e) => fail(s, e);
                    msapi.fwTransferStatus += (s, e) => fail(s, e);
                    msapi.ParentMsg += (s, e) => fail(s, e);

                    // The handler's exception does not escape RX_SHandler. The description still
                    // comes back with a CRLF and an "Error Reporting" line naming the frame.
                    Assert.EndsWith("\r\nError Reporting " + frame.Key, msapi.RX_SHandler());
                }

                // A failing data handler adds its line too.
                var data = Rx(0, B(0x55), U32(Sid), B(0xC4, 0xBA, 150), U16(18), B(2, 1));
                // The data message has its own label and raises ProcessData, which is not among
                // the ten events above.
                data.ProcessData += (s, e) => { throw new InvalidOperationException("data handler failed"); };
                Assert.EndsWith("\r\nError Reporting Sensor Data - SID:16909060", data.RX_SHandler());
            }
            finally
            {
                Trace.Listeners.Remove(recorder);
            }

            string log = recorder.Text.ToString();
            // Splitting on the message and subtracting one counts the logged exceptions: exactly
            // one per frame in the dictionary. The data handler's exception carries a different
            // message, so it is not in this count.
            Assert.Equal(frames.Count, log.Split(new[] { "System.InvalidOperationException: handler failed" }, StringSplitOptions.None).Length - 1);
            // The logged text includes the namespace-qualified MSAPI name, which comes from the
            // exception's stack trace.
            Assert.Contains("Belvador.MSAPI", log);
            Assert.Contains("data handler failed", log);
        }
    }
}
