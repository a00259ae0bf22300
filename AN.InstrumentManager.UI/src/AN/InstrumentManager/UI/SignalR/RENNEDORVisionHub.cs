/*
 * Exposes mix operations of vision instruments to SignalR clients. Each operation comes as a pair:
 * one overload passes a null id, which targets the first active instrument, and the other targets
 * a given id. Every call resolves its instrument afresh through GetInstrument from the driver's
 * instrument list. The operation then runs on a Task.Factory.StartNew task between start and
 * finish logs. No instrument events are subscribed here, so results travel only as task return
 * values.
 */
using AN.InstrumentManager.Common.Contracts;
using AN.InstrumentManager.UI.Helpers;
using AN.InstrumentManager.UI.Instruments;
using RENNEDOR.Vision.Driver.Model;
using System;
using System.Linq;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;
using System.Threading.Tasks;

namespace AN.InstrumentManager.UI.SignalR
{
    public class RENNEDORVisionHub : ScaleHub
    {
        /// <summary>
        /// Read from InstrumentDriverHelper on every access, so each lookup sees the driver's
        /// current instrument list.
        /// </summary>
        private IInstrumentDriver Driver => InstrumentDriverHelper.RENNEDORVisionDriver;

        public Task<MM.Mix.Process.MixLog> StartMix(string clientName, string connectionId, MM.Mix.Process.MixLog log)
        {
            // Passing null makes GetInstrument pick the first active instrument.
            return this.StartMix(clientName, connectionId, log, null);
        }
        public Task<MM.Mix.Process.MixLog> StartMix(string clientName, string connectionId, MM.Mix.Process.MixLog log, string instrumentId)
        {
            LogHelper.LogInfo("[signalR rennedorVisionHub] <StartMix>", "start");
            return Task.Factory.StartNew(
                () =>
                {
                    // Resolved inside the task, so an unknown id surfaces as a faulted task
                    // carrying the ArgumentException, and the finish log is skipped.
                    var instrument = this.GetInstrument(instrumentId);
                    var value = instrument.StartMix(log);
                    LogHelper.LogInfo("[signalR rennedorVisionHub] <StartMix>", "finish");
                    return value;
                });
        }
        public Task<ResultInfo> Sync(string clientName, string connectionId, MM.Mix.Process.SyncRequest request)
        {
            return this.Sync(clientName, connectionId, request, null);
        }
        public Task<ResultInfo> Sync(string clientName, string connectionId, MM.Mix.Process.SyncRequest request, string instrumentId)
        {
            LogHelper.LogInfo("[signalR rennedorVisionHub] <Sync>", "start");
            return Task.Factory.StartNew(
                () =>
                {
                    var instrument = this.GetInstrument(instrumentId);
                    var value = instrument.Sync(request);
                    LogHelper.LogInfo("[signalR rennedorVisionHub] <Sync>", "finish");
                    return value;
                });
        }
        public Task ClearResults(string clientName, string connectedId, MM.Mix.Process.SyncRequest request)
        {
            return this.ClearResults(clientName, connectedId, request, null);
        }
        public Task ClearResults(string clientName, string connectedId, MM.Mix.Process.SyncRequest request, string instrumentId)
        {
            LogHelper.LogInfo("[signalR rennedorVisionHub] <ClearResults>", "start");
            return Task.Factory.StartNew(
                () =>
                {
                    var instrument = this.GetInstrument(instrumentId);
                    // ClearResults returns nothing, so the task completes without a value.
                    instrument.ClearResults(request);
                    LogHelper.LogInfo("[signalR rennedorVisionHub] <ClearResults>", "finish");
                });
        }
        public Task<int> DeleteMix(string clientName, string connectionId, MM.Mix.Process.DeleteMixRequest request)
        {
            return this.DeleteMix(clientName, connectionId, request, null);
        }
        public Task<int> DeleteMix(string clientName, string connectionId, MM.Mix.Process.DeleteMixRequest request, string instrumentId)
        {
            LogHelper.LogInfo("[signalR rennedorVisionHub] <DeleteMix>", "start");
            return Task.Factory.StartNew(
                () =>
                {
                    var instrument = this.GetInstrument(instrumentId);
                    // The instrument's int result is passed back as is.
                    var value = instrument.DeleteMix(request);
                    LogHelper.LogInfo("[signalR rennedorVisionHub] <DeleteMix>", "finish");
                    return value;
                });
        }

        /// <summary>
        /// Null id picks the first active instrument; otherwise the id must match exactly. Matches
        /// that are not RENNEDORVisionInstrument count as not found.
        /// </summary>
        private RENNEDORVisionInstrument GetInstrument(string instrumentId)
        {
            // FirstOrDefault stops at the first match before the type check, so when that match is
            // another instrument type a later match is not tried. Example: with instrument X
            // active but of another type and vision instrument Y also active, a null id throws
            // instead of returning Y.
            var instrument = (instrumentId == null
                ? this.Driver.Instruments.FirstOrDefault(i => i.IsActive) as RENNEDORVisionInstrument
                : this.Driver.Instruments.FirstOrDefault(i => i.Id == instrumentId) as RENNEDORVisionInstrument);
            if (instrument == null)
            {
                // instrumentId is passed as the exception's parameter name, so a null id yields an
                // exception with no parameter name.
                throw new ArgumentException("Unrecognized instrumentId", instrumentId);
            }
            return instrument;
        }
    }
}
