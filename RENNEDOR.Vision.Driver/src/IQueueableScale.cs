/*
 * Extends the scale contract with a bulk delete of stored job results, given their ids.
 */
using System.Collections.Generic;



namespace RENNEDOR.Vision.Driver
{
    public interface IQueueableScale : IScale
    {
        bool DeleteJobResults(IEnumerable<string> ids);
    }
}
