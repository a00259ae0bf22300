/*
 * Resolves instrument drivers from the service locator by the instrument type's name string, and
 * builds the list of drivers and connected instruments that the UI shows. GetInstrumentDriver
 * checks the type before resolving it, and typed properties expose each known driver and its
 * active instrument. GetDrivers reads every registered driver through InstrumentDrivers and
 * filters it by the supported types. It maps connected instruments to JsonInstrument entries,
 * adding display names from InstrumentNameHelper and worklist flags from IMCache.
 * InstrumentsUpdated lets callers broadcast a change to subscribers of OnInstrumentsUpdated.
 */
using AN.InstrumentManager.Common.Contracts;
using AN.InstrumentManager.Common.DataEntities;
using AN.InstrumentManager.Common.Enums;
using AN.InstrumentManager.Common.Exceptions;
using AN.InstrumentManager.Common.Extensions;
using AN.InstrumentManager.UI.Drivers;
using AN.InstrumentManager.UI.Instruments;
using CommonServiceLocator;
using System;
using System.Collections.Generic;
using System.Linq;
using AN.InstrumentManager.UI.Caching;
using AutomatchicVisionDriver = AN.InstrumentManager.UI.InstrumentEngine.Drivers.AutomatchicVisionDriver;
using AutomatchicXDriver = AN.InstrumentManager.UI.InstrumentEngine.Drivers.AutomatchicXDriver;

namespace AN.InstrumentManager.UI.Helpers
{
    public static class InstrumentDriverHelper
    {
        #region Driver & Instrument Retrieval

        public static IInstrumentDriver GetInstrumentDriver(InstrumentType instrumentType)
        {
            LogHelper.LogInfo("[instrumentDriverHelper] <GetInstrumentDriver>", "start");

            // An invalid type is logged and raised as NoActiveInstrumentException before any
            // lookup is tried, so callers see one exception type for unknown instrument types.
            if (!instrumentType.IsValid())
            {
                var ex = new NoActiveInstrumentException($"Instrument type '{instrumentType}' unknown.");

                LogHelper.LogError("[instrumentDriverHelper] <GetInstrumentDriver>", ex, ex.Message);
                throw ex;
            }

            var instrumentDriver = GetDriver(instrumentType);

            LogHelper.LogInfo("[instrumentDriverHelper] <GetInstrumentDriver>", "finish");

            return instrumentDriver;
        }

        private static IInstrumentDriver GetDriver(InstrumentType instrumentType)
        {
            LogHelper.LogInfo("[instrumentDriverHelper] <GetDriver>", "start");

            IInstrumentDriver instrumentDriver = null;

            try
            {
                // Drivers are registered under the name string of their instrument type, so the
                // same string must be used as the key here.
                instrumentDriver = ServiceLocator.Current.GetInstance<IInstrumentDriver>(instrumentType.GetNameString());
            }
            catch (Exception ex)
            {
                LogHelper.LogError("[instrumentDriverHelper] <GetDriver>", ex, "No driver instance found for '{0}'.", instrumentType);
                // The bare rethrow keeps the original locator exception and its stack trace after
                // logging.
                throw;
            }

            LogHelper.LogInfo("[instrumentDriverHelper] <GetDriver>", "finish");
            return instrumentDriver;
        }

