/*
 * Reports measurement errors as a bit set in which several faults can be active together. Each
 * named member is one bit, from bit 0 up to bit 25. For example, 0x41 is 0x01 plus 0x40, so it
 * means PinsNotPressed together with BatteryEmpty.
 */
using System;

namespace AN.Drivers.LORVENEX.Enums
{
    /// <summary>
    /// With Flags, ToString lists the set members, such as "PinsNotPressed, BatteryEmpty", instead
    /// of a bare number.
    /// </summary>
    [Flags]
    public enum MeasurementError : ulong
    {
        /// <summary>
        /// Compare the whole value to NoError, because HasFlag(NoError) is true for every value.
        /// </summary>
        NoError = 0x00000000,
        PinsNotPressed = 0x00000001,
        MotorDefect = 0x00000002,
        LEDDefect = 0x00000004,
        ErrorCalibSpectroLightTrap = 0x00000008,
        ErrorCalibSpectroWhiteTile = 0x00000010,
        UnitTempTooLowOrHigh = 0x00000020,
        BatteryEmpty = 0x00000040,
        AmbientLightDetection = 0x00000080,
        LEDReadingTooLow = 0x00000100,
        CalibrationIntervalExpired = 0x00000200,
        ErrorCameraWhiteClibration = 0x00000400,
        CyanCheckIntervalExpired = 0x00000800,
        FGPADeffect = 0x00001000,
        MotorPositionNotFound = 0x00002000,
        MotorEncoderDefect = 0x00004000,
        MotorLightBarrier = 0x00008000,
        SpectroErrorCyanTile = 0x00010000,
        AnodeShifted = 0x00020000,
        UnitNotCalibrated = 0x00040000,
        HumidityTooHigh = 0x00080000,
        SurfaceTemperatureTooHighLow = 0x00100000,
        BatteryLow = 0x00200000,
        CameraDefect = 0x00400000,
        CalibrationRobotic = 0x00800000,
        MotorParkPosition = 0x01000000,
        /// <summary>
        /// This is the highest bit in use, so every member still fits in 32 bits even though the
        /// type is ulong.
        /// </summary>
        FluorescentSignalOutOfRange = 0x02000000
    }
}
