/*
 * Sets the contract shared by all drivers: connect to or disconnect from a BYKConnection and query
 * the link state. It also exposes the native driver name and version and looks up an instrument by
 * serial number. All three command execution events use the same InstrumentConnectionHandler.
 */
using System;

namespace AN.Drivers.LORVENEX.Interfaces
{
    public interface IBaseDriver : IDisposable
    {
        BYKConnection CurrentConnection { get; }    
        String NativeDriver { get; }
        System.Version NativeVersion { get; }

        event InstrumentConnectionHandler CommandExecutionStarted;
        event InstrumentConnectionHandler CommandExecutionFailed;
        event InstrumentConnectionHandler CommandExecutionFinished;

        void Connect(BYKConnection connection);
        void Disconnect();
        bool IsConnected();
        void Dispose(bool disposing);
        void Dispose();
        BYKConnection GetInstrumentBySerialNumber(int serialNumber);
    }
}
