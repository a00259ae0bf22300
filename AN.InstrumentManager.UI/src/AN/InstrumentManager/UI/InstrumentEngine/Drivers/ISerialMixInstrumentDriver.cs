/*
 * Single-method contract that hands a driver a disconnected-mode flag, a scale brand and a COM
 * port name.
 */
using AN.InstrumentManager.Common.Contracts;
using AN.InstrumentManager.Common.DataEntities;

namespace AN.InstrumentManager.UI.InstrumentEngine.Drivers
{
    public interface ISerialMixInstrumentDriver
    {
        void SetComPortConfig(bool useDisconnected, string scaleBrand, string comPort);
    }
}
