/*
 * Event-argument types carry sensor, gateway, configuration, control, bootloader, firmware and
 * status data, plus a CRC-8 checksum helper. Each argument class takes all of its values in its
 * constructor and exposes them through properties. Most properties are read-only, but the three
 * firmware classes also have public setters, so a handler can change them after the event is
 * raised. Byte arrays are kept as the reference passed in, so the caller and every handler share
 * one array. CRC8 builds a checksum over a buffer by feeding each byte through AddStep2CRC in
 * turn.
 */
using System;
using System.Security.Cryptography;

namespace Belvador {
    /// <summary>
    /// Describes one data message from a sensor. It holds the sensor and gateway IDs, radio metrics
    /// (voltage, signal strength, link quality), a state code, the raw payload and its date, and an
    /// authentication credential with its matching message bytes.
    /// </summary>
    public class DataMessageEventArgs : EventArgs {
        private long _SensorID;
        public long SensorID {
            get { return _SensorID; }
        }

        private double _Voltage;
        public double Voltage {
            get { return _Voltage; }
        }

        private int _SignalStrength;
        public int SignalStrength {
            get { return _SignalStrength; }
        }

        private int _LinkQuality;
        public int LinkQuality {
            get { return _LinkQuality; }
        }

        private int _State;
        public int State {
            get { return _State; }
        }

        private long _GatewayID;
        public long GatewayID {
            get { return _GatewayID; }
        }
        private byte[] _Data;
        public byte[] Data {
            get { return _Data; }
        }

        private DateTime _MessageDate;
        public DateTime MessageDate {  
            get { return _MessageDate; }
        }

        private uint _AuthCred;
        public uint AuthCred {  
            get { return _AuthCred; }
        }
        private byte[] _AuthMessage;
        public byte[] AuthMessage {  
            get { return _AuthMessage; }
        }

        /// <summary>
        /// The constructor only assigns fields and does no checking, so null arrays and
        /// out-of-range numbers are accepted. Data and authMessage are stored as the same array
        /// objects the caller passed, so later writes to them show up through Data and AuthMessage.
        /// </summary>
        public DataMessageEventArgs(long sensorID, double voltage, int signalStrength, int linkQuality, int state, long gatewayID, byte[] data, DateTime messageDate, uint authCred, byte[] authMessage) {
            _SensorID = sensorID;
            _Voltage = voltage;
            _SignalStrength = signalStrength;
            _LinkQuality = linkQuality;
            _State = state;
            _GatewayID = gatewayID;
            _Data = data;
            _MessageDate = messageDate;
            _AuthCred = authCred;
            _AuthMessage = authMessage;
        }

    }

    /// <summary>
    /// Holds a GPS message that a gateway sent: the gateway ID, a state code, the raw bytes and the
    /// message date. Unlike DataMessageEventArgs, it has no sensor ID.
    /// </summary>
    public class GPSMessageEventArgs : EventArgs {
        private long _GatewayID;
        public long GatewayID {
            get { return _GatewayID; }
        }

        private int _State;
        public int State {
            get { return _State; }
        }
        private byte[] _Data;
        public byte[] Data {
            get { return _Data; }
        }

        private DateTime _MessageDate;
        public DateTime MessageDate {
            get { return _MessageDate; }
        }

        public GPSMessageEventArgs(long gatewayID, int state, byte[] data, DateTime messageDate) {
            _GatewayID = gatewayID;
            _State = state;
            _Data = data;
            _MessageDate = messageDate;
        }

    }

    /// <summary>
    /// Links a sensor to a parent device by ID and can carry an extra payload.
    /// </summary>
    public class ParentMessageEventArgs : EventArgs {
        private long _SensorID;
        public long SensorID {
            get { return _SensorID; }
        }

        private long _ParentID;
        public long ParentID {
            get { return _ParentID; }
        }

        private byte[] _Payload;
        public byte[] Payload {
            get { return _Payload; }
        }

