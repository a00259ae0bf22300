/*
 * Turns each instrument action into a new Store. When the action has the wrong type or a guard
 * rejects it, a handler returns the input instance unchanged; otherwise it returns a Clone whose
 * connection and named-scale arrays are rebuilt. Named scales link to configured connections by a
 * shared Id, while discovered ones carry only a SerialNumber and a null Id. The constructor
 * registers each handler with ReducerBase, so Dispatch routes actions here by type.
 */
using System;
using System.Linq;

using AN.InstrumentManager.UI.Stores.Base;
using AN.InstrumentManager.UI.Stores.Instrument.Actions;
using AN.InstrumentManager.UI.Stores.Instrument.Models;

namespace AN.InstrumentManager.UI.Stores.Instrument
{
    public class InstrumentReducer : ReducerBase
    {
        public InstrumentReducer()
        {
            RegisterActionHandler<AddRennedorConnectionAction>(AddRennedorConnectionHandler);
            RegisterActionHandler<AddDiscoveredRennedorConnectionAction>(AddDiscoveredRennedorConnectionHandler);
            RegisterActionHandler<DeleteRennedorConnectionAction>(DeleteRennedorConnectionHandler);
            RegisterActionHandler<RenameRennedorConnectionAction>(RenameRennedorConnectionHandler);
            RegisterActionHandler<EditRennedorConnectionAction>(EditRennedorConnectionHandler);
            RegisterActionHandler<UpgradeToScaleNamesAction>(UpgradeToScaleNamesHandler);
        }

        /// <summary>
        /// Adds a connection and a named scale sharing the action's Id, which the delete and edit
        /// handlers later match on. Example: Id G, name Lab and address A yield connection {G, A}
        /// and scale {G, null serial, Lab}.
        /// </summary>
        internal static Store AddRennedorConnectionHandler(object action, Store store)
        {
            if (!(action is AddRennedorConnectionAction rennedorConnectionAction)) return store;

            // An address that is already stored stops the add and returns the same store instance;
            // names are not compared.
            if (store.InstrumentStore.RennedorVisionConnections.Any(x =>
                x.TcpAddress == rennedorConnectionAction.TcpAddress)) return store;

            var newStore = store.Clone();

            var uuid = rennedorConnectionAction.Id;

            newStore.InstrumentStore.RennedorVisionConnections = store.InstrumentStore.RennedorVisionConnections
                .Union(new[]
                {
                    new RennedorVisionConnection()
                    {
                        Id = uuid,
                        TcpAddress = rennedorConnectionAction.TcpAddress
                    }
                })
                .ToArray();

            // With ?. a null NamedScales stays null and gets no new scale.
            newStore.InstrumentStore.NamedScales = newStore.InstrumentStore.NamedScales
                ?.Union(new[]
                    {
                        new ScaleNames()
                        {
                            Id = uuid,
                            SerialNumber = null,
                            Name = rennedorConnectionAction.Name,
                        }
                    })
                    .ToArray();

            return newStore;
        }
        /// <summary>
        /// Adds only a named scale with a null Id and no connection, so
        /// GetRennedorVisionInstruments can list it as a discovered row unless a row with that name
        /// already exists.
        /// </summary>
        internal static Store AddDiscoveredRennedorConnectionHandler(object action, Store store)
        {
            if (!(action is AddDiscoveredRennedorConnectionAction rennedorConnectionAction)) return store;

            // Don't attempt to store a discovered instrument connection if we already have it in list.
            if (store.InstrumentStore.RennedorVisionConnections.Count(x => 
                x.TcpAddress == rennedorConnectionAction.SerialNumber) > 0) return store;

            var newStore = store.Clone();

            newStore.InstrumentStore.NamedScales = newStore.InstrumentStore.NamedScales
                ?.Union(new []
                    { 
                        new ScaleNames()
                        {
                            Id = null,
                            SerialNumber = rennedorConnectionAction.SerialNumber, 
                            Name = rennedorConnectionAction.Name, 
                        }
                    })
                    .ToArray();

            return newStore;
        }

        /// <summary>
        /// Drops the connection and the scale that share the action's Id; scales with a null Id are
        /// kept. An unknown Id still returns a fresh clone with the same contents.
        /// </summary>
        internal static Store DeleteRennedorConnectionHandler(object action, Store store)
        {
            if (!(action is DeleteRennedorConnectionAction rennedorConnectionAction)) return store;

            var newStore = store.Clone();
            newStore.InstrumentStore.RennedorVisionConnections = newStore.InstrumentStore.RennedorVisionConnections
                .Where(c => c.Id != rennedorConnectionAction.Id)
                .ToArray();
            newStore.InstrumentStore.NamedScales = newStore.InstrumentStore.NamedScales
                .Where(x => x.Id == null || x.Id != rennedorConnectionAction.Id)
                .ToArray();

            return newStore;
        }

