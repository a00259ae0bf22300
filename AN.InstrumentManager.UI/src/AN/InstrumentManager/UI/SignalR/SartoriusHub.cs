/*
 * Exposes the Sartorius instrument to SignalR clients. Connect, SetWeight and Disconnect each run
 * the instrument command on a pool task, and weight readings are pushed to clients through
 * UpdateStatus. A static forwarding method, together with a static field holding the hub that last
 * called Connect, links the long-lived instrument event to a hub instance.
 */
namespace AN.InstrumentManager.UI.SignalR
{
    using System.Threading.Tasks;
    using AN.InstrumentManager.Common.EventArgs;
    using AN.InstrumentManager.UI.Helpers;

    public class SartoriusHub : ScaleHub
    {
        /// <summary>
        /// The hub whose clients receive readings; each Connect sets it, and Disconnect leaves it
        /// in place.
        /// </summary>
        private static SartoriusHub subscribedHub;

        /// <summary>
        /// Static, so the same delegate is removed and added from any hub instance, which keeps one
        /// subscription on the instrument.
        /// </summary>
        private static void ForwardWeightReceived(object sender, GenericEventArgs<double> args)
        {
            SartoriusHub hub = subscribedHub;
            if (hub != null)
            {
                hub.OnWeightReceived(sender, args);
            }
        }

        private void OnWeightReceived(object sender, GenericEventArgs<double> args)
        {
            LogHelper.LogInfo("[signalR sartoriusHub] <OnWeightReceived>", "start");

            // Sends the weight to the UpdateStatus client method of this hub's clients.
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
                    // the scale connects are forwarded; it is removed first, so repeated Connect
                    // calls keep one subscription.
                    subscribedHub = this;
                    InstrumentDriverHelper.SartoriusInstrument.OnWeightReceived -= ForwardWeightReceived;
                    InstrumentDriverHelper.SartoriusInstrument.OnWeightReceived += ForwardWeightReceived;
                    // The instrument's Connect reports whether the scale is connected.
                    bool connected = InstrumentDriverHelper.SartoriusInstrument.Connect();
                    LogHelper.LogInfo("[signalR sartoriusHub] <Connect>", "finish");
                    return connected;
                });
        }

        public Task<bool> SetWeight(double value)
        {
            LogHelper.LogInfo("[signalR sartoriusHub] <SetWeight>", "start");

            // Returns a task at once; its result is the instrument's SetWeight result, which is
            // false when the scale is not connected.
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
                    // Detached before disconnecting so no further readings are forwarded;
                    // subscribedHub is not cleared.
                    InstrumentDriverHelper.SartoriusInstrument.OnWeightReceived -= ForwardWeightReceived;
                    InstrumentDriverHelper.SartoriusInstrument.Disconnect();
                    LogHelper.LogInfo("[signalR sartoriusHub] <Disconnect>", "finish");
                });
        }
    }
}
