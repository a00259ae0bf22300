namespace AN.Drivers.LORVENEX.Commands.AM3
{
    /// <summary>
    /// Low byte of the AM3 command codes the single-frame commands write themselves (see
    /// InstrumentCommands). The AM3 set has no own production date code: the date string command
    /// answers in the "MM/DD/YY hh:mm:ss" form SetQcalCheckDateCommand reads.
    /// </summary>
    internal enum ByMacCommand : byte
    {
        SetInstrumentDateTime = 0x05,            // INSTRUMENT_TIME
        ResetInstrumentdefaults = 0x13,          // RESET
        GetProductionDate = 0x1A,                // CURRENT_DATETIME_STRING
        SetChineseMode = 0x2D,                   // SET_CHINESE_MODE (second byte 1)
        SetQcalCheckDate = 0x0A,                 // SET_QCAL_CHECKDATE 0x010A (second byte 1)
        TakeMeasurementSpectroscopeOnly = 0xCA,  // MEASURE
    }
}
