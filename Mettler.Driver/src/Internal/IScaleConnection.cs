/*
 * Contract for a line-based scale channel: observable incoming lines, outgoing commands and
 * connection state.
 */
using System;

namespace Mettler.Driver.Internal
{
    public interface IScaleConnection : IObservable<string>, IDisposable
    {
        void SendCommand(string command);

        bool IsConnected();

        bool Connect();
    }
}
