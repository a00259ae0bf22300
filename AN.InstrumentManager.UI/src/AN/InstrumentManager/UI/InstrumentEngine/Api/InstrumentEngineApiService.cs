/*
 * Exposes an instrument engine to the UI. It turns the engine's drivers and their connected
 * instruments into Driver and JsonInstrument records, reloads drivers on request and fetches two
 * specific driver types. The constructor subscribes to the engine's updated and cleared events and
 * re-raises both as one OnInstrumentsUpdated event, and Dispose removes those subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AN.InstrumentManager.Common.Contracts;
using AN.InstrumentManager.Common.DataEntities;
using AN.InstrumentManager.Common.Enums;
using AN.InstrumentManager.Common.Extensions;
using AN.InstrumentManager.UI.Caching;
using AN.InstrumentManager.UI.Helpers;
using AN.InstrumentManager.UI.InstrumentEngine.Drivers;

namespace AN.InstrumentManager.UI.InstrumentEngine.Api
{
    public class InstrumentEngineApiService : IInstrumentEngineApiService, IDisposable
    {
        private bool _disposed;
        private readonly IInstrumentEngine _instrumentEngine;

        public event Action OnInstrumentsUpdated;

        public InstrumentEngineApiService(IInstrumentEngine instrumentEngine)
        {
            this._instrumentEngine = instrumentEngine;
            // Both engine events go to the same handler, so listeners see a clear as an update.
            // The subscriptions keep this service referenced by the engine until it is disposed.
            this._instrumentEngine.OnInstrumentsUpdated += this.InstrumentsUpdated;
            this._instrumentEngine.OnInstrumentsCleared += this.InstrumentsUpdated;
        }

        public IEnumerable<Driver> GetDrivers(IEnumerable<InstrumentType> supportedInstrumentTypes)
        {
            List<Driver> driverList = new List<Driver>();
            // A driver is kept only if its type is in supportedInstrumentTypes and its instrument
            // list is non-null and non-empty.
            using (IEnumerator<IInstrumentDriver> enumerator = this._instrumentEngine.GetDrivers().Where(d => supportedInstrumentTypes.Contains(d.InstrumentType)).Where(d =>
       {
         IList<IInstrument> instruments = d.Instruments;
         return instruments != null && instruments.Any();
       }).GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    IInstrumentDriver driver = enumerator.Current;
                    // Only connected instruments are mapped, after FilterBySerialNumber has been
                    // applied to them.
                    List<JsonInstrument> list = (driver.Instruments ?? new List<IInstrument>()).Where(c => c.IsConnected).FilterBySerialNumber().Select(instrument =>
                  {
                        JsonInstrument jsonInstrument = new JsonInstrument()
                        {
                            ConnectionType = instrument.ConnectionType,
                            InstrumentType = driver.InstrumentType.GetNameString(),
                            Id = instrument.Id
                        };
                        // Uses the helper's name for this serial number and type when it returns
                        // one, and falls back to the instrument's own Name when it returns null.
                        jsonInstrument.DisplayName = InstrumentNameHelper.GetInstrumentName(instrument.SerialNumber, driver.InstrumentType) ?? instrument.Name;
                        jsonInstrument.SerialNumber = instrument.SerialNumber;
                        // Set to true without reading the instrument, because the filter above
                        // lets only connected instruments through.
                        jsonInstrument.IsConnected = true;
                        jsonInstrument.WorklistPresent = IMCache.Cache.HasWorklist(instrument.InstrumentType, CacheKeys.WorklistInstrument);
                        // MaximumWeight is filled only for instruments implementing
                        // IMixInstrumentV2. For all others it stays null.
                        IMixInstrumentV2 mixInstrumentV2 = instrument as IMixInstrumentV2;
                        Decimal? maximumWeight;
                        if (mixInstrumentV2 == null)
                        {
                            maximumWeight = new Decimal?();
                        }
                        else
                            maximumWeight = mixInstrumentV2.MaximumWeight;
                        jsonInstrument.MaximumWeight = maximumWeight;
                        return jsonInstrument;
                    }).ToList();
                    // Drops a driver when none of its instruments survive, so a driver whose two
                    // instruments are both disconnected produces no entry.
                    if (list.Any())
                    {
                        driverList.Add(new Driver()
                        {
                            DisplayName = driver.DisplayName,
                            Name = driver.InstrumentType.GetNameString(),
                            Instruments = list
                        });
                    }
                }
            }
            return driverList;
        }

        public void ReloadDrivers()
        {
            // Clears the existing drivers before initializing new ones, so the engine does not
            // keep both old and new drivers at once.
            this._instrumentEngine.CleanDrivers();
            this._instrumentEngine.InitializeDrivers();
        }

        public MettlerDriver GetMettlerDriver()
        {
            // The as-cast yields null when no driver is returned or when the driver is of another
            // class.
            return this._instrumentEngine.GetDriver(InstrumentType.MettlerBBA) as MettlerDriver;
        }

        public RENNEDOR7500Driver GetRENNEDOR7500Driver()
        {
            return this._instrumentEngine.GetDriver(InstrumentType.RENNEDOR7500Scale) as RENNEDOR7500Driver;
        }

        private void InstrumentsUpdated()
        {
            // Copies the delegate to a local first, so an unsubscribe between the null check and
            // the call cannot cause a null invocation.
            Action instrumentsUpdated = this.OnInstrumentsUpdated;
            if (instrumentsUpdated == null)
                return;
            instrumentsUpdated();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (this._disposed)
                return;
            // Unsubscribes only on the Dispose path. The finalizer path does not touch the engine,
            // which is a managed object.
            if (disposing)
            {
                this._instrumentEngine.OnInstrumentsUpdated -= this.InstrumentsUpdated;
                this._instrumentEngine.OnInstrumentsCleared -= this.InstrumentsUpdated;
            }
            // Setting this flag makes later Dispose calls do nothing.
            this._disposed = true;
        }

        public void Dispose()
        {
            this.Dispose(true);
            // Finalization is skipped because cleanup has already run.
            GC.SuppressFinalize(this);
        }

        ~InstrumentEngineApiService()
        {
            this.Dispose(false);
        }
    }
}
