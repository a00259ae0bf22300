/*
 * Turns the device's tab-separated identity reply into an AM3Instrument. GetCommandObject supplies
 * the command bytes, and SetResult reads nine fields in a fixed order starting with the serial
 * number. Any failure while parsing is rethrown as a result exception that carries the raw reply.
 */
using System;
using AN.Drivers.LORVENEX.Commands.Common;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;
using AN.Drivers.LORVENEX.Info;

namespace AN.Drivers.LORVENEX.Commands.AM3
{
    /// <summary>
    /// Parses the device identity reply. The fields are read in a fixed order, and every field has
    /// its quotes removed and is trimmed.
    /// </summary>
    internal sealed class GetInstrumentInfoCommand : Common.GetInstrumentInfoCommand<AM3Instrument>
    {
        public GetInstrumentInfoCommand(BYKConnection instrument)
            : base(instrument)
        {
        }

        protected override byte[] GetCommandObject()
        {
            return new byte[] { 0x00, 0x00 };
        }

        protected override void SetResult(string commandResult)
        {
            try
            {
                // The reply is split on tabs only. Fewer than nine fields makes an index throw,
                // which is caught below, and any extra fields are ignored.
                var values = commandResult.Split(new[] { '\t' });
                var index = 0;
                var serialnumber = Convert.ToString(values[index]).Replace("\"", "").Trim(); index++;
                // The wavelength must parse as an Int32, so "\"31\"" becomes 31, and a non-numeric
                // value throws.
                var wavelength = Convert.ToInt32(values[index].Replace("\"", "").Trim()); index++;
                var deviceType = Convert.ToString(values[index].Replace("\"","").Trim()); index++;
                // Light and temperature must fit in a byte. A value above 255 throws.
                var light = Convert.ToByte(values[index].Replace("\"", "").Trim()); index++;
                var temp = Convert.ToByte(values[index].Replace("\"", "").Trim()); index++;
                var productname = Convert.ToString(values[index].Replace("\"", "").Trim()); index++;
                var partnumber = Convert.ToString(values[index].Replace("\"", "").Trim()); index++;
                // The integer is cast to ActiveFirmware without a range check, so an undefined
                // number still gives an enum value.
                var activeFirmware = (ActiveFirmware)Convert.ToInt32(values[index].Replace("\"", "").Trim()); index++;
                var connectionType = Convert.ToString(values[index].Replace("\"", "").Trim());

                Result = new AM3Instrument(wavelength, deviceType, productname, partnumber, serialnumber, light, temp, activeFirmware, connectionType);
            }
            catch (Exception ex)
            {
                // The message includes the whole reply, so a parse failure shows what the device
                // sent.
                throw new BYKCommandResultException(this.DriverCommand, "Error while parsing command result into object: " + commandResult, ex);
            }
        }
    }
}