        /// <summary>
        /// Payload defaults to null, so handlers must allow for a missing payload when only the two
        /// IDs are given.
        /// </summary>
        public ParentMessageEventArgs(long sensorID, long parentID, byte[] payload = null) {
            _SensorID = sensorID;
            _ParentID = parentID;
            _Payload = payload;
        }
    }

    /// <summary>
    /// Reports a configuration write for one sensor. It names the section number but carries no
    /// data bytes.
    /// </summary>
    public class WriteConfigEventArgs : EventArgs {
        private long _SensorID;
        public long SensorID {
            get { return _SensorID; }
        }
        private int _ConfigSection;
        public int ConfigSection {
            get { return _ConfigSection; }
        }

        public WriteConfigEventArgs(long sensorID, int configSection) {
            _SensorID = sensorID;
            _ConfigSection = configSection;
        }

    }

    /// <summary>
    /// Reports configuration data read back from a sensor for a given section, and can also name a
    /// cable.
    /// </summary>
    public class ReadConfigEventArgs : EventArgs {
        private long _SensorID;
        public long SensorID {
            get { return _SensorID; }
        }

        /// <summary>
        /// Nullable, so it can tell "no cable given" (null) apart from a real cable ID, including
        /// zero.
        /// </summary>
        private long? _CableID;
        public long? CableID
        {
            get { return _CableID; }
        }
        
        private int _ConfigSection;
        public int ConfigSection {
            get { return _ConfigSection; }
        }

        private byte[] _Data;
        public byte[] Data {
            get { return _Data; }
        }
        
        /// <summary>
        /// This overload never assigns _CableID, so CableID stays null.
        /// </summary>
        public ReadConfigEventArgs(long sensorID, int configSection, byte[] data) {
            _SensorID = sensorID;
            _ConfigSection = configSection;
            _Data = data;
        }
        /// <summary>
        /// Same as the three-argument form, but also records the cable ID, which may itself be
        /// null.
        /// </summary>
        public ReadConfigEventArgs(long sensorID, int configSection, byte[] data, long? cableID) {
            _SensorID = sensorID;
            _ConfigSection = configSection;
            _Data = data;
            _CableID = cableID;
        }

    }

    /// <summary>
    /// Carries only a sensor ID, for events where the ID alone is enough.
    /// </summary>
    public class SensorIDEventArgs : EventArgs
    {
        private long _SID;
        public long SID
        {
            get { return _SID; }
        }

        public SensorIDEventArgs(long sid)
        {
            _SID = sid;
        }
    }


    /// <summary>
    /// Reports the outcome of an action command sent to a sensor, with a success flag and any
    /// returned bytes.
    /// </summary>
    public class ActionCtrlEventArgs : EventArgs {
        private long _SID;
        public long SID {
            get { return _SID; }
        }
        private long? _CableID;
        public long? CableID {
            get { return _CableID; }
        }
        private int _ActionCommand;
        public int ActionCommand {
            get { return _ActionCommand; }
        }
        private bool _isSuccess;
        public bool isSuccess {
            get { return _isSuccess; }
        }
        private byte[] _Data;
        public byte[] Data {
            get { return _Data; }
        }

        /// <summary>
        /// CableID is left null here. Use the five-argument overload when a cable is involved.
        /// </summary>
        public ActionCtrlEventArgs(long sid, int actionCommand, bool isSuccess, byte[] data) {
            _SID = sid;
            _ActionCommand = actionCommand;
            _isSuccess = isSuccess;
            _Data = data;
        }

        /// <summary>
        /// The CableID parameter is capitalised like the property, but it is assigned to the field
        /// _CableID, so the value is stored.
        /// </summary>
        public ActionCtrlEventArgs(long sid, long? CableID, int actionCommand, bool isSuccess, byte[] data)
        {
            _SID = sid;
            _CableID = CableID;
            _ActionCommand = actionCommand;
            _isSuccess = isSuccess;
            _Data = data;
        }
    }

