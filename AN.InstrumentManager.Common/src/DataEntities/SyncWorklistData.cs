/*
 * Carries a worklist together with the instrument type and serial number it belongs to, plus any
 * Exception raised.
 */
using System;
using System.Diagnostics;

namespace AN.InstrumentManager.Common.DataEntities
{
    [DebuggerDisplay("SyncWorklistData of {InstrumentType} {SerialNumber}")]
    public class SyncWorklistData
    {
        public Worklist Worklist { get; set; }

        public Exception Exception { get; set; }

        public string InstrumentType { get; set; }

        public string SerialNumber { get; set; }
    }
}
