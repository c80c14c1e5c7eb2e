/*
 * Takes one received frame as hex on the command line and decodes it. If the frame's node
 * description matches the humidity application, it prints each value of the reading. It then edits
 * an in-memory sensor and prints its intervals and its four dirty flags. Any failure while parsing
 * or building the decoder prints the usage line and returns 1.
 */
using System;
using System.Globalization;
using BaseApplication;
using Belvador;

namespace Example
{
    /// <summary>
    /// Decodes a received radio frame with MSAPI and, for a humidity sensor, its reading with
    /// HumidityBase; then edits a sensor's settings with ActiveIDBase.SensorEdit.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            MSAPI msapi;
            try
            {
                // A missing argument throws IndexOutOfRangeException and a bad hex string throws
                // FormatException; both end in the catch below.
                msapi = new MSAPI(ParseHex(args[0]));
            }
            catch (Exception)
            {
                Console.WriteLine("usage: Example.exe <received data-message frame as hex>");
                return 1;
            }

            // The handler is attached before RX_SHandler runs, so any ProcessData raised during
            // that call reaches it; frames from other applications are skipped.
            msapi.ProcessData += (sender, e) =>
            {
                if (msapi.DM_NodeDesc != HumidityBase.BelvadorApplicationID) return;
                foreach (Datum datum in HumidityBase.Create(e.State, e.Data).Data)
                    Console.WriteLine("{0}: {1}", datum.Name, datum.Value);
            };
            Console.WriteLine(msapi.RX_SHandler());

            var sensor = new Sensor { FirmwareVersion = "1.0.0.0", GenerationType = "GEN1", ReportInterval = 60, ActiveStateInterval = 60 };
            ActiveIDBase.SensorEdit(sensor, 30, 45, null);
            Console.WriteLine("ReportInterval: {0}, ActiveStateInterval: {1}", sensor.ReportInterval, sensor.ActiveStateInterval);
            Console.WriteLine("GeneralConfigDirty: {0}, GeneralConfig2Dirty: {1}, ProfileConfigDirty: {2}, ProfileConfig2Dirty: {3}",
                sensor.GeneralConfigDirty, sensor.GeneralConfig2Dirty, sensor.ProfileConfigDirty, sensor.ProfileConfig2Dirty);
            return 0;
        }

        static byte[] ParseHex(string hex)
        {
            // Two hex digits make one byte, so "0aFF" gives { 0x0A, 0xFF }; an odd length or a
            // non-hex digit throws FormatException.
            if (hex.Length % 2 != 0) throw new FormatException();
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = byte.Parse(hex.Substring(2 * i, 2), NumberStyles.AllowHexSpecifier);
            return bytes;
        }
    }
}
