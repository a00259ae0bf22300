/*
 * Maps gloss and thickness operations to 16-bit command codes. The values are hexadecimal, so
 * CALIBRATE_GLOSS at 0x40 is 64, not the next number after CALIBRATION_STATUS at 0x39 (57).
 */
namespace AN.Drivers.LORVENEX.Commands.BYKTriGloss
{
    internal enum InstrumentCommands : ushort
    {
        GET_CALIBRATION_DATE = 0x0007,
        MEASURE_GLOSS = 0x0009,
        SET_BEEPER_ON_OFF = 0x0011,         
        GET_MEASURE_VALUES = 0x0017,
        RESET = 0x0027,                    // Restore Factory Settings        
        MEASURE_THICKNESS = 0x0037,
        CALIBRATE_THICKNESS = 0x0038,
        CALIBRATION_STATUS = 0x0039,
        CALIBRATE_GLOSS = 0x0040,
        GET_GLOSS_VALUES = 0x0047,
        GET_THICKNESS_VALUE = 0x0048,
        SEND_ONLINE_TO_DISPLAY = 0x00C8,
    }
}
