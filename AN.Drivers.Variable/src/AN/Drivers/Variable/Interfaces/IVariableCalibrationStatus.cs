/*
 * Calibration state: last manufacturer, user and green check times, the time left for each user
 * check, and validity.
 */
using System;

namespace AN.Drivers.Variable.Interfaces
{
    public interface IVariableCalibrationStatus
    {
        bool IsValid { get; }
        DateTime ManufacturerLastCalibration { get; }
        DateTime LastCalibration { get; }
        DateTime LastGreenCheck { get; }
        TimeSpan UserCalibrationTimeLeft { get; }
        TimeSpan UserGreenCheckTimeLeft { get; }

        bool IsCalibrated();
    }
}
