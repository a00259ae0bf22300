/*
 * Reads the unit temperature recorded with the last measurement using one fixed two-byte request,
 * parsing the reply as a double.
 */
using System;
using System.Globalization;
using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;

namespace AN.Drivers.LORVENEX.Commands.AM3
{
    public class GetUnitTemperatureLastMeasurementCommand : SingleCommand, ICommandWithResult<double>
    {
        public override string CommandDescription
        { get { return "Retrieves the unit temperature of the last measurement."; } }
        public override DriverCommand DriverCommand { get { return DriverCommand.GetUnitTemperatureLastMeasurement; } }

        public GetUnitTemperatureLastMeasurementCommand(BYKConnection instrument)
            : base(instrument, 50)
        {
        }

        protected override byte[] GetCommandObject()
        {
            return new byte[] { 0x0D, 0x00 };
        }

        protected override void SetResult(string commandResult)
        {
            try
            {
                // Parsing with the invariant culture reads the decimal point the same way on every
                // host locale. A non-numeric reply is wrapped in BYKCommandResultException along
                // with the raw text.
                Result = Convert.ToDouble(commandResult, CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                throw new BYKCommandResultException(this.DriverCommand, "Error while parsing command result into object: " + commandResult, ex);
            }
        }

        public double Result { get; private set; }
    }
}
