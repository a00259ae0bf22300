using System.Collections.Generic;
using System.Linq;

using AN.InstrumentManager.UI.Stores.Extensions.Models;
using AN.InstrumentManager.UI.Stores.Instrument;

namespace AN.InstrumentManager.UI.Stores.Extensions
{
    public static class InstrumentStoreExtensions
    {
        /// <summary>
        /// Connections come first, then named scales whose Name is not yet listed, which are
        /// flagged as discovered.
        /// </summary>
        public static List<RennedorVisionCombined> GetRennedorVisionInstruments(this InstrumentStore instrumentStore)
        {
            var namedScales = instrumentStore.NamedScales;

            var combined = new List<RennedorVisionCombined>();

            // Get explicitly defined tcp address connections.
            foreach (var rennedorVisionConnection in instrumentStore.RennedorVisionConnections)
            {
                // ScaleNames is a struct, so a connection with no matching named scale gets the
                // default entry from FirstOrDefault and a null Name.
                var name = namedScales
                    .FirstOrDefault(x => x.Id != null && x.Id == rennedorVisionConnection.Id).Name;

                var model = new RennedorVisionCombined
                {
                    Id = rennedorVisionConnection.Id,
                    TcpAddress = rennedorVisionConnection.TcpAddress,
                    Name = name,
                    SerialNumber = null,
                    IsDiscovered = false,
                };
                combined.Add(model);
            }

            // Look for instruments we have discovered as well that we do not add and add them.
            foreach (var namedScale in namedScales)
            {
                // Matching is by Name, so two scales with equal names, or a null name matching an
                // unnamed connection, appear once only.
                if (combined.Any(x => x.Name == namedScale.Name)) continue;

                // Were not part of the connections list - just add it now.
                var addNewScaleName = new RennedorVisionCombined
                {
                    Id = default(System.Guid?),
                    TcpAddress = null,
                    Name = namedScale.Name,
                    SerialNumber = namedScale.SerialNumber,
                    IsDiscovered = true,
                };
                combined.Add(addNewScaleName);
            }

            return combined;
        }
    }
}
