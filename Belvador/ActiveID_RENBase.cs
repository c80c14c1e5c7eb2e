/*
 * Reports only presence: Create ignores state and its payload and returns a new instance, and Data
 * exposes the Present value from the ActiveIDBase parent.
 */
using System;
using System.Collections.Generic;
namespace Belvador
{
	public partial class ActiveID_RENBase : ActiveIDBase
	{
		public static long BelvadorApplicationID { get { return 17; } }
        public static eApplicationProfileType ProfileType { get { return eApplicationProfileType.Interval; } }
        public override List<Datum> Data
        {
            get
            {
                return new List<Datum> {
					new Datum("Present", Present)					
                };
            }
        }
		public static ActiveID_RENBase Create(int state, byte[] rawData)
		{
			return new ActiveID_RENBase();
		}
		public static Dictionary<string, object> GetDefaults(Version version, string platform)
		{
			// No type-specific defaults are added.
			var d = _ApplicationBase.GetDefaults(version, platform);
			return d;
		}
	}
}
