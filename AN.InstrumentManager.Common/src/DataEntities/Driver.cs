/*
 * Groups a driver's internal name and display name with the instruments it lists.
 */
namespace AN.InstrumentManager.Common.DataEntities
{
    using System.Collections.Generic;

    public class Driver
    {
        public string DisplayName { get; set; }
        public string Name { get; set; }

        public List<JsonInstrument> Instruments { get; set; }

    }
}