        /// <summary>
        /// Each property resolves from the locator on every access. A direct cast throws
        /// InvalidCastException if the registered driver is of a different class.
        /// </summary>
        public static AutomatchicXDriver AutomatchicXDriver => (AutomatchicXDriver)ServiceLocator.Current.GetInstance<IInstrumentDriver>(InstrumentType.AutomatchicX.GetNameString());
        public static AutomatchicVisionDriver AutomatchicVisionDriver => (AutomatchicVisionDriver)ServiceLocator.Current.GetInstance<IInstrumentDriver>(InstrumentType.AutomatchicVision.GetNameString());
        public static MettlerDriver MettlerDriver => (MettlerDriver)ServiceLocator.Current.GetInstance<IInstrumentDriver>(InstrumentType.MettlerBBA.GetNameString());
        /// <summary>
        /// The instrument properties use 'as', so they yield null when the driver's active
        /// instrument is null or of another type.
        /// </summary>
        public static MettlerInstrument MettlerInstrument => MettlerDriver.ActiveInstrument as MettlerInstrument;
        public static RENNEDOR7500Driver RENNEDOR7500Driver => (RENNEDOR7500Driver)ServiceLocator.Current.GetInstance<IInstrumentDriver>(InstrumentType.RENNEDOR7500Scale.GetNameString());
        public static PMAV7500Instrument PMAV7500Instrument => RENNEDOR7500Driver.ActiveInstrument as PMAV7500Instrument;
        public static RENNEDORVisionDriver RENNEDORVisionDriver => (RENNEDORVisionDriver)ServiceLocator.Current.GetInstance<IInstrumentDriver>(InstrumentType.RENNEDORVisionScale.GetNameString());
        public static StubScaleDriver StubScaleDriver => (StubScaleDriver)ServiceLocator.Current.GetInstance<IInstrumentDriver>(InstrumentType.Stub.GetNameString());
        public static StubScaleInstrument StubScaleInstrument => StubScaleDriver.ActiveInstrument as StubScaleInstrument;
        public static SartoriusDriver SartoriusDriver => (SartoriusDriver)ServiceLocator.Current.GetInstance<IInstrumentDriver>(InstrumentType.Sartorius.GetNameString());
        public static SartoriusInstrument SartoriusInstrument => SartoriusDriver.ActiveInstrument as SartoriusInstrument;

        /// <summary>
        /// Raised only through InstrumentsUpdated, since a static event cannot be invoked from
        /// outside this class.
        /// </summary>
        public static event Action OnInstrumentsUpdated;

        public static IEnumerable<IInstrumentDriver> InstrumentDrivers => ServiceLocator.Current.GetAllInstances<IInstrumentDriver>();
        #endregion

        /// <summary>
        /// Only drivers whose type is in supportedInstrumentTypes and that list at least one
        /// instrument are returned. Within each driver only connected instruments are kept, so a
        /// driver whose instruments are all disconnected still appears with an empty Instruments
        /// list.
        /// </summary>
        public static IEnumerable<Driver> GetDrivers(IEnumerable<InstrumentType> supportedInstrumentTypes)
        {
            LogHelper.LogInfo("[InstrumentDriverHelper] <GetDrivers>", "start");

            IList<Driver> drivers = new List<Driver>();

            var includeHeader = true;

            foreach (var driver in InstrumentDrivers.Where(d => supportedInstrumentTypes.Contains(d.InstrumentType) && d.Instruments.Any()))
            {
                var jsonInstruments = new List<JsonInstrument>();
                var instruments = driver.Instruments ?? new List<IInstrument>();

                foreach (var instrument in instruments.Where(c => c.IsConnected).FilterBySerialNumber())
                {
                    jsonInstruments.Add(new JsonInstrument
                    {
                        ConnectionType = instrument.ConnectionType,
                        InstrumentType = driver.InstrumentType.GetNameString(),
                        Id = instrument.Id,
                        DisplayName = InstrumentNameHelper.GetInstrumentName(instrument.SerialNumber, driver.InstrumentType) ?? instrument.Name,
                        SerialNumber = instrument.SerialNumber,
                        IsConnected = true,
                        WorklistPresent = IMCache.Cache.HasWorklist(instrument.InstrumentType, CacheKeys.WorklistInstrument)
                    });
                }

                var jsonDriver = new Driver
                {
                    DisplayName = driver.DisplayName,
                    Name = driver.InstrumentType.GetNameString(),
                    Instruments = jsonInstruments
                };

                // The first driver that passes the filter goes to index 0, and later drivers are
                // appended after it. For matching drivers A then B, the result is [A, B].
                if (includeHeader && driver.Instruments?.Count > 0)
                {
                    drivers.Insert(0, jsonDriver);
                    includeHeader = false;
                }
                else
                {
                    drivers.Add(jsonDriver);
                }
            }

            LogHelper.LogInfo("[InstrumentDriverHelper] <GetDrivers>", "close");
            return drivers;
        }

        /// <summary>
        /// Does nothing when there are no subscribers, because of the null-conditional invoke.
        /// </summary>
        public static void InstrumentsUpdated()
        {
            OnInstrumentsUpdated?.Invoke();
        }
    }
}
