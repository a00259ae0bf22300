/*
 * Driver-set contract: CleanDrivers and InitializeDrivers take no arguments, two events report
 * updates and clearing, drivers are listed or fetched by InstrumentType, and SetComPortConfig
 * mirrors ISerialMixInstrumentDriver's three settings.
 */
using AN.InstrumentManager.Common.Enums;
using System;
using System.Collections.Generic;
using AN.InstrumentManager.Common.Contracts;

namespace AN.InstrumentManager.UI.InstrumentEngine
{
    public interface IInstrumentEngine
    {
        void CleanDrivers();
        void InitializeDrivers();
        event Action OnInstrumentsUpdated;
        event Action OnInstrumentsCleared;
        IEnumerable<IInstrumentDriver> GetDrivers();
        IInstrumentDriver GetDriver(InstrumentType instrumentType);
        void SetComPortConfig(bool useDisconnected, string scaleBrand, string comPort);
    }
}
