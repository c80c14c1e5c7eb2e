/*
 * Turns an eight-byte sensor payload into four unsigned 16-bit counts, exposes them as named data
 * values, builds an eight-byte command frame addressed to a sensor, and supplies default settings.
 * Create fills the count properties and Data reads them back. GetDefaults overrides a fixed set of
 * keys on top of the shared defaults.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;

namespace Belvador
{
	#region LoggedMultiPulseBase
	public class LoggedMultiPulseBase : _ApplicationBase
	{
		public static new long BelvadorApplicationID { get { return 80L; } }
		public static new Belvador.eApplicationProfileType ProfileType { get { return eApplicationProfileType.Interval; } }


		#region Properties


		public int Count1 { get; set; }
		public int Count2 { get; set; }
		public int Count3 { get; set; }
		public int Count4 { get; set; }


		/// <summary>
		/// Gets the list of data values from the Sensor Message
		/// </summary>
		public override List<Belvador.Datum> Data
		{
			get
			{
				return new List<Datum>()
				{
					new Datum("Count1", this.Count1),
					new Datum("Count2", this.Count2),
					new Datum("Count3", this.Count3),
					new Datum("Count4", this.Count4)
				};

			}
		}

		#endregion

		#region Create


		public static new LoggedMultiPulseBase Create(int state, byte[] rawData)
		{
			LoggedMultiPulseBase returnSensorMessage = new LoggedMultiPulseBase();


			// Each count is two bytes in machine byte order at offsets 0, 2, 4 and 6, so rawData
			// needs at least 8 bytes or BitConverter throws.
			returnSensorMessage.Count1 = BitConverter.ToUInt16(rawData, 0);
			returnSensorMessage.Count2 = BitConverter.ToUInt16(rawData, 2);
			returnSensorMessage.Count3 = BitConverter.ToUInt16(rawData, 4);
			returnSensorMessage.Count4 = BitConverter.ToUInt16(rawData, 6);


			return returnSensorMessage;
		}

        public static byte[] getCalibrationValue(long sensorID)
        {
            // Frame layout: byte 0 is the command code, bytes 1-4 are the low four bytes of
            // sensorID, byte 5 is 3, and bytes 6-7 stay zero.
            byte[] returnValue = new byte[8];
            returnValue[0] = MSAPI.CMD_APPCMD_REQUEST;
            Array.Copy(BitConverter.GetBytes(sensorID), 0, returnValue, 1, 4);
            returnValue[5] = 3;
            return returnValue;
        }


        public static new Dictionary<string, object> GetDefaults(Version version, string platform)
        {
            // Keys not assigned below keep whatever value the shared defaults gave them.
            Dictionary<string, object> defaults = _ApplicationBase.GetDefaults(version, platform);

            defaults["DefaultRecovery"] = 0;
            defaults["DefaultHysteresis"] = 0L;
            defaults["DefaultMinimumThreshold"] = 4294967295L;
            defaults["DefaultMaximumThreshold"] = 4294967295L;
            defaults["DefaultCalibration1"] = 1L;
            defaults["DefaultCalibration2"] = 4294967295L;
            defaults["DefaultCalibration3"] = 0L;
            defaults["DefaultCalibration4"] = 5000L;

            return defaults;
        }
        #endregion
    }

    #endregion
}