    /// <summary>
    /// Reports one bootloader step for a sensor: the command, the sector it acted on, and a status
    /// code.
    /// </summary>
    public class BootloaderEventArgs : EventArgs {
        private long _SID;
        public long SID {
            get { return _SID; }
        }

        private ushort _Command;
        public ushort Command {
            get { return _Command; }
        }

        private ushort _Sector;
        public ushort Sector {
            get { return _Sector; }
        }

        private int _Status;
        public int Status {
            get { return _Status; }
        }

        public BootloaderEventArgs(long sid, ushort cmd, ushort sector, int status) {
            _SID = sid;
            _Command = cmd;
            _Sector = sector;
            _Status = status;
        }
    }

    /// <summary>
    /// Announces a firmware image for a sensor, giving its ID and size. The public setters let a
    /// handler change these values after construction.
    /// </summary>
    public class SensorFirmwareUpdateEventArgs : EventArgs {
        private long _SensorID;
        public long SensorID { get => _SensorID; set => _SensorID = value; }

        private long _FirmwareID;
        public long FirmwareID { get => _FirmwareID; set => _FirmwareID = value; }

        private int _FirmwareSize;
        public int FirmwareSize { get => _FirmwareSize; set => _FirmwareSize = value; }

        public SensorFirmwareUpdateEventArgs(long sensorID, long firmwareID, int firmwareSize) {
            this.SensorID = sensorID;
            this.FirmwareID = firmwareID;
            this.FirmwareSize = firmwareSize;
        }
    }

    /// <summary>
    /// Same shape as SensorFirmwareUpdateEventArgs, but keyed by gateway ID instead of sensor ID.
    /// </summary>
    public class BSNFirmwareUpdateEventArgs : EventArgs {
        private long _GatewayID;
        public long GatewayID { get => _GatewayID; set => _GatewayID = value; }

        private long _FirmwareID;
        public long FirmwareID { get => _FirmwareID; set => _FirmwareID = value; }

        private int _FirmwareSize;
        public int FirmwareSize { get => _FirmwareSize; set => _FirmwareSize = value; }

        public BSNFirmwareUpdateEventArgs(long gatewayID, long firmwareID, int firmwareSize) {
            this.GatewayID = gatewayID;
            this.FirmwareID = firmwareID;
            this.FirmwareSize = firmwareSize;
        }
    }

    /// <summary>
    /// Pairs a sensor ID with a firmware-transfer status code. Both can be reassigned through their
    /// setters.
    /// </summary>
    public class SensorFirmwareTransferStatusEventArgs : EventArgs {
        private long _SensorID;
        public long SensorID { get => _SensorID; set => _SensorID = value; }

        private int _Status;
        public int Status { get => _Status; set => _Status = value; }

        public SensorFirmwareTransferStatusEventArgs(long sensorID, int status) {
            this.SensorID = sensorID;
            this.Status = status;
        }
    }

    /// <summary>
    /// Carries only the numeric mode that was set.
    /// </summary>
    public class ModeSetEventArgs : EventArgs {
        private int _Mode;
        public int Mode {
            get { return _Mode; }
        }

        public ModeSetEventArgs(int mode) {
            _Mode = mode;
        }
    }

    /// <summary>
    /// Status report for a device. It holds its sensor type, a status code and details of the
    /// attached cable.
    /// </summary>
    public class SensorStatusEventArgs : EventArgs {
        private long _ID;
        public long ID {
            get { return _ID; }
        }
        private ushort _SensorType;
        public ushort SensorType {
            get { return _SensorType; }
        }

        private int _Status;
        public int Status {
            get { return _Status; }
        }

        /// <summary>
        /// This field is a plain long, unlike the nullable CableID in ReadConfigEventArgs and
        /// ActionCtrlEventArgs, so "no cable" cannot be shown as null here.
        /// </summary>
        private long _CableID;
        public long CableID {
            get { return _CableID; }
        }

