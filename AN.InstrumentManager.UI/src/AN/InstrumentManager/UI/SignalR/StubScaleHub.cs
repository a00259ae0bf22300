/*
 * Hub that drives the stub scale instrument and driver held by InstrumentDriverHelper. Each mix
 * operation (start, resume, pause, complete, layer and toner steps, batch update and weight
 * setting) is forwarded to the instrument on a background task, and the instrument's result is
 * returned. Weight status events go to the hub that most recently started or resumed a mix. A
 * static lock and field keep one handler from these hubs attached across hub instances, and each
 * status reaches only that hub's caller through UpdateStatus. Exceptions thrown by the instrument
 * or driver fault the returned task.
 */
using AN.InstrumentManager.Common.Contracts;
using AN.InstrumentManager.Common.EventArgs;
using AN.InstrumentManager.Common.Exceptions;
using AN.InstrumentManager.UI.Helpers;
using AN.InstrumentManager.UI.Instruments;
using AN.MM.Mix.Process;
using Microsoft.AspNet.SignalR;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace AN.InstrumentManager.UI.SignalR
{
    public class StubScaleHub : ScaleHub
    {
        /// <summary>
        /// Both are read from the helper on every access, so every hub instance acts on whatever
        /// the helper holds at that moment.
        /// </summary>
        private IInstrumentDriver Driver => InstrumentDriverHelper.StubScaleDriver;
        private StubScaleInstrument Instrument => InstrumentDriverHelper.StubScaleInstrument;

        /// <summary>
        /// These are static so that all StubScaleHub instances share one subscription; the lock
        /// keeps concurrent start and resume calls from attaching two handlers or losing track of
        /// one.
        /// </summary>
        private static readonly object subscriptionLock = new object();
        /// <summary>
        /// Holds the hub whose handler is attached, or null before the first start or resume.
        /// </summary>
        private static StubScaleHub subscribedHub;

        /// <summary>
        /// Replaces the previously attached weight handler with this hub's handler.
        /// </summary>
        private void SubscribeWeightStatus()
        {
            lock (subscriptionLock)
            {
                // The old handler is removed before the new one is added, so a hub that subscribes
                // twice still ends up with only one attached handler.
                if (subscribedHub != null)
                    Instrument.WeightStatusReceived -= subscribedHub.Instrument_WeightReceived;
                Instrument.WeightStatusReceived += Instrument_WeightReceived;
                subscribedHub = this;
            }
        }

        /// <summary>
        /// Clients.Caller is the connection that called StartMix or ResumeMix on this hub instance,
        /// so statuses go to that client only, on whatever thread raises the event.
        /// </summary>
        private void Instrument_WeightReceived(object sender, GenericEventArgs<MixStatus> args)
        {
            LogHelper.LogInfo("[signalR stubScaleHub] <WeightStatusReceived>", "start");
            Clients.Caller.UpdateStatus(args.EventData);
            LogHelper.LogInfo("[signalR stubScaleHub] <WeightStatusReceived>", "finish");
        }

        /// <summary>
        /// Start mix process
        /// </summary>
        /// <returns></returns>
        public Task<MixLog> StartMix(string clientName, string connectionId, MixLog log, int layerNumber)
        {
            LogHelper.LogInfo("[signalR stubScaleHub] <StartMix>", "start");

            Task<MixLog> result = Task.Factory.StartNew(() =>
            {
                // The handler attached by the previous start or resume is replaced by this one.
                SubscribeWeightStatus();

                // The handler is attached before the mix starts, so statuses raised while StartMix
                // runs already reach the client.
                var mixLog = Instrument.StartMix(log, layerNumber);

                LogHelper.LogInfo("[signalR stubScaleHub] <StartMix>", "finish");
                return mixLog;
            });

            return result;
        }

        /// <summary>
        /// Resumes mix process provided with the current log.
        /// </summary>
        /// <param name="log"></param>
        /// <param name="layerNumber"></param>
        /// <returns></returns>
        public Task<MixLog> ResumeMix(string clientName, string connectionId, MixLog log, int layerNumber)
        {
            LogHelper.LogInfo("[signalR stubScaleHub] <ResumeMix>", "start");

            Task<MixLog> result = Task.Factory.StartNew(() =>
            {
                // Same subscription as StartMix, replacing the previously attached handler.
                SubscribeWeightStatus();

                // The instrument continues from the supplied log and layer number and returns the
                // updated log.
                var mixLog = Instrument.ResumeMix(log, layerNumber);

                LogHelper.LogInfo("[signalR stubScaleHub] <ResumeMix>", "finish");
                return mixLog;
            });

            return result;
        }

        /// <summary>
        /// Get names of available scales
        /// </summary>
        /// <returns></returns>
        public Task GetDevices(string clientName, string connectionId)
        {
            LogHelper.LogInfo("[signalR stubScaleHub] <GetDevices>", "start");

            Task result = Task.Factory.StartNew(() =>
            {
                var driver = Driver;
                
                // With no active instrument, the exception is logged and rethrown inside the task,
                // so the returned task faults and the client's call fails.
                if (driver.ActiveInstrument == null)
                {
                    var ex = new ApplicationException("No active instruments connected");
                    LogHelper.LogError("[signalR stubScaleHub] <GetDevices>", ex, ex.Message);
                    throw ex;
                }

                // Only the active instrument's Id and Name are reported, under camel-case member
                // names.
                var devices = new
                {
                    activeDeviceId = driver.ActiveInstrument.Id,
                    activeDeviceName = driver.ActiveInstrument.Name
                };

                LogHelper.LogInfo("[signalR stubScaleHub] <GetDevices>", "finish");
                return devices;
            });

            return result;
        }

        /// <summary>
        /// Pause mix process
        /// </summary>
        /// <returns></returns>
        public Task<MixLog> PauseMix(string clientName, string connectionId)
        {
            LogHelper.LogInfo("[signalR stubScaleHub] <PauseMix>", "start");

            Task<MixLog> result = Task.Factory.StartNew(() =>
            {
                // Pausing leaves the weight handler attached, so statuses still go to the hub that
                // started or resumed the mix.
                var mixLog = Instrument.PauseMix();

                LogHelper.LogInfo("[signalR stubScaleHub] <PauseMix>", "finish");
                return mixLog;
            });

            return result;
        }

        /// <summary>
        /// Complete mix process
        /// </summary>
        /// <returns></returns>
        public Task<MixLog> CompleteMix(string clientName, string connectionId)
        {
            LogHelper.LogInfo("[signalR stubScaleHub] <CompleteMix>", "start");

            Task<MixLog> result = Task.Factory.StartNew(() =>
            {
                // Completing also leaves the handler in place; the next start or resume replaces
                // it.
                var mixLog = Instrument.CompleteMix();

                LogHelper.LogInfo("[signalR stubScaleHub] <CompleteMix>", "finish");
                return mixLog;
            });

            return result;
        }

        /// <summary>
        /// Move to next layer
        /// </summary>
        /// <returns></returns>
        public Task<MixLayer> NextLayer(string clientName, string connectionId, MixLayer layer)
        {
            LogHelper.LogInfo("[signalR stubScaleHub] <NextLayer>", "start");

            Task<MixLayer> result = Task.Factory.StartNew(() =>
            {
                // The layer is passed unchanged, and the layer the instrument returns is handed
                // back to the client.
                var mixLayer = Instrument.NextLayer(layer);

                LogHelper.LogInfo("[signalR stubScaleHub] <NextLayer>", "finish");
                return mixLayer;
            });

            return result;
        }

        /// <summary>
        /// Complete a layer
        /// </summary>
        /// <returns></returns>
        public Task<MixLog> CompleteLayer(string clientName, string connectionId, bool cancelled)
        {
            LogHelper.LogInfo("[signalR stubScaleHub] <CompleteLayer>", "start");

            Task<MixLog> result = Task.Factory.StartNew(() =>
            {
                // The cancelled flag is forwarded as given; how a cancelled layer differs is up to
                // the instrument.
                var mixLog = Instrument.CompleteLayer(cancelled);

                LogHelper.LogInfo("[signalR stubScaleHub] <CompleteLayer>", "finish");
                return mixLog;
            });

            return result;
        }

        /// <summary>
        /// Next toner
        /// </summary>
        /// <returns></returns>
        public Task<MixLayer> NextToner(string clientName, string connectionId)
        {
            LogHelper.LogInfo("[signalR stubScaleHub] <NextToner>", "start");

            Task<MixLayer> result = Task.Factory.StartNew(() =>
            {
                // This takes no arguments and returns the layer the instrument gives back after
                // moving to the next toner.
                var mixLayer = Instrument.NextToner();

                LogHelper.LogInfo("[signalR stubScaleHub] <NextToner>", "finish");
                return mixLayer;
            });

            return result;
        }

        /// <summary>
        /// Skip rest of this layer 
        /// </summary>
        /// <returns></returns>
        public Task<MixLayer> Skip(string clientName, string connectionId)
        {
            LogHelper.LogInfo("[signalR stubScaleHub] <Skip>", "start");

            Task<MixLayer> result = Task.Factory.StartNew(() =>
            {
                // Skipping returns the layer the instrument gives back once the rest of the
                // current layer is skipped.
                var mixLayer = Instrument.Skip();

                LogHelper.LogInfo("[signalR stubScaleHub] <Skip>", "finish");
                return mixLayer;
            });

            return result;
        }

        /// <summary>
        /// Recalculate layer
        /// </summary>
        /// <returns></returns>
        public Task<MixLayer> Recalculate(string clientName, string connectionId)
        {
            LogHelper.LogInfo("[signalR stubScaleHub] <Recalculate>", "start");

            Task<MixLayer> result = Task.Factory.StartNew(() =>
            {
                // Recalculation is done entirely by the instrument, and its resulting layer is
                // returned.
                var mixLayer = Instrument.Recalculate();

                LogHelper.LogInfo("[signalR stubScaleHub] <Recalculate>", "finish");
                return mixLayer;
            });

            return result;
        }

        /// <summary>
        /// Update the batch id for the active toner
        /// </summary>
        /// <param name="tonerCode"></param>
        /// <param name="batchId"></param>
        /// <returns></returns>
        public Task<MixLayer> UpdateBatchIdForActiveToner(string clientName, string connectionId, string tonerCode, string batchId)
        {
            LogHelper.LogInfo("[signalR stubScaleHub] <UpdateBatchIdForActiveToner>", "start");

            Task<MixLayer> result = Task.Factory.StartNew(() =>
            {
                // The toner code and batch id are forwarded unchanged, and the updated layer comes
                // back.
                var mixLayer = Instrument.UpdateBatchIdForActiveToner(tonerCode, batchId);

                LogHelper.LogInfo("[signalR stubScaleHub] <UpdateBatchIdForActiveToner>", "finish");
                return mixLayer;
            });

            return result;
        }

        /// <summary>
        /// Sets the weight on the stub scale.
        /// </summary>
        /// <returns></returns>
        public Task SetWeight(string clientName, string connectionId, double weight)
        {
            LogHelper.LogInfo("[signalR stubScaleHub] <SetWeight>", "start");

            Task result = Task.Factory.StartNew(() =>
            {
                // If the instrument raises WeightStatusReceived as a result, the status goes to
                // the caller of the last start or resume, not necessarily to this caller.
                Instrument.SetWeight(weight);

                LogHelper.LogInfo("[signalR stubScaleHub] <SetWeight>", "finish");
            });

            return result;
        }
    }
}
