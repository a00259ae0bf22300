/*
 * Reads the surface temperature recorded with the last measurement and parses the reply as a
 * double.
 */
using System;
using System.Globalization;
using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;

namespace AN.Drivers.LORVENEX.Commands.AM3
{
    public sealed class GetSurfaceTemperatureLastMeasurementCommand : SingleCommand, ICommandWithResult<double>
    {
        public override string CommandDescription
        { get { return "Retrieves the surface temperature of the last measurement."; } }
        public override DriverCommand DriverCommand { get { return DriverCommand.GetSurfaceTemperatureLastMeasurement; } }

        public GetSurfaceTemperatureLastMeasurementCommand(BYKConnection instrument)
            : base(instrument, 50)
        {
        }

        protected override void SetResult(string commandResult)
        {
            try
            {
                // The invariant culture keeps the decimal point as the separator whatever the host
                // locale, so "23.5" reads as 23.5.
                Result = Convert.ToDouble(commandResult, CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                throw new BYKCommandResultException(this.DriverCommand, "Error while parsing command result into object: " + commandResult, ex);
            }
        }

        protected override byte[] GetCommandObject()
        {
            // BitConverter yields four bytes in the host's byte order. On a little-endian machine
            // the request starts 0x07, 0x01, followed by two zero bytes.
            return BitConverter.GetBytes(0x0107);
        }

        public double Result { get; private set; }
    }
}
