/*
 * The records of one worklist, tagged with the serial number of the instrument the worklist
 * belongs to.
 */
using System.Collections.Generic;
using AN.Drivers.Variable.Interfaces;

namespace AN.Drivers.Variable.Info
{
    public class Worklist : List<IWorklistRecord>, IWorklist
    {
        public string SerialNumber { get; }

        public Worklist(string serialNumber)
        {
            SerialNumber = serialNumber;
        }
    }
}
