/*
 * Relays mix commands from SignalR clients to a scale instrument and pushes that instrument's
 * status and action events back to clients. Each command writes a start log, then runs on a
 * Task.Factory.StartNew task against the instrument that the ScaleBrand setting selects at that
 * moment. StartMix and ResumeMix first move the event subscription onto the current hub. That
 * subscription lives in static fields shared by all hub instances, so events reach clients through
 * whichever hub started or resumed last. The other commands leave the subscription as it is, and
 * GetDevices ignores the setting and asks the RENNEDOR7500Scale driver directly.
 */
using AN.InstrumentManager.Common.Contracts;
using AN.InstrumentManager.UI.Helpers;
using AN.InstrumentManager.UI.Properties;
using System;
using System.Linq;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;
using System.Threading.Tasks;

namespace AN.InstrumentManager.UI.SignalR
{
    public class PMAV7500Hub : ScaleHub
    {
        /// <summary>
        /// Evaluated on every access, so a changed ScaleBrand setting takes effect on the next
        /// command. Both sides are compared upper-cased, so the match ignores letter case:
        /// "mettler" or "Mettler" selects MettlerInstrument, and any other brand value selects
        /// PMAV7500Instrument.
        /// </summary>
        private IMixInstrument Instrument
        {
            get
            {
                if (Settings.Default.ScaleBrand.ToUpperInvariant().Equals("METTLER"))
                {
                    return InstrumentDriverHelper.MettlerInstrument;
                }
                return InstrumentDriverHelper.PMAV7500Instrument;
            }
        }

        /// <summary>
        /// Runs on whatever thread the instrument raises WeightStatusReceived on, and hands the
        /// MixStatus payload unchanged to clients through UpdateStatus.
        /// </summary>
        private void OnWeightStatusReceived(object sender, Common.EventArgs.GenericEventArgs<MM.Mix.Process.MixStatus> args)
        {
            LogHelper.LogInfo("[signalR rennedorV7500Hub] <OnWeightStatusReceived>", "start");
            this.Clients.UpdateStatus(args.EventData);
            LogHelper.LogInfo("[signalR rennedorV7500Hub] <OnWeightStatusReceived>", "finish");
        }
        /// <summary>
        /// Same pattern as OnWeightStatusReceived, forwarding the MixActions payload through
        /// RequestActionExecution.
        /// </summary>
        private void OnScaleActionReceived(object sender, Common.EventArgs.GenericEventArgs<MM.Mix.Process.MixActions> args)
        {
            LogHelper.LogInfo("[signalR rennedorV7500Hub] <OnScaleActionReceived>", "start");
            this.Clients.RequestActionExecution(args.EventData);
            LogHelper.LogInfo("[signalR rennedorV7500Hub] <OnScaleActionReceived>", "finish");
        }

        /// <summary>
        /// Static, so shared by every hub instance: the lock serializes swaps, and the two fields
        /// record the one hub and instrument currently wired together. Both start null, so the
        /// first subscription detaches nothing.
        /// </summary>
        private static readonly object SubscriptionLock = new object();
        private static PMAV7500Hub subscribedHub;
        private static IMixInstrument subscribedInstrument;

        /// <summary>
        /// Replaces the hub previously subscribed to instrument events with this one.
        /// </summary>
        private void SubscribeToInstrument(IMixInstrument instrument)
        {
            // Detaching uses the stored hub's delegates rather than this one's, because -= only
            // removes a handler bound to the same instance. Pairing the old hub with the old
            // instrument also unhooks correctly when the brand setting has changed since the last
            // subscription.
            lock (SubscriptionLock)
            {
                if (subscribedHub != null && subscribedInstrument != null)
                {
                    subscribedInstrument.WeightStatusReceived -= subscribedHub.OnWeightStatusReceived;
                    subscribedInstrument.ScaleActionReceived -= subscribedHub.OnScaleActionReceived;
                }
                // The earlier pair was removed just above, so subscribing the same hub to the same
                // instrument again does not stack handlers.
                instrument.WeightStatusReceived += this.OnWeightStatusReceived;
                instrument.ScaleActionReceived += this.OnScaleActionReceived;
                subscribedHub = this;
                subscribedInstrument = instrument;
            }
        }

