/*
 * Offers SignalR hub methods through which client applications list connected instruments, hand
 * over and fetch worklists, pick the active instrument, raise tray notifications and shut the
 * application down. The logger and instrument engine come from the SimpleIoc container when the
 * hub is built. The worklist methods share IMCache slots through WorklistHelper. Incoming
 * unmeasured records are merged into the WorklistInstrument slot; after a successful sync with the
 * active instrument, the WorklistClientApp slot is read, pushed to the caller and then removed.
 * The instrument and worklist methods do their work through Task.Factory.StartNew and report the
 * outcome to the caller through a client event.
 */
using System;
using System.Collections.Generic;

using System.Linq;

namespace AN.InstrumentManager.UI.SignalR
{
    using System.Diagnostics;
    using System.Threading;
    using System.Threading.Tasks;

    using AN.IM.Shared.Logger;
    using AN.InstrumentManager.Common;
    using AN.InstrumentManager.Common.Contracts;
    using AN.InstrumentManager.Common.DataEntities;
    using AN.InstrumentManager.Common.Enums;
    using AN.InstrumentManager.Common.Exceptions;
    using AN.InstrumentManager.Common.Infos;
    using AN.InstrumentManager.UI.Caching;
    using AN.InstrumentManager.UI.Extensions;
    using AN.InstrumentManager.UI.Helpers;
    using AN.InstrumentManager.UI.InstrumentEngine;
    using AN.InstrumentManager.UI.Properties;

    using Microsoft.Owin.Hosting.Services;

    using Newtonsoft.Json;

    public class InstrumentManagerHub : BaseHub
    {
        #region Fields

        private readonly ILogger _logger;

        private IInstrumentEngine _instrumentEngine;

        #endregion

        /// <summary>
        /// Both services are pulled from the SimpleIoc default container, so they must be
        /// registered there before a client invokes any method.
        /// </summary>
        public InstrumentManagerHub()
        {
            _logger = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<ILogger>();
            _instrumentEngine = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<IInstrumentEngine>();
        }

