using System;
using System.Collections.Generic;
using System.Linq;
using AN.InstrumentManager.Common.Contracts;
using AN.InstrumentManager.Common.Enums;
using AN.InstrumentManager.Common.Exceptions;
using AN.InstrumentManager.Common.Translations;
using GalaSoft.MvvmLight.Ioc;

namespace AN.InstrumentManager.UI.Helpers
{
    /// <summary>
    /// Provides helper methods related to instrument management
    /// </summary>
    public static class InstrumentHelper
    {
        /// <summary>
        /// Holds serial numbers claimed within this process only. Every access must hold
        /// LockObject.
        /// </summary>
        private static readonly List<string> ClaimedInstruments;

        private static readonly object LockObject;

        static InstrumentHelper()
        {
            LockObject = new object();
            ClaimedInstruments = new List<string>();
        }

        /// <summary>
        /// Temporarily claims an instrument for exclusive use, preventing other processes,
        /// such as instrument search, from querying it.
        /// </summary>
        public static void ClaimInstrument(string caller, string serialNumber)
        {
            // A null or empty serial is ignored, so it can never be claimed or rejected.
            if (string.IsNullOrEmpty(serialNumber))
            {
                return;
            }

            lock (LockObject)
            {
                // The duplicate check ignores case, so "ab1" and "AB1" count as the same
                // instrument. A second claim throws rather than waiting.
                if (ClaimedInstruments.Any(i => i.Equals(serialNumber, StringComparison.CurrentCultureIgnoreCase)))
                {
                    throw new InstrumentClaimedException(TranslationHelper.InstrumentAlreadyInUse);
                }

                // Claims are not counted. A single release frees the instrument, whoever claimed
                // it.
                ClaimedInstruments.Add(serialNumber);
            }
        }

        /// <summary>
        /// Releases a connected instrument.  This allows other processes to query it.
        /// </summary>
        public static void ReleaseInstrument(string caller, string serialNumber)
        {
            if (string.IsNullOrEmpty(serialNumber))
            {
                return;
            }

            lock (LockObject)
            {
                 // SingleOrDefault relies on ClaimInstrument never adding a case-insensitive
                 // duplicate. A duplicate would make this throw.
                 var claimedInstrument = ClaimedInstruments.SingleOrDefault(i => i.Equals(serialNumber, StringComparison.CurrentCultureIgnoreCase));
                 if (claimedInstrument != null)
                 {
                     // Releasing a serial that is not claimed does nothing.
                     ClaimedInstruments.Remove(claimedInstrument);                    
                 }
            }
        }

        /// <summary>
        /// Retrieves an instance from the queueable instrument
        /// </summary>
        /// <param name="instrumentType">Instrument type. See <see cref="InstrumentType"/> for possible values. RAL Card type not acceptable</param>
        /// <param name="instrumentId">Instance id</param>
        /// <returns></returns>
        public static InstrumentEngine.Instruments.Interfaces.IQueueableInstrument GetQueueableInstrument(string instrumentType, string instrumentId)
        {
            // Throws ArgumentException when the instrument exists but is not queueable. An unknown
            // id already throws inside GetInstrument.
            if (GetInstrument(instrumentType, instrumentId) is InstrumentEngine.Instruments.Interfaces.IQueueableInstrument instrument)
               return instrument;
            else
                throw new ArgumentException("Unrecognized instrumentId: " + instrumentId + " as QueueableInstrument for instrument type: " + instrumentType);
        }

        /// <summary>
        /// Retrieves an instance from the spectro instrument
        /// </summary>
        /// <param name="instrumentType">Instrument type. See <see cref="InstrumentType"/> for possible values. RAL Card type not acceptable</param>
        /// <param name="instrumentId">Instance id</param>
        /// <returns></returns>
        public static InstrumentEngine.Instruments.Interfaces.ISpectroInstrument GetSpectroInstrument(string instrumentType, string instrumentId)
        {
            if (GetInstrument(instrumentType, instrumentId) is InstrumentEngine.Instruments.Interfaces.ISpectroInstrument instrument)
                return instrument;
            else
                throw new ArgumentException("Unrecognized instrumentId: " + instrumentId + " as SpectroInstrument for instrument type: " + instrumentType);
        }

        private static IInstrument GetInstrument(string instrumentType, string instrumentId)
        {
            // Ids are matched with exact, case-sensitive equality, unlike the case-insensitive
            // serial matching used for claims.
            return SimpleIoc.Default.GetInstance<InstrumentEngine.IInstrumentEngine>()
               .GetDriver(InstrumentTypeHelper.GetByName(instrumentType))
               .Instruments.FirstOrDefault(x => x.Id == instrumentId)
                ?? throw new ArgumentException("Unrecognized instrumentId: " + instrumentId + " for instrument type: " + instrumentType);
        }
    }
}