        private int _CableMajorRevision;
        public int CableMajorRevision {
            get { return _CableMajorRevision; }
        }

        private int _CableMinorRevision;
        public int CableMinorRevision {
            get { return _CableMinorRevision; }
        }

        public SensorStatusEventArgs(long id, ushort SensorType, int status, long cableID, int cableMajorRevision, int cableMinorRevision) {
            _ID = id;
            _SensorType = SensorType;
            _Status = status;
            _CableID = cableID;
            _CableMajorRevision = cableMajorRevision;
            _CableMinorRevision = cableMinorRevision;
        }
    }

    /// <summary>
    /// Snapshot of a network as seen from one device: the device count, selected channel, network
    /// ID, current mode and status.
    /// </summary>
    public class NetworkStatusEventArgs : EventArgs {
        private long _APSID;
        public long APSID {
            get { return _APSID; }
        }

        private int _NetDevCount;
        public int NetDevCount {
            get { return _NetDevCount; }
        }

        private int _SelectedChannel;
        public int SelectedChannel {
            get { return _SelectedChannel; }
        }

        private int _NetworkID;
        public int NetworkID {
            get { return _NetworkID; }
        }

        private int _CurrentMode;
        public int CurrentMode {
            get { return _CurrentMode; }
        }

        private int _Status;
        public int Status {
            get { return _Status; }
        }

        public NetworkStatusEventArgs(long apsid, int devcount, int chan, int nid, int mode, int status) {
            _APSID = apsid;
            _NetDevCount = devcount;
            _SelectedChannel = chan;
            _NetworkID = nid;
            _CurrentMode = mode;
            _Status = status;
        }
    }

    /// <summary>
    /// Computes an 8-bit CRC with polynomial 0x97. It starts at 0, works most-significant bit
    /// first, and applies no reflection and no final XOR.
    /// </summary>
    public static class CRC8 {
        /// <summary>
        /// Takes in array and returns CRC8 byte
        /// </summary>
        public static byte ReturnCRC(byte[] p, Int32 len) {
            // The starting value 0 means an empty run (len of 0 or less) returns 0 without
            // touching p, even if p is null.
            byte crc = 0;
            // Only the first len bytes are used. If len is greater than p.Length, this throws
            // IndexOutOfRangeException, and a null p with a positive len throws
            // NullReferenceException.
            for (int i = 0; i < len; i++) {
                // Each step feeds the running CRC back in, so byte order matters. Swapping two
                // bytes generally gives a different result.
                crc = AddStep2CRC(crc, p[i]);
            }
            return crc;
        }

        /// <summary>
        /// Takes in CRC8 byte and new byte then returns new CRC8 byte
        /// </summary>
        public static byte AddStep2CRC(byte crc, byte NextByte) {
            // Counts down the eight bit positions of the combined byte.
            byte i;

            // Folding the new byte in first lets the eight shifts below divide it together with
            // the running remainder.
            crc ^= NextByte;

            // Worked example: with crc 0 and NextByte 0x01, the value starts at 0x01 and doubles
            // through seven passes to 0x80. On the last pass the top bit is set, so (0x100 ^ 0x97)
            // is cast to byte, giving 0x97.
            for (i = 8; i > 0; --i) {
                // The top bit is tested before the shift, because the shift pushes it out of the
                // byte.
                if ((crc & 0x80) == (0x80)) {
                    // The cast to byte drops bit 8 after the shift, which stands in for the
                    // polynomial's implied ninth bit. The remaining low eight bits, 0x97, are
                    // XORed in.
                    crc = (byte)((crc << 1) ^ 0x97);				//the data is shifted left by one bit, then XORed with the divider
                } else {
                    crc = (byte)(crc << 1);					//if the top bit is not set, we shift left by one without XORing 
                }
            }
            // The returned remainder becomes the crc argument of the next call, which is how
            // ReturnCRC chains the bytes.
            return crc;
        }

    }

}