        /// <summary>
        /// Lists each driver that has an active instrument or a cached worklist for its type,
        /// together with its instruments. The client name is resolved with the hub context's
        /// connection id. The result is pushed to that client through
        /// GetActiveInstrumentsAndWorklistsEvent and also returned as the task result.
        /// </summary>
        public Task<WorklistPresentData> GetActiveInstrumentsAndWorklists(string clientName, string connectionId)
        {
            this._logger.LogInfo("Start");

            this._logger.LogInfo("requested by client " + clientName + ", connection id " + this.Context.ConnectionId + ".");

            var task = Task.Factory.StartNew(
                () =>
                    {
                        var client = GetClientName(clientName, this.Context.ConnectionId);
                        var drivers = new List<Driver>();

                        try
                        {
                            // ToList takes a snapshot of the drivers before the loop starts.
                            foreach (var driver in this._instrumentEngine.GetDrivers().ToList())
                            {
                                if ((driver.ActiveInstrument != null) || IMCache.Cache.HasWorklist(driver.InstrumentType, CacheKeys.WorklistInstrument))
                                {
                                    var jsonInstruments = new List<JsonInstrument>();

                                    // A driver with no instrument list still appears, with an
                                    // empty instrument list.
                                    if (driver.Instruments != null)
                                    {
                                        // The filter drops only instruments whose runtime type is
                                        // exactly IMixInstrumentV2. MaximumWeight below comes from
                                        // instruments that are an IMixInstrumentV2 and is null for
                                        // all others.
                                        foreach (var instrument in driver.Instruments.Where(x => x.GetType() != typeof(IMixInstrumentV2)))
                                        {
                                            // IsConnected is always true, and WorklistPresent uses
                                            // the instrument's own type rather than the driver's.
                                            // DisplayName falls back to instrument.Name when
                                            // InstrumentNameHelper returns null.
                                            jsonInstruments.Add(
                                                new JsonInstrument
                                                    {
                                                        ConnectionType = instrument.ConnectionType,
                                                        InstrumentType = driver.InstrumentType.GetNameString(),
                                                        DisplayName =
                                                            InstrumentNameHelper.GetInstrumentName(
                                                                instrument.SerialNumber,
                                                                driver.InstrumentType) ?? instrument.Name,
                                                        Id = instrument.Id,
                                                        SerialNumber = instrument.SerialNumber,
                                                        IsConnected = true,
                                                        WorklistPresent =
                                                            IMCache.Cache.HasWorklist(
                                                                instrument.InstrumentType,
                                                                CacheKeys.WorklistInstrument),
                                                        MaximumWeight = (instrument as IMixInstrumentV2)?.MaximumWeight
                                                    });
                                        }
                                    }

                                    drivers.Add(
                                        new Driver
                                            {
                                                DisplayName = driver.DisplayName,
                                                Name = driver.InstrumentType.GetNameString(),
                                                Instruments = jsonInstruments,
                                            });
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure is only logged. Drivers collected before it are still
                            // sent, so the client can receive a partial list.
                            this._logger.LogError(ex.Message, ex);
                        }

                        var item = new WorklistPresentData { Drivers = drivers };

                        // The event goes to the resolved client first, and then the same object
                        // becomes the task result.
                        Clients[client].GetActiveInstrumentsAndWorklistsEvent(item);
                        this._logger.LogInfo("Finish");
                        
                        return item;
                    });
            
            return task;
        }

        /// <summary>
        /// Merges the client's worklist into the cache, syncs the active instrument of that type,
        /// and answers with the client-app cache entry. The answer carries a null worklist when
        /// there is no active instrument or the sync reports failure.
        /// </summary>
        public Task<SyncWorklistData> SyncWorklist(
            string clientName,
            string connectionId,
            string newWorklistJson,
            string instrumentType)
        {
            this._logger.LogInfo("Start");
            this._logger.LogInfo("Invoked by " + clientName + ", connection ID " + connectionId + " for instrument type " + instrumentType);

            var localTokenSource = new CancellationTokenSource();

            // The type name is mapped on the calling thread, before the work is scheduled.
            var instrumentTypeMapped = instrumentType.GetByName();

            var task = Task.Factory.StartNew(
                () =>
                    {
                        // The tray icon shows the sync state until ResetTrayUIIcon runs near the
                        // end.
                        MessageHelper.SetTrayUIIconSync();

                        // Stays empty when the driver has no active instrument, and the release
                        // step further down is then skipped.
                        var serialNumber = string.Empty;
                        var client = GetClientName(clientName, connectionId);

                        var driver = this._instrumentEngine.GetDriver(instrumentTypeMapped);

                        if (driver.ActiveInstrument != null)
                        {
                            serialNumber = driver.ActiveInstrument.SerialNumber;
                        }

                        var newWorklist = JsonConvert.DeserializeObject<Worklist>(newWorklistJson);
                        // Records with a null or empty name are renamed to unknown before the
                        // merge.
                        newWorklist.WorklistRecords.ForEach(r =>
                        {
                            if (string.IsNullOrEmpty(r.Name))
                            {
                                r.Name = "unknown";
                            }
                        });

                        _logger.LogInfo($"Worklist {newWorklist.WorklistName} deserialized containing {newWorklist.WorklistRecords.Count} records");

                        // Worklist already cached for this instrument type; it is combined below
                        // with the incoming unmeasured records and the active serial number.
                        var existingWorklist = WorklistHelper.GetFromCache(instrumentTypeMapped, CacheKeys.WorklistInstrument);

                        var recordsToMerge = newWorklist.Clone() as Worklist;

                        // If Clone does not yield a Worklist, the cache is left as it is, but the
                        // sync below still runs.
                        if (recordsToMerge != null)
                        {
                            //We need to determine which records to take from the new list, and which ones to be taken from the existing list
                            //For that, we do a comparison of what is measured or not
                            recordsToMerge.WorklistRecords.RemoveAll(wlr => wlr.Measured);

                            //Once we removed all records irrelevant for the new list, we can use the logic that exists, we just pass no driver
                            WorklistHelper.SaveToCache(
                                WorklistHelper.CombineWorklists(recordsToMerge, existingWorklist, serialNumber),
                                instrumentTypeMapped,
                                CacheKeys.WorklistInstrument);
                        }

                        // Refreshes the tray worklist display after the merge; it is refreshed
                        // again after the client-app entry has been removed.
                        MessageHelper.UpdateTrayUIWorkList();
                        
                        // Takes Item1 of Synchronize's result as the success flag, and stays false
                        // when there is no active instrument.
                        var sync = false;

                        if (driver.ActiveInstrument != null)
                        {
                            //We synchronize only the active instrument with new worklist
                            sync = WorklistHelper.Synchronize(driver.ActiveInstrument, driver, _logger, localTokenSource).Item1;
                        }

                        Worklist responseWorklist = null;

                        if(sync)
                        {
                            //Give the driver time to fill the cache
                            //It's possible that we run into race-conditions where we're trying to read the cache before it
                            //was updated by the driver. Applications in the past experienced this issue, however,
                            //if the sync is provided, we are able to delay the execution until the sync was completed and 
                            //are guaranteed to have the proper cache filled after this.
                            responseWorklist = WorklistHelper.GetFromCache(instrumentTypeMapped, CacheKeys.WorklistClientApp);
                        }

                        // The active instrument is released only when one was found at the start.
                        if (!string.IsNullOrWhiteSpace(serialNumber))
                        {
                            InstrumentHelper.ReleaseInstrument(InstrumentManagerInfo.SignalRHub, serialNumber);
                        }

                        this._logger.LogInfo($"Worklist sent to client {client}.");

                        var item = new SyncWorklistData { Worklist = responseWorklist, InstrumentType = instrumentType, SerialNumber = serialNumber };
                        
                        Clients[client].SyncWorklistEvent(item);
                        // The client-app entry is cleared once the response has been pushed, so it
                        // serves only this reply.
                        WorklistHelper.RemoveFromCache(instrumentTypeMapped, CacheKeys.WorklistClientApp);

                        MessageHelper.UpdateTrayUIWorkList();
                        MessageHelper.ResetTrayUIIcon();

                        return item;
                    }, localTokenSource.Token);

            // This is logged as soon as the task is scheduled, not when the work has finished.
            this._logger.LogInfo("Finish");

            return task;
        }

        /// <summary>
        /// Behaves the same as SyncWorklist and answers through the same SyncWorklistEvent.
        /// </summary>
        public Task<SyncWorklistData> SetWorklist(string clientName, string connectionId, string newWorklistJson, string instrumentType)
        {
            return this.SyncWorklist(clientName, connectionId, newWorklistJson, instrumentType);
        }

        /// <summary>
        /// Fetches the worklist without sending one. It syncs the active instrument of the type and
        /// answers with the client-app cache entry, or with a null worklist when there is no active
        /// instrument or the sync fails. The reply goes out through GetWorklistEvent and as the
        /// task result.
        /// </summary>
        public Task<SyncWorklistData> GetWorklist(string clientName, string connectionId, string instrumentType)
        {
            this._logger.LogInfo("Invoked by " + clientName + ", connection ID " + connectionId + " for instrument type " + instrumentType);

            var instrumentTypeMapped = instrumentType.GetByName();

            return Task.Factory.StartNew(
                () =>
                    {
                        var driver = this._instrumentEngine.GetDriver(instrumentTypeMapped);
                        var serialNumber = driver.ActiveInstrument?.SerialNumber ?? string.Empty;
                        Worklist worklist = null;

                        // The active instrument's measured records come back through a sync, as in SyncWorklist.
                        if (driver.ActiveInstrument != null && WorklistHelper.Synchronize(driver.ActiveInstrument, driver, this._logger, new CancellationTokenSource()).Item1)
                        {
                            worklist = WorklistHelper.GetFromCache(instrumentTypeMapped, CacheKeys.WorklistClientApp);
                        }

                        // Unlike in SyncWorklist, the release is called here even when the serial
                        // number is empty.
                        InstrumentHelper.ReleaseInstrument(InstrumentManagerInfo.SignalRHub, serialNumber);

                        var item = new SyncWorklistData { Worklist = worklist, InstrumentType = instrumentType, SerialNumber = serialNumber };
                        Clients[GetClientName(clientName, connectionId)].GetWorklistEvent(item);
                        // Cleared after the push, the same as in SyncWorklist.
                        WorklistHelper.RemoveFromCache(instrumentTypeMapped, CacheKeys.WorklistClientApp);
                        MessageHelper.UpdateTrayUIWorkList();

                        return item;
                    });
        }

        /// <summary>
        /// Finds the driver's instrument by serial number, makes it active by its Id, and confirms
        /// this to the client with the serial number.
        /// </summary>
        public Task SetActiveInstrument(string clientName, string connectionId, string instrumentType, string serialNumber)
        {
            this._logger.LogInfo("Invoked by " + clientName + ", connection ID " + connectionId + " for " + instrumentType + " " + serialNumber);

            var instrumentTypeMapped = instrumentType.GetByName();

            return Task.Factory.StartNew(
                () =>
                    {
                        var driver = this._instrumentEngine.GetDriver(instrumentTypeMapped);
                        var instrument = driver?.Instruments.FirstOrDefault(i => i.SerialNumber == serialNumber);
                        // A missing driver also ends up here. The exception faults the returned
                        // task instead of reaching the caller directly.
                        if (instrument == null)
                        {
                            throw new NoActiveInstrumentException($"Instrument '{serialNumber}' of type '{instrumentType}' not connected.");
                        }

                        driver.SetActiveInstrument(instrument.Id);
                        Clients[GetClientName(clientName, connectionId)].SetActiveInstrumentEvent(serialNumber);
                    });
        }

        /// <summary>
        /// Runs synchronously. isError selects an error entry; otherwise the entry is
        /// informational.
        /// </summary>
        public void ShowNotification(string clientName, string message, bool isError)
        {
            this._logger.LogInfo("Invoked by " + clientName);
            MessageHelper.NotifyTrayUI(message, isError ? EventLogEntryType.Error : EventLogEntryType.Information);
        }

        public void ExitInstrumentManager(string clientName)
        {
            this._logger.LogInfo("Invoked by " + clientName);
            // Shutdown is marshalled onto the application's dispatcher thread, and Invoke blocks
            // the hub call until it returns.
            System.Windows.Application.Current.Dispatcher.Invoke(() => System.Windows.Application.Current.Shutdown());
        }
    }
}