        public Task<MM.Mix.Process.MixLog> StartMix(string clientName, string connectionId, MM.Mix.Process.MixLog log, int layerNumber)
        {
            LogHelper.LogInfo("[signalR rennedorV7500Hub] <StartMix>", "start");
            // The start log is written on the calling thread. The finish log is written only after
            // StartMix returns on the task, so an exception skips it and faults the returned task.
            return Task.Factory.StartNew(
                () =>
                {
                    // Handlers are attached before the mix starts so no early event is lost. Each
                    // StartMix or ResumeMix call replaces the previous hub's subscription, so
                    // each event reaches clients once.
                    this.SubscribeToInstrument(this.Instrument);
                    var value = this.Instrument.StartMix(log, layerNumber);
                    LogHelper.LogInfo("[signalR rennedorV7500Hub] <StartMix>", "finish");
                    return value;
                });
        }
        public Task<MM.Mix.Process.MixLog> ResumeMix(string clientName, string connectionId, MM.Mix.Process.MixLog log, int layerNumber)
        {
            LogHelper.LogInfo("[signalR rennedorV7500Hub] <ResumeMix>", "start");
            return Task.Factory.StartNew(
                () =>
                {
                    // Same order as StartMix: the subscription moves to this hub before the
                    // instrument resumes.
                    this.SubscribeToInstrument(this.Instrument);
                    var value = this.Instrument.ResumeMix(log, layerNumber);
                    LogHelper.LogInfo("[signalR rennedorV7500Hub] <ResumeMix>", "finish");
                    return value;
                });
        }
        public Task GetDevices(string clientName, string connectionId)
        {
            LogHelper.LogInfo("[signalR rennedorV7500Hub] <GetDevices>", "start");
            return Task.Factory.StartNew(
                () =>
                {
                    // Looks up the driver by instrument type rather than through the Instrument
                    // property, so the ScaleBrand setting does not affect what is reported.
                    var driver = InstrumentDriverHelper.GetInstrumentDriver(Common.Enums.InstrumentType.RENNEDOR7500Scale);
                    // With no active instrument the error is logged and thrown inside the task,
                    // faulting it, and the finish log is not written.
                    if (driver.ActiveInstrument == null)
                    {
                        var exception = new ApplicationException("No active instruments connected");
                        LogHelper.LogError("[signalR rennedorV7500Hub] <GetDevices>", exception, exception.Message);
                        throw exception;
                    }

                    // Only the Id and Name of the active instrument are packed into an anonymous
                    // object as the task's result.
                    var value = new { driver.ActiveInstrument.Id, driver.ActiveInstrument.Name };
                    LogHelper.LogInfo("[signalR rennedorV7500Hub] <GetDevices>", "finish");
                    return value;
                });
        }
        public Task<MM.Mix.Process.MixLog> PauseMix(string clientName, string connectionId)
        {
            LogHelper.LogInfo("[signalR rennedorV7500Hub] <PauseMix>", "start");
            return Task.Factory.StartNew(
                () =>
                {
                    // Pausing does not touch the subscription, so events keep flowing through the
                    // hub that last started or resumed a mix.
                    var value = this.Instrument.PauseMix();
                    LogHelper.LogInfo("[signalR rennedorV7500Hub] <PauseMix>", "finish");
                    return value;
                });
        }
        public Task<MM.Mix.Process.MixLog> CompleteMix(string clientName, string connectionId)
        {
            LogHelper.LogInfo("[signalR rennedorV7500Hub] <CompleteMix>", "start");
            return Task.Factory.StartNew(
                () =>
                {
                    var value = this.Instrument.CompleteMix();
                    LogHelper.LogInfo("[signalR rennedorV7500Hub] <CompleteMix>", "finish");
                    return value;
                });
        }
        public Task<MM.Mix.Process.MixLayer> NextLayer(string clientName, string connectionId, MM.Mix.Process.MixLayer layer)
        {
            LogHelper.LogInfo("[signalR rennedorV7500Hub] <NextLayer>", "start");
            return Task.Factory.StartNew(() =>
            {
                // The client-supplied layer is passed straight to the instrument, and the layer it
                // returns becomes the task's result.
                var value = this.Instrument.NextLayer(layer);
                LogHelper.LogInfo("[signalR rennedorV7500Hub] <NextLayer>", "finish");
                return value;
            });
        }
        public Task<MM.Mix.Process.MixLog> CompleteLayer(string clientName, string connectionId, bool cancelled)
        {
            LogHelper.LogInfo("[signalR rennedorV7500Hub] <CompleteLayer>", "start");
            return Task.Factory.StartNew(
                () =>
                {
                    // The cancelled flag is forwarded unchanged, and the returned log becomes the
                    // task's result.
                    var value = this.Instrument.CompleteLayer(cancelled);
                    LogHelper.LogInfo("[signalR rennedorV7500Hub] <CompleteLayer>", "finish");
                    return value;
                });
        }
        public Task<MM.Mix.Process.MixLayer> NextToner(string clientName, string connectionId)
        {
            LogHelper.LogInfo("[signalR rennedorV7500Hub] <NextToner>", "start");
            return Task.Factory.StartNew(
                () =>
                {
                    var value = this.Instrument.NextToner();
                    LogHelper.LogInfo("[signalR rennedorV7500Hub] <NextToner>", "finish");
                    return value;
                });
        }
        public Task<MM.Mix.Process.MixLayer> Skip(string clientName, string connectionId)
        {
            LogHelper.LogInfo("[signalR rennedorV7500Hub] <Skip>", "start");
            return Task.Factory.StartNew(
                () =>
                {
                    var value = this.Instrument.Skip();
                    LogHelper.LogInfo("[signalR rennedorV7500Hub] <Skip>", "finish");
                    return value;
                });
        }
        public Task<MM.Mix.Process.MixLayer> Recalculate(string clientName, string connectionId)
        {
            LogHelper.LogInfo("[signalR rennedorV7500Hub] <Recalculate>", "start");
            return Task.Factory.StartNew(
                () =>
                {
                    var value = this.Instrument.Recalculate();
                    LogHelper.LogInfo("[signalR rennedorV7500Hub] <Recalculate>", "finish");
                    return value;
                });
        }
        public Task<MM.Mix.Process.MixLayer> UpdateBatchIdForActiveToner(string clientName, string connectionId, string tonerCode, string batchId)
        {
            LogHelper.LogInfo("[signalR rennedorV7500Hub] <UpdateBatchIdForActiveToner>", "start");
            return Task.Factory.StartNew(
                () =>
                {
                    // tonerCode and batchId go to the instrument exactly as received, and this hub
                    // does not check them.
                    var value = this.Instrument.UpdateBatchIdForActiveToner(tonerCode, batchId);
                    LogHelper.LogInfo("[signalR rennedorV7500Hub] <UpdateBatchIdForActiveToner>", "finish");
                    return value;
                });
        }
    }
}
