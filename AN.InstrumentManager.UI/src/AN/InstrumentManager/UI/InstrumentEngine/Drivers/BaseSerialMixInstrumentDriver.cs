/*
 * Base for serial mix drivers that passes the disconnected flag, scale brand and COM port
 * unchanged to the instrument engine given to its constructor.
 */
namespace AN.InstrumentManager.UI.InstrumentEngine.Drivers
{
    public abstract class BaseSerialMixInstrumentDriver : ISerialMixInstrumentDriver
    {
        private readonly IInstrumentEngine _engine;

        public BaseSerialMixInstrumentDriver(IInstrumentEngine engine)
        {
            _engine = engine;
        }

        public void SetComPortConfig(bool useDisconnected, string scaleBrand, string comPort)
        {
            _engine.SetComPortConfig(useDisconnected, scaleBrand, comPort);
        }
    }
}
