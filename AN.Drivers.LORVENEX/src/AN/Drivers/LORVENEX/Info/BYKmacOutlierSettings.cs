/*
 * Stores one outlier setting per geometry and derives an OutlierSettings mode from the 15m value
 * alone; the other five settings never change the mode.
 */
#pragma warning disable 1591
using AN.Drivers.LORVENEX.Enums;

namespace AN.Drivers.LORVENEX.Info
{
	public class BYKmacOutlierSettings
	{ 
		public double OutlierSetting15m { get; internal set; }
        public double OutlierSetting15p { get; internal set; }
        public double OutlierSetting25 { get; internal set; }
        public double OutlierSetting45 { get; internal set; }
        public double OutlierSetting75 { get; internal set; }
        public double OutlierSetting110 { get; internal set; }

        public OutlierSettings OutlierSettings
        {
            get
            {
                // The int cast truncates, so 5.0 through 5.9 give CCIC, while 4.99 or 6.0 give
                // FACTORY.
                if ((int)OutlierSetting15m == 5)
                    return OutlierSettings.CCIC;
                else
                    return OutlierSettings.FACTORY;
            }
        }
	}
}
