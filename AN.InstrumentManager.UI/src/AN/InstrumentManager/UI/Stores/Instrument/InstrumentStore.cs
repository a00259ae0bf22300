/*
 * Holds the connection and named-scale collections that the reducer rebuilds and StoreManager
 * writes as JSON. Clone builds new arrays, copying each element's Id, address, serial and name, so
 * a handler can replace collections on the copy without touching the input store. A null
 * NamedScales stays null in the clone.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

using AN.InstrumentManager.UI.Stores.Instrument.Models;

namespace AN.InstrumentManager.UI.Stores.Instrument
{
    public class InstrumentStore
    {
        public IEnumerable<RennedorVisionConnection> RennedorVisionConnections = new RennedorVisionConnection[0];
        public IEnumerable<ScaleNames> NamedScales = new ScaleNames[0];

        public InstrumentStore Clone()
        {
            // Unique states need to be cloned explicitly to avoid mutation of previous stores.
            return new InstrumentStore()
            {
                RennedorVisionConnections =  this.RennedorVisionConnections.Select(c => new RennedorVisionConnection
                {
                    Id = c.Id,
                    TcpAddress = c.TcpAddress
                }).ToArray(),
                NamedScales = this.NamedScales?.Select(s =>
                    new ScaleNames()
                    {
                        Id = s.Id,
                        SerialNumber = s.SerialNumber,
                        Name = s.Name
                    }).ToArray()
            };
        }
        
        /// <summary>
        /// Runs after Json.NET fills the fields, so JSON with null or absent collections still
        /// leaves empty arrays.
        /// </summary>
        [OnDeserialized]
        internal void OnDeserializedMethod(StreamingContext context)
        {
            NamedScales = NamedScales ?? new ScaleNames[0];
            RennedorVisionConnections = RennedorVisionConnections ?? new RennedorVisionConnection[0];
        }
    }
}
