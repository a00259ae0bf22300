/*
 * Adds deleting many results in one request.
 */
using System.Collections.Generic;

namespace RENNEDOR.Vision.Driver
{
    public interface IPMAVisionScale : IScale
    {
        bool DeleteJobResults(IEnumerable<string> ids);
    }
}
