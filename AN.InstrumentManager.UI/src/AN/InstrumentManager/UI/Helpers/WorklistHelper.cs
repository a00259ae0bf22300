/*
 * Synchronizes worklists between an instrument driver and two caches kept per instrument type, and
 * converts worklists between the internal Worklist model and the driver library's work-list types.
 * Synchronize reads the device worklist, which claims the instrument and marks the sync Started.
 * It splits the records into measured and unmeasured, appends the measured ones to the client-app
 * cache, merges the unmeasured ones with the pending instrument cache and writes that merge back
 * to the device, which releases the claim. Driver reads and writes are retried with a two-second
 * pause after a failed attempt, and failures become localized messages in the string half of the
 * returned tuples. The Construct variants and CompleteWorklistWithDefault pad the unmeasured
 * records with generated placeholder records up to a fixed number of slots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using AN.InstrumentManager.Common.Contracts;
using AN.InstrumentManager.Common.DataEntities;
using AN.InstrumentManager.Common.Enums;
using AN.InstrumentManager.Common.Exceptions;
using AN.InstrumentManager.Common.Infos;
using AN.InstrumentManager.Common.Translations;
using AN.InstrumentManager.UI.Caching;
using AN.InstrumentManager.UI.InstrumentEngine.Instruments;
using AN.InstrumentManager.UI.Services;
using AN.IM.Shared.Logger;
using SELROTEC.DDC.Fractal.Extensions;
using AM3Measurement = SELROTEC.DDC.Fractal.Instruments.AM3Measurement;
using AM3WorkList = SELROTEC.DDC.Fractal.Instruments.AM3WorkList;
using AM3WorkListItem = SELROTEC.DDC.Fractal.Instruments.AM3WorkListItem;
using SELROTEC.DDC.Fractal;
using AutomatchicVisionDriverException = ColorResearch.Drivers.AutomatchicVision.AutomatchicVisionDriverException;
using ColorResearch.Drivers.AutomatchicVision;
using ColorResearch.Drivers.AutomatchicVision.Exceptions;
using MeasurementData = AN.Serialization.Measurement.MeasurementData;

namespace AN.InstrumentManager.UI.Helpers
{
    /// <summary>
    /// The class holds no state; shared state lives in IMCache.Cache, keyed by instrument type and
    /// cache key, so calls for the same instrument type read and replace the same entries.
    /// </summary>
    internal static class WorklistHelper
    {
        #region Constants
        /// <summary>
        /// Number of records the padding methods fill a worklist up to; if the unmeasured records
        /// already reach it, no placeholders are added.
        /// </summary>
        private const int MaxNumberofWorklistRecordsOnInstrument = 10;
        #endregion

        #region Synchronize

        /// <summary>
        /// Runs the whole sync on a task from TaskHelper.Run and blocks the caller until it ends.
        /// Returns (true, WorklistInStore) on success, or (false, localized reason) when reading or
        /// writing the device worklist fails. The claim taken while reading is released by the
        /// write step.
        /// </summary>
        internal static Tuple<bool, string> Synchronize(IInstrument instrument, IInstrumentDriver driver, ILogger logger, CancellationTokenSource tokenSource)
        {
            logger.LogInfo("Start");
            //Reference cancellation token
            CancellationToken ct = tokenSource.Token;
            Task<Tuple<bool, string>> task = TaskHelper.Run(() =>
            {
                InstrumentType instrumentType = driver.InstrumentType;
                string serialNumber = instrument.SerialNumber;
                // On failure the claim has already been released and Faulted reported inside
                // GetWorklist, so returning the message is enough here.
                Tuple<Worklist, string> returnValuesGetWl = GetWorklist(instrument, driver, logger);
                Worklist taskWorklist = returnValuesGetWl.Item1;
                if (taskWorklist == null)
                    return new Tuple<bool, string>(false, returnValuesGetWl.Item2);
                // Both splits work on clones so the fetched list stays intact: measured records go
                // to the client-app cache, unmeasured ones go back to the instrument.
                var wlWithMeasuredRecords = taskWorklist.Clone() as Worklist;
                if (wlWithMeasuredRecords != null)
                {
                    wlWithMeasuredRecords.WorklistRecords.RemoveAll(wlr => !wlr.Measured);
                    var wlWithUnMeasuredRecords = taskWorklist.Clone() as Worklist;
                    if (wlWithUnMeasuredRecords != null)
                    {
                        wlWithUnMeasuredRecords.WorklistRecords.RemoveAll(wlr => wlr.Measured);
                        var worklistIMCache = GetFromCache(instrumentType, CacheKeys.WorklistClientApp);
                        var worklistInstrumentCache = GetFromCache(instrumentType, CacheKeys.WorklistInstrument);

                        //Cache worklist in 'Raw' form
                        SaveToCache(CombineWorklists(wlWithMeasuredRecords, worklistIMCache, serialNumber), instrumentType, CacheKeys.WorklistClientApp);

                        // Pending records cached for the instrument are placed before the device's
                        // unmeasured ones; the merge is cached before the write so it is still
                        // there if the push fails.
                        var combinedInstrumentWorklist = CombineWorklists(worklistInstrumentCache, wlWithUnMeasuredRecords, serialNumber);

                        //Cache worklist
                        SaveToCache(combinedInstrumentWorklist, instrumentType, CacheKeys.WorklistInstrument);
                        MessageHelper.UpdateTrayUIWorkList();
                        Tuple<bool, string> returnValuesSetWl = SetWorklist(instrument, driver, logger, combinedInstrumentWorklist);
                        // The instrument cache is dropped only after a successful write; on
                        // failure it keeps the merged list for the next sync.
                        if (returnValuesSetWl.Item1)
                            RemoveFromCache(instrumentType, CacheKeys.WorklistInstrument);
                        else
                            return new Tuple<bool, string>(false, returnValuesSetWl.Item2);
                    }
                }
                MessageHelper.UpdateTrayUIWorkList();
                try
                {
                    // Completed is reported only while the driver lists an instrument; an error
                    // here is logged but does not fail the sync, because the worklist has already
                    // been stored.
                    if (driver.Instruments.Count > 0)
                        driver.SetSynchronizeWorklistState(SyncState.Completed);
                }
                catch (System.Exception e)
                {
                    logger.LogError(e.Message, e);
                }
                return new Tuple<bool, string>(true, TranslationHelper.WorklistInStore);
            }, ct);
            // Waiting with the token throws OperationCanceledException if it is cancelled before
            // the task ends; an exception escaping the task surfaces here as AggregateException
            // rather than as a failed tuple.
            task.Wait(ct);
            logger.LogInfo("Finished");
            return task.Result;
        }
        #endregion
        /// <summary>
        /// Removes the entry if one is present and does nothing otherwise.
        /// </summary>
        internal static void RemoveFromCache(InstrumentType instrumentType, CacheKeys cachekey)
        {
            //Cache worklist in 'Raw' form
            if (IMCache.Cache.HasWorklist(instrumentType, cachekey))
                IMCache.Cache.RemoveWorklist(instrumentType, cachekey);
        }
        /// <summary>
        /// Returns null when nothing is cached under the key, which CombineWorklists treats as
        /// nothing to merge.
        /// </summary>
        internal static Worklist GetFromCache(InstrumentType instrumentType, CacheKeys cachekey)
        {
            Worklist worklistIMCache = null;
            //Cache worklist in 'Raw' form
            if (IMCache.Cache.HasWorklist(instrumentType, cachekey))
                worklistIMCache = IMCache.Cache.GetWorklist(instrumentType, cachekey);
            return worklistIMCache;
        }
        /// <summary>
        /// Replaces any cached entry; passing null leaves the key empty, so it also serves to clear
        /// the entry.
        /// </summary>
        internal static void SaveToCache(Worklist worklist, InstrumentType instrumentType, CacheKeys cachekey)
        {
            //Cache worklist in 'Raw' form
            if (IMCache.Cache.HasWorklist(instrumentType, cachekey))
                IMCache.Cache.RemoveWorklist(instrumentType, cachekey);
            if (worklist != null && !IMCache.Cache.HasWorklist(instrumentType, cachekey))
                IMCache.Cache.AddWorklist(worklist, instrumentType, cachekey);
        }

        #region GetWorklists
        /// <summary>
        /// Activates the instrument, claims it, reports Started and fetches the worklist with up to
        /// three attempts. resetWorklest is cleared only after the fetch returns, so an exception
        /// at any of these steps leads the finally block to release the claim and report Faulted.
        /// Each known exception type maps to its own localized message, prefixed with the
        /// SyncWorklist title.
        /// </summary>
        private static Tuple<Worklist, string> GetWorklist(IInstrument instrument, IInstrumentDriver driver, ILogger logger)
        {
            logger.LogInfo("Start");
            Worklist worklist = null;
            string returnString = string.Empty;
            var resetWorklest = true;
            try
            {
                // Activation and the state change run only when the driver lists an instrument;
                // with none, the inner GetWorklist throws NoActiveInstrumentException, which is
                // caught below.
                if (driver.Instruments.Count > 0)
                    driver.SetActiveInstrument(instrument.Id);

                // Throws InstrumentClaimedException when another client application holds the
                // instrument, which becomes the InstrumentAlreadyInUse message.
                InstrumentHelper.ClaimInstrument(InstrumentManagerInfo.TrayUIAppName, instrument.SerialNumber);

                if (driver.Instruments.Count > 0)
                    driver.SetSynchronizeWorklistState(SyncState.Started);
                worklist = GetWorklist(InstrumentManagerInfo.TrayUIAppName, driver, logger, 3);
                resetWorklest = false;
            }
            catch (InstrumentClaimedException)
            {
                logger.LogWarning("The instrument is already claimed by another client application");
                returnString = TranslationHelper.SyncWorklist + ":\r\n" + TranslationHelper.InstrumentAlreadyInUse;
            }
            catch (NoActiveInstrumentException)
            {
                logger.LogWarning($"A synchronize worklist was initiated from the instrument {driver.InstrumentType}, however it went offline");

                returnString = TranslationHelper.SyncWorklist + ":\r\n" + TranslationHelper.NoInstrumentConnected;
            }
            catch (InstrumentIsBusyException)
            {
                logger.LogWarning($"The active {driver.InstrumentType} instrument is busy");
                returnString = TranslationHelper.SyncWorklist + ":\r\n" + TranslationHelper.InstrumentIsBusy;
            }
            catch (AutomatchicVisionDriverException ex)
            {
                // Any driver exception of this type at this stage is reported to the user as a
                // disconnection.
                logger.LogWarning("We could not establish a connection with the Automatchic Vision", ex);

                returnString = TranslationHelper.SyncWorklist + ":\r\n" + TranslationHelper.InstrumentDisconnected;
            }
            catch (System.Exception e)
            {
                logger.LogError($"{driver.InstrumentType} {e.Message}", e);
                returnString = TranslationHelper.SyncWorklist + ":\r\n" + TranslationHelper.GetWorklistError;
            }
            finally
            {
                if (resetWorklest)
                {
                    worklist = null;
                    InstrumentHelper.ReleaseInstrument(InstrumentManagerInfo.TrayUIAppName, instrument.SerialNumber);
                    try
                    {
                        // The Faulted report has its own guard, so a driver error here is only
                        // logged and does not replace the message already chosen.
                        if (driver.Instruments.Count > 0)
                            driver.SetSynchronizeWorklistState(SyncState.Faulted);
                    }
                    catch (System.Exception e)
                    {
                        logger.LogError(e.Message, e);
                    }
                }
            }
            logger.LogInfo("Finish");
            return new Tuple<Worklist, string>(worklist, returnString);
        }
        #endregion

        #region setWorklist
        /// <summary>
        /// Pushes the worklist with up to three attempts and releases the instrument claim whatever
        /// the outcome. Returns (true, empty string) on success; otherwise it returns (false,
        /// localized message) and reports the sync state as Faulted.
        /// </summary>
        private static Tuple<bool, string> SetWorklist(IInstrument instrument, IInstrumentDriver driver, ILogger logger, Worklist worklist)
        {
            logger.LogInfo("Start");
            var returnString = "";
            var failed = true;
            try
            {
                // A null worklist is thrown into the generic catch, so it ends with the
                // SetWorklistError message.
                if (worklist == null)
                {
                    var ex = new Exception("Worklist is null");
                    logger.LogError(ex.Message, ex);
                    throw ex;
                }
                var result = SetWorklist(InstrumentManagerInfo.TrayUIAppName, worklist, driver, logger, 3);
                if (!result)
                {
                    var ex = new Exception("Instrument was not successful in setting the worklist.");
                    logger.LogError(ex.Message, ex);
                    throw ex;
                }
                // failed is cleared only when the push succeeded, so the finally block reports
                // SyncState.Faulted only after an exception. The method returns !failed, which
                // means true on success.
                failed = false;
            }
            catch (NoActiveInstrumentException)
            {
                logger.LogWarning($"A synchronize worklist was initiated on {driver.InstrumentType}, but the device went offline.");
                returnString = TranslationHelper.SyncWorklist + ":\r\n" + TranslationHelper.NoInstrumentConnected;
            }
            catch (InstrumentIsBusyException)
            {
                logger.LogWarning($"The instrument {driver.InstrumentType} is busy");
                returnString = TranslationHelper.SyncWorklist + ":\r\n" + TranslationHelper.InstrumentIsBusy;
            }
            catch (System.Exception e)
            {
                logger.LogError(e.Message, e);
                returnString = TranslationHelper.SyncWorklist + ":\r\n" + TranslationHelper.SetWorklistError;
            }
            finally
            {
                // Release runs for success and failure alike and ends the claim taken in
                // GetWorklist.
                InstrumentHelper.ReleaseInstrument(InstrumentManagerInfo.TrayUIAppName, instrument.SerialNumber);
                if (failed)
                {
                    try
                    {
                        if (driver.Instruments.Count > 0)
                            driver.SetSynchronizeWorklistState(SyncState.Faulted);
                    }
                    catch (System.Exception e)
                    {
                        logger.LogError(e.Message, e);
                    }
                }
            }
            logger.LogInfo("Finish");
            return new Tuple<bool, string>(!failed, returnString);
        }
        #endregion

        /// <summary>
        /// Appends the first list's records ordered by ID, then the second list's records ordered
        /// by ID, and renumbers the result 1 to n. Name and instrument ID come from the first list.
        /// When either argument is null the other is returned as is, without renumbering. The
        /// record objects are shared with the inputs, so their WorklistRecordID values change there
        /// too.
        /// </summary>
        internal static Worklist CombineWorklists(Worklist instrumentWL, Worklist cacheWL, string serialNumber)
        {
            if (instrumentWL == null)
                return cacheWL;
            if (cacheWL == null)
                return instrumentWL;
            var combinedWorklists = new Worklist
            {
                WorklistName = instrumentWL.WorklistName,
                InstrumentID = instrumentWL.InstrumentID,
                WorklistRecords = new List<WorklistRecord>()
            };
            if (instrumentWL.WorklistRecords != null)
                combinedWorklists.WorklistRecords.AddRange(instrumentWL.WorklistRecords.OrderBy(wlr => wlr.WorklistRecordID));
            if (cacheWL.WorklistRecords != null)
                combinedWorklists.WorklistRecords.AddRange(cacheWL.WorklistRecords.OrderBy(wlr => wlr.WorklistRecordID));
            for (int index = 0; index < combinedWorklists.WorklistRecords.Count; index++)
            {
                combinedWorklists.WorklistRecords[index].WorklistRecordID = index + 1;
            }
            return combinedWorklists;
        }

        /// <summary>
        /// Keeps the unmeasured records and adds placeholders until there are
        /// MaxNumberofWorklistRecordsOnInstrument records. Placeholder numbers continue after the
        /// highest number found in any record name, measured ones included. Example: 3 unmeasured
        /// records and a highest name number of 7 give seven placeholders numbered 8 to 14, each
        /// with the same ID and name number. The result is ordered by the text of each ID through
        /// AlphanumComparer, and kept records keep their IDs.
        /// </summary>
        internal static Worklist Construct(Worklist instrumentWl)
        {
            var recordsList = new List<WorklistRecord>();
            var uniqueRecordsList = instrumentWl.WorklistRecords.Where(r => !r.Measured).ToList();
            uniqueRecordsList.ForEach(recordsList.Add);
            var maxNumber = uniqueRecordsList.Count;
            var last = GetHighestNumberInName(instrumentWl.WorklistRecords.Select(r => r.Name));
            // The upper bound is last + 1 + (10 - count), so when 10 or more records are kept the
            // loop runs zero times.
            for (var i = last + 1; i < last + 1 + (MaxNumberofWorklistRecordsOnInstrument - maxNumber); i++)
                recordsList.Add(new WorklistRecord
                {
                    WorklistRecordID = i,
                    Name = $"{InstrumentManagerInfo.WorklistRecordDesc}{i}",
                    Coarseness = -1
                });

            return new Worklist
            {
                InstrumentID = instrumentWl.InstrumentID,
                WorklistName = instrumentWl.WorklistName,
                WorklistRecords =
                    new List<WorklistRecord>(recordsList.Select(r => r).OrderBy(o => o.WorklistRecordID.ToString(),
                        new AlphanumComparer()))
            };
        }

        /// <summary>
        /// Pads the same way as Construct, but after sorting the IDs are renumbered 1 to n, so kept
        /// records can get new IDs while placeholder names keep their numbers. Example: 2 kept
        /// records and a highest name number of 5 give 8 placeholders named with 6 to 13, and the
        /// 10 records end up with IDs 1 to 10 in sorted order.
        /// </summary>
        internal static Worklist ConstructV2(Worklist worklist)
        {
            var recordsList = new List<WorklistRecord>();
            var uniqueRecordsList = worklist.WorklistRecords.Where(r => !r.Measured).ToList();
            uniqueRecordsList.ForEach(recordsList.Add);
            var maxNumber = uniqueRecordsList.Count;
            var last = GetHighestNumberInName(worklist.WorklistRecords.Select(r => r.Name));
            for (var i = last + 1; i < last + 1 + (MaxNumberofWorklistRecordsOnInstrument - maxNumber); i++)
                recordsList.Add(new WorklistRecord
                {
                    WorklistRecordID = i,
                    Name = $"{InstrumentManagerInfo.WorklistRecordDesc}{i}",
                    Coarseness = -1
                });

            var completeRecordsList = new Worklist
            {
                InstrumentID = worklist.InstrumentID,
                WorklistName = worklist.WorklistName,
                WorklistRecords =
                    new List<WorklistRecord>(recordsList.Select(r => r).OrderBy(o => o.WorklistRecordID.ToString(),
                        new AlphanumComparer()))
            };
            for (var index = 0; index < completeRecordsList.WorklistRecords.Count; index++)
            {
                completeRecordsList.WorklistRecords[index].WorklistRecordID = 1 + index;
            }
            return completeRecordsList;
        }

        /// <summary>
        /// Returns null for null input. Keeps unmeasured records whose name is not "Car - "
        /// followed only by digits (a bare "Car - " also counts as unnamed). It then adds
        /// placeholders until the list holds MaxNumberofWorklistRecordsOnInstrument records.
        /// Placeholder IDs continue after the highest kept ID, while their name numbers restart at
        /// 1. Example: 4 kept records with a highest ID of 6 give six placeholders with IDs 7 to 12
        /// named with 1 to 6.
        /// </summary>
        internal static Worklist CompleteWorklistWithDefault(Worklist worklist)
        {
            if (worklist == null)
                return null;
            // complete the worklist starting with the last measurement done and the unnamed cars
            var recordsList = new List<WorklistRecord>();

            // Filter empty unmeasured records
            var uniqueRecordsList = worklist.WorklistRecords.Where(r => !r.Measured && !Regex.IsMatch((r.Name ?? ""), "^Car - [0-9]*$")).ToList();
            uniqueRecordsList.ForEach(recordsList.Add);
            var maxNumber = uniqueRecordsList.Count;
            // With no kept records, IDs start at 1 and the loop adds all ten placeholders.
            var maxId = 1;
            if (maxNumber > 0)
                maxId = uniqueRecordsList.Max(n => n.WorklistRecordID) + 1;
            // When 10 or more records are kept, max is zero or negative and the loop below adds
            // nothing.
            int max = MaxNumberofWorklistRecordsOnInstrument - maxNumber;
            int worklistId = maxId;
            int worklistDesc = 1;
            //set after a record the correct worklist record id and add the record to the list
            while (worklistId < maxId + max)
            {
                recordsList.Add(new WorklistRecord
                {
                    WorklistRecordID = worklistId,
                    Name = $"{InstrumentManagerInfo.WorklistRecordDesc}{worklistDesc}",
                    Coarseness = -1
                });
                worklistId++;
                worklistDesc++;
            }
            return new Worklist
            {
                InstrumentID = worklist.InstrumentID,
                WorklistName = worklist.WorklistName,
                // Sort the list by record id
                WorklistRecords = new List<WorklistRecord>(recordsList.Select(r => r).OrderBy(o => o.WorklistRecordID))
            };
        }

        /// <summary>
        /// Throws NoActiveInstrumentException when there is no driver, no listed instrument or no
        /// active instrument. Otherwise it calls the driver up to retry times. A thrown exception
        /// waits two seconds and counts as an attempt, while a null result counts as an attempt
        /// without waiting. The fetched list is stamped with the active instrument ID and the local
        /// date as yyyyMMdd, and empty record names become "unknown". If every attempt returns
        /// null, null is returned without an exception.
        /// </summary>
        private static Worklist GetWorklist(string caller, IInstrumentDriver instrumentDriver, ILogger logger, int retry = 1)
        {
            logger.LogInfo("Start");

            if (instrumentDriver == null || instrumentDriver.Instruments.Count == 0)
            {
                var e = new NoActiveInstrumentException(TranslationHelper.NoInstruments);
                logger.LogError(e.Message, e);
                throw e;
            }
            if (instrumentDriver.ActiveInstrument == null)
            {
                var e = new NoActiveInstrumentException(TranslationHelper.NoInstrumentConnected);
                logger.LogError(e.Message, e);
                throw e;
            }

            var i = 1;
            Worklist iWorklist = null;
            Exception exception = null;
            while (i <= retry && iWorklist == null)
            {
                try
                {
                    iWorklist = instrumentDriver.GetWorklist();
                    if (iWorklist != null)
                    {
                        iWorklist.InstrumentID = instrumentDriver.ActiveInstrument.Id;
                        iWorklist.WorklistName = DateTime.Now.ToString("yyyyMMdd");
                        //instrument worklist needs unknown if name = null
                        iWorklist.WorklistRecords.ForEach(r =>
                        {
                            if (string.IsNullOrEmpty(r.Name))
                            {
                                r.Name = "unknown";
                            }
                        });
                    }
                    else
                        i++;
                    // Clearing the exception after a call that did not throw keeps an earlier
                    // failed attempt from being rethrown once a later one succeeds.
                    exception = null;
                }
                catch (Exception e)
                {
                    Thread.Sleep(2000);
                    exception = e;
                    i++;
                }
            }
            // Only the last attempt's exception is kept. A lost connection is rethrown as
            // NoActiveInstrumentException, so the caller shows the no-instrument-connected message
            // instead of the generic one.
            if (exception != null)
            {
                logger.LogWarning(
                    $"Could not retrieve worklist from instrument '{instrumentDriver.ActiveInstrument.Id}' after {i - 1} attempts");
                if (exception is AutomatchicVisionConnectionLostException)
                {
                    var ex = new NoActiveInstrumentException("Instrument lost connection");
                    logger.LogError(ex.Message, ex);
                    throw ex;
                }
                logger.LogError(exception.Message, exception);
                throw exception;
            }
            // Here i is the attempt that succeeded, for example 2 after one failed attempt.
            logger.LogInfo(
                $"Worklist retrieved from instrument '{instrumentDriver.ActiveInstrument.Id}' after {i} attempts");
            logger.LogInfo("Finish");
            return iWorklist;
        }

        /// <summary>
        /// Requires a driver that lists at least one instrument. Empty record names are set to
        /// "unknown" in place on the caller's worklist before each attempt. A false result from the
        /// driver is turned into an exception, so it counts as a failed attempt, waits two seconds
        /// and retries; after retry failures the last exception is thrown. Example: with retry 3, a
        /// false result followed by true logs success after 2 attempts and returns true.
        /// </summary>
        private static bool SetWorklist(string caller, Worklist worklist, IInstrumentDriver instrumentDriver, ILogger logger, int retry = 1)
        {
            logger.LogInfo("Start");

            if (instrumentDriver == null || instrumentDriver.Instruments.Count == 0)
            {
                var e = new NoActiveInstrumentException(TranslationHelper.NoInstrumentConnected);
                logger.LogError(e.Message, e);
                throw e;
            }
            var i = 1;
            var set = false;
            Exception exception = null;
            while (i <= retry && !set)
            {
                try
                {
                    worklist.WorklistRecords.ForEach(r =>
                    {
                        if (string.IsNullOrEmpty(r.Name))
                        {
                            r.Name = "unknown";
                        }
                    });
                    set = instrumentDriver.SetWorklist(worklist, true);
                    if (!set)
                    {
                        var e = new Exception("Instrument was not successful in setting the worklist.");
                        logger.LogError(e.Message, e);
                        throw e;
                    }
                    exception = null;
                }
                catch (Exception e)
                {
                    Thread.Sleep(2000);
                    exception = e;
                    i++;
                }
            }
            if (exception != null)
            {
                logger.LogError($"Worklist could not be set on {instrumentDriver.ActiveInstrument.SerialNumber} after {i - 1} attempts", exception);
                throw exception;
            }
            logger.LogInfo($"Worklist has been set on {instrumentDriver.ActiveInstrument.SerialNumber} after {i} attempts");
            logger.LogInfo("Finish");
            return set;
        }

        /// <summary>
        /// Converts a work list from the driver library into a Worklist, with record IDs counted
        /// from 0 in enumeration order. Each record starts synchronized and unmeasured. AM3 items
        /// supply car make and visual coarseness, which is truncated to int; other items keep an
        /// empty car make. An item whose measurement has at least one geometry is marked measured
        /// and gets a MeasurementDataWrapper with its solid classification and one reflection entry
        /// per geometry.
        /// </summary>
        internal static Worklist MapFractalInternal(IWorkList fractalWorkList, string name, FractalInstrument fractalInstrument)
        {
            var intWorklist = new Worklist
            {
                WorklistName = name,
                InstrumentID = fractalInstrument.Id,
                WorklistRecords = new List<WorklistRecord>(fractalWorkList.Count)
            };
            var idx = 0;
            foreach (IWorkListItem fractalWorkListItem in fractalWorkList)
            {
                //Map Carmake
                var carmake = string.Empty;
                // Items that are not AM3 keep -1, which still counts as a defined value for
                // CoarsenessDefined.
                double? carmakeCoarseness = -1;
                if (fractalWorkListItem is AM3WorkListItem worklistItem)
                {
                    carmake = worklistItem.Carmake;
                    carmakeCoarseness = worklistItem.VisualCoarseness;
                }
                //Map Measured Content
                var fractalMeasurement = fractalWorkListItem.Measurement;
                var wlr = new WorklistRecord()
                {
                    WorklistRecordID = idx++,
                    InstrumentID = intWorklist.InstrumentID,
                    Name = fractalWorkListItem.Name,
                    Carmake = carmake,
                    Synchronized = true,
                    Measured = false,
                    CoarsenessDefined = carmakeCoarseness.HasValue,
                    Coarseness = carmakeCoarseness.HasValue ? (int)carmakeCoarseness.Value : -1,
                    MeasureRef = new Guid()
                };

                if (fractalMeasurement != null && fractalMeasurement.Geometries.Any())
                {
                    //Get Solid / Flop data
                    var solid = false;
                    var solidPercentage = 0d;

                    if (fractalWorkListItem.Measurement != null)
                    {
                        // IsSolid returns the classification plus two probabilities, and the
                        // percentage uses the one that matches the outcome; for example, solid
                        // with 0.83 gives 83.
                        solid = new AM3Measurement(fractalWorkListItem.Measurement).IsSolid(out double solidProbability, out double solidProbabilityWhenFalse);
                        solidPercentage = solid ? (solidProbability * 100) : (solidProbabilityWhenFalse * 100);
                    }

                    wlr.Measured = true;
                    wlr.Measurement = new MeasurementDataWrapper
                    {
                        ID = 0,
                        Name = fractalWorkListItem.Name,
                        Guid = new Guid(),
                        TimeStamp = fractalMeasurement.Created,
                        Successfull = true,
                        CatalogNumber = fractalInstrument.CatalogNumber,
                        Description = string.Empty,
                        SerialNumber = fractalInstrument.SerialNumber,
                        SurfaceTemperature = fractalMeasurement.InstrumentInfo.PanelTemperature ?? default(double),
                        CalibrationStatus = fractalMeasurement.Calibrated,
                        Reflections = new List<Reflection>(),
                        Solid = solid,
                        ProbabilityPercentage = solidPercentage
                    };
                    //Get Reflection Values
                    var reflections = new List<Reflection>();
                    foreach (var geometry in fractalMeasurement.Geometries)
                    {
                        // The geometry code comes from the leading characters of the geometry
                        // label; a label matching none of the listed prefixes gets 0.
                        var angleCode = 0;
                        if (geometry.Geometry.StartsWith("-15"))
                            angleCode = -15;
                        else if (geometry.Geometry.StartsWith("15"))
                            angleCode = 15;
                        else if (geometry.Geometry.StartsWith("25"))
                            angleCode = 25;
                        else if (geometry.Geometry.StartsWith("45"))
                            angleCode = 45;
                        else if (geometry.Geometry.StartsWith("75"))
                            angleCode = 75;
                        else if (geometry.Geometry.StartsWith("110"))
                            angleCode = 110;
                        // Each reflection keeps the geometry's values in their source order.
                        reflections.Add(new Reflection
                        {
                            GeometryCode = angleCode,
                            ReflectionValues = geometry.Values.Select(rv => rv.Value).ToArray()
                        });
                    }
                    wlr.Measurement.Reflections = reflections;
                }
                intWorklist.WorklistRecords.Add(wlr);
            }
            return intWorklist;
        }

        /// <summary>
        /// Builds an AM3 work list with one item per record in list order, carrying only name, car
        /// make and coarseness; IDs, measured state and measurements are not passed on.
        /// </summary>
        internal static IWorkList MapInternal2AM3(Worklist intWorklist)
        {
            var worklist = new AM3WorkList();
            foreach (var record in intWorklist.WorklistRecords)
                worklist.Add(new AM3WorkListItem(record.Name, record.Carmake, record.Coarseness));
            return worklist;
        }

        /// <summary>
        /// Returns the largest integer that follows the first occurrence of WorklistRecordDesc in
        /// any name, or 0 when the list is null or no name yields a number. The text after the
        /// marker has to parse as an int, so a suffix such as "12a" is skipped, and negative
        /// numbers never beat the starting 0. Example: names ending in the marker plus 3 and the
        /// marker plus 12 give 12.
        /// </summary>
        private static int GetHighestNumberInName(IEnumerable<string> list)
        {
            int max = 0;
            if (list == null) return max;
            foreach (string name in list)
            {
                if (string.IsNullOrEmpty(name))
                    continue;
                int index = name.IndexOf(InstrumentManagerInfo.WorklistRecordDesc, StringComparison.Ordinal);
                if (index < 0)
                    continue;
                var suffix = name.Substring(index + InstrumentManagerInfo.WorklistRecordDesc.Length);
                if (int.TryParse(suffix, out int n))
                    if (n > max)
                        max = n;
            }
            return max;
        }
    }
}
