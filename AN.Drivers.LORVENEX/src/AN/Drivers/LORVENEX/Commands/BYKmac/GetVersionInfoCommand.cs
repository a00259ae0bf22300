/*
 * Requests the firmware and FPGA version numbers and parses the tab-separated reply into a
 * BYKmacVersionInfo. Unlike the other commands here, it derives from SingleCommand and declares
 * its own Result through ICommandWithResult.
 */
using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;
using AN.Drivers.LORVENEX.Info;
using System;

namespace AN.Drivers.LORVENEX.Commands.BYKmac {
    public sealed class GetVersionInfoCommand : SingleCommand, ICommandWithResult<BYKmacVersionInfo>
    {
        public override string CommandDescription
        {
            get { return "Retrieves version information of the instrument."; }
        }

        public override DriverCommand DriverCommand
        {
            get { return DriverCommand.GetVersionInfo; }
        }

        public GetVersionInfoCommand(BYKConnection instrument) : base(instrument, 50)
        {
        }

        protected override byte[] GetCommandObject()
        {
            return new byte[] { 1, 0 };
        }

        protected override void SetResult(string commandResult)
        {
            try {
                var results = commandResult.Split(new char[] { '\t' });
                // Parsing starts at the third field, so the first two are skipped. A reply of x,
                // y, 1, 2, 3, 4, 5 gives firmware 1.2.3 and FPGA 4.5.
                var counter = 2;
                var fwMajor = Convert.ToInt32(results[counter].Replace("\"", "").Trim());
                var fwMinor = Convert.ToInt32(results[++counter].Replace("\"", "").Trim());
                var fwRevision = Convert.ToInt32(results[++counter].Replace("\"", "").Trim());
                var fpgaMajor = Convert.ToInt32(results[++counter].Replace("\"", "").Trim());
                var fpgaMinor = Convert.ToInt32(results[++counter].Replace("\"", "").Trim());
                Result = new BYKmacVersionInfo(fwMajor, fwMinor, fwRevision, fpgaMajor, fpgaMinor);
            }
            catch (Exception ex) {
                // Fewer than seven fields, non-integer text or a null reply all end up here,
                // wrapped together with the raw reply.
                throw new BYKmacCommandResultException(DriverCommand, "Error while parsing command result into object: " + commandResult, ex);
            }
        }

        /// <summary>
        /// Only SetResult assigns this property, so it stays null until a reply has been parsed
        /// successfully.
        /// </summary>
        public BYKmacVersionInfo Result { get; private set; }
    }
}
