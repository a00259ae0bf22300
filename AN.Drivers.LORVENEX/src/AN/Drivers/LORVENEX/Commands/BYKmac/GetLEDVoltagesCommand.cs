/*
 * Reads the LED voltages as eight rows of 26 values each. The reply to the fixed two-byte request
 * is split on tabs and read row by row into a jagged 8 by 26 array. Each row is then assigned to
 * one named angle property of a BYKmacLEDVoltages object, which becomes Result. Any parse or index
 * failure is rethrown as BYKCommandResultException carrying the raw reply.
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
    /// This command will retrieve the LED voltages of all 8 geometries from the instrument.
    /// </summary>
    public sealed class GetLEDVoltagesCommand : SingleCommand, ICommandWithResult<BYKmacLEDVoltages>
    {
        #region ICommand Members

        public override string CommandDescription { get { return "Retrieves the 26 LED voltages from the instrument for each angle."; } }

        public override DriverCommand DriverCommand { get { return DriverCommand.GetLEDVoltages; } }

        public BYKmacLEDVoltages Result { get; private set; }

        #endregion ICommand Members

        public GetLEDVoltagesCommand(BYKConnection instrument)
            : base(instrument, Consts.DEFAULT_NUMBER_OF_RETRIES)
        {
        }

        protected override byte[] GetCommandObject()
        {
            return new byte[] { 214, 0 };
        }

        protected override void SetResult(string commandResult)
        {
            try
            {
                var vals = commandResult.Split('\t');
                var result = new double[8][];
                // pos is one running cursor over the flat reply, so the value for row angle and
                // LED led sits at index angle * 26 + led; for example angle 2, LED 3 comes from
                // field 55. The full table needs 208 fields, and anything past index 207 is
                // ignored.
                var pos = 0;
                for (var angle = 0; angle < 8; angle++)
                {
                    result[angle] = new double[26];
                    for (var led = 0; led < 26; led++)
                    {
                        result[angle][led] = Convert.ToDouble(vals[pos], CultureInfo.InvariantCulture);
                        pos++;
                    }
                }

                // Row order in the reply fixes this mapping, from row 0 to Angle15m through row 7
                // to Angle15pLow; reordering these assignments changes which angle each voltage
                // set is reported under.
                this.Result = new BYKmacLEDVoltages()
                {
                    Angle15m = result[0],
                    Angle15p = result[1],
                    Angle25 = result[2],
                    Angle45 = result[3],
                    Angle75 = result[4],
                    Angle110 = result[5],
                    Angle15mLow = result[6],
                    Angle15pLow = result[7],
                };
            }
            catch (Exception ex)
            {
                throw new BYKCommandResultException(this.DriverCommand, "Error while parsing command result into object: " + commandResult, ex);
            }
        }
    }
}
