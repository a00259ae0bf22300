/*
 * Serializable set of five texture values with a tab-separated text form.
 */
using System;
namespace AN.Drivers.LORVENEX.Info
{
	 [System.Serializable]
	public class BYKmacTexture
	{
		public double DiffuseCoarseness {get; set;}
		public double Coarseness {get; set;}
		public double Glints25 {get; set;}
		public double Glints45 {get; set;}
		public double Glints75 {get; set;}

        public string ToFormattedString()
        {
            // Coarseness comes first, then DiffuseCoarseness, then the three glint values, unlike
            // the declaration order.
            return string.Format("{0}\t{1}\t{2}\t{3}\t{4}", Coarseness, DiffuseCoarseness, Glints25, Glints45, Glints75);
        }
	}
}
