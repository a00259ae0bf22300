/*
 * Reads the temperature of each of 26 LEDs. The command supplies a fixed two-byte request, and
 * when the reply string reaches SetResult it is split on tabs. The first 26 fields are then
 * converted into a double array stored in Result.
 */
using System;
using System.Globalization;
using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Drivers;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;

namespace AN.Drivers.LORVENEX.Commands.BYKmac
{
    public sealed class GetLEDTemperaturesCommand : SingleCommand, ICommandWithResult<double[]>
    {
        public override string CommandDescription { get { return "Retrieves the temperature of all 26 LEDs"; } }

        public override DriverCommand DriverCommand { get { return DriverCommand.GetLEDTemperatures; } }

        public double[] Result { get; private set; }

        public GetLEDTemperaturesCommand(BYKConnection instrument)
            : base(instrument, Consts.DEFAULT_NUMBER_OF_RETRIES)
        {
        }

        protected override byte[] GetCommandObject()
        {
            return new byte[] { 233, 0 };
        }

        protected override void SetResult(string commandResult)
        {
            try
            {
                var vals = commandResult.Split('\t');
                var result = new double[26];
                // Only the first 26 fields are read and any extra ones are ignored; a reply with
                // fewer fields makes vals[x] throw, which the catch below wraps with the raw
                // reply.
                for (var x = 0; x < 26; x++)
                {
                    // Invariant culture means a field such as "31.5" parses as 31.5 whatever the
                    // locale of the machine.
                    result[x] = Convert.ToDouble(vals[x], CultureInfo.InvariantCulture);
                }

                this.Result = result;
            }
            catch (Exception ex)
            {
                throw new BYKCommandResultException(this.DriverCommand, "Error while parsing command result into object: " + commandResult, ex);
            }
        }
    }
}
