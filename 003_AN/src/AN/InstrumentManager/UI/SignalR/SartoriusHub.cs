namespace AN.InstrumentManager.UI.SignalR
{
    using System.Threading.Tasks;
    using AN.InstrumentManager.Common.EventArgs;
    using AN.InstrumentManager.UI.Helpers;

    /// <summary>
    /// Hub exposing the shared SartoriusInstrument from InstrumentDriverHelper, so every client of
    /// this hub drives the same scale.
    /// </summary>
    public class SartoriusHub : ScaleHub
    {
        private void OnWeightReceived(object sender, GenericEventArgs<double> args)
        {
            LogHelper.LogInfo("[signalR sartoriusHub] <OnWeightReceived>", "start");

            // Readings go to every client of this hub, not only the one that called Connect.
            Clients.UpdateStatus(args.EventData);

            LogHelper.LogInfo("[signalR sartoriusHub] <OnWeightReceived>", "finish");
        }

        public Task<bool> Connect()
        {
            LogHelper.LogInfo("[signalR sartoriusHub] <Connect>", "start");

            // we want this to return immediately, so we run it on another thread
            return Task.Factory.StartNew(() =>
                {
                    // The handler is attached before connecting so readings that arrive as soon as
                    // the scale connects are forwarded; each call to Connect adds another
                    // subscription, and Disconnect removes only one.
                    InstrumentDriverHelper.SartoriusInstrument.OnWeightReceived += OnWeightReceived;
                    // The instrument's Connect returns true even when the scale fails to connect,
                    // so clients cannot rely on this result.
                    bool connected = InstrumentDriverHelper.SartoriusInstrument.Connect();
                    LogHelper.LogInfo("[signalR sartoriusHub] <Connect>", "finish");
                    return connected;
                });
        }

        public Task<bool> SetWeight(double value)
        {
            LogHelper.LogInfo("[signalR sartoriusHub] <SetWeight>", "start");

            return Task.Factory.StartNew(() =>
                {
                    bool result = InstrumentDriverHelper.SartoriusInstrument.SetWeight(value);
                    LogHelper.LogInfo("[signalR sartoriusHub] <SetWeight>", "finish");
                    return result;
                });
        }

        public Task Disconnect()
        {
            LogHelper.LogInfo("[signalR sartoriusHub] <Disconnect>", "start");

            return Task.Factory.StartNew(() =>
                {
                    // Unsubscribing comes before the driver disconnect so no reading is pushed to
                    // clients during or after teardown.
                    InstrumentDriverHelper.SartoriusInstrument.OnWeightReceived -= OnWeightReceived;
                    InstrumentDriverHelper.SartoriusInstrument.Disconnect();
                    LogHelper.LogInfo("[signalR sartoriusHub] <Disconnect>", "finish");
                });
        }
    }
}
