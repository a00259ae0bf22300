/*
 * Reads the Lab values of the most recent measurement. The tab-separated reply must contain
 * exactly 18 fields, which are consumed three at a time into six arrays on a BYKmacLabValues
 * object, in the order 15m, 15p, 25, 45, 75, 110. The assembled object becomes Result only after
 * every field has parsed. Any failure, including the count check, is rethrown as
 * BYKCommandResultException with the raw reply.
 */
using System;
using System.Globalization;
using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Drivers;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;
using AN.Drivers.LORVENEX.Info;

namespace AN.Drivers.LORVENEX.Commands.BYKmac
{
    /// <summary>
    /// This command will retrieve the Lab values of the last measurement that was taken with the device.
    /// </summary>
    public sealed class GetLastMeasurementLabCommand : SingleCommand, ICommandWithResult<BYKmacLabValues>
    {
        #region ICommand Members

        public override DriverCommand DriverCommand { get { return DriverCommand.GetLastMeasurementLab; } }

        public override string CommandDescription { get { return "Returns the Lab values of last measurement that was taken with the device."; } }

        public BYKmacLabValues Result { get; private set; }

        #endregion ICommand Members

        public GetLastMeasurementLabCommand(BYKConnection instrument)
            : base(instrument, Consts.DEFAULT_NUMBER_OF_RETRIES)
        {
        }

        protected override byte[] GetCommandObject()
        {
            return new byte[] { 234, 0 };
        }

        protected override void SetResult(string commandResult)
        {
            try
            {
                var vals = commandResult.Split('\t');
                // The length check is strict, so 17 or 19 fields both fail here; the plain
                // Exception thrown is caught below and wrapped like any parse error, so callers
                // only ever see BYKCommandResultException.
                if (vals.Length != 18) throw new Exception("The cyan lab references did not contain Lab values for all 6 angles, should be 18 values.");

                // Array initialisers evaluate left to right, so each following line consumes the
                // next three fields in reply order: Lab15m takes fields 0 to 2, Lab15p 3 to 5, and
                // so on up to Lab110 with 15 to 17.
                var pos = 0;
                var result = new BYKmacLabValues();
                result.Lab15m = new[] { Convert.ToDouble(vals[pos++], CultureInfo.InvariantCulture), Convert.ToDouble(vals[pos++], CultureInfo.InvariantCulture), Convert.ToDouble(vals[pos++], CultureInfo.InvariantCulture) };
                result.Lab15p = new[] { Convert.ToDouble(vals[pos++], CultureInfo.InvariantCulture), Convert.ToDouble(vals[pos++], CultureInfo.InvariantCulture), Convert.ToDouble(vals[pos++], CultureInfo.InvariantCulture) };
                result.Lab25 = new[] { Convert.ToDouble(vals[pos++], CultureInfo.InvariantCulture), Convert.ToDouble(vals[pos++], CultureInfo.InvariantCulture), Convert.ToDouble(vals[pos++], CultureInfo.InvariantCulture) };
                result.Lab45 = new[] { Convert.ToDouble(vals[pos++], CultureInfo.InvariantCulture), Convert.ToDouble(vals[pos++], CultureInfo.InvariantCulture), Convert.ToDouble(vals[pos++], CultureInfo.InvariantCulture) };
                result.Lab75 = new[] { Convert.ToDouble(vals[pos++], CultureInfo.InvariantCulture), Convert.ToDouble(vals[pos++], CultureInfo.InvariantCulture), Convert.ToDouble(vals[pos++], CultureInfo.InvariantCulture) };
                // The last read uses vals[pos] without incrementing because pos is already 17, the
                // final index, and no read follows it.
                result.Lab110 = new[] { Convert.ToDouble(vals[pos++], CultureInfo.InvariantCulture), Convert.ToDouble(vals[pos++], CultureInfo.InvariantCulture), Convert.ToDouble(vals[pos], CultureInfo.InvariantCulture) };

                this.Result = result;
            }
            catch (Exception ex)
            {
                throw new BYKCommandResultException(this.DriverCommand, "Error while parsing command result into object: " + commandResult, ex);
            }
        }
    }
}
