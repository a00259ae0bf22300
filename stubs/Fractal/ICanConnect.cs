// Stand-in for the Fractal instrument SDK, which can't be had here: a simulated instrument that
// runs in-process (see Instruments/AM3Device). This file: an instrument the host can connect to.
using System.Collections.Generic;

namespace SELROTEC.DDC.Fractal
{
    public interface ICanConnect
    {
        string Make { get; }

        string Model { get; }

        string InstrumentId { get; }

        bool Connected { get; }

        /// <summary>
        /// Version facts of the instrument, e.g. "CatalogNr" and "Firmware".
        /// </summary>
        IDictionary<string, object> DriverVersions { get; }

        void Connect();

        void Disconnect();
    }
}
