/*
 * Device identity, firmware, battery, clock and calibration status. The four model and library
 * fields have setters, unlike the rest.
 */
using System;

namespace AN.Drivers.Variable.Interfaces
{
    public interface IVariableInstrumentStatus
    {
        string DeviceName { get; }
        string DeviceModel { get; }
        string SerialNumber { get; }
        string FirmwareVersion { get; }
        decimal BatteryPercentage { get; }
        float BatteryVolts { get; }
        DateTime CurrentTime { get; }
        string AmxFullModelName { get; set; }
        int CatalogNumber { get; set; }
        bool IsAmxPro { get; set; }
        int LibraryVersion { get; set; }
        IVariableCalibrationStatus CalibrationStatus { get; }
    }
}
