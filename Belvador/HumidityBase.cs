/*
 * Turns raw tick counts into temperature in °C and relative humidity in percent. Temperature is
 * computed first because the humidity formula corrects for it.
 */
using System;
using System.Collections.Generic;
namespace Belvador
{
	public partial class HumidityBase : _ApplicationBase
	{
		public static long BelvadorApplicationID { get { return 18; } }
        public static eApplicationProfileType ProfileType { get { return eApplicationProfileType.Interval; } }
		public double Hum { get; set; }
		public double Temperature { get; set; }
        public override List<Datum> Data
        {
            get
            {
                return new List<Datum> {
					new Datum("Humidity", Hum)
					,new Datum("Temperature", Temperature)					
                };
            }
        }
		public static HumidityBase Create(int state, byte[] rawData)
		{
            HumidityBase result = new HumidityBase();
			// Humidity ticks are in bytes 2-3 and temperature ticks in bytes 0-1, both signed
			// 16-bit.
			var rawHumidity = Convert.ToDouble(BitConverter.ToInt16(rawData, 2));
			var rawTemperature = Convert.ToDouble(BitConverter.ToInt16(rawData, 0));
			result.Temperature = CalcTemperature(rawTemperature);
			result.Hum = CalcHumidity(rawHumidity, result.Temperature);
			return result;
		}
		public static double CalcHumidity(double humidityTicks, double temperatureC)
		{
			// A quadratic in the ticks gives the linear humidity, then (T - 25) * (0.01 + 0.00008
			// * ticks) corrects it for temperature, and the result is clamped to [0.1, 100]. For
			// example, 1000 ticks at 25 °C gives -2.8 + 40.5 - 4 = 33.7.
			double humidity = ((-0.0000028 * Math.Pow(humidityTicks, 2)) + (0.0405 * humidityTicks)) - 4;
			double humidity2 = (((temperatureC - 25) * (0.01 + (0.00008 * humidityTicks))) + humidity);
			if (humidity2 > 100)
				humidity2 = 100;
			if (humidity2 < 0.1)
				humidity2 = 0.1;
			return humidity2;
		}
		public static double CalcTemperature(double temperatureTicks)
		{
			// For example, 6500 ticks gives 65 - 40 = 25 °C.
			return ((temperatureTicks * 0.01) - 40);
		}
		public static Dictionary<string, object> GetDefaults(Version version, string platform)
		{
			var d = _ApplicationBase.GetDefaults(version, platform);
			d["DefaultMinimumThreshold"] = (long)6488064;
			d["DefaultMaximumThreshold"] = (long)218775168;
			return d;
		}
	}
}
