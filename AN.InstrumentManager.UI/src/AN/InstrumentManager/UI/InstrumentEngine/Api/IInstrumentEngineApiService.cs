/*
 * Contract for reaching drivers: GetDrivers takes the supported instrument types, ReloadDrivers
 * takes nothing, two getters return the Mettler and RENNEDOR7500 drivers as concrete types, and
 * OnInstrumentsUpdated is parameterless.
 */
using AN.InstrumentManager.Common.DataEntities;
using AN.InstrumentManager.Common.Enums;
using System;
using System.Collections.Generic;
using AN.InstrumentManager.UI.InstrumentEngine.Drivers;

namespace AN.InstrumentManager.UI.InstrumentEngine.Api
{
    public interface IInstrumentEngineApiService
    {
        event Action OnInstrumentsUpdated;
        IEnumerable<Driver> GetDrivers(IEnumerable<InstrumentType> supportedInstrumentTypes);
        void ReloadDrivers();
        MettlerDriver GetMettlerDriver();
        RENNEDOR7500Driver GetRENNEDOR7500Driver();
    }
}
