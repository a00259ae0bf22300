using System.Collections.Generic;

namespace AN.Drivers.Variable.Interfaces
{
    /// <summary>
    /// The worklist of the instrument with the given serial number.
    /// </summary>
    public interface IWorklist : IList<IWorklistRecord>
    {
        string SerialNumber { get; }
    }
}