        /// <summary>
        /// Replaces every scale that has the action's serial with one entry holding the new name
        /// and a null Id. Example: scales {null, S1, Old} and {G, null, Lab} with (S1, New) become
        /// {G, null, Lab} then {null, S1, New}.
        /// </summary>
        internal static Store RenameRennedorConnectionHandler(object action, Store store)
        {
            if (!(action is RenameRennedorConnectionAction rennedorConnectionAction)) return store;
            // ScaleNames is a struct, so when no scale has this serial FirstOrDefault yields a
            // default entry whose SerialNumber is null, and the store is returned unchanged.
            var serialNumber = store.InstrumentStore.NamedScales
                .FirstOrDefault(c => c.SerialNumber == rennedorConnectionAction.SerialNumber).SerialNumber;

            if (serialNumber == null) return store;

            var newStore = store.Clone();
            newStore.InstrumentStore.NamedScales = newStore.InstrumentStore.NamedScales
                .Where(c => c.SerialNumber != rennedorConnectionAction.SerialNumber)
                .Union(new[]
                {
                    new ScaleNames()
                    {
                        Id = null,
                        SerialNumber = serialNumber,
                        Name = rennedorConnectionAction.NewName
                    },
                })
                .ToArray();
            return newStore;
        }

        /// <summary>
        /// Swaps the connection with the action's Id for one with the new address, and swaps its
        /// Id-linked scale for one with the new name. If nothing has that Id, both entries are
        /// still added, and no duplicate-address check runs.
        /// </summary>
        internal static Store EditRennedorConnectionHandler(object action, Store store)
        {
            if (!(action is EditRennedorConnectionAction rennedorConnectionAction)) return store;

            // A null address leaves the store unchanged, name included.
            if (rennedorConnectionAction.TcpAddress == null) return store;

            var newStore = store.Clone();
            newStore.InstrumentStore.RennedorVisionConnections = store.InstrumentStore.RennedorVisionConnections
                .Where(c => c.Id != rennedorConnectionAction.Id)
                .Union(new[]
                {
                    new RennedorVisionConnection()
            {
                Id = rennedorConnectionAction.Id,
                    TcpAddress = rennedorConnectionAction.TcpAddress,
                },
                })
                .ToArray();
            // Union appends the rebuilt items after the untouched ones, so an edited entry moves
            // to the end of its list.
            newStore.InstrumentStore.NamedScales = newStore.InstrumentStore.NamedScales
                .Where(c => c.Id == null || c.Id != rennedorConnectionAction.Id)
                .Union(new[]
                {
                    new ScaleNames()
                    {
                        Id = rennedorConnectionAction.Id,
                        SerialNumber = null,
                        Name = rennedorConnectionAction.Name
                    },
                })
                .ToArray();
            return newStore;
        }

        /// <summary>
        /// When no named scales exist, creates one per connection with that connection's Id and a
        /// null serial and name, and copies the connections. Example: connections {G1, A1} and {G2,
        /// A2} give scales {G1} and {G2}.
        /// </summary>
        internal static Store UpgradeToScaleNamesHandler(object action, Store store)
        {
            if (!(action is UpgradeToScaleNamesAction)) return store;

            // Signal that we are up-to-date.
            if (store.InstrumentStore.NamedScales.Any()) return store;

            var newStore = store.Clone();
            var namedScales = new System.Collections.Generic.List<ScaleNames>();
            var rennedorVisions = new System.Collections.Generic.List<RennedorVisionConnection>();
            foreach (var rennedorVisionConnection in store.InstrumentStore.RennedorVisionConnections)
            {
                namedScales.Add(new ScaleNames()
                {
                    Id = rennedorVisionConnection.Id,
                    SerialNumber = null
                });
                rennedorVisions.Add(new RennedorVisionConnection()
                {
                    Id = rennedorVisionConnection.Id,
                    TcpAddress = rennedorVisionConnection.TcpAddress
                });
            }

            // Only the clone's collections are replaced; the input store keeps its arrays.
            newStore.InstrumentStore.NamedScales = namedScales.ToArray();
            newStore.InstrumentStore.RennedorVisionConnections = rennedorVisions.ToArray();
            
            return newStore;
        }
    }
}
