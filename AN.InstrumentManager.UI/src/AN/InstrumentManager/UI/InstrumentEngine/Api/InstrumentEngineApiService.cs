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
    /// <summary>
    /// Groups the engine's connected instruments by driver for the UI and relays engine change
    /// events.
    /// </summary>
    public class InstrumentEngineApiService : IInstrumentEngineApiService, IDisposable
    {
        private bool _disposed;
        private readonly IInstrumentEngine _instrumentEngine;

        public event Action OnInstrumentsUpdated;

        public InstrumentEngineApiService(IInstrumentEngine instrumentEngine)
        {
            this._instrumentEngine = instrumentEngine;
            // Updates and clears both raise the same OnInstrumentsUpdated, so subscribers cannot
            // tell them apart and must re-query GetDrivers.
            this._instrumentEngine.OnInstrumentsUpdated += (Action)this.InstrumentsUpdated;
            this._instrumentEngine.OnInstrumentsCleared += (Action)this.InstrumentsUpdated;
        }

        public IEnumerable<Driver> GetDrivers(IEnumerable<InstrumentType> supportedInstrumentTypes)
        {
            List<Driver> driverList = new List<Driver>();
            using (IEnumerator<IInstrumentDriver> enumerator = ((IEnumerable<IInstrumentDriver>)((IEnumerable<IInstrumentDriver>)this._instrumentEngine.GetDrivers()).Where<IInstrumentDriver>((Func<IInstrumentDriver, bool>)(d => ((IEnumerable<InstrumentType>)supportedInstrumentTypes).Contains<InstrumentType>(d.InstrumentType)))).Where<IInstrumentDriver>((Func<IInstrumentDriver, bool>)(d =>
       {
         IList<IInstrument> instruments = d.Instruments;
         return instruments != null && ((IEnumerable<IInstrument>)instruments).Any<IInstrument>();
       })).GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    IInstrumentDriver driver = enumerator.Current;
                    List<JsonInstrument> list = ((IEnumerable<IInstrument>)(driver.Instruments ?? (IList<IInstrument>)new List<IInstrument>())).Where<IInstrument>((Func<IInstrument, bool>)(c => c.IsConnected)).FilterBySerialNumber().Select<IInstrument, JsonInstrument>((Func<IInstrument, JsonInstrument>)(instrument =>
                  {
                        JsonInstrument jsonInstrument = new JsonInstrument()
                        {
                            ConnectionType = instrument.ConnectionType,
                            InstrumentType = driver.InstrumentType.GetNameString(),
                            Id = instrument.Id
                        };
                        // Falls back to the instrument's own name when the helper has no name for
                        // this serial number.
                        jsonInstrument.DisplayName = InstrumentNameHelper.GetInstrumentName(instrument.SerialNumber, driver.InstrumentType) ?? instrument.Name;
                        jsonInstrument.SerialNumber = instrument.SerialNumber;
                        jsonInstrument.IsConnected = true;
                        // The worklist flag is looked up by the instrument's own type, so
                        // instruments of the same type all report the same value.
                        jsonInstrument.WorklistPresent = IMCache.Cache.HasWorklist(instrument.InstrumentType, CacheKeys.WorklistInstrument);
                        IMixInstrumentV2 mixInstrumentV2 = (object)instrument as IMixInstrumentV2;
                        JsonInstrument jsonInstrument1 = jsonInstrument;
                        Decimal? nullable1;
                        // Only IMixInstrumentV2 instruments report a maximum weight; for all
                        // others it stays null.
                        if (mixInstrumentV2 == null)
                        {
                            Decimal? nullable2 = new Decimal?();
                            nullable1 = nullable2;
                        }
                        else
                            nullable1 = mixInstrumentV2.MaximumWeight;
                        Decimal? nullable3 = nullable1;
                        jsonInstrument1.MaximumWeight = nullable3;
                        return jsonInstrument;
                    })).ToList<JsonInstrument>();
                    // Drivers whose instruments are all disconnected are left out, so an empty
                    // result means no connected instrument of the requested types.
                    if (((IEnumerable<JsonInstrument>)list).Any<JsonInstrument>())
                    {
                        Driver driver1 = new Driver()
                        {
                            DisplayName = driver.DisplayName,
                            Name = driver.InstrumentType.GetNameString(),
                            Instruments = list
                        };
                        driverList.Add(driver1);
                    }
                }
            }
            return (IEnumerable<Driver>)driverList;
        }

        public void ReloadDrivers()
        {
            // Drivers are cleaned before initialising, and each step can raise
            // OnInstrumentsUpdated.
            this._instrumentEngine.CleanDrivers();
            this._instrumentEngine.InitializeDrivers();
        }

        public MettlerDriver GetMettlerDriver()
        {
            // Returns null when no driver is registered for the type or it is not a MettlerDriver.
            return this._instrumentEngine.GetDriver(InstrumentType.MettlerBBA) as MettlerDriver;
        }

        public RENNEDOR7500Driver GetRENNEDOR7500Driver()
        {
            return this._instrumentEngine.GetDriver(InstrumentType.RENNEDOR7500Scale) as RENNEDOR7500Driver;
        }

        private void InstrumentsUpdated()
        {
            // The handler is copied first so an unsubscribe between the null check and the call
            // cannot cause a null invocation.
            Action instrumentsUpdated = this.OnInstrumentsUpdated;
            if (instrumentsUpdated == null)
                return;
            instrumentsUpdated();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (this._disposed)
                return;
            // The engine's handlers keep this object reachable, so only Dispose detaches it; the
            // finalizer path leaves the engine untouched.
            if (disposing)
            {
                this._instrumentEngine.OnInstrumentsUpdated -= (Action)this.InstrumentsUpdated;
                this._instrumentEngine.OnInstrumentsCleared -= (Action)this.InstrumentsUpdated;
            }
            this._disposed = true;
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize((object)this);
        }

        ~InstrumentEngineApiService()
        {
            this.Dispose(false);
        }
    }
}
