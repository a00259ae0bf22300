/*
 * Requests the instrument's identity and version data and turns the tab-separated reply into a
 * BYKmacInstrument. GetCommandObject supplies a request of two zero bytes. SetResult then reads
 * the reply in a fixed field order and stores the built object in the Result it inherits from the
 * generic base class.
 */
using AN.Drivers.LORVENEX.Commands.Common;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;
using AN.Drivers.LORVENEX.Info;
using System;

namespace AN.Drivers.LORVENEX.Commands.BYKmac {
    public sealed class GetInstrumentInfoCommand : GetInstrumentInfoCommand<BYKmacInstrument>
    {
        public GetInstrumentInfoCommand(BYKConnection instrument) : base(instrument)
        {
        }

        protected override byte[] GetCommandObject()
        {
            return new byte[2];
        }

        protected override void SetResult(string commandResult)
        {
            try {
                // Each field has its double quotes removed and its surrounding whitespace trimmed
                // before conversion. Fields after the eleventh are ignored.
                var results = commandResult.Split(new char[] { '\t' });
                var counter = 0;
                var type = Convert.ToString(results[counter]).Replace("\"", "").Trim();
                var serialNumber = Convert.ToInt32(results[++counter].Replace("\"", "").Trim());
                var catalogNumber = Convert.ToString(results[++counter].Replace("\"", "").Trim());
                var bootloader = Convert.ToByte(results[++counter].Replace("\"", "").Trim());
                var flash = Convert.ToByte(results[++counter].Replace("\"", "").Trim());
                var bootloaderVersion = Convert.ToString(results[++counter].Replace("\"", "").Trim());
                var firmwareVersion = Convert.ToString(results[++counter].Replace("\"", "").Trim());
                var fpgaVersion = Convert.ToString(results[++counter].Replace("\"", "").Trim());
                // The cast accepts any integer, including values that ActiveFirmware does not
                // define.
                var activeFw = (ActiveFirmware)Convert.ToInt32(results[++counter].Replace("\"", "").Trim());
                var camVersion = Convert.ToString(results[++counter].Replace("\"", "").Trim());
                var opticsVersion = Convert.ToString(results[++counter].Replace("\"", "").Trim());
                // Arguments are passed by position, so the first reply field ends up in
                // InstrumentID, and the bootloader and flash bytes end up in Type and SubType.
                Result = new BYKmacInstrument(serialNumber, catalogNumber, bootloaderVersion, firmwareVersion, fpgaVersion, activeFw, camVersion, opticsVersion, type, bootloader, flash);
            }
            catch (Exception ex) {
                // Any failure is rethrown as BYKmacCommandResultException, carrying the raw reply
                // text and the original exception. This covers a reply with fewer than eleven
                // fields, non-numeric text, a byte field above 255, and a null reply.
                throw new BYKmacCommandResultException(DriverCommand, "Error while parsing command result into object: " + commandResult, ex);
            }
        }
    }
}
