using System.Collections.Generic;

namespace AN.Drivers.LORVENEX.Info
{
    /// <summary>
    /// Value object for AM3CarList.
    /// </summary>
    public class AM3CarList
    {
        /// <summary>
        /// Gets the car list records.
        /// </summary>
        public List<AM3CarListRecord> CarListRecords 
        {
            // The list itself is returned rather than a copy, so callers change the stored records
            // directly.
            get
            {
                return _carListRecords;
            }
        }

        /// <summary>
        /// Private storage for car list records.
        /// </summary>
        private readonly List<AM3CarListRecord> _carListRecords = new List<AM3CarListRecord>() ;
    }
}
